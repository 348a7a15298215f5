/*
 * Live weapon preview. Init rebuilds the particle objects and one spawner config per bullet index
 * used by the weapon's sequences. While enabled, each demo tick from PapierAMusique fires the
 * sequence into those spawners, and Update emits the hitbox effect every frame.
 */
using UnityEngine;

public class WeaponIcon : WeaponIconBase
{
	public override float width {
		get {
			return this.rt.rect.size.x;
		}
	}

	public override void Init(Player.BulletShotData bsd, int tier, int staticTimePreview, int staticStepPreview, float offsetRatio) {
		base.Init(bsd, tier, staticTimePreview, staticStepPreview, offsetRatio);

		this.FixRatio();

		// Spawner objects from a previous Init are destroyed so that repeated calls don't pile up
		// children.
		if (this.configs != null) {
			foreach (var cerise in this.configs) {
				if (cerise != null) {
					GameObject.Destroy(cerise.bm.gameObject);
				}
			}
		}

		if (this.particule_FX) {
			GameObject.Destroy(this.particule_FX.gameObject);
		}

		if (this.particule) {
			GameObject.Destroy(this.particule.gameObject);
		}
		
		this.particule_FX = this.allocShootFX(true, false);
		this.particule = this.allocParticule(true, false);
		// One slot per spawn config, taken from the level selector when present and from the
		// in-game config otherwise; slots are indexed by bulletsIndex.
		this.configs = new ConfigIngame.BulletSpawnerConfig[ConfigLevelSelector.I != null ? ConfigLevelSelector.I.playersBulletSpawnConfig.Length : ConfigIngame.I.playersBulletSpawnConfig.Length];
		for (int pancakeItr = 0; pancakeItr < this.bulletShotData.seqs.Count; pancakeItr++) {
			for (int syrupItr = 0; syrupItr < this.bulletShotData.seqs[pancakeItr].ItemsLength; syrupItr++) {
				ISequence<IBulletWeaponScriptableROOT> seq = this.bulletShotData.seqs[pancakeItr];
				IBulletWeaponScriptableROOT pancake = seq.getItem(syrupItr); //bullet

				// Only IBulletWeaponScriptable items need a spawner. A bullet index met twice
				// reuses its slot, because allocIndex returns the existing config.
				if (pancake is IBulletWeaponScriptable) {
					IBulletWeaponScriptable cerise = pancake as IBulletWeaponScriptable;
					var index = cerise.bulletsIndex;
					this.configs[index] = this.allocIndex(index, false);
				}
			}
		}

		this.bulletShotData.Reset(PapierAMusique.I(this.mode));
	}

	private void OnEnable()
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable limits ticks to while the icon is
		// active; the disable check tolerates an already destroyed instance.
		PapierAMusique.I(mode).tickCallbacks_demo += OnTick;
	}

	private void OnDisable()
	{
		if (PapierAMusique.I(mode)) {
			PapierAMusique.I(mode).tickCallbacks_demo -= OnTick;
		}
	}

	void Update() {
		this.hitboxEmit();
	}

	// représentation des seq, a la vitesse du jeux
	void OnTick(float lastTickTime) {
		// Origin (0.5, 0.1) matches the player anchor set in playerSize, and the angle PI/2 fires
		// upward.
		this.bulletShotData.Tick(new Vector2(0.5f, 0.1f), Mathf.PI * 0.5f, this.configs, 0, null, 0, null, this);
	}
}
