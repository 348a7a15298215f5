/*
 * Keeps killed bullets on screen for a while. HasBeenHit turns a live hit into KeepDead. On every
 * music tick, each slot whose life is at or below zero counts down its keepalive and is removed
 * when it reaches zero.
 */
using UnityEngine;

public class BulletKeeper : BulletMoverInfo
{
      #region Variables
      // Serialisation
      public BulletMover bm;
      public BulletLife bl;
      int[] keepalive;

      #endregion
      
      #region BulletMoverinfo
      public override int AddBullet(int indice, IBulletWeaponScriptable weapon, int bonusLevel) {
            return indice;
      }

      void OnEnable() {
            // Ticks come from the PapierAMusique instance for the bullets' mode, so bm must be
            // assigned before the component is enabled.
            PapierAMusique.I(bm.bullets.mode).tickCallbacks += OnTick;
      }

      void OnDisable() {
            PapierAMusique.I(bm.bullets.mode).tickCallbacks -= OnTick;
      }

      protected new void Awake() {
            keepalive = new int[2048];
            bm.bullets.OnErase += OnErase;
      }

      protected void OnErase(int i, int j) {
            keepalive[i] = keepalive[j];
      }
      #endregion

      #region Member Functions
      public void AddBullet(int indice, IEnnemyParam ennemy) {
            // Counted in ticks: keepAlive 2 gives 24.
            keepalive[indice] = ennemy.keepAlive * 12;
      }
      #endregion

      #region BulletMoverInfo
      public override HitStatus HasBeenHit(int i, float damage, HitStatus currentHitStatus) {
            if(currentHitStatus != HitStatus.Alive) { return currentHitStatus; }
            return HitStatus.KeepDead;
      }
      #endregion

      #region Unity Methods
      void OnTick(float a) {
            // Walks downward, so the slots still to visit lie below any removed index.
            for(int i = bm.bullets.count - 1; i >= 0; i--) {
                  if(bl.life[i] > 0) { continue; }
                  keepalive[i]--;
                  if(keepalive[i] <= 0) {
                        bm.bullets.remove(i);
                  }
            }
      }
      #endregion
}
