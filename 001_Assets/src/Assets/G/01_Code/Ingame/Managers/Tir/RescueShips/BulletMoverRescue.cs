/*
 * Moves rescue targets along their curves and lets the player catch a target by staying inside its
 * hit radius. Add takes a slot, resets its timers and takes a render info from CParticleEngine.
 * Simulate advances each target at a speed read from its curve. LateUpdate fills or drains
 * reloadProgress and then draws the progress overlay. Filling past 1 catches the target and
 * rewards the player, while leaving the screen removes it and reports the loss to GameOverSos;
 * OnErase keeps every per-slot array aligned with the bullet list.
 */
using System;
using CustomParticle;
using UnityEngine;
using Random = UnityEngine.Random;

public class BulletMoverRescue : BulletMover {
      #region Unity Variables

      [SerializeField, Header("Particle")]
      private CParticle _particle;

      [SerializeField, Header("Reload")]
      private DefaultRenderer _reloadRenderer;

      [SerializeField]
      private CSpriteInfo _reloadInfo;

      [SerializeField]
      private RendererInfos _rendererInfos;

      [SerializeField, Header("Linking")]
      private GameOverSos _gameOverSos;

      #endregion

      #region Variables

      [NonSerialized]
      public float[] lifetime;

      [NonSerialized]
      public float[] lifeTimeCurve;

      [NonSerialized]
      public float[] reloadProgress;

      [NonSerialized]
      public IRescueTarget[] rescueTargets;

      [NonSerialized]
      public DefaultRenderInfo[] defaultRenderInfo;

      [Header("Debug")]
      public int reloadCount;

      #endregion
      public override void Awake() {
            base.Awake();

            lifetime = new float[2048];
            lifeTimeCurve = new float[2048];
            reloadProgress = new float[2048];
            rescueTargets = new IRescueTarget[2048];
            defaultRenderInfo = new DefaultRenderInfo[2048];
      }

      public void Preload() {
            _rendererInfos.ComputeGameWindow();
            _particle.Preload();
      }

      private float GetSpeed(int index, float dt_bonus = 0) {
            // t is clamped only above 1, so after curveDuration the speed holds at the curve's end
            // value.
            float t = (lifetime[index] + dt_bonus) / rescueTargets[index].curveDuration;

            if(t > 1) {
                  t = 1;
            }

            var speedCurvePercent = rescueTargets[index].speedCurve.Evaluate(t);
            // The lerp is unclamped: baseSpeed 1, targetSpeed 3 and a curve value of 1.5 give 4,
            // beyond the target.
            float speed = Mathf.LerpUnclamped(rescueTargets[index].baseSpeed, rescueTargets[index].targetSpeed, speedCurvePercent);
            return speed;
      }

      #region Call The Fourmi

      protected override void OnErase(int i, int j) {
            base.OnErase(i, j);

            lifetime[i] = lifetime[j];
            lifeTimeCurve[i] = lifeTimeCurve[j];
            reloadProgress[i] = reloadProgress[j];

            rescueTargets[i] = rescueTargets[j];

            // Slot i releases its own render info before taking j's, and j is cleared so only one
            // slot holds it.
            defaultRenderInfo[i].Release();
            defaultRenderInfo[i] = defaultRenderInfo[j];
            defaultRenderInfo[j] = null;
      }

      #endregion

      public int Add(IRescueTarget target) {
            int id = AddBullet(target.spriteIndex, target.offset, 15f);
            lifetime[id] = 0;
            lifeTimeCurve[id] = 0;
            reloadProgress[id] = 0;
            rescueTargets[id] = target;

            // A reused slot may still hold an earlier render info, which is released before a new
            // one is taken.
            if(defaultRenderInfo[id] != null) {
                  defaultRenderInfo[id].Release();
            }

            defaultRenderInfo[id] = CParticleEngine.instance.GetFreeRenderInfo();
            defaultRenderInfo[id].Init(_reloadInfo.GetRenderBuffer(_rendererInfos), _reloadInfo.color);
            return id;
      }

      #region BulletMover

      public override Vector2 Simulate(float factor, Bullets.BulletData b, int i) {
            // Speed is read before lifetime advances, so it reflects the time at the start of this
            // step.
            float speed = GetSpeed(i);
            b.angular += rescueTargets[i].speedRotation * factor;
            lifetime[i] += factor;
            lifeTimeCurve[i] += factor * speed;
            Vector2 position = BulletEnnemyMover.position(
                  lifeTimeCurve[i],
                  1,
                  rescueTargets[i].offset,
                  rescueTargets[i].curve,
                  rescueTargets[i].circleCurve,
                  rescueTargets[i].circleSpeed,
                  rescueTargets[i].circleRadius,
                  rescueTargets[i].circleOffset
                  );
            return position;
      }

      private void LateUpdate() {
            ActualizeStates(bullets.papierAMusique.deltaTime);

            HandleReloadDrawing();
      }

