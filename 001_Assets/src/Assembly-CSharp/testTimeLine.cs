/*
 * Logs the timing of a weapon's first sequence. Every tick is counted, and each tick where Tick
 * returns true logs the gap since the previous one. After as many hits as the first sequence
 * holds, it logs the total and unsubscribes.
 */
using UnityEngine;

public class testTimeLine : MonoBehaviour {
    [SerializeField]
	BulletWeaponMultiSeq weapon;
    [SerializeField]
    PapierAMusique.Mode mode;

	Player.BulletShotData bsd;

	int ntick;
	int lastntick;
	void Start () {
        Debug.Log("START");
		bsd = new Player.BulletShotData();
        bsd.seqs = weapon;
        bsd.Reset (PapierAMusique.I(mode));
		PapierAMusique.I(mode).tickCallbacks += OnTick;
		ntick = 0;
		int hint = weapon[0].count;
		Debug.Log("hit length = " + hint);
	}
	int nShot;
	void OnTick(float dt) {
		if (bsd.Tick(Vector2.one/2, Mathf.PI / 2, ConfigIngame.I.playersBulletSpawnConfig, 0, null, 0, null, null)) {
			// The gap is ntick - lastntick formatted by tick2String; for example, hits at ticks 4
			// and 10 log a gap of 6.
			Debug.Log("HIT "+PapierAMusique.tick2String(ntick-lastntick)+" -- " + bsd[0].w + " (" + ntick + ")");
			lastntick = ntick;
			nShot++;
			if (nShot == weapon[0].count) {
				Debug.Log ("timed length : "+ntick);
				PapierAMusique.I(mode).tickCallbacks -= OnTick;
			}
		}
		// Counted after the check, so a hit on the first tick logs tick 0.
		ntick++;
	}
}
