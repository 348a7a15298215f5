/*
 * Two-dimensional bool preference stored as 1 or 0 under a per-cell key. Each set fires
 * onwillchange, saves at once and then fires onchange.
 */
using System;

[Serializable]
public class PlayerPreferenceArray2DBool : PlayerPreferenceArrayRoot, IPlayerPreferenceArray2DBool
{
	public bool defaultValue;
	public event Action<int,int,bool> onchange = (index1, index2, val) => {};
	public event Action<int,int,bool> onwillchange = (index1, index2, val) => {};
	public bool this[int index1, int index2]
	{
		// Any stored value other than 1 reads as false.
		get {return PlayerPreferenceRoot.GetInt(crypt, key_(index1, index2), defaultValue ? 1 : 0) == 1; }
		set { onwillchange(index1, index2, value); PlayerPreferenceRoot.SetInt(crypt, key_(index1, index2), value ? 1 : 0); PlayerPreferenceRoot.Save(crypt); onchange(index1, index2, value); }
	}
	public override void addOnChange(Action a) {
		onchange += (i, j, k) => a();
	}
}
