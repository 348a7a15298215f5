using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

/* Equivalent a PlayerPrefs mais en securisé */
public class SecurePrefs
{
	/// <summary>
	/// Cached cipher key. Empty means not loaded yet, so getKey reads it from PlayerPrefs or
	/// creates it on first use.
	/// </summary>
	private static string _key = string.Empty;
	private static string getKey()
	{
		if (string.IsNullOrEmpty (_key)) {
			_key = PlayerPrefs.GetString ("5ffdsp%*$dv+$",string.Empty);
			if(string.IsNullOrEmpty(_key))
			{
				// A GUID without hyphens is 32 hex characters, so Substring(0, 32) keeps all of
				// them. As UTF-8 that is 32 bytes, a 256-bit Rijndael key.
				_key = System.Guid.NewGuid().ToString().Replace("-", string.Empty).Substring(0, 32);
				// Stored under a plain, unencrypted name so later sessions get the same key. If
				// this entry is lost, a new key is made and every value saved before can no longer
				// be found or read.
				PlayerPrefs.SetString("5ffdsp%*$dv+$",_key);
				PlayerPrefs.Save();
			}
		}
		return _key;
	}
	/// <summary>
	/// Drops the cached key and reads it again from PlayerPrefs, creating a new one if the entry is
	/// gone.
	/// </summary>
	public static void reloadKey ()
	{
		_key = string.Empty;
		getKey();
	}
	
	#region Haskey
    /// <summary>
    /// Returns true if a certain key exists.
    /// </summary>
    public static bool HasKey(string param)
    {
        // Names are encrypted too. Lookups only match because ECB with a fixed key turns the same
        // param into the same ciphertext every time.
        return PlayerPrefs.HasKey(Encrypt(param));
    }
	#endregion
	#region delete
	 /// <summary>
    /// Removes a key and its value.
    /// </summary>
    public static void deleteKey(string param)
    {
        PlayerPrefs.DeleteKey(Encrypt(param));
    }
	#endregion
	#region string
    #region get string
    /// <summary>
    /// Returns the string value for the given param. Returns the empty string if not found. Must be set before reading.
    /// </summary>
    public static string GetString(string param)
    {
        return GetString(param, string.Empty);
    }


    public static string GetString(string param, string defaultValue)
    {
        // A stored value that is empty or equal to defaultValue counts as absent: defaultValue is
        // returned and Decrypt is not called.
        var res = PlayerPrefs.GetString(Encrypt(param), defaultValue);
        if (res != defaultValue && !string.IsNullOrEmpty(res))
            return Decrypt(res);
        return defaultValue;
    }
    #endregion
    #region RAW
    public static string RAWGetString(string param)
    {
        return RAWGetString(param, string.Empty);
    }
    public static string RAWGetString(string param, string defaultValue)
    {
        // Only the name is encrypted here. The stored Base64 ciphertext is returned as it is,
        // without decrypting.
        var res = PlayerPrefs.GetString(Encrypt(param), defaultValue);
        if (res != defaultValue)
            return res;
        return defaultValue;
    }
    #endregion
    #region set
    /// <summary>
    /// Saves the string to disk.
    /// </summary>
    public static void SetString(string param, string text)
    {
        PlayerPrefs.SetString(Encrypt(param), Encrypt(text));
        PlayerPrefs.Save();
    }
    #endregion
	#endregion
	#region int
    #region get int
    /// <summary>
    /// Returns the int value for the given param. Zero if not found. Must be set before reading.
    /// </summary>
    public static int GetInt(string param)
    {
        return GetInt(param, 0);
    }


    public static int GetInt(string param, int defaultValue)
    {
        // The default is passed as text so an absent key comes back equal to
        // defaultValue.ToString() and skips Decrypt. int.Parse throws if the decrypted text is not
        // an integer.
        var res = PlayerPrefs.GetString(Encrypt(param), defaultValue.ToString());

        if (res != defaultValue.ToString() && !string.IsNullOrEmpty(res))
            return int.Parse(Decrypt(res));
        return defaultValue;
    }
    #endregion
    #region set
    /// <summary>
    /// saves the int to disk.
    /// </summary>
    public static void SetInt(string param, int num)
    {
        PlayerPrefs.SetString(Encrypt(param), Encrypt(num.ToString()));
        PlayerPrefs.Save();
    }
    #endregion
	#endregion

	#region crypt/decrypt
	/// <summary>
    /// Encrypt the specified toEncrypt. Key is an alphanumeric password.
    /// </summary>
    public static string Encrypt(string toEncrypt)
    {
        // Rijndael accepts only 16, 24 or 32 key bytes. The generated key gives 32.
        byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(getKey());
        byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);

        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateEncryptor();
        // PKCS7 pads to the 16-byte block, e.g. a 5-byte input gives 16 bytes, which is 24 Base64
        // characters.
        byte[] resultArray= cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }
    /// <summary>
    /// Decrypts the specified toDecrypt. key is an alphanumeric password.
    /// </summary>
    public static string Decrypt(string toDecrypt)
    {
        // Null or empty input is returned unchanged. Any other input must be Base64 made with the
        // current key, or FromBase64String or the padding check can throw.
        if (string.IsNullOrEmpty(toDecrypt))
            return toDecrypt;
        byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(getKey());
        byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);

        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return System.Text.Encoding.UTF8.GetString(resultArray);
    }
	#endregion
}
