/*
 * Three-dimensional int preference with one key per cell. A missing cell reads as defaultValue.
 * Every set is saved at once, with onwillchange fired before and onchange after.
 */
using System;

[Serializable]
public class PlayerPreferenceArray3DInt : PlayerPreferenceArrayRoot, IPlayerPreferenceArray3DInt
{
	public int defaultValue;
	public event Action<int,int,int,int> onchange = (index1, index2, index3, val) => {};
	public event Action<int,int,int,int> onwillchange = (index1, index2, index3, val) => {};
	public int this[int index1, int index2, int index3]
	{
		get {return PlayerPreferenceRoot.GetInt(crypt, key_(index1, index2, index3), defaultValue); }
		set { onwillchange(index1, index2, index3, value); PlayerPreferenceRoot.SetInt(crypt, key_(index1, index2, index3), value); PlayerPreferenceRoot.Save(crypt); onchange(index1, index2, index3, value); }
	}
	/// <summary>
	/// Lets listeners that don't need the cell coordinates subscribe to changes.
	/// </summary>
	public override void addOnChange(Action a) {
		onchange += (i, j, k, l) => a();
	}
}
