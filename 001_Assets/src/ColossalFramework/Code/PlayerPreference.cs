/*
 * Persists single values and sparse indexed collections of player settings through the
 * PlayerPreferenceRoot storage calls, each wrapper loading its value lazily on first read and
 * keeping it in memory afterwards. Scalar wrappers write through on change: they store under their
 * key, call Save, then raise their typed onchange event, and addOnChange lets callers subscribe
 * without caring about the value type. The packed array wrappers keep a dictionary loaded from a
 * binary file named after the key in the persistent data folder, fall back to per-index preference
 * entries for indices missing from that file, and defer rewriting the whole file to the next late
 * update hook, so several sets cost one write. The transaction wrapper also accumulates how much
 * its value has gone down.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

#region PlayerPreferenceTransaction
/// <summary>
/// Integer counter that keeps a running total of decreases: raising the value only updates the
/// current amount, while lowering it adds the drop to spent. Both numbers persist under the key
/// with "[current]" and "[spend_long]" suffixes.
/// </summary>
[System.Serializable]
public class PlayerPreferenceTransaction : PlayerPreferenceRoot, IObservable<int>
{
	public int defaultValue;
	
	//OnChange Event
	public event Action<int> onchange = delegate(int i) {};
	/// <summary>
	/// Fired with the current value and the spent total after each change persisted through val or
	/// Reset.
	/// </summary>
	public event Action<int, long> onchangeSpent = delegate(int i, long j) {};

	private int val_;
	/// <summary>
	/// Held as a long and stored as a decimal string, so it can grow past the int range that GetInt
	/// and SetInt hold.
	/// </summary>
	private long spent_;//total number of points spent
	

	/// <summary>
	/// Get and Set go through val, so they share its lazy load, spent tracking and events.
	/// </summary>
	public int Get()
	{
		return val;
	}

	public void Set(int value)
	{
		val = value;
	}

	public void addObserver(Action<int> a)
	{
		onchange += a;
	}

	public void removeObserver(Action<int> act)
	{
		onchange -= act;
	}

	/// <summary>
	/// Restores the default, clears spent and writes both entries, then raises both events even if
	/// nothing changed; marking initialized here stops a later read from reloading the older stored
	/// values.
	/// </summary>
	public void Reset()
	{
		val_ = defaultValue;
		spent_ = 0;

		initialized = true;

		PlayerPreferenceRoot.SetInt(crypt,key+"[current]",val_);
		PlayerPreferenceRoot.SetString(crypt,key+"[spend_long]",spent_.ToString());
		PlayerPreferenceRoot.Save(crypt);

		onchange(val_);
		onchangeSpent(val_, spent_);
	}

	/// <summary>
	/// Adapts a parameterless action to the int event by wrapping it in a lambda that drops the
	/// value.
	/// </summary>
	public override void addOnChange(Action a) { onchange += delegate(int i) { a(); }; }

	/// <summary>
	/// Loads both numbers once. Spent comes from the long string entry; the "---" fallback never
	/// parses, so when that entry is absent or unparseable it falls back to the int "[spend]"
	/// entry, and then to 0.
	/// </summary>
	void init()
	{
		if(!initialized)
		{
			val_ = PlayerPreferenceRoot.GetInt(crypt,key+"[current]",defaultValue);

			if(!long.TryParse(PlayerPreferenceRoot.GetString(crypt,key+"[spend_long]","---"),out spent_))
			{
				spent_ = PlayerPreferenceRoot.GetInt(crypt,key+"[spend]",0);	
			}
			

			initialized = true;
		}
	}

	public int val
	{
		get
		{
			init();
			return val_;
		}

		set
		{
			init();
			// Equal values return early, so nothing is written and no event fires.
			if(val_==value)
			{
				return;
			}

			// Example: current 100 set to 150 leaves spent unchanged; current 100 set to 70 adds
			// 30 to spent and stores 70.
			if(value > val_)
			{
				val_ = value;
			}
			else
			{
				spent_ += val_-value;
				val_ = value;
			}

			initialized = true;

			// Both entries are written, then Save, then the events, so listeners run after the
			// data is stored.
			PlayerPreferenceRoot.SetInt(crypt,key+"[current]",val_);
			PlayerPreferenceRoot.SetString(crypt,key+"[spend_long]",spent_.ToString());
			PlayerPreferenceRoot.Save(crypt);

			onchange(val_);
			onchangeSpent(val_, spent_);
		}
	}

	public long spent
	{
		get
		{
			init();		
			return spent_;
		}
	}

	/// <summary>
	/// Set a value and accompanying long for internal use (Which could be read by someone with a memeory editor! Use carefully and only as needed!!!)
	/// </summary>
	/// <param name="val">Value.</param>
	/// <param name="spent">Spent.</param>
	public void unsafeForce( int val, long spent )
	{
		// Replaces both numbers directly, bypassing the increase and decrease rule; loading first
		// keeps a later read from overwriting them with stored values. Only onchange is raised
		// here, not onchangeSpent.
		init();		
		if( val_ == val && spent_ == spent )
			return;

		val_ = val;
		spent_ = spent;
		
		PlayerPreferenceRoot.SetInt(crypt,key+"[current]",val_);
		PlayerPreferenceRoot.SetString(crypt,key+"[spend_long]",spent_.ToString());
		PlayerPreferenceRoot.Save(crypt);
		
		onchange(val_);	
	}
}
#endregion

#region PlayerPreferenceDouble
/// <summary>
/// Double setting stored as a string holding the decimal form of the value's 64-bit pattern, so the
/// exact bits round-trip rather than going through a float.
/// </summary>
[System.Serializable]
public class PlayerPreferenceDouble : PlayerPreferenceRoot
{
	public double defaultValue;
	
	//OnChange Event
	public event Action<double> onchange = delegate(double i) {};
	
	private double val_;

	public override void addOnChange(Action a) { onchange += delegate(double i) { a(); }; }
	
	/// <summary>
	/// Turns the stored decimal string back into the double with the same bits; Int64.Parse throws
	/// on text that is not an integer.
	/// </summary>
	private double itf(string i)
	{
		var num = Int64.Parse(i);
		return BitConverter.Int64BitsToDouble(num);
	}
	
	/// <summary>
	/// Example: 1.0 has the bit pattern 4607182418800017408, and that number's decimal text is what
	/// gets stored.
	/// </summary>
	private string iof(double f)
	{
		var num = BitConverter.DoubleToInt64Bits(f);
		return ""+num;
	}

	public double val
	{
		get
		{
			if(!initialized)
			{
				// The default is encoded the same way, so an absent key decodes to defaultValue.
				val_ = itf(PlayerPreferenceRoot.GetString(crypt,key,iof(defaultValue)));
				initialized = true;
			}

			return val_;
		}

		set
		{
			// Before the first read the comparison is skipped, so the first assignment always
			// writes and fires onchange even if it matches storage.
			if(initialized && val_==value)
			{
				return;
			}

			val_ = value;
			initialized = true;

			PlayerPreferenceRoot.SetString(crypt,key,iof(val_));
			PlayerPreferenceRoot.Save(crypt);

			onchange(val_);
		}
	}
}
#endregion

#region PlayerPreferenceFloat
/// <summary>
/// Float setting stored with the float storage calls; same lazy load and write-on-change flow as
/// the double wrapper.
/// </summary>
[System.Serializable]
public class PlayerPreferenceFloat : PlayerPreferenceRoot
{
	public float defaultValue;
	
	//OnChange Event
	public event Action<float> onchange = delegate(float i) {};
	
	private float val_;

	public override void addOnChange(Action a) { onchange += delegate(float i) { a(); }; }
	
	public float val
	{
		get
		{
			if(!initialized)
			{
				val_ = PlayerPreferenceRoot.GetFloat(crypt,key,defaultValue);
				initialized = true;
			}

			return val_;
		}

		set
		{
			if(initialized && val_==value)
			{
				return;
			}

			val_ = value;
			initialized = true;

			PlayerPreferenceRoot.SetFloat(crypt,key,val_);
			PlayerPreferenceRoot.Save(crypt);

			onchange(val_);
		}
	}
}
#endregion

#region PlayerPreferenceBool
/// <summary>
/// Bool setting stored as an int, 1 for true and 0 for false.
/// </summary>
[System.Serializable]
public class PlayerPreferenceBool : PlayerPreferenceRoot
{
	public bool defaultValue;
	
	//OnChange Event
	public event Action<bool> onchange = delegate(bool i) {};
	
	private bool val_;

	public override void addOnChange(Action a) { onchange += delegate(bool i) { a(); }; }
	
	public bool val
	{
		get
		{
			if(!initialized)
			{
				// Only a stored 1 reads as true; any other stored int reads as false.
				val_ = PlayerPreferenceRoot.GetInt(crypt,key,(defaultValue)?(1):(0))==1;
				initialized = true;
			}

			return val_;
		}

		set
		{
			if(initialized && val_==value)
			{
				return;
			}

			val_ = value;
			initialized = true;

			PlayerPreferenceRoot.SetInt(crypt,key,(val_)?(1):(0));
			PlayerPreferenceRoot.Save(crypt);

			onchange(val_);
		}
	}
}
#endregion 

#region PlayerPreferenceString
/// <summary>
/// String setting; string.Equals treats two nulls as equal, so assigning null twice in a row writes
/// only once.
/// </summary>
[System.Serializable]
public class PlayerPreferenceString : PlayerPreferenceRoot
{
	public string defaultValue;
	
	//OnChange Event
	public event Action<string> onchange = delegate(string i) {};
	
	private string val_;

	public override void addOnChange(Action a) { onchange += delegate(string i) { a(); }; }

	public string val
	{
		get
		{
			if(!initialized)
			{
				val_ = PlayerPreferenceRoot.GetString(crypt,key,defaultValue);
				initialized = true;
			}

			return val_;
		}

		set
		{
			if(initialized && string.Equals(val_, value))
			{
				return;
			}

			val_ = value;
			initialized = true;

			PlayerPreferenceRoot.SetString(crypt,key,val_);
			PlayerPreferenceRoot.Save(crypt);

			onchange(val_);
		}
	}
}
#endregion 

#region PlayerPreferenceDateTime
/// <summary>
/// DateTime setting persisted as two int entries, key+".i1" and key+".i2", taken from SerDateTime's
/// i1 and i2 fields after assigning its d or longval member.
/// </summary>
[System.Serializable]
public class PlayerPreferenceDateTime : PlayerPreferenceRoot
{
	public SerDateTime defaultValue;
	
	//OnChange Event
	public event Action<DateTime> onchange = delegate(DateTime i) {};
	
	private SerDateTime val_;
	
	public override void addOnChange(Action a) { onchange += delegate(DateTime i) { a(); }; }
	
	void init()
	{
		if(!initialized)
		{
			// Created on first load when no instance exists yet, since the steps below assign into
			// its fields.
			if(val_ == null)
			{
				val_ = new SerDateTime();
			}

			// Presence of the ".i1" entry decides between the stored halves and the default; ".i2"
			// reads as 0 if it is absent.
			if(PlayerPreferenceRoot.HasKey(crypt,key+".i1"))
			{
				{
					val_.i1 = PlayerPreferenceRoot.GetInt(crypt,key+".i1",0);
					val_.i2 = PlayerPreferenceRoot.GetInt(crypt,key+".i2",0);
				}
			}
			else
			{
				val_.d = defaultValue.d;
			}

			initialized = true;
		}
	}

	/// <summary>
	/// Goes through the val setter, so the default is written to storage and onchange fires.
	/// </summary>
	public void Reset() { val = defaultValue.d; }
	/// <summary>
	/// Long view of the same stored date; setting it writes both halves, saves, and raises onchange
	/// with the resulting DateTime.
	/// </summary>
	public long longval { get { init(); return val_.longval; } set { init(); val_.longval = value; PlayerPreferenceRoot.SetInt(crypt,key+".i1",val_.i1); PlayerPreferenceRoot.SetInt(crypt,key+".i2",val_.i2); PlayerPreferenceRoot.Save(crypt); onchange(val_.d); } }
	public DateTime val
	{
		get
		{
			init();
			return val_.d;
		}

		set
		{
			// There is no equality check here: every assignment writes and fires onchange.
			init();
			val_.d = value;
			initialized = true;

			PlayerPreferenceRoot.SetInt(crypt,key+".i1",val_.i1);
			PlayerPreferenceRoot.SetInt(crypt,key+".i2",val_.i2);
			PlayerPreferenceRoot.Save(crypt);

			onchange(val_.d);
		}
	}
}
#endregion 

#region PlayerPreferenceEnum
/// <summary>
/// Non-generic base so enum settings of any enum type share one base type.
/// </summary>
public abstract class PlayerPreferenceEnumRoot : PlayerPreferenceRoot
{
}

/// <summary>
/// Enum setting stored as its int value; the default is kept as a member name and parsed with
/// Enum.Parse, which throws if the name does not match a member of E.
/// </summary>
[System.Serializable]
public class PlayerPreferenceEnum<E> : PlayerPreferenceEnumRoot
{
	public string defaultValue;
	
	//OnChange Event
	public event Action<E> onchange = delegate(E _) {};
	
	private E val_;//Enums can't be null, so we need an extra flag, bool initialized, to let us know we don't need to read it from playerprefs
	
	public override void addOnChange(Action a) { onchange += delegate(E _) { a(); }; }
	public E stringToE(string name)	{return (E)Enum.Parse (typeof(E), name); }
	public E val
	{
		get
		{
			if(!initialized)
			{
				// Example: a default of "Medium" parses to that member, Convert.ToInt32 gives its
				// int as the fallback, and the stored int is turned back into an E with
				// Enum.ToObject.
				val_ = (E)Enum.ToObject(typeof(E), PlayerPreferenceRoot.GetInt(crypt,key, System.Convert.ToInt32( stringToE(defaultValue) )));
				initialized = true;
			}

			return val_;
		}

		set
		{
			// Unlike the other wrappers, assigning the same value still writes and raises
			// onchange.
			val_ = value;
			initialized = true;
			PlayerPreferenceRoot.SetInt(crypt,key,System.Convert.ToInt32(System.Convert.ToInt32( val_ )));
			PlayerPreferenceRoot.Save(crypt);
			
			if(onchange != null)
			{
				onchange(val_);
			}
		}
	}
}
#endregion

#region PlayerPreferenceArray
/// <summary>
/// Builds per-element preference keys. Example: key "level" with index 3 gives "level[3]"; with
/// indices 2 and 5 it gives "level[2,5]".
/// </summary>
public abstract class PlayerPreferenceArrayRoot : PlayerPreferenceRoot
{
	protected string key_(int index)
	{
		return key+"["+index+"]";
	}

	protected string key_(int index1,int index2)
	{
		return key+"["+index1+","+index2+"]";
	}

	protected string key_(int index1,int index2,int index3)
	{
		return key+"["+index1+","+index2+","+index3+"]";
	}
}

/// <summary>
/// Base for arrays kept in one binary file: a 0 byte, then fixed-size records of index followed by
/// value.
/// </summary>
public abstract class PlayerPreferenceArrayPackedRoot:PlayerPreferenceArrayRoot
{
	/// <summary>
	/// True while a write is queued on the late update hook.
	/// </summary>
	protected bool _dirty;

	protected abstract void WriteFile();

	public string filename
	{
		get
		{
			// One file per key; key "stars" maps to "stars.data" in Unity's persistent data
			// folder.
			return Path.Combine(Application.persistentDataPath, key+".data");
		}
	}

	/// <summary>
	/// Queues WriteFile on PluginScript's late update once; while _dirty stays set, further calls
	/// return, so many changes in a frame produce a single write, after which WriteFile clears the
	/// flag.
	/// </summary>
	protected void Save()
	{
		if(_dirty)
			return;

		_dirty = true;
		PluginScript.Instance.onLateUpdate += WriteFile;
	}
}
#endregion

#region PlayerPreferenceArrayInt
/// <summary>
/// Sparse int array whose file records are 8 bytes each: a 4-byte index and a 4-byte value.
/// </summary>
[System.Serializable]
public class PlayerPreferenceArrayIntPackaged:PlayerPreferenceArrayPackedRoot,IPlayerPreferenceArrayInt
{
	public int defaultValue;

	/// <summary>
	/// Entries loaded from or destined for the file; only this dictionary is saved.
	/// </summary>
	private Dictionary<int,int> cached = null;
	/// <summary>
	/// Values read from per-index preference entries for indices absent from the file; never saved,
	/// and a later set stores the index in cached, which get checks first.
	/// </summary>
	private Dictionary<int,int> cached_frompref = null;

	//OnChange Event
	public event Action<int,int> onchange = delegate(int index,int val) {};

	public PlayerPreferenceArrayIntPackaged():base()
	{
	}

	Dictionary<int,int> ReadFile()
	{
		// A missing file, or one whose first byte is not 0, gives an empty dictionary.
		byte[] bytes = File.Exists(filename) ? File.ReadAllBytes(filename) : null;
		if(bytes != null && bytes[0]==0)
		{
			var dict = new Dictionary<int,int>();
			// Example: a 17-byte file holds two records, at offsets 1 and 9. Byte order is
			// whatever BitConverter uses on the running machine.
			for(int i=1;i<bytes.Length;i+=8)
			{
				int index = (int)BitConverter.ToInt32(bytes,i);
				int val = (int)BitConverter.ToInt32(bytes,i+4);
				// A repeated index keeps the last record.
				dict[index] = val;
			}
			return dict;
		}
		else
		{
			return new Dictionary<int,int>();
		}
	}

	/// <summary>
	/// Logs the key, the file path and every file-backed entry; values only in cached_frompref are
	/// not listed.
	/// </summary>
	public void debug()
	{
		Debug.Log("Key="+key);
		Debug.Log("filename="+filename);
		if(cached == null)
		{
			cached = ReadFile();
		}

		foreach(var item in cached)
		{
			Debug.Log(key+"["+item.Key+"]"+"="+item.Value);
		}
	}

	protected override void WriteFile()
	{
		if(!_dirty)
			return;
		
		// Unhooks itself and clears the flag before writing, so the next Save queues a fresh
		// write.
		PluginScript.Instance.onLateUpdate -= WriteFile;
		_dirty = false;

		List<byte> bytes= new List<byte>();
		bytes.Add((byte)(0));

		// cached is non-null here because the indexer setter loads it before calling Save.
		foreach(var item in cached)
		{
			bytes.AddRange(BitConverter.GetBytes(item.Key));
			bytes.AddRange(BitConverter.GetBytes(item.Value));
		}
		
		File.WriteAllBytes(filename,bytes.ToArray());
	}

	/// <summary>
	/// Lookup order is file entries, then values already fetched from preferences, then a
	/// preference read with defaultValue as fallback; index 4 with no file entry reads key_(4) once
	/// and reuses the result afterwards.
	/// </summary>
	int get(int index)
	{
		if(cached == null)
		{
			cached = ReadFile();
		}

		if(cached_frompref == null)
		{
			cached_frompref = new Dictionary<int, int>();
		}

		if(cached.ContainsKey(index))
		{
			return cached[index];
		}
		else if(cached_frompref.ContainsKey(index))
		{
			return cached_frompref[index];
		}
		else
		{
			var val = PlayerPreferenceRoot.GetInt(crypt,key_(index),defaultValue);
			cached_frompref.Add(index, val);
			return val;
		}
	}

	public int this[int index]
	{
		get
		{
			return get(index);
		}
				
		set
		{
			if(cached == null)
			{
				cached = ReadFile();
			}

			// Loading the file first keeps existing records from being lost when the whole
			// dictionary is rewritten.
			cached[index] = value;
			Save();
			
			// Raised at once, before the file is written on the late update.
			onchange(index,value);
		}
	}

	public override void addOnChange(Action a) { onchange += delegate(int i, int j) { a(); }; }
}
#endregion

#region PlayerPreferenceArrayBool
/// <summary>
/// Same scheme as the int array with 5-byte records: a 4-byte index and one byte for the bool.
/// </summary>
[System.Serializable]
public class PlayerPreferenceArrayBoolPackaged:PlayerPreferenceArrayPackedRoot,IPlayerPreferenceArrayBool
{
	public bool defaultValue;

	private Dictionary<int,bool> cached = null;
	private Dictionary<int,bool> cached_frompref = null;

	//OnChange Event
	public event Action<int,bool> onchange = delegate(int index,bool val) {};

	public PlayerPreferenceArrayBoolPackaged():base()
	{
	}

	Dictionary<int,bool> ReadFile()
	{
		byte[] bytes = File.Exists(filename) ? File.ReadAllBytes(filename) : null;
		if(bytes != null && bytes[0]==0)
		{
			var dict = new Dictionary<int,bool>();
			for(int i=1;i<bytes.Length;i+=5)
			{
				int index = (int)BitConverter.ToInt32(bytes,i);
				// BitConverter.ToBoolean reads any nonzero byte as true.
				bool val = (bool)System.BitConverter.ToBoolean(bytes,i+4);
				dict[index] = val;
			}
			return dict;
		}
		else
		{
			return new Dictionary<int,bool>();
		}
	}
	
	protected override void WriteFile()
	{
		if(!_dirty)
			return;
		
		PluginScript.Instance.onLateUpdate -= WriteFile;
		_dirty = false;

		List<byte> bytes= new List<byte>();
		bytes.Add((byte)(0));

		foreach(var item in cached)
		{
			bytes.AddRange(BitConverter.GetBytes(item.Key));
			bytes.AddRange(System.BitConverter.GetBytes(item.Value));
		}
		
		File.WriteAllBytes(filename,bytes.ToArray());
	}
	
	bool get(int index)
	{
		if(cached == null)
		{
			cached = ReadFile();
		}

		if(cached_frompref == null)
		{
			cached_frompref = new Dictionary<int, bool>();
		}

		if(cached.ContainsKey(index))
		{
			return cached[index];
		}
		else if(cached_frompref.ContainsKey(index))
		{
			return cached_frompref[index];
		}
		else
		{
			var val = PlayerPreferenceRoot.GetBool(crypt,key_(index),defaultValue);
			cached_frompref.Add(index, val);
			return val;
		}
	}
	
	public bool this[int index]
	{
		get
		{
			return get(index);
		}
		
		set
		{
			if(cached == null)
			{
				cached = ReadFile();
			}
			
			cached[index] = value;
			Save();
			
			onchange(index,value);
		}
	}
	
	public override void addOnChange(Action a) { onchange += delegate(int i, bool j) { a(); }; }
}
#endregion 

#region PlayerPreferenceArraySerDateTimePackaged
/// <summary>
/// Same scheme with 12-byte records: index, then the i1 and i2 halves of a SerDateTime.
/// </summary>
[System.Serializable]
public class PlayerPreferenceArrayDateTimePackaged:PlayerPreferenceArrayPackedRoot, IPlayerPreferenceArrayDateTime
{
	public SerDateTime defaultValue;

	private Dictionary<int,DateTime> cached = null;
	private Dictionary<int,DateTime> cached_frompref = null;
	
	//OnChange Event
	public event Action<int,DateTime> onchange = delegate(int index,DateTime val) {};
	
	public PlayerPreferenceArrayDateTimePackaged():base()
	{
	}
	
	Dictionary<int,DateTime> ReadFile()
	{
		byte[] bytes = File.Exists(filename) ? File.ReadAllBytes(filename) : null;
		if(bytes != null && bytes[0]==0)
		{
			var dict = new Dictionary<int,DateTime>();
			// One SerDateTime is reused to convert every record; each DateTime taken from d is a
			// value copy, so reuse does not alter earlier entries.
			SerDateTime val = new SerDateTime();
			for(int i=1;i<bytes.Length;i+=12)
			{
				int index = (int)BitConverter.ToInt32(bytes,i);
				val.i1 = (int)BitConverter.ToInt32(bytes,i+4);
				val.i2 = (int)BitConverter.ToInt32(bytes,i+8);
				dict[index] = val.d;
			}
			return dict;
		}
		else
		{
			return new Dictionary<int,DateTime>();
		}
	}
	
	protected override void WriteFile()
	{
		if(!_dirty)
			return;

		PluginScript.Instance.onLateUpdate -= WriteFile;
		_dirty = false;

		List<byte> bytes= new List<byte>();
		bytes.Add((byte)(0));

		SerDateTime val = new SerDateTime();
		foreach(var item in cached)
		{
			val.d = item.Value;
			bytes.AddRange(BitConverter.GetBytes(item.Key));
			bytes.AddRange(BitConverter.GetBytes(val.i1));
			bytes.AddRange(BitConverter.GetBytes(val.i2));
		}
		
		File.WriteAllBytes(filename,bytes.ToArray());
	}
	
	DateTime get(int index)
	{
		if(cached == null)
		{
			cached = ReadFile();
		}

		if(cached_frompref == null)
		{
			cached_frompref = new Dictionary<int,DateTime>();
		}

		if(cached.ContainsKey(index))
		{
			return cached[index];
		}
		else if(cached_frompref.ContainsKey(index))
		{
			return cached_frompref[index];
		}
		else
		{
			SerDateTime val = new SerDateTime();
			// The per-index fallback reads two entries with ".i1" and ".i2" suffixes, defaulting
			// to defaultValue's halves.
			val.i1 = PlayerPreferenceRoot.GetInt(crypt,key_(index)+".i1",defaultValue.i1);
			val.i2 = PlayerPreferenceRoot.GetInt(crypt,key_(index)+".i2",defaultValue.i2);
			cached_frompref.Add(index, val.d); 
			return val.d;
		}
	}
	
	public DateTime this[int index]
	{
		get
		{
			return get(index);
		}
		
		set
		{
			if(cached == null)
			{
				cached = ReadFile();
			}
			
			cached[index] = value;
			Save();
			
			onchange(index,value);
		}
	}
	
	public override void addOnChange(Action a) { onchange += delegate(int i, DateTime j) { a(); }; }
}
#endregion
 
#region PlayerPreferenceArray2DInt
/// <summary>
/// Two-dimensional sparse int array keyed by Tuple2i with ComparerTuple2i; records are 12 bytes:
/// first index, second index, value.
/// </summary>
[System.Serializable]
public class PlayerPreferenceArray2DIntPackaged:PlayerPreferenceArrayPackedRoot,IPlayerPreferenceArray2DInt
{
	public int defaultValue;

	private Dictionary<Tuple2i,int> cached = null;
	private Dictionary<Tuple2i,int> cached_frompref = null;
	
	//OnChange Event
	public event Action<int,int,int> onchange = delegate(int index1,int index2,int val) {};
	
	public PlayerPreferenceArray2DIntPackaged():base()
	{
	}
	
	Dictionary<Tuple2i,int> ReadFile()
	{
		byte[] bytes = File.Exists(filename) ? File.ReadAllBytes(filename) : null;
		if(bytes != null && bytes[0]==0)
		{
			var dict = new Dictionary<Tuple2i,int>(ComparerTuple2i.instance);
			for(int i=1;i<bytes.Length;i+=12)
			{
				int index1 = (int)BitConverter.ToInt32(bytes,i);
				int index2 = (int)BitConverter.ToInt32(bytes,i+4);
				Tuple2i index = new Tuple2i(index1,index2);
				int val = (int)BitConverter.ToInt32(bytes,i+8);
				dict[index] = val;
			}
			return dict;
		}
		else
		{
			// The same comparer is used for the empty dictionary, so lookups behave alike whether
			// or not a file existed.
			return new Dictionary<Tuple2i,int>(ComparerTuple2i.instance);
		}
	}
	
	protected override void WriteFile()
	{
		if(!_dirty)
			return;
		
		PluginScript.Instance.onLateUpdate -= WriteFile;
		_dirty = false;

		List<byte> bytes= new List<byte>();
		bytes.Add((byte)(0));

		foreach(var item in cached)
		{
			bytes.AddRange(BitConverter.GetBytes(item.Key.f1));
			bytes.AddRange(BitConverter.GetBytes(item.Key.f2));
			bytes.AddRange(BitConverter.GetBytes(item.Value));
		}
		
		File.WriteAllBytes(filename,bytes.ToArray());
	}
	
	int get(int index1,int index2)
	{
		return get(new Tuple2i(index1,index2));
	}

	int get(Tuple2i index)
	{
		if(cached == null)
		{
			cached = ReadFile();
		}

		if(cached_frompref == null)
		{
			cached_frompref = new Dictionary<Tuple2i, int>(ComparerTuple2i.instance);
		}

		if(cached.ContainsKey(index))
		{
			return cached[index];
		}
		else if(cached_frompref.ContainsKey(index))
		{
			return cached_frompref[index];
		}
		else
		{
			var val = PlayerPreferenceRoot.GetInt(crypt,key_(index.f1,index.f2),defaultValue);
			cached_frompref.Add(index, val);
			return val;
		}
	}
	
	public int this[int index1,int index2]
	{
		get
		{
			return get(index1,index2);
		}
		
		set
		{
			Tuple2i index = new Tuple2i(index1,index2);

			if(cached == null)
			{
				cached = ReadFile();
			}
			
			cached[index] = value;
			Save();
			
			onchange(index1,index2,value);
		}
	}
	
	public override void addOnChange(Action a) { onchange += delegate(int i, int j, int k) { a(); }; }
}
#endregion

#region PlayerPreferenceArray3DBool
/// <summary>
/// Three-dimensional sparse bool array keyed by Tuple3i; records are 13 bytes: three 4-byte indices
/// and one bool byte.
/// </summary>
[System.Serializable]
public class PlayerPreferenceArray3DBoolPackaged:PlayerPreferenceArrayPackedRoot,IPlayerPreferenceArray3DBool
{
	public bool defaultValue;

	private Dictionary<Tuple3i,bool> cached = null;
	private Dictionary<Tuple3i,bool> cached_frompref = null;
	
	//OnChange Event
	public event Action<int,int,int,bool> onchange = delegate(int index1,int index2,int index3,bool val) {};
			
	public PlayerPreferenceArray3DBoolPackaged():base()
	{
	}
	
	Dictionary<Tuple3i,bool> ReadFile()
	{
		byte[] bytes = File.Exists(filename) ? File.ReadAllBytes(filename) : null;
		if(bytes != null && bytes[0]==0)
		{
			var dict = new Dictionary<Tuple3i,bool>(ComparerTuple3i.instance);
			for(int i=1;i<bytes.Length;i+=13)
			{
				int index1 = (int)BitConverter.ToInt32(bytes,i);
				int index2 = (int)BitConverter.ToInt32(bytes,i+4);
				int index3 = (int)BitConverter.ToInt32(bytes,i+8);
				Tuple3i index = new Tuple3i(index1,index2,index3);
				bool val = System.BitConverter.ToBoolean(bytes,i+12);
				dict[index] = val;
			}
			return dict;
		}
		else
		{
			return new Dictionary<Tuple3i,bool>(ComparerTuple3i.instance);
		}
	}
	
	protected override void WriteFile()
	{
		if(!_dirty)
			return;
		
		PluginScript.Instance.onLateUpdate -= WriteFile;
		_dirty = false;
		
		List<byte> bytes= new List<byte>();
		bytes.Add((byte)(0));
		
		// Records follow dictionary enumeration order; ReadFile does not depend on that order.
		foreach(var item in cached)
		{
			bytes.AddRange(BitConverter.GetBytes(item.Key.f1));
			bytes.AddRange(BitConverter.GetBytes(item.Key.f2));
			bytes.AddRange(BitConverter.GetBytes(item.Key.f3));
			bytes.AddRange(System.BitConverter.GetBytes(item.Value));
		}
		
		File.WriteAllBytes(filename,bytes.ToArray());
	}
	
	bool get(int index1,int index2,int index3)
	{
		return get(new Tuple3i(index1,index2,index3));
	}
	
	bool get(Tuple3i index)
	{
		if(cached == null)
		{
			cached = ReadFile();
		}

		if(cached_frompref == null)
		{
			cached_frompref = new Dictionary<Tuple3i, bool>(ComparerTuple3i.instance);
		}

		if(cached.ContainsKey(index))
		{
			return cached[index];
		}
		else if(cached_frompref.ContainsKey(index))
		{
			return cached_frompref[index];
		}
		else
		{
			// The fallback entry key has the form key[1,2,3] for indices 1, 2 and 3.
			var val = PlayerPreferenceRoot.GetBool(crypt,key_(index.f1,index.f2,index.f3),defaultValue);
			cached_frompref.Add(index, val);
			return val;
		}
	}
	
	public bool this[int index1,int index2,int index3]
	{
		get
		{
			return get(index1,index2,index3);
		}
		
		set
		{
			Tuple3i index = new Tuple3i(index1,index2,index3);
			
			if(cached == null)
			{
				cached = ReadFile();
			}
			
			cached[index] = value;
			Save();
			
			onchange(index1,index2,index3,value);
		}
	}
	
	public override void addOnChange(Action a) { onchange += delegate(int i, int j, int k, bool l) { a(); }; }
}
#endregion
