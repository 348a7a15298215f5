/*
 * Two-dimensional bool preference that keeps written cells in one binary file instead of one
 * preference key per cell. Cells not in the file fall back to the per-key store. The file is
 * loaded lazily into cached on first access. The setter updates cached, calls Save and fires
 * onchange. WriteFile writes the whole cache when _dirty is set and unsubscribes itself from
 * PluginScript.Instance.onLateUpdate.
 */
using System;
using System.Collections.Generic;
using System.IO;

[Serializable]
public class PlayerPreferenceArray2DBoolPackaged : PlayerPreferenceArrayPackedRoot, IPlayerPreferenceArray2DBool
{
	public bool defaultValue;
	public event Action<int,int,bool> onchange = (index1, index2, val) => {};

	Dictionary<Tuple2i, bool> cached = null;
	Dictionary<Tuple2i, bool> cached_frompref = null;

	/// <summary>
	/// Layout: a leading byte 0, then 9-byte records of int index1, int index2 and one bool byte.
	/// For example, 19 bytes hold two records, at offsets 1 and 10. A missing file, or a first byte
	/// other than 0, yields an empty map.
	/// </summary>
	Dictionary<Tuple2i, bool> ReadFile()
	{
		var data = File.Exists(filename)
			? File.ReadAllBytes(filename) 
			: null;
		if (data != null && data[0] == 0) {
			var r = new Dictionary<Tuple2i, bool>(ComparerTuple2i.instance);
			for (int i = 1; i < data.Length; i += 4*2+1) {
				var ind1 = BitConverter.ToInt32(data, i+4*0);
				var ind2 = BitConverter.ToInt32(data, i+4*1);
				var ind = new Tuple2i(ind1, ind2);
				var val = BitConverter.ToBoolean(data, i+4*2);
				r[ind] = val;
			}
			return r;
		} else {
			return new Dictionary<Tuple2i, bool>(ComparerTuple2i.instance);
		}
	}

	protected override void WriteFile() {
		// Clearing _dirty and unhooking makes later calls return early until the cache is marked
		// dirty again.
		if (!_dirty) { return; }

		PluginScript.Instance.onLateUpdate -= WriteFile;
		_dirty = false;
		var data = new List<byte>();
		data.Add(0);
		foreach (var x in cached) {
			data.AddRange(BitConverter.GetBytes(x.Key.f1));
			data.AddRange(BitConverter.GetBytes(x.Key.f2));
			data.AddRange(BitConverter.GetBytes(x.Value));
		}
		File.WriteAllBytes(filename, data.ToArray());
	}

	bool get(int index1, int index2)
	{
		return get(new Tuple2i(index1, index2));
	}
	/// <summary>
	/// Looks in the file cache first, then in values already read from the per-key store. Otherwise
	/// it calls GetBool with defaultValue and memoizes the result in cached_frompref.
	/// </summary>
	bool get(Tuple2i index)
	{
		if (cached == null) { cached = ReadFile(); }
		if (cached_frompref == null) { cached_frompref = new Dictionary<Tuple2i, bool>(ComparerTuple2i.instance); }
		if (cached.ContainsKey(index)) { return cached[index]; }
		if (cached_frompref.ContainsKey(index)) { return cached_frompref[index]; }
		var r = GetBool(crypt, key_(index.f1, index.f2), defaultValue);
		cached_frompref.Add(index, r);
		return r;
	}

	public bool this[int index1, int index2]
	{
		get {return get(index1, index2);}
		set {
			var index = new Tuple2i(index1, index2);
			// Only the file cache is written. Because get checks cached first, the new value
			// shadows any older cached_frompref entry for the same cell.
			if (cached == null) { cached = ReadFile(); }
			cached[index] = value; Save();
			onchange(index1, index2, value);
		}
	}
	public override void addOnChange(Action a) {
		onchange += (i, j, k) => a();
	}
}
