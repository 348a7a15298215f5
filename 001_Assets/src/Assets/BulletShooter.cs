/*
 * Makes bullets in the shared collection fire their own shots on each music tick. Add installs a
 * weapon sequence, ammunition, an initial tick delay, an aiming mode and an angle offset for a
 * slot. OnTick then walks the live slots and asks each slot's BulletShotData0 to fire.
 */
using UnityEngine;

[DefaultExecutionOrder(100)]
public class BulletShooter : MonoBehaviour
{
	public Bullets bullets;
	[System.NonSerialized] public Player.BulletShotData0<IWeapon>[] bulletsShotData;
	[System.NonSerialized]
	public int[] munitions;
	[System.NonSerialized]
	public int[] nticktowait_before_shot;
	[System.NonSerialized]
	BulletEnnemyMover.Direction[] shotDirectionPlayer;
	[System.NonSerialized]
	float[] angularShotDec;

	[System.NonSerialized]
	public bool[] silent;
	public LaserBullet lb;

	public void Add (int indice, 
		IWeapon sequences,
		int munitions,
		int youwait,
		BulletEnnemyMover.Direction shotDirectionPlayer,
		float angularShotDec,
		bool silent = false)
	{
		// The shot data object is created once per slot and then reused, reset against the
		// collection's papierAMusique each time.
		if (bulletsShotData [indice] == null) {
			bulletsShotData [indice] = new Player.BulletShotData0<IWeapon> ();
		}
		bulletsShotData[indice].seqs = sequences ;
		bulletsShotData[indice].Reset (bullets.papierAMusique);
		this.munitions[indice] = munitions;
		nticktowait_before_shot[indice] = youwait;
		this.shotDirectionPlayer[indice] = shotDirectionPlayer;
		this.angularShotDec [indice] = angularShotDec ;
		this.silent [indice] = silent ;
	}

	protected void OnErase (int i, int j)
	{
		// Swapped instead of copied so slots i and j never share one shot data object, which a
		// later Add would reset for both.
		Player.BulletShotData0<IWeapon> tmp = bulletsShotData[i];
		bulletsShotData[i] = bulletsShotData [j];
		bulletsShotData[j] = tmp;
		munitions[i] = munitions[j];
		nticktowait_before_shot[i] = nticktowait_before_shot[j];
		shotDirectionPlayer[i] = shotDirectionPlayer[j];
		angularShotDec [i] = angularShotDec [j];
		silent[i] = silent [j] ;
	}

	public void Awake ()
	{
		bullets.papierAMusique.tickCallbacks += OnTick;
		bullets.OnErase += OnErase;
		bulletsShotData = new Player.BulletShotData0<IWeapon>[2048];
		munitions = new int[2048];
		nticktowait_before_shot = new int[2048];
		silent = new bool[2048];
		angularShotDec = new float[2048];
		shotDirectionPlayer = new BulletEnnemyMover.Direction[2048];
	}

	void OnTick(float lastTickTime)
	{
		// Walks from the last slot down to slot 0.
		for (int i = bullets.count - 1; i >= 0; i--) {
			// Only slots with ammunition left and not marked silent can fire.
			if (munitions [i] <= 0 || silent[i]) {
				continue;
			}

			Bullets.BulletData bdata = bullets.bullets [i];

			// don't shoot when it is outside the screen.
			if (bdata.center.x < 0 || bdata.center.y < 0 ||
				bdata.center.x > 1 || bdata.center.y > 1) {
				continue;
			}

			// The delay counts down once per on-screen tick before the first shot. Example:
			// youwait 2 and munitions 3 skip two ticks, then keep firing until Tick has returned
			// true three times.
			if (nticktowait_before_shot [i] >= 1) {
				nticktowait_before_shot [i]--;
			} else {
				// Player aims at the player, Relative follows the bullet's own angle, and any
				// other direction uses 0; angularShotDec is added in every case.
				var angularPlayer = shotDirectionPlayer[i] == BulletEnnemyMover.Direction.Player ? BulletEnnemyMover.playerAngularRewidth(bdata.center, bullets) : 
					shotDirectionPlayer[i] == BulletEnnemyMover.Direction.Relative ? bdata.angular :
					0;
				// Ammunition drops only when Tick reports a shot.
				if (bulletsShotData[i].Tick(bdata, angularPlayer + angularShotDec[i], ConfigIngame.I.ennemyBulletSpawnConfig, 0, lb, i)) {
					munitions[i]--;	
				}
			}
		}
	}
}
