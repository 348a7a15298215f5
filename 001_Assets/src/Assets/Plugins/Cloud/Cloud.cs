/*
 * Keeps a set of game values in step with one cloud save slot, state key 0 of
 * GameServices.AppState. BuildDatas gathers every configured entry into the keyed datas
 * dictionary. The data getter asks CloudUtils to pack the entries, optionally zipped, into one
 * byte array. The setter unpacks a received array and lets each entry merge its slice into the
 * local value by its own rule, such as max, min, or, and. Change callbacks mark the state dirty,
 * and LateUpdate sends it once ten seconds pass with no further change; it also loads the slot
 * when sign-in appears. The nested types encode single values: each writes a fixed-length slice
 * with length and fill, then either merges it back (Data.sync) or, inside a DataBag, overwrites
 * with it (OverridableData.OverrideData).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AndroidPlugin;
using System.Text;
using Ionic.Zlib;


[ExecuteInEditMode]
public class Cloud : MonoBehaviour
{
	/// <summary>
	/// Key of the version entry. BuildDatas adds it first, and the data setter reads it before any
	/// other entry so the received blob's version can be passed to every sync.
	/// </summary>
	[HideInInspector]public static string const_version="Version";
	/// <summary>
	/// Inspector-configured entries. BuildDatas turns each element of these lists into one keyed
	/// slice of the cloud blob.
	/// </summary>
	public List<PlayerPreferenceBoolData> preferencesBool;
	public List<PlayerPreferenceIntData> preferencesInt;
	public List<PlayerPreferenceFloatData> preferencesFloat;
	public List<PlayerPreferenceArrayDateTime> preferenceArrayDateTime;
	public List<PlayerPreferenceTransactionData> preferencesTransactions;
	public List<PlayerPreferenceDateTimeData> preferencesDateTime;
	public List<PlayerPreferenceArrayInt> preferenceArrayInt;
	public List<PlayerPreferenceArrayBool> preferenceArrayBool;
	public List<PlayerPreferenceArray2DInt> preferenceArray2DInt;
	public List<PlayerPreferenceArray2DBool> preferenceArray2DBool;
    /// <summary>
    /// Scene components keyed by their GameObject name, so two components whose objects share a
    /// name make BuildDatas throw.
    /// </summary>
    public List<DataBehaviour> dataBehaviour;
    /// <summary>
    /// Entries supplied through a ScriptField; the key uses the field's smallName.
    /// </summary>
    public List<DataProvider> dataProviders;
    /// <summary>
    /// Local version record, packed into every blob under const_version like any other entry.
    /// </summary>
    public DataVersion version;

	/// <summary>
	/// OnResolveStarted fires at the start of the data setter, before any entry is merged.
	/// OnSynchronized fires from inside the CloudUtils.SetData callback, after the merge loop. Both
	/// start with an empty delegate so they can be invoked without a null check.
	/// </summary>
	public event System.Action OnResolveStarted = delegate {};
	public event System.Action OnSynchronized = delegate {};

	[Serializable]
	public class DataProvider : ScriptField<Cloud.Data>
	{
		
	}

    /// <summary>
    /// Builds datas from scratch, so earlier keys and change registrations are not carried over.
    /// Each key is a type prefix plus a name; a PlayerPreferenceIntData whose smallName is Gold
    /// becomes PlayerPreferenceIntData/Gold. The data setter matches keys from a received blob
    /// against these strings, so renaming a GameObject or a pref breaks the match with blobs saved
    /// under the old name. Dictionary.Add throws ArgumentException on a repeated key, so names must
    /// be unique within each list.
    /// </summary>
    public void BuildDatas()
    {
		datas=new Dictionary<string, Cloud.Data>();
        // The version is an ordinary Data entry here, so it is packed by the getter and also
        // receives a sync call in the setter's loop.
        datas.Add(const_version,version);
		
		foreach (DataBehaviour d in dataBehaviour)
		{
			datas.Add("DataBehaviour/"+d.gameObject.name,d);
		}

		foreach (DataProvider pref in dataProviders)
		{
			datas.Add("DataProvider/"+pref.smallName,(Cloud.Data)pref.f);
		}

		foreach (PlayerPreferenceBoolData pref in preferencesBool)
		{
			datas.Add("PlayerPreferenceBoolData/"+pref.pref.smallName,pref);
		}

		foreach (PlayerPreferenceIntData pref in preferencesInt)
		{
			datas.Add("PlayerPreferenceIntData/"+pref.pref.smallName,pref);
		}

		foreach (PlayerPreferenceFloatData pref in preferencesFloat)
		{
			datas.Add("PlayerPreferenceFloatData/"+pref.pref.smallName,pref);
		}

		foreach (PlayerPreferenceTransactionData pref in preferencesTransactions)
		{
			datas.Add("PlayerPreferenceTransactionData/"+pref.pref.smallName,pref);
		}

		foreach (PlayerPreferenceDateTimeData pref in preferencesDateTime)
		{
			datas.Add("PlayerPreferenceDateTimeData/"+pref.pref.smallName,pref);
		}

		foreach (PlayerPreferenceArrayInt pref in preferenceArrayInt)
		{
			datas.Add("PlayerPreferenceArrayInt/"+pref.pref.smallName,pref);
		}

		foreach (PlayerPreferenceArrayBool pref in preferenceArrayBool)
		{
			datas.Add("PlayerPreferenceArrayBool/"+pref.pref.smallName,pref);
		}

		foreach (PlayerPreferenceArrayDateTime pref in preferenceArrayDateTime)
		{
			datas.Add("PlayerPreferenceArrayDateTime/"+pref.pref.smallName,pref);
		}

		foreach (PlayerPreferenceArray2DInt pref in preferenceArray2DInt)
		{
			datas.Add("PlayerPreferenceArray2DInt/"+pref.pref.smallName,pref);
		}

		foreach (PlayerPreferenceArray2DBool pref in preferenceArray2DBool)
		{
			datas.Add("PlayerPreferenceArray2DBool/"+pref.pref.smallName,pref);
		}
    }

    public bool debug = false;
    public bool zipCompression;

    static Cloud instance;
    public static Cloud I
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<Cloud>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Keeps one Cloud per play session. ExecuteInEditMode also runs Awake in the editor, which is
    /// why outside play mode it returns at once.
    /// </summary>
    void Awake()
    {
		if (!Application.isPlaying) return;
        if (I != this)
        {
            // Destroys only this component, not its GameObject, so a duplicate Cloud leaves its
            // object in the scene.
            Destroy(this);
        }
        else
        {
            instance = this;
            // Unity keeps only root objects across scene loads, so a Cloud placed under a parent
            // is not preserved and is unloaded with its scene.
            if (!transform.parent)
            {
                DontDestroyOnLoad(this);
            }
        }
    }

	/// <summary>
	/// Start returns early when the plugin's cloud flag is off, outside play mode, or on Amazon,
	/// and in those cases datas stays null. Otherwise it builds the entry table and subscribes
	/// datachanged to every entry, so any later local change marks the blob for sending.
	/// </summary>
	void Start()
    {
		if (!PluginScript.Instance.cloud)
			return;
		if (!Application.isPlaying) return;
		if (Core.IsAmazon ()) return;
        BuildDatas();
		foreach (KeyValuePair<string,Cloud.Data> p in datas)
		{
			if (debug)
				Debug.Log ("key : "+p.Key);
			p.Value.register_onchange (datachanged);
		}
    }

    /// <summary>
    /// The packed form of all entries. Reading it serializes the current values through CloudUtils,
    /// with zipCompression selecting compression. Writing it merges a received blob into the local
    /// values.
    /// </summary>
    public byte[] data
    {
        get
        {
            return CloudUtils.GetData(zipCompression, debug, datas);
        }
        // CloudUtils.SetData unpacks the value and hands the callback the raw bytes plus, for each
        // key found in the blob, its start offset and its byte length.
        set
        {
			OnResolveStarted ();
            CloudUtils.SetData(zipCompression, value, debug, (byte[] unzipedvalue, Dictionary<string, int> offsets, Dictionary<string, int> lengths) =>
            {
				if (debug)
					Debug.Log ("pairs ="+datas);
				// newver is a scratch copy of the received blob's version. mutable lets its sync
				// copy the two ints, and exVersion can be null because DataVersion.sync ignores
				// it. Indexing offsets throws KeyNotFoundException if the blob has no Version
				// entry.
				Cloud.DataVersion newver=new Cloud.DataVersion();
        		newver.mutable = true;
				newver.sync(unzipedvalue, offsets[const_version],lengths[const_version],null);
                // Walks the keys present in the blob. Local entries missing from the blob keep
                // their values, and blob keys with no local entry are skipped with a debug log.
                foreach (var p in  offsets)
                {
					if (datas.ContainsKey (p.Key)) {
						// The local version entry is also reached here, but it changes only if its
						// own mutable flag is set.
						datas [p.Key].sync (unzipedvalue, p.Value, lengths [p.Key],newver);
						if (debug)
							Debug.Log ("resolve : " + p.Key);
					} else {
						if (debug)
							Debug.Log ("key not found : " + p.Key);

					}
                }
				OnSynchronized();
            });
        }
    }

	/// <summary>
	/// Byte-by-byte equality. Arrays of different length are unequal at once. onCloudFinish uses
	/// this to skip re-sending an unchanged blob.
	/// </summary>
	bool samedata(byte[] a, byte[] b)
	{
		if (a.Length != b.Length)
			return false;
		for (int i=0;i<a.Length;++i)
		{
			if (a[i]!=b[i])
				return false;
		}
		return true;
	}

	/// <summary>
	/// Size in bytes of the uncompressed packed form, computed by CloudUtils from the entries'
	/// lengths.
	/// </summary>
	public int dataLength
	{
		get {
			return CloudUtils.dataLength(datas);
		}
	}

	/// <summary>
	/// Entry table keyed as described in BuildDatas; null until Start has built it.
	/// </summary>
	public Dictionary<string, Data> datas;

	/// <summary>
	/// lastChange is the Time.time of the latest change callback. lastCheck is the time of the
	/// latest sign-in poll. cloudToSend marks unsent changes. exData is the last blob handed to
	/// updateImmediate.
	/// </summary>
	float lastChange;
	float lastCheck;
	bool cloudToSend;
	byte[] exData;

	/// <summary>
	/// Overwrites slot 0 with a zero-length array. Local values, cloudToSend and exData are left as
	/// they are.
	/// </summary>
	public void RemoveCloudData()
	{
		if (!PluginScript.Instance.cloud)
			return;
		if (Core.IsAmazon ()) return;
		byte[] empty=new byte[0];
		GameServices.AppState.updateImmediate(0, empty);
	}

	/// <summary>
	/// Sends the packed state if a change is pending. LateUpdate calls it every frame once ten
	/// seconds have passed since the last change.
	/// </summary>
	public void onCloudFinish()
	{
		if (!PluginScript.Instance.cloud)
			return;
		if (cloudToSend)
		{
			if (debug)
				Debug.Log ("SEND");
			byte[] cloudData=data;
			// The flag is cleared before the equality test, so an unchanged blob is serialized and
			// compared only once per change, not every frame.
			cloudToSend=false;
			if (exData!=null && samedata(cloudData,exData))
				return;
			// exData is recorded before the Amazon check, so on Amazon it tracks what would have
			// been sent even though nothing is uploaded.
			exData=cloudData;
			if (Core.IsAmazon ()) return;
			GameServices.AppState.updateImmediate (0, cloudData);
		}
	}

	/// <summary>
	/// Merges the server copy into the local values through the data setter. The getter on the next
	/// line then re-packs the merged state, so the resolved copy follows each entry's merge rule
	/// rather than being either side as it stood. For example, an Int entry set to resolveLarger
	/// with local 7 and server 9 is resolved as 9.
	/// </summary>
	public void GameServices_onStateConflict(int stateKey, string resolvedVersion, byte[] localData, byte[] serverData)
	{
		if (!PluginScript.Instance.cloud)
			return;
		if (debug)
			Debug.Log ("GameServices_onStateConflict("+stateKey+", "+resolvedVersion+", ..., ...)");
		data=serverData;
		GameServices.AppState.resolve (stateKey, resolvedVersion, data);
	}

	/// <summary>
	/// Applies a loaded blob through the data setter, merging it with local values. A null blob is
	/// ignored, and statusCode is only logged, never tested.
	/// </summary>
	public void GameServices_onStateLoaded(int statusCode, int stateKey, byte[] data)
	{
		if (!PluginScript.Instance.cloud)
			return;
		if (data==null)
		{
			if (debug)
				Debug.Log ("GameServices_onStateLoaded("+statusCode+", "+stateKey+", NULL)");
			return;
		}
		if (debug)
			Debug.Log ("GameServices_onStateLoaded("+statusCode+", "+stateKey+", ..."+data+")");
		// The parameter is named data, so this.data is needed to reach the property setter rather
		// than the parameter.
		this.data=data;
	}


	/// <summary>
	/// Change callback registered on every entry. Each call restarts the ten-second wait in
	/// LateUpdate.
	/// </summary>
	void datachanged()
	{
		cloudToSend = true; 
		lastChange = Time.time;
	}

	/// <summary>
	/// Sign-in state seen at the previous poll. It starts false, so a player already signed in
	/// triggers a load on the first poll.
	/// </summary>
	bool isSignedIn = false;

	/// <summary>
	/// Runs the debounced send every frame, then polls sign-in at most every two seconds.
	/// </summary>
	void LateUpdate()
	{
		// Debounce: with changes at 3 s and 8 s, the send happens on the first frame after 18 s.
		// lastChange starts at 0, so this calls onCloudFinish every frame after 10 s, but that
		// returns at once unless cloudToSend is set.
		if(Time.time-lastChange>10.0f) onCloudFinish();
		
		if (Time.time - lastCheck < 2.0f)
			return;
		if (!PluginScript.Instance.cloud)
			return;
		if (Core.IsAmazon ()) return;
		lastCheck = Time.time;
		bool newIsSignedIn = GameServices.isSignedIn ();
		// Acts only on a change of state. Signing in loads slot 0 once, and signing out only
		// updates the stored flag.
		if (isSignedIn != newIsSignedIn)
		{
            isSignedIn = newIsSignedIn;
            if (isSignedIn)
            {
                GameServices.AppState.load(0);
            }
		}
	}
    /// <summary>
    /// Same as assigning data: the bytes are merged into local values, not stored as they are.
    /// </summary>
    public void DataCloud(byte[] v)
    {
        data=v;
    }


#region DataVersion
	/// <summary>
	/// Version header. It is 8 bytes: version_cloud, then version_app, each a 4-byte int in
	/// BitConverter's native byte order. Entries read version_cloud from the received copy to
	/// choose a layout; PlayerPreferenceTransactionData is the one case shown.
	/// </summary>
	[Serializable]
	public class DataVersion : CloudUtils.DataFiller, Data
	{
		public int version_cloud=1;
		public int version_app=0;
		/// <summary>
		/// When false, sync ignores incoming bytes; the data setter sets it true only on its
		/// scratch copy of the remote version.
		/// </summary>
		public bool mutable = false;
		public int length()
		{
			return 8;
		}
		
		public void fill(byte[] data, int start)
		{
			byte[] v;
			v=BitConverter.GetBytes(version_cloud);
			foreach(byte b in v) {
				data[start++]=b;
			}
			v=BitConverter.GetBytes(version_app);
			foreach(byte b in v) {
				data[start++]=b;
			}
			
		}
		
		public void sync(byte[] data, int start,int length,DataVersion exVersion)
		{
			if(mutable) {
				version_cloud=BitConverter.ToInt32(data, start);
				version_app=BitConverter.ToInt32(data, start+4);
			}
		}
		
		/// <summary>
		/// Intentionally registers nothing, so the version never marks the blob dirty.
		/// </summary>
		public void register_onchange(Action onchange)
		{
			
		}
	}
#endregion

#region DataBehaviour

	/// <summary>
	/// Base for scene components that supply their own slice; subclasses must write exactly
	/// length() bytes in fill.
	/// </summary>
	public abstract class DataBehaviour : MonoBehaviour, CloudUtils.DataFiller, Cloud.Data
	{
		public abstract int length();
		public abstract void fill(byte[] data, int start);
		public abstract void sync(byte[] data, int start,int size,Cloud.DataVersion exVersion);
		public abstract void register_onchange(Action onchange);
	}
#endregion

#region PlayerPreferenceBoolData

	/// <summary>
	/// A bool stored as one byte, 1 or 0. On sync, resolveOr keeps true once either side has it,
	/// and resolveAnd keeps false once either side has it. Any remote byte other than 1 counts as
	/// false.
	/// </summary>
	[Serializable]
	public class PlayerPreferenceBoolData : CloudUtils.DataFiller, Cloud.Data
	{
		public ScriptFieldPlayerPreferenceBool pref;
		public enum resolver {
			resolveOr,
			resolveAnd,
		}
		public resolver solve;

		public int length() {
			return 1;
		}

		public void fill(byte[] b, int index) {
			b[index]=(pref.f.val)?((byte)1):((byte)0);
		}
		
		public void sync(byte[] b, int index, int length,Cloud.DataVersion exVersion) {
			switch (solve)
			{
				case resolver.resolveAnd:
					pref.f.val = pref.f.val && (b[index] == 1);
					break;
				case resolver.resolveOr:
					pref.f.val = pref.f.val || (b[index] == 1);
					break;
			}
		}
		
		public void register_onchange(Action onchg) {
			pref.f.addOnChange(onchg);
		}
	}
#endregion

#region PlayerPreferenceIntData

	/// <summary>
	/// A 4-byte int merged by Max or Min. With resolveLarger, local 5 and remote 8 gives 8; with
	/// resolveSmaller it stays 5.
	/// </summary>
	[Serializable]
	public class PlayerPreferenceIntData : CloudUtils.DataFiller, Cloud.Data
	{
		public ScriptFieldPlayerPreference pref;
		public enum resolver {
			resolveLarger,
			resolveSmaller,
		}
		public resolver solve;
		
		public int length() {
			return 4;
		}
		
		public void fill(byte[] b, int index) {
			byte[] a=BitConverter.GetBytes(pref.f.val);
			foreach(byte c in a) {
				b[index++]=c;
			}
		}
		
		public void sync(byte[] b, int index, int length,Cloud.DataVersion exVersion) {
			int o=BitConverter.ToInt32(b, index);
			switch (solve)
			{
				case resolver.resolveLarger:
					pref.f.val = Mathf.Max (pref.f.val, o);
					break;
				case resolver.resolveSmaller:
					pref.f.val = Mathf.Min (pref.f.val, o);
					break;
			}
		}
		
		public void register_onchange(Action onchg) {
			pref.f.addOnChange(onchg);
		}
	}
#endregion

#region PlayerPreferenceFloatData

	/// <summary>
	/// A 4-byte float merged like the int entry, using BitConverter.ToSingle to read the remote
	/// value.
	/// </summary>
	[Serializable]
	public class PlayerPreferenceFloatData : CloudUtils.DataFiller, Cloud.Data
	{
		public ScriptFieldPlayerPreferenceFloat pref;
		public enum resolver {
			resolveLarger,
			resolveSmaller,
		}
		public resolver solve;
		
		public int length() {
			return 4;
		}
		
		public void fill(byte[] b, int index) {
			byte[] a=BitConverter.GetBytes(pref.f.val);
			foreach(byte c in a) {
				b[index++]=c;
			}
		}
		
		public void sync(byte[] b, int index, int length,Cloud.DataVersion exVersion) {
			float o=BitConverter.ToSingle(b, index);
			switch (solve)
			{
				case resolver.resolveLarger:
					pref.f.val = Mathf.Max (pref.f.val, o);
					break;
				case resolver.resolveSmaller:
					pref.f.val = Mathf.Min (pref.f.val, o);
					break;
			}
		}
		
		public void register_onchange(Action onchg) {
			pref.f.addOnChange(onchg);
		}
	}
#endregion

#region PlayerPreferenceTransactionData

	/// <summary>
	/// A 12-byte record holding val and spent, written by CloudUtils.FillPpt. Sync reads val as an
	/// int at the start, then spent at start+4.
	/// </summary>
	[Serializable]
	public class PlayerPreferenceTransactionData : CloudUtils.DataFiller, Cloud.Data
	{
		public ScriptFieldPlayerPreferenceTransaction pref;

		public int length() {
			return 12;
		}
		
		public void fill(byte[] b, int index) {
			CloudUtils.FillPpt(pref.f, b, index);
		}
		
		public void sync(byte[] b, int index, int length,DataVersion exVersion)
		{
			int v=BitConverter.ToInt32(b, index);
			index+=4;
			// exVersion is the version read from the received blob. When its version_cloud is 0,
			// spent is read as a 4-byte int; otherwise it is read as an 8-byte long.
			long s=(exVersion.version_cloud==0)?(BitConverter.ToInt32(b, index)):(BitConverter.ToInt64(b, index));
			// The copy with the larger total val+spent wins. Local val 10, spent 5 is 15; remote 8
			// and 9 is 17, so the remote pair is forced in.
			if (v+s > pref.f.val+pref.f.spent)
			{
				pref.f.unsafeForce(v, s);
			}
			// On equal totals, the copy with the smaller val wins. Local 10/5 against remote 7/8
			// both total 15, and 7 < 10, so the remote pair is taken.
			if (v+s == pref.f.val+pref.f.spent && v < pref.f.val)
			{
				pref.f.unsafeForce(v, s);
			}
		}
		
		public void register_onchange(Action onchg) {
			pref.f.addOnChange(onchg);
		}
	}
#endregion

#region OverridableData

	/// <summary>
	/// Contract for top-level entries. sync merges a slice into the local value, given its start
	/// and size plus the received version. register_onchange hooks the callback that marks the blob
	/// dirty.
	/// </summary>
	public interface Data : CloudUtils.DataFiller
	{
		void sync(byte[] data, int start,int size,DataVersion exVersion);
		void register_onchange(Action onchange);
	}

	/// <summary>
	/// Contract for values inside a DataBag. OverrideData replaces the value outright instead of
	/// merging, and Reset restores the default.
	/// </summary>
	public interface OverridableData : CloudUtils.DataFiller
	{
		void OverrideData(byte[] data, int start, int size);
		void Reset();
	}
#endregion

#region OverridablePlayerPref

	/// <summary>
	/// Transaction overwritten whole from its 12-byte slice, with val and spent decoded by
	/// CloudUtils.
	/// </summary>
	public class OverridableTransaction : CloudUtils.DataFiller, OverridableData
	{
		private PlayerPreferenceTransaction ppt;

		public OverridableTransaction(PlayerPreferenceTransaction ppt)
		{
			this.ppt = ppt;
		}

		public void fill(byte[] datas, int index)
		{
			CloudUtils.FillPpt(ppt, datas, index);
		}
		
		public int length()
		{
			return 12;
		}

		public void OverrideData(byte[] b, int index, int size)
		{
			ppt.unsafeForce(CloudUtils.GetTransactionVal(b, index),CloudUtils.GetTransactionSpent(b, index));
		}

		public void Reset()
		{
			ppt.Reset();
		}
	}

	/// <summary>
	/// An int preference stored in 4 bytes and overwritten from them.
	/// </summary>
	public class OverridablePlayerPref : CloudUtils.DataFiller, OverridableData
	{
		private PlayerPreference pp;
		
		public OverridablePlayerPref(PlayerPreference pp)
		{
			this.pp = pp;
		}
		
		public void fill(byte[] datas, int index)
		{
			CloudUtils.FillInt(pp.val, datas, index);
		}
		
		public int length()
		{
			return 4;
		}
		
		public void OverrideData(byte[] b, int index, int size)
		{
			pp.val=BitConverter.ToInt32(b, index);
		}
		
		public void Reset()
		{
			pp.val = pp.defaultValue;
		}
	}
	
	/// <summary>
	/// An enum preference stored as an 8-byte long through Convert.ToInt64. Enum.ToObject throws
	/// ArgumentException unless T is an enum type. Reset converts the stored default with
	/// stringToE.
	/// </summary>
	public class OverridablePlayerPrefEnum<T> : CloudUtils.DataFiller, OverridableData where T : IConvertible
	{
		private PlayerPreferenceEnum<T> pp;
		
		public OverridablePlayerPrefEnum(PlayerPreferenceEnum<T> pp)
		{
			this.pp = pp;
		}
		
		public void fill(byte[] datas, int index)
		{
			CloudUtils.FillLong(Convert.ToInt64(pp.val), datas, index);
		}
		
		public int length()
		{
			return 8;
		}
		
		public void OverrideData(byte[] b, int index, int size)
		{
			pp.val=(T)Enum.ToObject(typeof(T), BitConverter.ToInt64(b, index));
		}
		
		public void Reset()
		{
			pp.val = pp.stringToE(pp.defaultValue);
		}
	}
	
	/// <summary>
	/// A DateTime preference stored as its 8-byte longval.
	/// </summary>
	public class OverridablePlayerPrefDateTime : CloudUtils.DataFiller, OverridableData
	{
		private PlayerPreferenceDateTime pp;
		
		public OverridablePlayerPrefDateTime(PlayerPreferenceDateTime pp)
		{
			this.pp = pp;
		}
		
		public void fill(byte[] datas, int index)
		{
			CloudUtils.FillLong(pp.longval, datas, index);
		}
		
		public int length()
		{
			return 8;
		}
		
		public void OverrideData(byte[] b, int index, int size)
		{
			pp.longval=BitConverter.ToInt64(b, index);
		}
		
		public void Reset()
		{
			pp.Reset();
		}
	}
	
	/// <summary>
	/// A bool stored in 4 bytes, unlike the one-byte PlayerPreferenceBoolData; any nonzero int
	/// reads back as true.
	/// </summary>
	public class OverridablePlayerPrefBool : CloudUtils.DataFiller, OverridableData
	{
		private PlayerPreferenceBool pp;
		
		public OverridablePlayerPrefBool(PlayerPreferenceBool pp)
		{
			this.pp = pp;
		}
		
		public void fill(byte[] datas, int index)
		{
			CloudUtils.FillInt(pp.val?1:0, datas, index);
		}
		
		public int length()
		{
			return 4;
		}
		
		public void OverrideData(byte[] b, int index, int size)
		{
			pp.val=(BitConverter.ToInt32(b, index)==0)?false:true;
		}
		
		public void Reset()
		{
			pp.val = pp.defaultValue;
		}
	}

	/// <summary>
	/// Int array with a 4-byte count header. len is fixed at construction and need not match the
	/// remote count.
	/// </summary>
	public class OverridablePlayerPrefArrayInt : CloudUtils.DataFiller, OverridableData
	{
		private IPlayerPreferenceArrayInt pp;
		private int len;
		private int default_;
		
		public OverridablePlayerPrefArrayInt(IPlayerPreferenceArrayInt pp,int length,int default_)
		{
			this.pp = pp;
			this.len=length;
			this.default_=default_;
		}
		
		/// <summary>
		/// The header goes at index, and element i is written at index+4*(i+1). With len 3 that is
		/// bytes 0-3 for the count and 4-15 for the values, 16 in all, matching length().
		/// </summary>
		public void fill(byte[] datas, int index)
		{
			CloudUtils.FillInt(len,datas,index);
			for (int i=0;i<len;++i)
			{
				index+=4;
				CloudUtils.FillInt(pp[i], datas, index);
			}
		}
		
		public int length()
		{
			return 4+4*len;
		}
		
		/// <summary>
		/// Copies min(len, remote count) values and defaults the rest. With local len 5 and remote
		/// count 3, elements 0-2 come from the blob and 3-4 get default_.
		/// </summary>
		public void OverrideData(byte[] b, int index, int size)
		{
			int l=BitConverter.ToInt32(b,index);
			int m=Mathf.Min(len,l);
			for (int i=0;i<m;++i)
			{
				index+=4;
				pp[i]=BitConverter.ToInt32(b, index);
			}
			for (int i=m;i<len;++i)
			{
				pp[i]=default_;
			}
		}
		
		public void Reset()
		{
			for (int i=0;i<len;++i)
			{
				pp[i]=default_;
			}
		}
	}
	/// <summary>
	/// 2D int array with an 8-byte header of dim1 and dim2, followed by the values row by row.
	/// </summary>
	public class OverridablePlayerPrefArray2DInt : CloudUtils.DataFiller, OverridableData
	{
		private IPlayerPreferenceArray2DInt pp;
		private int dim1;
		private int dim2;
		private int default_;

		public OverridablePlayerPrefArray2DInt(IPlayerPreferenceArray2DInt pp,int dim1,int dim2,int default_)
		{
			this.pp = pp;
			this.dim1=dim1;
			this.dim2=dim2;
			this.default_=default_;
		}
		
		/// <summary>
		/// index is advanced before each write, so the first value lands at start+8, just after the
		/// two header ints.
		/// </summary>
		public void fill(byte[] datas, int index)
		{
			CloudUtils.FillInt(dim1,datas,index);
			index+=4;
			CloudUtils.FillInt(dim2,datas,index);
			for (int i=0;i<dim1;++i)
			{
				for (int j=0;j<dim2;++j)
				{
					index+=4;
					CloudUtils.FillInt(pp[i,j], datas, index);
				}
			}
		}
		
		public int length()
		{
			return 4*dim1*dim2+8;
		}

		/// <summary>
		/// Reads the remote dims and walks the remote rows with the remote row width l2. Columns
		/// beyond dim2 are skipped but their bytes are still stepped over. With a local 2x3 and a
		/// remote 2x4, each row reads 4 values and stores the first 3.
		/// </summary>
		public void OverrideData(byte[] b, int index, int size)
		{
			int end=Math.Min(b.Length, index+size);
			int l1=BitConverter.ToInt32(b,index);
			index+=4;
			int l2=BitConverter.ToInt32(b,index);
			index+=4;
			for (int i=0;i<l1 && i<dim1;++i)
			{
				// end caps reading at the slice size and the array length, so a short slice stops
				// the copy instead of reading past it.
				for (int j=0;j<l2 && index+4<=end;++j)
				{
					if (j<dim2)
						pp[i,j]=BitConverter.ToInt32(b, index);
					index+=4;
				}
			}
			// Cells outside the remote dims get default_. Cells inside them that were not reached
			// before end keep their current value.
			for (int i=0;i<dim1;++i)
			{
				for (int j=0;j<dim2;++j)
				{
					if (i>=l1 || j>=l2)
						pp[i,j]=default_;
				}
			}
		}

		public void Reset()
		{
			for (int i=0;i<dim1;++i)
			{
				for (int j=0;j<dim2;++j)
				{
					pp[i,j]=default_;
				}
			}
		}
	}

	/// <summary>
	/// Bool array: a 4-byte count, then one byte per element.
	/// </summary>
	public class OverridablePlayerPrefArrayBool : CloudUtils.DataFiller, OverridableData
	{
		private IPlayerPreferenceArrayBool pp;
		private int len;
		private bool default_;
		
		public OverridablePlayerPrefArrayBool(IPlayerPreferenceArrayBool pp,int length,bool default_)
		{
			this.pp = pp;
			this.len=length;
			this.default_=default_;
		}
		
		public void fill(byte[] datas, int index)
		{
			CloudUtils.FillInt(len,datas,index);
			index+=4;
			for (int i=0;i<len;++i)
			{
				datas[index++]=pp[i]?((byte)1):((byte)0);
			}
		}
		
		public int length()
		{
			return 4 + len;
		}
		
		/// <summary>
		/// Same min/default rule as the int array, reading one byte per element, where only 1
		/// counts as true.
		/// </summary>
		public void OverrideData(byte[] b, int index, int size)
		{
			int l=BitConverter.ToInt32(b,index);
			index+=4;
			int m=Mathf.Min(len,l);
			for (int i=0;i<m;++i)
			{
				pp[i]=(b[index]==1);
				index++;
			}
			for (int i=m;i<len;++i)
			{
				pp[i]=default_;
			}
		}
		
		public void Reset()
		{
			for (int i=0;i<len;++i)
			{
				pp[i]=default_;
			}
		}
	}

	/// <summary>
	/// 2D bool array: an 8-byte header, then one byte per cell, row by row.
	/// </summary>
	public class OverridablePlayerPrefArray2DBool : CloudUtils.DataFiller, OverridableData
	{
		private IPlayerPreferenceArray2DBool pp;
		private int dim1;
		private int dim2;
		private bool default_;
		
		public OverridablePlayerPrefArray2DBool(IPlayerPreferenceArray2DBool pp,int dim1,int dim2,bool default_)
		{
			this.pp = pp;
			this.dim1=dim1;
			this.dim2=dim2;
			this.default_=default_;
		}
		
		public void fill(byte[] datas, int index)
		{
			CloudUtils.FillInt(dim1,datas,index);
			index+=4;
			CloudUtils.FillInt(dim2,datas,index);
			index+=4;
			for (int i=0;i<dim1;++i)
			{
				for (int j=0;j<dim2;++j)
				{
					datas[index++]=pp[i,j]?((byte)1):((byte)0);
				}
			}
		}
		
		public int length()
		{
			return  8 + dim1*dim2;
		}
		
		/// <summary>
		/// Mirrors the 2D int override with a one-byte stride. index&lt;end stops at the end of the
		/// slice.
		/// </summary>
		public void OverrideData(byte[] b, int index, int size)
		{
			int end=Math.Min(b.Length, index+size);
			int l1=BitConverter.ToInt32(b,index);
			index+=4;
			int l2=BitConverter.ToInt32(b,index);
			index+=4;
			for (int i=0;i<l1 && i<dim1;++i)
			{
				for (int j=0;j<l2 && index<end;++j)
				{
					if (j<dim2)
						pp[i,j]=(b[index]==1);
					index++;
				}
			}
			for (int i=0;i<dim1;++i)
			{
				for (int j=0;j<dim2;++j)
				{
					if (i>=l1 || j>=l2)
						pp[i,j]=default_;
				}
			}
		}
		
		public void Reset()
		{
			for (int i=0;i<dim1;++i)
			{
				for (int j=0;j<dim2;++j)
				{
					pp[i,j]=default_;
				}
			}
		}



	}

	/// <summary>
	/// 3D bool array: a 12-byte header of three dims, then one byte per cell, in i, j, k order.
	/// </summary>
	public class OverridablePlayerPrefArray3DBool : CloudUtils.DataFiller, OverridableData
	{
		private IPlayerPreferenceArray3DBool pp;
		private int dim1;
		private int dim2;
		private int dim3;
		private bool default_;
		
		public OverridablePlayerPrefArray3DBool(IPlayerPreferenceArray3DBool pp,int dim1,int dim2,int dim3,bool default_)
		{
			this.pp = pp;
			this.dim1=dim1;
			this.dim2=dim2;
			this.dim3=dim3;
			this.default_=default_;
		}
		
		public void fill(byte[] datas, int index)
		{
			CloudUtils.FillInt(dim1,datas,index);
			index+=4;
			CloudUtils.FillInt(dim2,datas,index);
			index+=4;
			CloudUtils.FillInt(dim3,datas,index);
			index+=4;
			for (int i=0;i<dim1;++i)
			{
				for (int j=0;j<dim2;++j)
				{
					for (int k=0;k<dim3;++k)
					{
						datas[index++]=pp[i,j,k]?((byte)1):((byte)0);
					}
				}
			}
		}
		
		public int length()
		{
			return  12 + dim1*dim2*dim3;
		}
		
		public void OverrideData(byte[] b, int index, int size)
		{
			int l1=BitConverter.ToInt32(b,index);
			index+=4;
			int l2=BitConverter.ToInt32(b,index);
			index+=4;
			int l3=BitConverter.ToInt32(b,index);
			index+=4;
			// end is computed after the three header reads, so index-12 is the slice start and end
			// is start+size, capped at b.Length.
			int end=Math.Min(b.Length, index-12+size);
			for (int i=0;i<l1 && i<dim1;++i)
			{
				for (int j=0;j<l2 && index<end;++j)
				{
					for (int k=0;k<l3 && index<end;++k)
					{
						if (j<dim2 && k<dim3)
							pp[i,j,k]=(b[index]==1);
						index++;
					}
				}
			}
			for (int i=0;i<dim1;++i)
			{
				for (int j=0;j<dim2;++j)
				{
					for (int k=0;k<dim3;++k)
					{
						// Any cell outside the remote dims is reset to default_; cells inside them
						// that were cut off by end keep their current value.
						if (i>=l1 || j>=l2 || k>=l3)
							pp[i,j,k]=default_;
					}
				}
			}
		}
		
		public void Reset()
		{
			for (int i=0;i<dim1;++i)
			{
				for (int j=0;j<dim2;++j)
				{
					for (int k=0;k<dim3;++k)
					{
						pp[i,j,k]=default_;
					}
				}
			}
		}
		
		
		
	}
#endregion

#region PlayerPreferenceDateTimeData

	/// <summary>
	/// A DateTime stored as its 8-byte ToBinary form, which DateTime.FromBinary turns back into the
	/// value with its Kind. resolveLarger keeps the later time and resolveSmaller the earlier.
	/// </summary>
	[Serializable]
	public class PlayerPreferenceDateTimeData : CloudUtils.DataFiller, Cloud.Data
	{
		public ScriptFieldPlayerPreferenceDateTime pref;
		public enum resolver {
			resolveLarger,
			resolveSmaller,
		}
		public resolver solve;
		
		public int length() {
			return 8;
		}
		
		public void fill(byte[] b, int index) {
			byte[] a=BitConverter.GetBytes(pref.f.val.ToBinary());
			foreach(byte c in a) {
				b[index++]=c;
			}
		}
		
		public void sync(byte[] b, int index, int length,DataVersion exVersion) {
			DateTime o=DateTime.FromBinary(BitConverter.ToInt64(b, index));
			switch (solve)
			{
				case resolver.resolveLarger:
					pref.f.val = (DateTime.Compare(pref.f.val, o) < 0)?o:pref.f.val;
					break;
				case resolver.resolveSmaller:
					pref.f.val = (DateTime.Compare(pref.f.val, o) < 0)?pref.f.val:o;
					break;
			}
		}
		
		public void register_onchange(Action onchg) {
			pref.f.addOnChange(onchg);
		}
	}
#endregion

#region PlayerPreferenceArrayDateTime

	/// <summary>
	/// DateTime array: a 4-byte count, then 8 bytes per element. size is set in the inspector.
	/// </summary>
	[Serializable]
	public class PlayerPreferenceArrayDateTime : CloudUtils.DataFiller, Cloud.Data
	{
		public ScriptFieldPlayerPreferenceArrayDateTime pref;
		public int size;
		public enum resolver {
			resolveLarger,
			resolveSmaller,
		}
		public resolver solve;
		
		public int length() {
			return 4 + 8*size;
		}
		
		public void fill(byte[] b, int index) {
			byte[] a=BitConverter.GetBytes(size);
			foreach(byte c in a) {
				b[index++]=c;
			}
			for (int i=0;i<size;++i)
			{
				a=BitConverter.GetBytes(pref.f[i].ToBinary());
				foreach(byte c in a) {
					b[index++]=c;
				}
			}
		}
		
		/// <summary>
		/// Merges only the first min(size, remote count) elements. Remote extras are not read, and
		/// local elements past the remote count keep their values.
		/// </summary>
		public void sync(byte[] b, int index, int l,DataVersion exVersion) {
			int nbElement=Mathf.Min(size, BitConverter.ToInt32(b, index));
			index+=4;
			for (int i=0;i<nbElement;++i) {
				DateTime o=DateTime.FromBinary(BitConverter.ToInt64(b, index));
				index+=8;
				switch (solve)
				{
				case resolver.resolveLarger:
					pref.f[i] = (DateTime.Compare(pref.f[i], o) < 0)?o:pref.f[i];
					break;
				case resolver.resolveSmaller:
					pref.f[i] = (DateTime.Compare(pref.f[i], o) < 0)?pref.f[i]:o;
					break;
				}
			}
		}
		
		public void register_onchange(Action onchg) {
			pref.f.addOnChange(onchg);
		}
	}
#endregion

#region PlayerPreferenceArrayInt

	/// <summary>
	/// Int array with a 4-byte count header, merged element by element with Max or Min under the
	/// same count rule as the DateTime array.
	/// </summary>
	[Serializable]
	public class PlayerPreferenceArrayInt : CloudUtils.DataFiller, Cloud.Data
	{
		public ScriptFieldPlayerPreferenceArrayInt pref;
		public int size;
		public enum resolver {
			resolveLarger,
			resolveSmaller,
		}
		public resolver solve;
		
		public int length() {
			return 4 + 4*size;
		}
		
		public void fill(byte[] b, int index) {
			byte[] a=BitConverter.GetBytes(size);
			foreach(byte c in a) {
				b[index++]=c;
			}
			for (int i=0;i<size;++i)
			{
				a=BitConverter.GetBytes(pref.f[i]);
				foreach(byte c in a) {
					b[index++]=c;
				}
			}
		}
		
		public void sync(byte[] b, int index, int l,DataVersion exVersion) {
			int nbElement=Mathf.Min(size, BitConverter.ToInt32(b, index));
			index+=4;
			for (int i=0;i<nbElement;++i) {
				int o=BitConverter.ToInt32(b, index);
				index+=4;
				switch (solve)
				{
				case resolver.resolveLarger:
					pref.f[i] = Mathf.Max (pref.f[i], o);
					break;
				case resolver.resolveSmaller:
					pref.f[i] = Mathf.Min (pref.f[i], o);
					break;
				}
			}
		}
		
		public void register_onchange(Action onchg) {
			pref.f.addOnChange(onchg);
		}
	}
#endregion

#region PlayerPreferenceArrayBool

	/// <summary>
	/// Bool array with a 4-byte count header, then one byte per element, merged with Or/And.
	/// </summary>
	[Serializable]
	public class PlayerPreferenceArrayBool : CloudUtils.DataFiller, Cloud.Data
	{
		public ScriptFieldPlayerPreferenceArrayBool pref;
		public int size;
		public enum resolver {
			resolveOr,
			resolveAnd,
		}
		public resolver solve;
		
		public int length() {
			return 4 + size;
		}
		
		public void fill(byte[] b, int index) {
			byte[] a=BitConverter.GetBytes(size);
			foreach(byte c in a) {
				b[index++]=c;
			}
			for (int i=0;i<size;++i)
			{
				// index already points past the header, so element i goes at index+i without
				// advancing index.
				b[index+i]=(pref.f[i])?((byte)1):((byte)0);
			}
		}
		
		public void sync(byte[] data, int index, int length,DataVersion exVersion) {
			int nbElement=Mathf.Min(size, BitConverter.ToInt32(data, index));
			index+=4;
			for (int i=0;i<nbElement;++i) {
				bool o=(data[index++]==1);
				switch (solve)
				{
				case resolver.resolveAnd:
					pref.f[i] = (pref.f[i] && o);
					break;
				case resolver.resolveOr:
					pref.f[i] = (pref.f[i] || o);
					break;
				}
			}
		}
		
		public void register_onchange(Action onchg) {
			pref.f.addOnChange(onchg);
		}
	}
#endregion


#region PlayerPreferenceArray2DInt

	/// <summary>
	/// 2D int array: sizeX and sizeY as the header, then row-major values, merged cell by cell.
	/// </summary>
	[Serializable]
	public class PlayerPreferenceArray2DInt : CloudUtils.DataFiller, Cloud.Data
	{
		public ScriptFieldPlayerPreferenceArray2DInt pref;
		public int sizeX;
		public int sizeY;
		public enum resolver {
			resolveLarger,
			resolveSmaller,
		}
		public resolver solve;
		
		public int length() {
			return  4 + 4 + 4*sizeX*sizeY;
		}
		
		public void fill(byte[] b, int index) {
			byte[] a=BitConverter.GetBytes(sizeX);
			foreach(byte c in a) {
				b[index++]=c;
			}
			a=BitConverter.GetBytes(sizeY);
			foreach(byte c in a) {
				b[index++]=c;
			}
			for (int i=0;i<sizeX;++i)
			{
				for (int j=0;j<sizeY;++j)
				{
					a=BitConverter.GetBytes(pref.f[i,j]);
					foreach(byte c in a) {
						b[index++]=c;
					}
				}
			}
		}
		
		/// <summary>
		/// Each row starts at rowStart plus i times the remote row width, so a wider remote row is
		/// skipped correctly. With sizeY 3 and remote2 5, row i starts 20*i bytes in, and 3 values
		/// are read from it.
		/// </summary>
		public void sync(byte[] b, int index, int l,DataVersion exVersion) {
			int nbElement1=Mathf.Min(sizeX, BitConverter.ToInt32(b, index));
			index+=4;
			int remote2=BitConverter.ToInt32(b, index);
			int nbElement2=Mathf.Min(sizeY, remote2);
			index+=4;
			int rowStart=index;
			for (int i=0;i<nbElement1;++i) {
				index=rowStart+i*4*remote2;
				for (int j=0;j<nbElement2;++j) {
					int o=BitConverter.ToInt32(b, index);
					index+=4;
					switch (solve)
					{
					case resolver.resolveLarger:
						pref.f[i,j] = Mathf.Max (pref.f[i,j], o);
						break;
					case resolver.resolveSmaller:
						pref.f[i,j] = Mathf.Min (pref.f[i,j], o);
						break;
					}
				}
			}
		}
		
		public void register_onchange(Action onchg) {
			pref.f.addOnChange(onchg);
		}
	}
#endregion

#region PlayerPreferenceArray2DBool

	/// <summary>
	/// 2D bool array: an 8-byte header, then one byte per cell, merged with Or/And.
	/// </summary>
	[Serializable]
	public class PlayerPreferenceArray2DBool : CloudUtils.DataFiller, Cloud.Data
	{
		public ScriptFieldPlayerPreferenceArray2DBool pref;
		public int sizeX;
		public int sizeY;
		public enum resolver {
			resolveOr,
			resolveAnd,
		}
		public resolver solve;
		
		public int length() {
			return 4 + 4 + sizeX*sizeY;
		}
		
		public void fill(byte[] b, int index) {
			byte[] a=BitConverter.GetBytes(sizeX);
			foreach(byte c in a) {
				b[index++]=c;
			}
			a=BitConverter.GetBytes(sizeY);
			foreach(byte c in a) {
				b[index++]=c;
			}
			for (int i=0;i<sizeX;++i)
			{
				for (int j=0;j<sizeY;++j)
				{
					b[index++]=(pref.f[i,j])?((byte)1):((byte)0);
				}
			}
		}
		
		public void sync(byte[] b, int index, int l,DataVersion exVersion) {
			int nbElement1=Mathf.Min(sizeX, BitConverter.ToInt32(b, index));
			index+=4;
			int remote2=BitConverter.ToInt32(b, index);
			int nbElement2=Mathf.Min(sizeY, remote2);
			index+=4;
			int rowStart=index;
			for (int i=0;i<nbElement1;++i) {
				// The row stride is the remote width in bytes, since each cell takes one byte.
				index=rowStart+i*remote2;
				for (int j=0;j<nbElement2;++j) {
					bool o=(b[index++]==1);
					switch (solve)
					{
					case resolver.resolveAnd:
						pref.f[i,j] = (pref.f[i,j] && o);
						break;
					case resolver.resolveOr:
						pref.f[i,j] = (pref.f[i,j] || o);
						break;
					}
				}
			}
		}
		
		public void register_onchange(Action onchg) {
			pref.f.addOnChange(onchg);
		}
	}
#endregion

#region DataBag
	/// <summary>
	/// A DataBehaviour whose single slice is itself a complete uncompressed CloudUtils blob of
	/// OverridableData entries. That lets a subclass replace a group of values at once when
	/// OverrideValues approves, instead of merging them one by one.
	/// </summary>
	[Serializable]
	public abstract class DataBag : DataBehaviour
	{
		/// <summary>
		/// The inner entry table. fill, length and sync all read it, so it must return the same
		/// keys and sizes each time for the slice layout to hold.
		/// </summary>
		public abstract Dictionary<string,OverridableData> datas { get; }

		public static string key(PlayerPreferenceRoot p) { return p.key; }
		public static string key(PlayerPreferenceArrayPackedRoot p) { return p.key; }

		/// <summary>
		/// Helpers that wrap a preference in the matching Overridable type under the preference's
		/// key. Dictionary.Add throws ArgumentException if two preferences share a key.
		/// </summary>
		public static void A(Dictionary<string,OverridableData> d,PlayerPreference p)
		{
			d.Add(key(p),new OverridablePlayerPref(p));
		}
		public static void A(Dictionary<string,OverridableData> d,PlayerPreferenceBool p)
		{
			d.Add(key(p),new OverridablePlayerPrefBool(p));
		}
		public static void A(Dictionary<string,OverridableData> d,PlayerPreferenceDateTime p)
		{
			d.Add(key(p),new OverridablePlayerPrefDateTime(p));
		}
		public static void A(Dictionary<string,OverridableData> d,PlayerPreferenceTransaction p)
		{
			d.Add(key(p),new OverridableTransaction(p));
		}
		public static void A<E>(Dictionary<string,OverridableData> d,PlayerPreferenceEnum<E> p) where E : IConvertible
		{
			d.Add(key(p),new OverridablePlayerPrefEnum<E>(p));
		}
		public static void A(Dictionary<string,OverridableData> d,global::PlayerPreferenceArrayInt p,int dim1)
		{
			d.Add(key(p),new OverridablePlayerPrefArrayInt(p,dim1,p.defaultValue));
		}
		public static void A(Dictionary<string,OverridableData> d,PlayerPreferenceArrayIntPackaged p,int dim1)
		{
			d.Add(key(p),new OverridablePlayerPrefArrayInt(p,dim1,p.defaultValue));
		}
		public static void A(Dictionary<string,OverridableData> d,global::PlayerPreferenceArrayBool p,int dim1)
		{
			d.Add(key(p),new OverridablePlayerPrefArrayBool(p,dim1,p.defaultValue));
		}
		public static void A(Dictionary<string,OverridableData> d,PlayerPreferenceArrayBoolPackaged p,int dim1)
		{
			d.Add(key(p),new OverridablePlayerPrefArrayBool(p,dim1,p.defaultValue));
		}
		public static void A(Dictionary<string,OverridableData> d,global::PlayerPreferenceArray2DInt p,int dim1,int dim2)
		{
			d.Add(key(p),new OverridablePlayerPrefArray2DInt(p,dim1,dim2,p.defaultValue));
		}
		public static void A(Dictionary<string,OverridableData> d,PlayerPreferenceArray2DIntPackaged p,int dim1,int dim2)
		{
			d.Add(key(p),new OverridablePlayerPrefArray2DInt(p,dim1,dim2,p.defaultValue));
		}
		public static void A(Dictionary<string,OverridableData> d,global::PlayerPreferenceArray2DBool p,int dim1,int dim2)
		{
			d.Add(key(p),new OverridablePlayerPrefArray2DBool(p,dim1,dim2,p.defaultValue));
		}
		public static void A(Dictionary<string,OverridableData> d,PlayerPreferenceArray2DBoolPackaged p,int dim1,int dim2)
		{
			d.Add(key(p),new OverridablePlayerPrefArray2DBool(p,dim1,dim2,p.defaultValue));
		}
		public static void A(Dictionary<string,OverridableData> d,PlayerPreferenceArray3DBool p,int dim1,int dim2,int dim3)
		{
			d.Add(key(p),new OverridablePlayerPrefArray3DBool(p,dim1,dim2,dim3,p.defaultValue));
		}
		public static void A(Dictionary<string,OverridableData> d,PlayerPreferenceArray3DBoolPackaged p,int dim1,int dim2,int dim3)
		{
			d.Add(key(p),new OverridablePlayerPrefArray3DBool(p,dim1,dim2,dim3,p.defaultValue));
		}


		/// <summary>
		/// Packs the inner table uncompressed and copies it into the parent buffer at start. The
		/// copy fits only if this size equals length().
		/// </summary>
		public override void fill(byte[] data, int start) 
		{
			byte[] alldatas=CloudUtils.GetData(false,false,datas);
			System.Array.Copy(alldatas,0,data,start,alldatas.Length);
		}
		public override int length() 
		{
			return CloudUtils.dataLength(datas);
		}
		/// <summary>
		/// Copies out its own slice, unpacks it as an inner blob, and overwrites every local entry
		/// whose key appears in it. Inner keys with no local entry are ignored. This happens only
		/// when OverrideValues returns true; otherwise the received values are discarded.
		/// </summary>
		public override void sync(byte[] data, int start, int size,DataVersion exVersion) 
		{
			byte[] localData = new byte[size];
			System.Array.Copy(data,start,localData,0,size);
			CloudUtils.SetData(false,localData, false, (byte[] data3, Dictionary<string, int> offsets, Dictionary<string, int> lengths) =>
			                   {
				if(OverrideValues(data3,offsets,lengths))
				{
					foreach (var p in offsets)
					{
						if (datas.ContainsKey(p.Key))
							datas[p.Key].OverrideData(data3,p.Value,lengths[p.Key]);
					}
				}
			});
		}
		
		/// <summary>
		/// Decides whether the received inner blob replaces the local values; the decoded bytes,
		/// offsets and lengths are passed so the subclass can inspect entries first.
		/// </summary>
		public abstract bool OverrideValues(byte[] datasss,Dictionary<string, int> offsets,Dictionary<string, int> lengths);
	}

#endregion
}
