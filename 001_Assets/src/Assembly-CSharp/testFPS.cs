/*
 * Stress test that fires every weapon from every spawn point on each tick of the chosen
 * PapierAMusique. Once the Bullets component's count exceeds 6000, it disables the mover and
 * itself and drops its tick subscription.
 */
using UnityEngine;

public class testFPS : MonoBehaviour {
    [SerializeField]
    BulletWeaponMultiSeq[] weapon;
    [SerializeField]
    PapierAMusique.Mode mode;

    /// <summary>
    /// One shot state per weapon and spawn pair, each with its own timing; for example, 2 weapons
    /// and 3 spawns give 6 states.
    /// </summary>
    Player.BulletShotData[ , ] bsd;

    Bullets b;
    public Vector2[] spawns;

	void Start () {
        Debug.Log("START");
        bsd = new Player.BulletShotData[weapon.Length, spawns.Length];

        for (int i = 0; i < weapon.Length; i++) {
            for (int j = 0; j < spawns.Length; j++) {
                bsd[i, j] = new Player.BulletShotData();
                bsd[i, j].seqs = weapon[i];
    	        bsd[i, j].Reset (PapierAMusique.I(mode));
            }
        }

		PapierAMusique.I(mode).tickCallbacks += OnTick;
		b = GetComponent<Bullets>();
	}
	
	void OnTick(float dt) {
		for (int i=0; i<weapon.Length; i++) {
			for (int j=0; j<spawns.Length; j++) {
				bsd[i,j].Tick(spawns[j], (Mathf.PI / 2), ConfigIngame.I.playersBulletSpawnConfig, 0, null, 0, null, null);
				// The check runs after each pair fires, so the loop stops in the middle of a tick
				// as soon as the limit is crossed.
				if (b.count > 6000) {
					GetComponent<BulletMoverDirection>().enabled = false;
					enabled = false;
					PapierAMusique.I(mode).tickCallbacks -= OnTick;
					return;
				}
			}
		}
	}
}
