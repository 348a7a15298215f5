/*
 * Two-dimensional int preference with one key per cell from key_(index1, index2). Reads fall back
 * to defaultValue. Each set fires onwillchange, writes, saves the store and then fires onchange.
 */
using System;

[Serializable]
public class PlayerPreferenceArray2DInt : PlayerPreferenceArrayRoot, IPlayerPreferenceArray2DInt
{
	public int defaultValue;
	public event Action<int,int,int> onchange = (index1, index2, val) => {};
	public event Action<int,int,int> onwillchange = (index1, index2, val) => {};
	public int this[int index1, int index2]
	{
		get {return PlayerPreferenceRoot.GetInt(crypt, key_(index1, index2), defaultValue); }
		set { onwillchange(index1, index2, value); PlayerPreferenceRoot.SetInt(crypt, key_(index1, index2), value); PlayerPreferenceRoot.Save(crypt); onchange(index1, index2, value); }
	}
	public override void addOnChange(Action a) {
		onchange += (i, j, k) => a();
	}
}
