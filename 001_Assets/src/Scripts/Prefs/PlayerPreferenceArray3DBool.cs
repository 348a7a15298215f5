/*
 * Three-dimensional bool preference. The setter stores 1 or 0 under key_(index1, index2, index3)
 * and saves, with onwillchange before and onchange after.
 */
using System;

[Serializable]
public class PlayerPreferenceArray3DBool : PlayerPreferenceArrayRoot, IPlayerPreferenceArray3DBool
{
	public bool defaultValue;
	public event Action<int,int,int,bool> onchange = (index1, index2, index3, val) => {};
	public event Action<int,int,int,bool> onwillchange = (index1, index2, index3, val) => {};
	public bool this[int index1, int index2, int index3]
	{
		// Reads through the inherited GetBool, unlike the 2D bool variant, which compares GetInt
		// to 1.
		get {return GetBool(crypt, key_(index1, index2, index3), defaultValue); }
		set { onwillchange(index1, index2, index3, value); PlayerPreferenceRoot.SetInt(crypt, key_(index1, index2, index3), value ? 1 : 0); PlayerPreferenceRoot.Save(crypt); onchange(index1, index2, index3, value); }
	}
	public override void addOnChange(Action a) {
		onchange += (i, j, k, l) => a();
	}
}
