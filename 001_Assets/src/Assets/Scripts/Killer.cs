/*
 * Applies the bullets of toKill as damage to the bullets of every enemy mover listed in
 * ConfigIngame, once per frame. Each pair of movers first passes a widened bounding-box test.
 * Then, for each enemy bullet on screen, the candidate toKill indices that toKill.q.find writes
 * into a shared buffer are sorted and checked with a circle test. The first overlapping toKill
 * bullet deals damage through HasBeenHit. When that hit counts, the code plays weapon feedback
 * and, if diekiller is set, spawns impact particles, notifies the explosive component and removes
 * the toKill bullet unless it is invincible.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Killer : MonoBehaviour {

	public BulletMover toKill;
	/// <summary>
	/// Filled lazily from ConfigIngame.I; while that instance is missing the field stays null and
	/// the lookup is retried on the next access.
	/// </summary>
	List<ConfigIngame.BulletSEnnemyConfig> toDie_;
	public List<ConfigIngame.BulletSEnnemyConfig> toDie {
		get {
			if(toDie_ == null) {
				toDie_ = ConfigIngame.I ? ConfigIngame.I.all_ennemys_config : null;
			}
			return toDie_;
		}
	}
	public BulletDamageMover toKillDamage;
	public bool diekiller;
	/// <summary>
	/// Scratch index buffer of 2048 entries, allocated on first use and reused by every call.
	/// </summary>
	private int[] tab;
	public explosivesBullet explosive;

	void Update () {
		for (int i=0;i<toDie.Count;++i) {
			MakeThemDie (toDie[i].bm, toDie[i].bl);
		}
	}

	void MakeThemDie (BulletMover toDie, BulletLife toDieLife) {
		if (tab == null) {
			tab = new int[2048];
		}
		
		Rect killBB = toKill.globalBoundingBox;
		Rect dieBB = toDie.globalBoundingBox;
		
		// Each box grows by 0.3 on every side; a box of width 1 becomes 1.6 wide.
		float collisionMargin = 0.3f;
		killBB = new Rect (killBB.x - collisionMargin, killBB.y - collisionMargin, killBB.width + collisionMargin * 2.0f, killBB.height + collisionMargin * 2.0f);
		dieBB = new Rect (dieBB.x - collisionMargin, dieBB.y - collisionMargin, dieBB.width + collisionMargin * 2.0f, dieBB.height + collisionMargin * 2.0f);
		
		if (dieBB.Overlaps (killBB)) {
			if (toKill.bullets.bullets == null || toDie.bullets.bullets == null) {
				return;
			}

			// The step clamps j to the last valid index, so if the enemy bullet count shrinks
			// during the loop, iteration resumes from the new last bullet instead of reading past
			// the end.
			for (int j = toDie.bullets.count - 1; j >= 0; j = Mathf.Min (toDie.bullets.count-1, j-1)) {
				
				Bullets.BulletData die = toDie.bullets.bullets[j];
				BulletSprite dieS = toDie.bullets.s[die.sprite];
				float dieSize = dieS.contentSize * die.size;
				
				// Skips bullets whose center lies beyond the 0 to 1 square by more than their
				// size; with size 0.05 a bullet at x = -0.06 is skipped.
				if (die.center.x < -dieSize || die.center.y < -dieSize || die.center.x > 1f + dieSize|| die.center.y > 1f + dieSize) {
					continue;
				}
				
				// Square query area centered on the enemy bullet, with side 2 × (size + margin).
				Rect diePos = new Rect (die.center - (dieSize + collisionMargin) * Vector2.one, (collisionMargin + dieSize) * Vector2.one * 2.0f);

				int killCount;
				toKill.q.find (diePos, tab, out killCount);
				// Candidates are tested in the order set by RecComparer, so the bullet that gets
				// the hit does not depend on the order find returns.
				Array.Sort(tab, 0, killCount, RecComparer.instance);
				
				for (int q = 0; q < killCount; ++q) {
					
					int i = tab[q];
					
					Bullets.BulletData kill = toKill.bullets.bullets[i];
					float killSize = toKill.bullets.s[kill.sprite].contentSize * kill.size;
					
					if (hit (die, dieSize, toKill.bullets.bullets[i], killSize)) {
						
						bool isInvincibleBullet = toKillDamage.invicibleBullet[i];
						// Invincible bullets are not removed, so their damage is scaled by the
						// Freezable clock delta each frame; for example damage 10 with delta 0.016
						// deals 0.16 per frame, while a normal bullet deals its full 10.
						float ds = isInvincibleBullet? PapierAMusique.I (PapierAMusique.Mode.Freezable).deltaTime : 1.0f;
						float damageCalculated = toKillDamage.damage[i] * ds;
						
						// Feedback and removal happen only when satouch accepts the status
						// returned by HasBeenHit.
						if (BulletMoverInfo.satouch (toDie.HasBeenHit (j, damageCalculated, BulletMoverInfo.HitStatus.Hit))) {

							if (GlobalWeapons.I.overrideWeapon) {
								GlobalWeapons.I.OnWeaponHit ();
							} else {
								int curW = Player.Current.currentWeaponID;
								var sound = GameLib.I.l_weapons[curW].sound;
								if (sound != null && GameLib.I.l_weapons[curW].playSound) {
									SoundEventManager.I.PlayLocked(sound);
								}
							}

							if (diekiller) {

								// Impact particles are skipped for invincible bullets; all
								// particle colors in every emitter group are tinted with the
								// hitting bullet's color before emitting at its center.
								if (ConfigIngame.I.impactFX != null && !isInvincibleBullet) {
									Color ccc = (Color)toKill.bullets.bullets[i].color;
									for (int qq=0;qq<ConfigIngame.I.impactFX.emitersGRP.Length;++qq) {
										for (int q2 = 0; q2 < ConfigIngame.I.impactFX.emitersGRP[qq].parts.Length; ++q2) {
											ConfigIngame.I.impactFX.emitersGRP[qq].parts[q2].pt1.color = ccc;
											ConfigIngame.I.impactFX.emitersGRP[qq].parts[q2].pt2.color = ccc;
											ConfigIngame.I.impactFX.emitersGRP[qq].parts[q2].pt3.color = ccc;
										}
									}
									toDieLife.HasBeenHitImpact (j); 
									ConfigIngame.I.impactFX.Emit (ConfigIngame.I.particules_impact, toKill.bullets.bullets[i].center);
								}

								if (explosive) {
									explosive.interception (i);
								}

								if (!toKillDamage.invicibleBullet[i]) {
									toKill.bullets.remove (i);
								}

							}

						}
						// Stops at the first overlapping toKill bullet even when the hit did not
						// count, so each enemy bullet takes at most one hit from this component
						// per frame.
						break;
					}
				}
			}
		}
	}

	bool hit (Bullets.BulletData die, float sizeDie, Bullets.BulletData kill, float sizeKill) {
		return toKill.bullets.hit (die.center, sizeDie, kill.center, sizeKill);
	}

	void OnDrawGizmos () {
		// Draws each bullet's content circle in white and its culling circle in red.
		for (int i = toKill.bullets.count - 1; i >= 0; --i) {
			HitBox (toKill.bullets.bullets[i], toKill.bullets);
		}
		
		for (int q = toDie.Count-1; q >= 0; --q) {
			for (int j = toDie[q].bm.bullets.count - 1; j >= 0; --j) {
				HitBox (toDie[q].bm.bullets.bullets[j], toDie[q].bm.bullets);
			}
		}
	}
	
	void HitBox (Bullets.BulletData b, Bullets bullets) {
		float size = bullets.s[b.sprite].contentSize * b.size;
		toKill.bullets.DrawGizmosCircle (b.center, size);
		
		Gizmos.color = Color.red;
		size = bullets.s[b.sprite].cullingSize * b.size;
		toKill.bullets.DrawGizmosCircle (b.center, size);
		Gizmos.color = Color.white;
	}
	
	/// <summary>
	/// Point on the unit circle at the fraction i/n of a turn; i = 1, n = 4 gives about (0, 1).
	/// </summary>
	public static Vector2 angular (int i, int n) {
		float linear = 2.0f * Mathf.PI * i / n;
		return new Vector2 (Mathf.Cos (linear), Mathf.Sin (linear));
	}
}
