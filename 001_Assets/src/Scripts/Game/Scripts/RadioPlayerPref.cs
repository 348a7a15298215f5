/*
 * Makes an AdvancedButton one option of a radio group backed by an integer preference. Clicking
 * stores value, and the button is non-interactable while the preference equals value; changes made
 * elsewhere reach it through onchange.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AdvancedButton))]
public class RadioPlayerPref : MonoBehaviour
{
	public int value;
	public ScriptFieldPlayerPreference preference;
	public AdvancedButton btn;
	bool initialized;
	bool selected_;
	PlayerPreference subscribedPref;

	void Start ()
	{
		if (preference != null)
		SetPreference (preference.f);
	}

	public void SetPreference (PlayerPreference p)
	{
		if (p == null)
			return;
		// The selected getter can force Start early, so this guard prevents a second click
		// listener and a second subscription.
		if (initialized)
			return;
		initialized = true;
		btn = GetComponent<AdvancedButton> ();
		btn.onClick.AddListener (() => {
			p.val = value;
		});
		selected = p.val == value;
		subscribedPref = p;
		p.onchange += OnPrefChange;
	}

	private void OnPrefChange (int i)
	{
		selected = i == value;
	}

	void OnDestroy ()
	{
		if (subscribedPref != null)
			subscribedPref.onchange -= OnPrefChange;
	}

	public bool selected {
		get {
			if(!initialized)
			{
				Start();
			}
			return selected_;
		}
		set {
			selected_ = value;
			btn.interactable = !value;
		}
	}
}
