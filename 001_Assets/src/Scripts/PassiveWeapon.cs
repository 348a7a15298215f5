/*
 * Fires the bms bullet sequence in time with a music clock, with no player input: enabling resets
 * the shot state and subscribes OnTick to that clock's ticks, disabling unsubscribes, and ticks
 * while paused fire nothing.
 */
using UnityEngine;

using static Bullets;

public class PassiveWeapon : MonoBehaviour {
	public BulletWeaponMultiSeq bms;
	Player.BulletShotData bsd;

	public PapierAMusique.Mode mode = PapierAMusique.Mode.Normal;
	void OnEnable()
	{
		bsd = new Player.BulletShotData();
		bsd.seqs = bms;
		bsd.Reset(PapierAMusique.I(mode));
		PapierAMusique.I(mode).tickCallbacks += new System.Action<float>(OnTick);
		
	}
	
	void OnDisable()
	{
		if (PapierAMusique.I(mode))
		{
			PapierAMusique.I(mode).tickCallbacks -= new System.Action<float>(OnTick);
			
		}
	}
	
	void OnTick(float lastTickTime)
	{
		if(PapierAMusique.I(mode).paused)
			return;
		
		
		bsd.Tick(transform, ConfigIngame.I.playersBulletSpawnConfig ,0);
	}
}
