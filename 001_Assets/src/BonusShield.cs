/*
 * Shows a two-part shield around the current player. OnEnable calls Init, which marks it active
 * and protecting, starts its animation and plays a sound. OnBreak ends active but keeps
 * protecting, and hands Stop to the animation as a callback. Stop then clears protecting and hides
 * the visuals.
 */
using UnityEngine;

public class BonusShield : MonoBehaviour {

	[SerializeField]
	[Header("Linking")]
	private RectTransform _back;
	[SerializeField]
	private RectTransform _front;
	[SerializeField]
	private AnimParts _anims;

	private bool _protecting;
	private bool _active;

	[Header("Infos")]
	[SerializeField]
	private int _invulnerabilityFrames = 5;
	[SerializeField]
	private Color _activeColor = Color.white;
	[SerializeField]
	private Color _disableColor = Color.white;

	public bool protecting { get { return _protecting; } }
	public bool active { get { return _active; } }

	void OnEnable() {
		Init();
	}

	public void Init() {
		_active = true;
		_protecting = true;
		_anims.gameObject.SetActive(true);
		_anims.SetActiveTarget(true);
		_anims.SetColor(_activeColor, 1);
		OnPlayerSwitch();
		_anims.StartAnim(null, 1f, 1.0f);
		SoundLibrary.instance.PlayInGameSound("ShieldActivated");
	}

	/// <summary>
	/// protecting stays true here and is cleared only when Stop runs as the animation's callback.
	/// </summary>
	public void OnBreak() {
		_active = false;
		_anims.Stop(Stop);
		_anims.SetColor(_disableColor, 1);
		SoundLibrary.instance.PlayInGameSound("ShieldDestroyed");
	}

	public void Stop() {
		_active = false;
		_protecting = false;
		_anims.SetActiveTarget(false);
		_anims.gameObject.SetActive(false);
	}

	/// <summary>
	/// Moves both halves under the current player: back as first sibling so it draws behind, front
	/// as last so it draws on top.
	/// </summary>
	public void OnPlayerSwitch() {
		if (active) {
            _back.SetParent(Player.Current.transform, false);
			_back.SetAsFirstSibling();
            _front.SetParent(Player.Current.transform, false);
			_front.SetAsLastSibling();
		}
	}
}
