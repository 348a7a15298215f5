/*
 * Base UI component for weapon previews. It caches the RectTransform, sizes and anchors the player
 * marker, emits the hitbox effect, and creates the two Particule children. The shoot-FX particle
 * sits under the player as first sibling, so it draws behind it; the other sits under the icon as
 * last sibling, so it draws on top.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class WeaponIconHitbox : MonoBehaviour
{
	public PapierAMusique.Mode mode = PapierAMusique.Mode.Normal;
	private RectTransform rt_;
	public RectTransform player;
	public RectTransform card;
	public Particule particule;
	public EmitShootFX hitboxFX;
	
	public Particule particule_FX { get; protected set; }
	public abstract Color hitBoxColor { get; }
	
	public RectTransform rt {
		get {
			// Unity's null test also fetches the component again after it was destroyed.
			if(!this.rt_) {
				this.rt_ = this.GetComponent<RectTransform>();
			}
			return this.rt_;
		}
	}

	protected void hitboxEmit() {
		// Emitted at the centre of the particule_FX area with size 7.5; particule_FX must have
		// been allocated by Init first.
		this.hitboxFX.Emit(this.particule_FX, new Vector2(0.5f, 0.5f), 7.5f, this.hitBoxColor, 1);
	}

	protected float playerSize(float width) {
		// Example: width 300 on 1920x1080 gives 300*1080/1920 = 168.75, then *150/1024 ≈ 24.7.
		var width_UvUnit = width * Screen.height / Screen.width * 150 / 1024;
		this.player.anchorMax = this.player.anchorMin = new Vector2(0.5f, 0.1f);
		this.player.pivot = new Vector2(0.5f, 0.5f);
		// The offsets make a square of that width, centred on x and standing on the anchor at
		// (0.5, 0.1).
		this.player.offsetMin = new Vector2(-width_UvUnit / 2, 0);
		this.player.offsetMax = new Vector2(width_UvUnit / 2, width_UvUnit);
		return width_UvUnit;
	}

	protected Particule allocShootFX(bool realTime, bool static_) {
		var go = new GameObject("Particle", new System.Type[] { typeof(RectTransform) });
		go.transform.SetParent(this.player.transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.transform.SetSiblingIndex(0);

		var rt0 = go.GetComponent<RectTransform>();
		rt0.anchorMin = Vector2.zero;
		rt0.anchorMax = Vector2.one;
		rt0.offsetMax = rt0.offsetMin = Vector2.zero;

		go.layer = this.gameObject.layer;
		var particule = go.AddComponent<Particule>();
		
		particule.mode = this.mode;
		particule.shaderUI = ConfigLevelSelector.I != null ? ConfigLevelSelector.I.playersBulletMover[0].bullets.shader : ConfigIngame.I.playersBulletMover[0].bullets.shader;
		// realTime sets global_time, and static_ leaves the component disabled.
		particule.global_time = realTime;
		particule.enabled = !static_;
		return particule;
	}

	public Particule allocParticule(bool realTime, bool static_) {
		var go = new GameObject("Particle", new System.Type[] { typeof(RectTransform) });
		go.transform.SetParent(this.transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.transform.SetAsLastSibling();
			
		var rt = go.GetComponent<RectTransform>();
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.offsetMax = rt.offsetMin = Vector2.zero;

		go.layer = this.gameObject.layer;
		var particule = go.AddComponent<Particule>();

		particule.mode = this.mode;
		// Its shader comes from the particle config, while allocShootFX takes its shader from
		// bullet mover 0.
		particule.shaderUI = ConfigLevelSelector.I != null ? ConfigLevelSelector.I.particule.shaderUI : ConfigIngame.I.particules.shaderUI;
		particule.global_time = realTime;
		particule.enabled = !static_;
		return particule;
	}
}
