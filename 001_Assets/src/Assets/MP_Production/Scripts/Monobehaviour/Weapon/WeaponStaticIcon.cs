/*
 * Frozen weapon preview. Init builds disabled bullet movers and a static shoot-FX particle, then
 * fast-forwards the weapon sequence over simulated frames so bullets show mid-flight. The width is
 * set from outside through forceWidth instead of the rect.
 */
using UnityEngine;

public class WeaponStaticIcon : WeaponIconBase {
	private float _width = 125;
	public float margin = 20;

	public override float width {
		get {
			return this._width;
		}
	}

	public void forceWidth(float w) {
		// Example: w 145 with margin 20 gives width 125, and the icon is then refit.
		this._width = w - this.margin;
		this.FixRatio();
	}

	/// <summary>
	/// Destroys only the particle objects; the spawner configs are kept.
	/// </summary>
	public void Reset() {
		if (this.particule_FX) {
			GameObject.Destroy(this.particule_FX.gameObject);
		}

		if (this.particule) {
			GameObject.Destroy(this.particule.gameObject);
		}
	}

	public override void Init(Player.BulletShotData bsd, int tier, int staticTimePreview, int staticStepPreview, float offsetRatio) {
		base.Init(bsd, tier, staticTimePreview, staticStepPreview, offsetRatio);
		
		this.FixRatio();
		
		if (this.particule_FX) {
			GameObject.Destroy(this.particule_FX.gameObject);
		}
		this.particule_FX = this.allocShootFX(false, true);

		if (this.particule) {
			GameObject.Destroy(this.particule.gameObject);
		}
		this.particule = this.allocParticule(true, false);


		if (this.configs != null) {
			foreach (var cerise in this.configs) {
				if (cerise != null && cerise.bm != null) {
					GameObject.Destroy(cerise.bm.gameObject);
				}
			}
		}


		this.configs = new ConfigIngame.BulletSpawnerConfig[ConfigLevelSelector.I != null ? ConfigLevelSelector.I.playersBulletSpawnConfig.Length : ConfigIngame.I.playersBulletSpawnConfig.Length];
		for (int pancakeItr = 0; pancakeItr < this.bulletShotData.seqs.Count; pancakeItr++) {
			var seq = this.bulletShotData.seqs[pancakeItr];
			for (int syrupItr = 0; syrupItr < seq.ItemsLength; syrupItr++) {
				var pancake = seq.getItem(syrupItr); //bullet
				var cerise = seq.Length[syrupItr];
				if (pancake is IBulletWeaponScriptable) {
					var pregourmette = pancake as IBulletWeaponScriptable;
					var index = pregourmette.bulletsIndex;
					this.configs[index] = this.allocIndex(index, true);
				}
			}
		}

		// The reset uses bullet mover 0's mode instead of this.mode.
		this.bulletShotData.Reset(PapierAMusique.I(ConfigLevelSelector.I != null ? ConfigLevelSelector.I.playersBulletMover[0].bullets.mode : ConfigIngame.I.playersBulletMover[0].bullets.mode));

		// fastforward
		float updateTime = 1.0f / 24;
		// Ticks are simulated at 24 fps in jumps of step frames: n 48 with step 4 gives 12 ticks
		// of 4/24 s each.
		int n = staticTimePreview;
		int step = staticStepPreview;
		float desynchro = 0;
		float y = 0;
		for (int i = 0; i < n; i += step) {
			this.bulletShotData.Tick(new Vector2(0.5f, 0.1f), Mathf.PI * 0.5f, this.configs, 0, null, 0, null, this);

			// Mouvement
			foreach (var config in this.configs) {
				if (config != null) {
					config.bm.Avance(updateTime * step, 0.05f);

					// desynchro grows at 1/2.35 of simulated time. The explosive tick advances one
					// frame at a time while it leads y by more than a frame: with step 4, the
					// first config adds 0.0709 > 0.0417, so y becomes 0.0417.
					desynchro += updateTime * step / 2.35f;
					this.particule_FX.Update(updateTime);
					if (config.eb != null && desynchro - y > updateTime) {
						y += updateTime;
						config.eb.OnTick(y);
					}
				}
			}
		}
		// A final emit draws the hitbox on the frozen preview.
		this.hitboxEmit();
	}
}
