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

	void Start ()
	{
		if (preference != null)
		SetPreference (preference.f);
	}

	public void SetPreference (PlayerPreference p)
	{
		if (p == null)
			return;
		if (initialized)
			return;
		initialized = true;
		btn = GetComponent<AdvancedButton> ();
		btn.onClick.AddListener (() => {
			p.val = value;
		});
		selected = p.val == value;
		p.onchange += delegate(int i) {
			selected = i == value;
		};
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
