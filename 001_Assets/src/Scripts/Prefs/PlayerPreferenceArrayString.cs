/*
 * String array preference with one key per index. Every set writes, saves the store and then
 * raises onchange with the index and the new value.
 */
using System;

[Serializable]
public class PlayerPreferenceArrayString : PlayerPreferenceArrayRoot
{
	public string defaultValue;
	public event Action<int,string> onchange = (index, val) => {};
	public string this[int index]
	{
		get {return PlayerPreferenceRoot.GetString(crypt, key_(index), defaultValue); }
		set { PlayerPreferenceRoot.SetString(crypt, key_(index), value); PlayerPreferenceRoot.Save(crypt); onchange(index, value); }
	}
	public override void addOnChange(Action a) {
		onchange += (i, j) => a();
	}
}
