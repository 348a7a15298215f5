/*
 * Generic enum version of RadioPlayerPref: clicking stores value in the preference, and the button
 * is disabled while the preference's value Equals value. Start can run early from the selected
 * getter, so the initialized flag limits setup to one listener and one subscription.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 1690

public class RadioPlayerPrefEnum<E, Preference,Field> : MonoBehaviour
where Preference:PlayerPreferenceEnum<E>
where Field:ScriptField<Preference>
{
	public E value;
	public Field preference;
	public Button btn;
	public AdvancedButton btn2;
	bool initialized;
	bool selected_;


	void Start ()
	{
		if(initialized)return;
		initialized=true;
		btn = GetComponent<Button>();
		btn2 = GetComponent<AdvancedButton>();
		(btn==null?btn2.onClick : btn.onClick).AddListener (() => {
			Preference p=preference.f;
			p.val = value;
		});
		selected = preference.f.val.Equals(value);
		preference.f.onchange += Changed;
	}

	void Changed (E i)
	{
		selected = i.Equals(value);

	}

	void OnDestroy ()
	{
		if(preference.f!=null)
			preference.f.onchange -= Changed;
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
			Selectable b;
			if(btn==null){
				b=btn2;
			}else{
				b=btn;
			}
			b.interactable = !value;
		}
	}

	void ny ()
	{
		Preference p=preference.f;
		p.val = value;
	}
}
