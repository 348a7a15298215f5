/*
 * Stores per-bullet damage and invincibility, fixed when a weapon fires the bullet. The OnErase
 * hook of the Bullets component on the same object keeps both arrays aligned with the bullet list.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class BulletDamageMover : BulletMoverInfo
{
      #region Member Variables
      // Variables
      [NonSerialized]
      public float[] damage;
      [NonSerialized]
      public bool[] invicibleBullet;

      // External
      Bullets b;
      #endregion

      #region Member Functions
      public static float PowerUpMultiplier(int powerUp) {
            // Equals 1.15 raised to powerUp: level 2 gives 1.3225 and level 0 gives 1.
            return Mathf.Exp(Mathf.Log(1.15f) * powerUp);
      }
      #endregion

      #region BulletMoverInfo

      public override int AddBullet(int indice, IBulletWeaponScriptable weapon, int bonusLevel) {
            float w = 1f;
            invicibleBullet[indice] = weapon.invicibleBullet;
            // Active and enemy weapons drop bonusLevel; a kind not listed keeps w = 1 and keeps
            // the bonus.
            switch(weapon.kind) {
                  case BulletWeaponScriptable.Kind.Active: {
                              w = ConfigIngame.GetScaleDamage(GlobalWeapons.I.current.level);
                              bonusLevel = 0;
                              break;
                        }
                  case BulletWeaponScriptable.Kind.Ennemy: {
                              w = 1;
                              bonusLevel = 0;
                              break;
                        }
                  case BulletWeaponScriptable.Kind.Player: {
                              w = ConfigIngame.I.currentWeaponDamage;
                              break;
                        }                  
            }
            // Example: a Player weapon with currentWeaponDamage 2, bonusLevel 1 and damage 10 gets
            // 2 × 1.15 × 10 = 23.
            damage[indice] = w * PowerUpMultiplier(bonusLevel) * weapon.damage;
            return indice;
      }

      protected new void Awake() {
            // Bullets must be on this GameObject, and it must be found before subscribing to
            // OnErase.
            b = GetComponent<Bullets>();
            damage = new float[2048];
            invicibleBullet = new bool[2048];
            b.OnErase += OnErase;
      }

      protected void OnErase(int i, int j) {
            damage[i] = damage[j];
            invicibleBullet[i] = invicibleBullet[j];
      }

      protected void OnDelete() {
            // Resets the slot at count - 1 to a damage of -10000 and no invincibility.
            int lastIndex = b.count - 1;
            damage[lastIndex] = -10000;
            invicibleBullet[lastIndex] = false;
      }
      #endregion
}