      private void HandleReloadDrawing() {
            reloadCount = 0;
            _reloadRenderer.Clear();
            for(int i = 0; i < bullets.count; i++) {
                  if(reloadProgress[i] > 0) {
                        // Opacity follows progress, capped at full: 0.5 gives (byte)127.5 = 127.
                        float t = reloadProgress[i] > 1 ? 1 : reloadProgress[i];
                        defaultRenderInfo[i].color.a = (byte)(t * 255);
                        var pos = bullets.bullets[i].center;
                        _reloadRenderer.FillAt(
                              pos,
                              defaultRenderInfo[i],
                              _rendererInfos
                              );
                        reloadCount++;
                  }
            }

            _reloadRenderer.Draw();
      }

      public override void Check_OutOfScreen(Bullets.BulletData b, int i, float margin) {
            // Centers share the 0–1 space of the player's center01. The low-y test uses only the
            // bullet size, without the margin the other three sides get.
            if(b.center.x < (-b.size - margin) || b.center.y < -b.size ||
                 b.center.x > (1 + b.size + margin) || b.center.y > (1 + b.size + margin)) {
                  OutOfScreen(i);
            }
      }

      public override void OutOfScreen(int i) {
            bullets.remove(i);

            // Leaving the screen counts as a lost rescue for GameOverSos.
            _gameOverSos.OnRescueGone();
      }
      #endregion

      private void ActualizeStates(float dt) {
            Vector2 playerCenter = Player.Current.center01;

            for(int i = 0; i < bullets.count; i++) {
                  // While the player is dead, every target only drains.
                  if(Player.Current.dead == true) {
                        DecrementReload(i, dt);
                        continue;
                  }

                  BulletSprite s = bullets.s[bullets.bullets[i].sprite];

                  Vector2 rescueCenter = bullets.bullets[i].center;
                  float distance = Vector2.Distance(playerCenter, rescueCenter);
                  // The catch radius is the sprite's contentSize scaled by the bullet size, the
                  // same circle the gizmos draw.
                  float size = s.contentSize * bullets.bullets[i].size;

                  if(distance < size) {
                        // With catchDuration 2, progress rises by dt/2 per frame, so about two
                        // seconds inside the radius are needed.
                        reloadProgress[i] += dt / rescueTargets[i].catchDuration;
                        if(reloadProgress[i] > 1) { // Catched
                              OnCatched(i);
                              // OnCatched removes slot i, so the index steps back to examine
                              // whatever now occupies it; the loop bound rereads bullets.count.
                              i--;
                              Stop_SFX_Catching();
                              continue;
                        }else {
                              Play_SFX_Catching();
                        }
                  } else {
                        DecrementReload(i, dt);
                  }
            }
      }

      private void Play_SFX_Catching() {
            var sosSfxRescueCatching = SoundEventManager.I.findcfg(SoundLibrary.instance.sosRescueCatching);
            // The loop starts only when it is not already playing, so calling this every frame
            // does not restart it.
            if(!sosSfxRescueCatching.isPlaying) {
                  SoundEventManager.I.PlayLoop(SoundLibrary.instance.sosRescueCatching, 0f, 0f);
            }
      }

      private void Stop_SFX_Catching() {
            var sosSfxRescueCatching = SoundEventManager.I.findcfg(SoundLibrary.instance.sosRescueCatching);
            if(sosSfxRescueCatching.isPlaying) {
                  // A loop length of 2 s gives 1 - 0.1/2 = 0.95.
                  float restTime_percent = (1.0f - (0.1f / sosSfxRescueCatching.length));
                  SoundEventManager.I.StopLoop(SoundLibrary.instance.sosRescueCatching, restTime_percent);
            }
      }

      private void DecrementReload(int index, float dt) {
            reloadProgress[index] -= rescueTargets[index].decrementSpeed * dt;
            // Progress never goes below 0; Stop_SFX_Catching runs only when progress is still at
            // or above 0 after the drain.
            if(reloadProgress[index] < 0) {
                  reloadProgress[index] = 0;
            }else {
                  Stop_SFX_Catching();
            }
      }

      private void OnCatched(int index) {
            // The particle is emitted before removal, while the slot still holds this target.
            CParticleEngine.instance.Emit(_particle, bullets.bullets[index].center, true);
            bullets.remove(index);
            Score.I.sosScore++;

            Data.I.pref_sos_saved_astronauts.val++;

            Score.I.ShowTextEvent(Score.TextType.SuccessRescueSOS);

            // Random.Range with int bounds excludes the maximum, so any clip in sosRescueCatched
            // can be chosen.
            SoundEventManager.I.PlayLocked(SoundLibrary.instance.sosRescueCatched[UnityEngine.Random.Range(0, SoundLibrary.instance.sosRescueCatched.Length)]);
      }

      #region Debug
      private void OnDrawGizmos() {
            // Nothing is drawn until bullets is assigned.
            if(bullets == null) {
                  return;
            }
            for(int i = 0; i < bullets.count; i++) {
                  var b = bullets.bullets[i];
                  DrawHitBox(b, bullets);
            }
      }
      private void DrawHitBox(Bullets.BulletData b, Bullets bullets) {
            Gizmos.color = Color.yellow;
            float size = bullets.s[b.sprite].contentSize * b.size;
            this.bullets.DrawGizmosCircle(b.center, size);
            Gizmos.color = Color.white;
      }
      #endregion
}
