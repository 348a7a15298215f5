/*
 * Int array preference with one key per index. Reads fall back to defaultValue, and each set saves
 * immediately, with onwillchange fired before the write and onchange after it.
 */
using System;

[Serializable]
public class PlayerPreferenceArrayInt : PlayerPreferenceArrayRoot, IPlayerPreferenceArrayInt
{
	public int defaultValue;
	public event Action<int,int> onchange = (index, val) => {};
	public event Action<int,int> onwillchange = (index1, val) => {};
	public int this[int index]
	{
		get {return PlayerPreferenceRoot.GetInt(crypt, key_(index), defaultValue); }
		set { onwillchange(index, value); PlayerPreferenceRoot.SetInt(crypt, key_(index), value); PlayerPreferenceRoot.Save(crypt); onchange(index, value); }
	}
	public override void addOnChange(Action a) {
		onchange += (i, j) => a();
	}
}
