/*
 * Adds score whenever a slot reports destruction, using the scoreIncrement of the enemy in that
 * slot's wave from bonusSpawner, or a default of 10.
 */
using UnityEngine;

[DefaultExecutionOrder(-900)]
public class ScoreEvent : BulletMoverInfo
{
	public BonusSpawner bonusSpawner;
	int defaultScore = 10;

	public override HitStatus HasBeenHit (int i, float damage, HitStatus status)
	{
		// Any status other than Destroyed passes through without adding score.
		if (HitStatus.Destroyed != status) {
			return status;
		}

		if (HitStatus.Destroyed == status) {
			// Falls back to defaultScore when the slot has no wave or its wave has no enemy.
			if (bonusSpawner.waves [i] == null ) {
				Score.I.AddScore (defaultScore);
			} else if (bonusSpawner.waves [i].ennemy == null) {
				Score.I.AddScore (defaultScore);
			} else {
				Score.I.AddScore (bonusSpawner.waves [i].ennemy.scoreIncrement);
			}
		}
		return status;
	}

	public override int AddBullet (int indice, IBulletWeaponScriptable weapon, int bonusLevel)
	{
		return indice;
	}
}
