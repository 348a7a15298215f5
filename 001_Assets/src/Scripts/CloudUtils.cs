/*
 * Packs a dictionary of DataFiller values into one byte array, optionally gzip-compressed, and
 * parses such an array back into offsets and lengths for each key. Each entry is a 4-byte key
 * length, one byte per key char, a 4-byte value length, then the bytes written by fill. SetData
 * does not decode values; it passes the buffer and offset tables to a sync callback. Integers use
 * BitConverter in machine byte order.
 */
using Ionic.Zlib;
using System;
using System.Collections.Generic;
public static class CloudUtils
{
	public interface DataFiller
	{
		int length();
		void fill(byte[] datas, int index);
	}
	/// <summary>
	/// Matches FillPpt: a 4-byte val followed by an 8-byte spent.
	/// </summary>
	public const int TransactionLength = 12;
	/// <summary>
	/// Writes the 4 bytes of val and returns the index just past them.
	/// </summary>
	public static int FillInt (int val, byte[] data, int index)
	{
		byte[] bytes = BitConverter.GetBytes(val);
		foreach(byte b in bytes)
			data[index++] = b;
		return index;
	}
	public static int FillLong (long val, byte[] data, int index)
	{
		byte[] bytes = BitConverter.GetBytes(val);
		foreach(byte b in bytes)
			data[index++] = b;
		return index;
	}
	public static int FillPpt (PlayerPreferenceTransaction ppt, byte[] data, int index)
	{
		index = FillInt (ppt.val, data, index);
		return FillLong (ppt.spent, data, index);
	}
	public static int GetTransactionVal(byte [] b, int index)
	{
		return BitConverter.ToInt32(b, index);
	}
	public static long GetTransactionSpent(byte [] b, int index)
	{
		// Skips the 4-byte val that FillPpt writes first.
		return BitConverter.ToInt64(b, index+4);
	}
	public static byte [] zip(bool zipCompression, byte [] datas)
	{
		if (!zipCompression) return datas;
		byte [] retVal =  GZipStream.CompressBuffer(datas);
		UnityEngine.Debug.Log("datas size : " + datas.Length + " CompressBuffer : " + retVal.Length);
		return retVal;
	}
	public static byte [] unzip(bool zipCompression, byte [] datas)
	{
		if (!zipCompression) return datas;
		byte [] retVal =  GZipStream.UncompressBuffer(datas);
		UnityEngine.Debug.Log("datas size : " + datas.Length + " UncompressBuffer : " + retVal.Length);
		return retVal;
	}
	public static int dataLength<T>(Dictionary<string, T> datas) where T : DataFiller
	{
		int len = 0;
		foreach(var f in datas)
			len += f.Value.length() + 4 + 4 + f.Key.Length;
		return len;
	}
	public static byte[] GetData<T>(bool zipCompression, bool debug, Dictionary<string, T> datas) where T : DataFiller
	{
		int len = dataLength<T>(datas);
		byte[] data = new byte[len];
		int index = 0;
		// serialisation
		foreach(var f in datas)
		{
			index = CloudUtils.FillInt (f.Key.Length, data, index);
			for(int i=0; i<f.Key.Length; i++)
				data[index++] = (byte)(f.Key[i]);
			int flen = f.Value.length();
			index = CloudUtils.FillInt (flen, data, index);
			// fill must write exactly length() bytes, because the index advances by flen whatever
			// it writes.
			f.Value.fill(data, index);
			index += flen;
		}
		if (debug)
			UnityEngine.Debug.Log("serialisation : len=" + len + " index=" + index);
		return zip(zipCompression, data);
	}        
	public static void SetData(bool zipCompression, byte [] value, bool debug, Action<byte [], Dictionary<string, int>, Dictionary<string, int>> sync)
	{
		byte [] data = unzip(zipCompression, value);
		if (debug)
			UnityEngine.Debug.Log("deserialisation : len = " + data.Length);
		Dictionary<string, int> indexPerKey = new Dictionary<string, int>();
		Dictionary<string, int> lenPerKey = new Dictionary<string, int>();
		int index = 0;
		while(index < data.Length)
		{
			int len = BitConverter.ToInt32(data, index);
			if (debug)
				UnityEngine.Debug.Log("len=" + len);
			// A zero key length ends parsing, so an empty key also stops the scan.
			if (len == 0)
				break;
			index += 4;
			char [] cKey = new char[len];
			for(int i=0; i<len; i++)
				cKey[i] = (char)(data[i+index]);
			string key = new string(cKey, 0, len);
			index += len;
			len = BitConverter.ToInt32(data, index);
			if (debug)
				UnityEngine.Debug.Log("key = " + key + " len=" + len);
			index += 4;
			// Records where each value starts; a repeated key makes Add throw.
			indexPerKey.Add(key, index);
			lenPerKey.Add(key, len);
			index += len;
		}
		sync (data, indexPerKey, lenPerKey);
	}
}
