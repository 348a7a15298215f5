/*
 * Float array preference with one key per index, saved on each set between onwillchange and
 * onchange.
 */
using System;

[Serializable]
public class PlayerPreferenceArrayFloat : PlayerPreferenceArrayRoot
{
	/// <summary>
	/// The default is an int, converted to float when passed to GetFloat.
	/// </summary>
	public int defaultValue;
	public event Action<int,float> onchange = (index, val) => {};
	public event Action<int,float> onwillchange = (index1, val) => {};
	public float this[int index]
	{
		get {return PlayerPreferenceRoot.GetFloat(crypt, key_(index), defaultValue); }
		set { onwillchange(index, value); PlayerPreferenceRoot.SetFloat(crypt, key_(index), value); PlayerPreferenceRoot.Save(crypt); onchange(index, value); }
	}
	public override void addOnChange(Action a) {
		onchange += (i, j) => a();
	}
}
