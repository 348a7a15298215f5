/*
 * Lets blade bullets in toKill damage the bullets of each mover in toDie every frame. After a
 * widened bounding-box test, each blade bullet queries toDie.q.find for candidate indices. Each
 * candidate is tested against the blade's polygon collider from ConfigIngame.BladesColliders, or
 * against a circle when that sprite has no polygon. Every overlapping pair deals the blade's
 * damage through HasBeenHit, with no removal and no early exit, so one blade can hit many targets
 * in a frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Killer blade.
/// </summary>
public class KillerBlade : MonoBehaviour {
	
	public BulletMover toKill;
	public List<BulletMover> toDie;
	public BulletDamageMover toKillDamage;
	/// <summary>
	/// Scratch index buffer of 2048 entries, reused across calls.
	/// </summary>
	private int[] tab;

	void Update () {
		for (int i=0;i<toDie.Count;++i) {
			MakeThemDie (toDie[i]);
		}
	}
	
	void MakeThemDie (BulletMover toDie) {
		if (tab == null) {
			tab = new int[2048];
		}
		
		Rect killBB = toKill.globalBoundingBox;
		Rect dieBB = toDie.globalBoundingBox;
		
		// Margin of 0.1 on each side, narrower than Killer's 0.3.
		float collisionMargin = 0.1f;
		killBB = new Rect (killBB.x - collisionMargin, killBB.y - collisionMargin, killBB.width + collisionMargin * 2.0f, killBB.height + collisionMargin * 2.0f);
		dieBB = new Rect (dieBB.x - collisionMargin, dieBB.y - collisionMargin, dieBB.width + collisionMargin * 2.0f, dieBB.height + collisionMargin * 2.0f);
		
		if (dieBB.Overlaps (killBB)) {
			
			if (toKill.bullets.bullets == null || toDie.bullets.bullets == null) {
				return;
			}

			for (int j = toKill.bullets.count - 1; j >= 0; --j) {
				
				Bullets.BulletData die = toKill.bullets.bullets[j];
				// The blade's raw size is used as its radius, not scaled by contentSize.
				float dieSize = die.size;
				
				Rect diePos = new Rect (die.center - (dieSize + collisionMargin) * Vector2.one, (collisionMargin + dieSize) * Vector2.one * 2.0f);
				
				int killCount;
				toDie.q.find (diePos, tab, out killCount);
				Array.Sort(tab, 0, killCount, RecComparer.instance);
				
				for (int q = 0; q < killCount; ++q) {
					
					int i = tab[q];
					
					Bullets.BulletData kill = toDie.bullets.bullets[i];
					BulletSprite killS = toDie.bullets.s[kill.sprite];
					float killSize = killS.contentSize * kill.size;
					
					// Here die holds the blade and kill the target; the argument order makes kill
					// the blade and die the target inside hit.
					if (hit (toDie, kill, killSize, die, dieSize)) {
						// Deals blade j's damage every frame the pair overlaps; the hit status
						// returned is not used.
						toDie.HasBeenHit (i, toKillDamage.damage[j], BulletMoverInfo.HitStatus.Hit);
					}
				}
			}
		}
	}
	
	bool killerCustomCollider (Bullets.BulletData kill) {
		// Returns true when the blade sprite has no polygon collider, either because its index is
		// past the array or its polyCol is null, which selects the circle test.
		return (kill.sprite >= ConfigIngame.I.BladesColliders.Length || ConfigIngame.I.BladesColliders[kill.sprite].polyCol == null);
	}
	
	bool hit (BulletMover toDie, Bullets.BulletData die, float sizeDie, Bullets.BulletData kill, float sizeKill) {
		if (killerCustomCollider (kill)) {
			return toKill.bullets.hit (die.center, sizeDie, kill.center, sizeKill);
		} else {
			// Distance from the target's center to the blade collider placed at the blade's
			// center, angle and size; within the target's size counts as a hit.
			float d = ConfigIngame.I.BladesColliders[kill.sprite].DistanceTo (kill.center, kill.angular, sizeKill, die.center);
			return (d <= sizeDie);
		}
	}
	
	void OnDrawGizmos () {
		for (int i = toKill.bullets.count - 1; i >= 0; --i) {
			ConfigIngame.Collider col = ConfigIngame.I.BladesColliders[toKill.bullets.bullets[i].sprite];
			Bullets.BulletData b = toKill.bullets.bullets[i];
			// Draws segments between consecutive triangle indices, wrapping to the first with the
			// modulo, scaled by size and rotated by angle.
			for (int qq = 0; qq < col.pathes.Count; ++qq) {
				for (int j = 0, n = col.pathes[qq].triangles.Length; j < n; ++j) {
					Vector2 v1 = col.pathes[qq].p[col.pathes[qq].triangles[j]] * b.size;
					Vector2 v2 = col.pathes[qq].p[col.pathes[qq].triangles[(j+1)%n]] * b.size;
					v1 = Rotate (v1, b.angular);
					v2 = Rotate (v2, b.angular);
					toKill.bullets.DrawGizmosLine (b.center, v1, v2);
				}
			}
		}
	}
	
	/// <summary>
	/// Rotates counterclockwise by angular radians; (1, 0) by π/2 gives about (0, 1).
	/// </summary>
	static public Vector2 Rotate (Vector2 p, float angular) {
		float c = Mathf.Cos (angular);
		float s = Mathf.Sin (angular);
		return new Vector2 (p.x * c - p.y * s, p.x * s + p.y * c);
	}
}
