/*
 * Shared base for weapon previews. Init keeps the model shot data and builds a fresh
 * BulletShotData holding the model's seqs. allocIndex builds a child GameObject per bullet index
 * that mirrors the in-game bullet mover's components and settings. FixRatio gives the icon the
 * in-game aspect ratio and sizes the player marker, and it runs again every LateUpdate. Subclasses
 * allocate the particle objects before calling allocIndex, since explosive bullets take
 * this.particule.
 */
using System;
using UnityEngine;

public abstract class WeaponIconBase : WeaponIconHitbox, FXShooter
{
	public int tierIndex;
	/// <summary>
	/// Fraction of the icon height used as its vertical offset in FixRatio.
	/// </summary>
	protected float _offsetRatio;
	private Player.BulletShotData _bsd_model;
	protected Player.BulletShotData bulletShotData;
	protected ConfigIngame.BulletSpawnerConfig[] configs;

	public EmitShootFX _shootFX;

	public override Color hitBoxColor {
		get {
			// Needs Init to have run, since it reads the preview copy of the shot data.
			return this.bulletShotData.FindColor(0);
		}
	}

	public abstract float width {
		get;
	}

	public void FixRatio() {
		float width = this.width;
		// Example: width 300 with aspect 0.5625 gives height 533.3; offsetRatio 0.1 then gives
		// offsetY 53.3. A sizeDelta x of 0 leaves the width to the anchors.
		float height = width / GameLib.I.IngameAspectRatio;
		float offsetY = height * this._offsetRatio;
		
		this.rt.sizeDelta = new Vector2(0, height);
		this.rt.anchoredPosition = new Vector2(this.rt.anchoredPosition.x, offsetY);
		
		this.playerSize(width);
	}
	
	public virtual void Init(Player.BulletShotData bsd, int tier, int staticTimePreview, int staticStepPreview, float offsetRatio)
	{
		this._offsetRatio = offsetRatio;
		this._bsd_model = bsd;
		this.tierIndex = tier;
		// The model itself stays in _bsd_model, and Reset and Tick act on this new instance.
		this.bulletShotData = new Player.BulletShotData();
		this.bulletShotData.seqs = bsd.seqs;
	}
	
	void LateUpdate() {
		// Refitting each frame follows any layout change of the icon.
		this.FixRatio();
	}

	public Player.BulletShotData bsd_model {
		get { return this._bsd_model; }
	}

	public bool CanShoot {
		get {
			return true;
		}
	}

	public EmitShootFX shootFX {
		get {
			return this._shootFX;
		}
	}
	
	public Vector2 rect {
		get {
			Vector2 player_size = this.player.sizeDelta;
			float width = this.width;
			// Screen height is derived from width by the screen aspect. Width 200 on 1920x1080
			// gives (200, 112.5); a 30x30 player then gives about (0.15, 0.267).
			Vector2 screen_size = new Vector2(width, width / Screen.width * Screen.height);
			Vector2 r = new Vector2(player_size.x / screen_size.x, player_size.y / screen_size.y);
			return r;
		}
	}

	private bool Contains<T>(int index) {
		// Checks whether the in-game bullet mover at this index carries component T.
		var go = ConfigLevelSelector.I != null ? ConfigLevelSelector.I.playersBulletMover[index].gameObject : ConfigIngame.I.playersBulletMover[index].gameObject;
		return go.GetComponent<T>() != null;
	}

	protected ConfigIngame.BulletSpawnerConfig allocIndex(int index, bool static_) {
		// An index already filled is returned as is, so each index is built once per configs
		// array.
		if (this.configs[index] != null) {
			return this.configs[index];
		}

		// The child stretches over the whole icon and takes its layer, so the same camera renders
		// it.
		var go = new GameObject("bullets_" + index, new Type[] { typeof(RectTransform) });
		go.transform.SetParent(this.transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;

		var rt0 = go.GetComponent<RectTransform>();
		rt0.anchorMin = Vector2.zero;
		rt0.anchorMax = Vector2.one;
		rt0.offsetMax = rt0.offsetMin = Vector2.zero;

		go.layer = this.gameObject.layer;

		var bullets = go.AddComponent<Bullets>();
		var bulletmover = go.AddComponent<BulletMoverDirection>();

		AngleCorrecteur angleCorrecteur = null;
		explosivesBullet explosivesBullet = null;
		BulletMoverEvent bulletMoverEvent = null;

		if (this.Contains<AngleCorrecteur>(index)) {
			angleCorrecteur = go.AddComponent<AngleCorrecteur>();
		}

		if (this.Contains<explosivesBullet>(index)) {
			explosivesBullet = go.AddComponent<explosivesBullet>();
		}

		if (this.Contains<BulletMoverEvent>(index)) {
			bulletMoverEvent = go.AddComponent<BulletMoverEvent>();
			// The event component is appended to the mover's info list, keeping any existing
			// entries.
			var array = new BulletMoverInfo[bulletmover.bulletmoversinfos == null ? 1 : bulletmover.bulletmoversinfos.Length + 1];
			if (bulletmover.bulletmoversinfos != null) {
				for (int i = 0; i < bulletmover.bulletmoversinfos.Length; i++) {
					array[i] = bulletmover.bulletmoversinfos[i];
				}
			}
			array[array.Length - 1] = bulletMoverEvent;
			bulletmover.bulletmoversinfos = array;
		}

		// Static previews keep the mover disabled, so bullets move only through explicit Avance
		// calls.
		bulletmover.enabled = !static_;
		
		// Mode, shader and kind are copied from the in-game mover at the same index.
		bullets.mode = ConfigLevelSelector.I != null ? ConfigLevelSelector.I.playersBulletMover[index].bullets.mode : ConfigIngame.I.playersBulletMover[index].bullets.mode;
		bullets.shader = ConfigLevelSelector.I != null ? ConfigLevelSelector.I.playersBulletMover[index].bullets.shader : ConfigIngame.I.playersBulletMover[index].bullets.shader;
		bullets.kind = ConfigLevelSelector.I != null ? ConfigLevelSelector.I.playersBulletMover[index].bullets.kind : ConfigIngame.I.playersBulletMover[index].bullets.kind;
		bullets.global_rescale_sizes = 1.0f;
		bullets.rewidth = GameLib.I.IngameRewidth;
		bullets.lockedRewidth = true;


		if (angleCorrecteur != null) {
			angleCorrecteur.bm = bulletmover;
		}

		if (bulletMoverEvent != null) {
			bulletMoverEvent.b = bullets;
			bulletMoverEvent.Init();
		}

		if (explosivesBullet != null) {
			explosivesBullet.bme = bulletMoverEvent;
			explosivesBullet.bm = bulletmover;
			explosivesBullet.player = true;
			explosivesBullet.preview = true;
			explosivesBullet.isStatic = static_;
			// This icon's particule is passed on, so it must be allocated before allocIndex runs.
			explosivesBullet.particule = this.particule;
			explosivesBullet.Init();
		}
		
		bulletmover.bullets = bullets;

		// Pour ne pas initialiser l'usine à gaz.
		bulletmover.use_quadtree = false;
		bulletmover.demo = true;
		// AddComponent already ran Awake, so it is called again once bullets and these flags are
		// set.
		bulletmover.Awake();

		return new ConfigIngame.BulletSpawnerConfig {
			bm = bulletmover,
			eb = explosivesBullet
		};
	}

	/// <summary>
	/// Explicit interface member that exposes the protected-set property through FXShooter.
	/// </summary>
	Particule FXShooter.particule_FX {
		get {
			return this.particule_FX;
		}
	}
}
