/*
 * An int preference with a lazily loaded cache. The first read loads it from PlayerPrefs or
 * SecurePrefs, and each change writes it, saves, and raises onchange for the observers.
 */
using System;
using UnityEngine;

#region PlayerPreference
[System.Serializable]
public class PlayerPreference : PlayerPreferenceRoot, IObservable<int>
{
	public int defaultValue;

	//OnChange Event
	public event Action<int> onchange = delegate(int i) {};

	private int val_;

	public int Get()
	{
		return val;
	}

	public void addObserver(Action<int> a)
	{
		onchange += a;
	}

	public void removeObserver(Action<int> act)
	{
		onchange -= act;
	}

	/// <summary>
	/// The lambda wrapper cannot be passed to removeObserver, so a callback added this way stays
	/// subscribed.
	/// </summary>
	public override void addOnChange(Action a) { onchange += delegate(int i) { a(); }; }

	public int val
	{
		get
		{
			// Storage is read only once; later changes made directly in storage are not seen.
			if(!initialized)
			{
				val_ = PlayerPreferenceRoot.GetInt(crypt,key,defaultValue);
				initialized = true;
			}

			return val_;
		}

		set
		{
			// Setting the same value again writes nothing and fires no event. A set made before
			// any read always writes.
			if(initialized && val_==value)
			{
				return;
			}

			val_ = value;
			initialized = true;

			PlayerPreferenceRoot.SetInt(crypt,key,val_);
			PlayerPreferenceRoot.Save(crypt);

			onchange(val_);
		}
	}
}
#endregion
