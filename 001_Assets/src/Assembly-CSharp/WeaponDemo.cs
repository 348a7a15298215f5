/*
 * Plays a weapon in demo mode. Start takes the first sequence of the chosen weapon and builds one
 * bullet spawner config per bullet index that sequence uses. It then resets a new shot state on
 * the chosen PapierAMusique. On each demo tick, that state fires from a fixed point into those
 * configs.
 */
using UnityEngine;

public class WeaponDemo : MonoBehaviour {
	public int weaponIndex;
    Player.BulletShotData bsd;
	ConfigIngame.BulletSpawnerConfig[] configs;
	public PapierAMusique.Mode mode = PapierAMusique.Mode.Normal;

	void Start() {
		Player.BulletShotData ws = WeaponsData.I.weapons[weaponIndex];

		var weapon = ws.seqs[0];
		// configs is sized like the shared spawner config array, so every bulletsIndex used here
		// must be below that length; slots for indices that are not used stay null.
		configs = new ConfigIngame.BulletSpawnerConfig[WeaponsData.I.playersBulletSpawnConfig.Length];
		for(int i=0; i<weapon.ItemsLength; i++)  {
			var w = weapon.getItem(i);
			// Only BulletWeaponScriptable items get a spawner; other items in the sequence are
			// skipped.
			if (w is BulletWeaponScriptable) {
				BulletWeaponScriptable bulletWeapon = w as BulletWeaponScriptable;
				int index = bulletWeapon.bulletsIndex;
				// When two items share an index, allocIndex returns the existing config, so each
				// index gets one GameObject.
				configs[index] = allocIndex(index);
			}
		}
		// A new BulletShotData is used instead of the list entry, so Reset and ticking act on the
		// demo's own object; only seqs is shared.
		bsd = new Player.BulletShotData ();
		bsd.seqs = ws.seqs;
        bsd.Reset (PapierAMusique.I(mode));
	}
		
	/// <summary>
	/// Creates a child RectTransform stretched to fill this object and on the same layer. It
	/// carries Bullets and BulletMoverDirection set up from the matching playersBulletMover entry,
	/// with the quadtree off and demo on.
	/// </summary>
	ConfigIngame.BulletSpawnerConfig allocIndex(int index) {
		if (configs[index]!= null)
			return configs[index];
		
		GameObject go = new GameObject("bullets_"+index, typeof(RectTransform));
		go.transform.parent = transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		RectTransform rt = go.GetComponent<RectTransform>();
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.offsetMax = rt.offsetMin = Vector2.zero;
		go.layer = gameObject.layer;
		Bullets b=go.AddComponent<Bullets>();
		BulletMoverDirection bm = go.AddComponent<BulletMoverDirection>();

		b.mode = WeaponsData.I.playersBulletMover[index].bullets.mode;
		b.shader = WeaponsData.I.playersBulletMover[index].bullets.shader;
		b.kind = WeaponsData.I.playersBulletMover[index].bullets.kind;
		bm.bullets = b;
		bm.use_quadtree = false;
		bm.demo = true;
		// Called only after bullets, use_quadtree and demo are assigned, so whatever Awake sets up
		// sees them.
		bm.Awake();
		return new ConfigIngame.BulletSpawnerConfig(){bm = bm};
	}

	void OnEnable() {
		PapierAMusique.I(mode).tickCallbacks_demo += OnTick;
	}
	
	void OnDisable() {
		// The truth test skips unsubscribing when the instance is gone.
		if (PapierAMusique.I(mode)) {
			PapierAMusique.I(mode).tickCallbacks_demo -= OnTick;
		}
	}
	
	void OnTick(float lastTickTime) {
        // Fires from (0.5, 0) at angle PI / 2, passing zero and null for the remaining Tick
        // arguments.
        bsd.Tick(new Vector2(0.5f, 0), Mathf.PI / 2, configs, 0, null, 0, null, null);
	}
}
