/*
 * Builds coroutine iterators for area attacks that grow over time; nothing runs until the caller
 * starts the returned IEnumerator. The shared Explosion loop reads the PapierAMusique clock,
 * scales it by timeScale and evaluates an AnimationCurve whose value times range gives the current
 * radius. Each frame it tests every enemy and bullet with bullets.hit and reports (list index,
 * bullet index) to callbacks. The Molotov and Bomb variants supply those callbacks: Molotov deals
 * per-second damage with fractional carry per uniqId, and Bomb damages each enemy only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static ConfigIngame;

public static class CollisionBehavior {
	#region Generic
	/// <summary>
	/// Takes bm from each config as the mover that is hit-tested.
	/// </summary>
	private static IEnumerator Explosion(PapierAMusique.Mode mode, IList<BulletSEnnemyConfig> ennemies, IList<BulletMoverDirection> bullets, Vector2 position, bool hitEnnemis, bool hitBullets, float range, float timeScale, AnimationCurve progress, Action<int, int> onEnnemyHit, Action<int, int> onBulletHit, Action<float> onProgress) {
		return Explosion(mode, ennemies, (x) => x.bm, (x) => x.bl, bullets, position, hitEnnemis, hitBullets, range, timeScale, progress, onEnnemyHit, onBulletHit, onProgress);
	}

	private static IEnumerator Explosion<T>(PapierAMusique.Mode mode, IList<T> ennemies, Func<T, BulletMover> mover, Func<T, BulletLife> life, IList<BulletMoverDirection> bullets, Vector2 position, bool hitEnnemis, bool hitBullets, float range, float timeScale, AnimationCurve progress, Action<int, int> onEnnemyHit, Action<int, int> onBulletHit, Action<float> onProgress) {
		float start = PapierAMusique.I(mode).time;
		// Runs until the curve's last key is reached in scaled time; a last key at 2.0 with
		// timeScale 2 lasts 1 second of clock time.
		float duration = progress[progress.keys.Length - 1].time / timeScale;
		float t = 0;
		while ((t = PapierAMusique.I(mode).time - start) < duration) {
			float currentTime = t * timeScale;
			// Before the first key, frames pass with no hit test and no progress callback.
			if (progress[0].time > currentTime) {
				yield return false;
				continue;
			}

			if (onProgress != null)
				onProgress(currentTime);

			// For example, a curve value of 0.5 with range 3 gives a hit radius of 1.5.
			float curveTime = progress.Evaluate(currentTime);
			float currentRange = curveTime * range;

			if (hitEnnemis) {
				for (int ie = 0; ie < ennemies.Count; ++ie) {
					var m = mover(ennemies[ie]);
					// Runs from the end, so any entry removed inside the callback does not shift
					// indices still to be visited.
					for (int ib = m.bullets.count - 1; ib >= 0; --ib) {
						Bullets.BulletData bullet = m.bullets.bullets[ib];
						// The bullet's extent is its sprite's content size scaled by the bullet's
						// size.
						if (m.bullets.hit(bullet.center, m.bullets.s[bullet.sprite].contentSize * bullet.size, position, currentRange)) {
							if (onEnnemyHit != null)
								onEnnemyHit(ie, ib);
						}
					}
				}
			}

			if (hitBullets) {
				// Read only when hitBullets is true, so the callers that pass null also pass false
				// here.
				for (int ie = 0; ie < bullets.Count; ++ie) {
					for (int ib = bullets[ie].bullets.count - 1; ib >= 0; --ib) {
						Bullets.BulletData bullet = bullets[ie].bullets.bullets[ib];
						if (bullets[ie].bullets.hit(bullet.center, bullets[ie].bullets.s[bullet.sprite].contentSize * bullet.size, position, currentRange)) {
							if (onBulletHit != null)
								onBulletHit(ie, ib);
						}
					}
				}
			}

			yield return false;
		}
	}

	#region Molotov
	// The whole damage points of this frame's share; the fraction left is carried to the bullet's next frame.
	private static int CarriedDamage(Dictionary<int, float> carries, int id, float damage) {
		float carry;
		carries.TryGetValue(id, out carry);
		carry += damage;
		int whole = Mathf.FloorToInt(carry);
		carries[id] = carry - whole;
		return whole;
	}

	/// <summary>
	/// Each frame in range deals damagePerSecond × deltaTime, carried per uniqId so that fractions
	/// add up. At 10 per second and 0.016 s per frame, that is 0.16 a frame, or one point roughly
	/// every 6 to 7 frames. The carry dictionaries last only for this coroutine.
	/// </summary>
	private static IEnumerator Molotov(PapierAMusique.Mode mode, IList<BulletSEnnemyConfig> ennemies, IList<BulletMoverDirection> bullets, Vector2 position, bool hitEnnemis, bool hitBullets, int damagePerSecond, float range, float timeScale, AnimationCurve progress, Action<int, int> onHit = null, Action<float> onProgress = null) {
		Dictionary<int, float> _ennemyCarry = new Dictionary<int, float>();
		Dictionary<int, float> _bulletCarry = new Dictionary<int, float>();
		// onHit fires on every frame an enemy is in range, before damage, even when that frame's
		// whole damage is 0.
		Action<int, int> onEnnemyHit = (ie, ib) => {
			if (onHit != null)
				onHit(ie, ib);
			int damage = CarriedDamage(_ennemyCarry, ennemies[ie].bm.bullets.bullets[ib].uniqId, damagePerSecond * PapierAMusique.I(mode).deltaTime);
			ennemies[ie].bm.HasBeenHit(ib, damage, BulletMoverInfo.HitStatus.Hit);
		};

		// Bullets receive Destroyed status, while enemies receive Hit.
		Action<int, int> onBulletHit = (ie, ib) => {
			int damage = CarriedDamage(_bulletCarry, bullets[ie].bullets.bullets[ib].uniqId, damagePerSecond * PapierAMusique.I(mode).deltaTime);
			bullets[ie].HasBeenHit(ib, damage, BulletMoverInfo.HitStatus.Destroyed);
		};

		return Explosion(mode, ennemies, bullets, position, hitEnnemis, hitBullets, range, timeScale, progress, onEnnemyHit, onBulletHit, onProgress);
	}

	/// <summary>
	/// damage here is per second, not per hit.
	/// </summary>
	public static IEnumerator MolotovOnEnnemies(PapierAMusique.Mode mode, IList<BulletSEnnemyConfig> ennemies, Vector2 position, int damage, float range, float timeScale, AnimationCurve progress, Action<int, int> onHit = null, Action<float> onProgress = null) {
		return Molotov(mode, ennemies, null, position, true, false, damage, range, timeScale, progress, onHit, onProgress);
	}

	public static IEnumerator MolotovOnBullets(PapierAMusique.Mode mode, IList<BulletMoverDirection> bullets, Vector2 position, int damage, float range, float timeScale, AnimationCurve progress, Action<float> onProgress = null) {
		return Molotov(mode, null, bullets, position, false, true, damage, range, timeScale, progress, null, onProgress);
	}
	#endregion

	#region Bomb
	private static IEnumerator Bomb(PapierAMusique.Mode mode, IList<BulletSEnnemyConfig> ennemies, IList<BulletMoverDirection> bullets, Vector2 position, bool hitEnnemis, bool hitBullets, int damage, float range, float timeScale, AnimationCurve progress, Action<float> onProgress = null) {
		// Records each enemy's uniqId, so one bomb damages an enemy once; bullets are not recorded
		// and are hit on every frame they are in range.
		Dictionary<int, byte> _hit = new Dictionary<int, byte>();
		Action<int, int> onEnnemyHit = (ie, ib) => {
			int id = (ennemies[ie].bm.bullets.bullets[ib].uniqId);
			if (!_hit.ContainsKey(id))
			{
				_hit.Add(id, 1);
				ennemies[ie].bm.HasBeenHit(ib, damage, BulletMoverInfo.HitStatus.Hit);
			}
			
		};

		Action<int, int> onBulletHit = (ie, ib) => {
			bullets[ie].HasBeenHit(ib, damage, BulletMoverInfo.HitStatus.Destroyed);
		};

		return Explosion(mode, ennemies, bullets, position, hitEnnemis, hitBullets, range, timeScale, progress, onEnnemyHit, onBulletHit, onProgress);
	}

	public static IEnumerator BombOnEnnemies(PapierAMusique.Mode mode, IList<BulletSEnnemyConfig> ennemies, Vector2 position, int damage, float range, float timeScale, AnimationCurve progress, Action<float> onProgress = null) {
		return Bomb(mode, ennemies, null, position, true, false, damage, range, timeScale, progress, onProgress);
	}

	public static IEnumerator BombOnEverything(PapierAMusique.Mode mode, IList<BulletSEnnemyConfig> ennemies, IList<BulletMoverDirection> bullets, Vector2 position, int damage, float range, float timeScale, AnimationCurve progress, Action<float> onProgress = null) {
		return Bomb(mode, ennemies, bullets, position, true, true, damage, range, timeScale, progress, onProgress);
	}
	#endregion
	#endregion
}
