/*
 * One-dimensional bool preference stored as 1 or 0 per index and saved on every set. Unlike the
 * multi-dimensional variants, it has no onwillchange event.
 */
using System;

[Serializable]
public class PlayerPreferenceArrayBool : PlayerPreferenceArrayRoot, IPlayerPreferenceArrayBool
{
	public bool defaultValue;
	public event Action<int,bool> onchange = (index, val) => {};
	public bool this[int index]
	{
		get {return PlayerPreferenceRoot.GetInt(crypt, key_(index), defaultValue ? 1 : 0) == 1; }
		set { PlayerPreferenceRoot.SetInt(crypt, key_(index), value ? 1 : 0); PlayerPreferenceRoot.Save(crypt); onchange(index, value); }
	}
	public override void addOnChange(Action a) {
		onchange += (i, j) => a();
	}
}
