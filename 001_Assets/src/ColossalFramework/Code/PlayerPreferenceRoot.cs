/*
 * Static storage helpers behind every preference type. Each call goes to SecurePrefs when crypt is
 * set and to Unity's PlayerPrefs otherwise. Floats in the crypt store are kept as strings, and
 * bools are stored as ints.
 */
using System;
using System.Globalization;
using UnityEngine;

#region PlayerPreferenceRoot
[System.Serializable]
public abstract class PlayerPreferenceRoot
{
	public string key;
	public bool crypt;//stored through SecurePrefs instead of PlayerPrefs

	[NonSerialized]
	protected bool initialized;

	public abstract void addOnChange(Action a);

	public static int GetInt(bool crypt, string key, int defaultValue)
	{
		if(crypt)
			return SecurePrefs.GetInt(key, defaultValue);
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(bool crypt, string key, int value)
	{
		if(crypt)
			SecurePrefs.SetInt(key, value);
		else
			PlayerPrefs.SetInt(key, value);
	}

	public static float GetFloat(bool crypt, string key, float defaultValue)
	{
		if(crypt)
		{
			float f;
			string s = SecurePrefs.GetString(key, string.Empty);
			// Crypt floats are stored as round-trip ("R") strings in invariant culture, so values
			// survive exactly whatever the device locale. A missing or unparsable string returns
			// the default.
			return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : defaultValue;
		}
		return PlayerPrefs.GetFloat(key, defaultValue);
	}

	public static void SetFloat(bool crypt, string key, float value)
	{
		if(crypt)
			SecurePrefs.SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
		else
			PlayerPrefs.SetFloat(key, value);
	}

	public static string GetString(bool crypt, string key, string defaultValue)
	{
		if(crypt)
			return SecurePrefs.GetString(key, defaultValue);
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(bool crypt, string key, string value)
	{
		if(crypt)
			SecurePrefs.SetString(key, value);
		else
			PlayerPrefs.SetString(key, value);
	}

	public static bool GetBool(bool crypt, string key, bool defaultValue)
	{
		// Only the stored value 1 reads as true; any other int reads as false.
		return GetInt(crypt, key, defaultValue ? 1 : 0) == 1;
	}

	public static bool HasKey(bool crypt, string key)
	{
		if(crypt)
			return SecurePrefs.HasKey(key);
		return PlayerPrefs.HasKey(key);
	}

	public static void Save(bool crypt)
	{
		PlayerPrefs.Save();
	}
}
#endregion
