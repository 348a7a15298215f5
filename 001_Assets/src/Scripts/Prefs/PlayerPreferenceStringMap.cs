/*
 * Preferences keyed by arbitrary strings instead of integers. key_ builds key[index], so key "lvl"
 * and index "a" give "lvl[a]". The generic map stores every value as a string and converts it with
 * the subclass's ser and unSer. Set fires onwillchange, writes, saves and fires onchange. Get
 * parses the stored string, or defaultValue when the key is missing.
 */
using System;

public abstract class PlayerPreferenceStringMapRoot : PlayerPreferenceRoot
{
	protected string key_(string index) {
		return key + "[" + index + "]";
	}
}

[Serializable]
public abstract class PlayerPreferenceStringMap<T> : PlayerPreferenceStringMapRoot
{
	/// <summary>
	/// It is a string because it goes straight to GetString and is then parsed by unSer.
	/// </summary>
	public string defaultValue;
	public event Action<string,T> onchange = (index, val) => {};
	public event Action<string,T> onwillchange = (index, val) => {};
	public T Get(string index) {
		return unSer(PlayerPreferenceRoot.GetString(crypt, key_(index), defaultValue));
	}
	public void Set(string index, T val) { 
		onwillchange(index, val);
		PlayerPreferenceRoot.SetString(crypt, key_(index), ser(val)); 
		PlayerPreferenceRoot.Save(crypt);
		onchange(index, val);
	}

	public abstract string ser(T t);
	public abstract T unSer(string s);

	public override void addOnChange(Action a) {
		onchange += (i, j) => a();
	}
}

[Serializable]
public class PlayerPreferenceStringMapOfInt : PlayerPreferenceStringMap<int>
{
	public override string ser(int t) {
		return ""+t;
	}
	public override int unSer(string s) {
		// Throws if the stored text or defaultValue is not an integer.
		return int.Parse(s);
	}
	public int this[string index]
	{
		get { return Get(index); }
		set { Set(index, value); }
	}
}

[Serializable]
public class PlayerPreferenceStringMapOfBool : PlayerPreferenceStringMap<bool>
{
	public override string ser(bool t) {
		// True is stored as "t" and false as an empty string, so any non-empty stored string reads
		// as true.
		return t ? "t" : "";
	}
	public override bool unSer(string s) {
		return s != "";
	}
	public bool this[string index]
	{
		get { return Get(index); }
		set { Set(index, value); }
	}
}

[Serializable]
public class PlayerPreferenceStringMapOfString : PlayerPreferenceStringMap<string>
{
	public override string ser(string t) {
		return t;
	}
	public override string unSer(string s) {
		return s;
	}
	public string this[string index]
	{
		get { return Get(index); }
		set { Set(index, value); }
	}
}

[Serializable]
public class PlayerPreferenceStringMapOfDateTime : PlayerPreferenceStringMap<DateTime>
{
	public override string ser(DateTime t) {
		return t.ToBinary().ToString();
	}
	public override DateTime unSer(string s) {
		try {
			return DateTime.FromBinary(long.Parse(s));
		} catch (FormatException) {
			return DateTime.Now;
		}
	}
	public DateTime this[string index]
	{
		get { return Get(index); }
		set { Set(index, value); }
	}
}
