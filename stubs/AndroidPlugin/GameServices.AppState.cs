// Stand-in for the AndroidPlugin native plugin (not here): GameServices.AppState, the cloud save slots. Each
// slot's bytes are kept in a file "state<key>.bin" in folder: the path a test sets, else the environment
// variable ANDROIDPLUGIN_APPSTATE_DIR, else <system temp>/AndroidPlugin/AppState. When signed in: load reports
// onStateLoaded with the stored bytes (status 0; 2002 and null when the slot is empty), updateImmediate stores
// the bytes. A test may set up a server version with setConflict: the next load or updateImmediate of that slot
// then reports onStateConflict with the local and server versions, and resolve stores the chosen bytes.
using System;
using System.Collections.Generic;
using System.IO;

namespace AndroidPlugin
{
	public static partial class GameServices
	{
		public static class AppState
		{
			public const int STATUS_OK = 0;
			public const int STATUS_STATE_KEY_NOT_FOUND = 2002;

			static string folderSet;
			static readonly Dictionary<int, byte[]> serverVersions = new Dictionary<int, byte[]>();
			static readonly Dictionary<int, string> conflictVersions = new Dictionary<int, string>();
			static int versions;

			/// <summary>Where the slots are kept.</summary>
			public static string folder
			{
				get
				{
					if (!string.IsNullOrEmpty(folderSet))
						return folderSet;
					string env = Environment.GetEnvironmentVariable("ANDROIDPLUGIN_APPSTATE_DIR");
					if (!string.IsNullOrEmpty(env))
						return env;
					return Path.Combine(Path.GetTempPath(), "AndroidPlugin", "AppState");
				}
				set { folderSet = value; }
			}

			static string file(int stateKey)
			{
				return Path.Combine(folder, "state" + stateKey + ".bin");
			}

			/// <summary>The bytes stored in a slot, or null.</summary>
			public static byte[] stored(int stateKey)
			{
				string f = file(stateKey);
				return File.Exists(f) ? File.ReadAllBytes(f) : null;
			}

			static void store(int stateKey, byte[] data)
			{
				Directory.CreateDirectory(folder);
				File.WriteAllBytes(file(stateKey), data ?? new byte[0]);
			}

			/// <summary>Test call: the server holds other bytes for this slot; the next load or update conflicts.</summary>
			public static void setConflict(int stateKey, byte[] serverData)
			{
				serverVersions[stateKey] = serverData;
				conflictVersions[stateKey] = "v" + (++versions);
			}

			static bool conflict(int stateKey, byte[] localData)
			{
				byte[] server;
				if (!serverVersions.TryGetValue(stateKey, out server))
					return false;
				string version = conflictVersions[stateKey];
				Core.print("GameServices.AppState: conflict on slot " + stateKey + " (" + version + ")");
				Core.send(h => h.GameServices_onStateConflict(stateKey, version, localData, server));
				return true;
			}

			public static void load(int stateKey)
			{
				if (!connected("AppState.load(" + stateKey + ")"))
					return;
				byte[] data = stored(stateKey);
				if (conflict(stateKey, data))
					return;
				int status = data == null ? STATUS_STATE_KEY_NOT_FOUND : STATUS_OK;
				Core.print("GameServices.AppState.load(" + stateKey + "): " + (data == null ? "empty" : data.Length + " bytes"));
				Core.send(h => h.GameServices_onStateLoaded(status, stateKey, data));
			}

			public static void updateImmediate(int stateKey, byte[] data)
			{
				if (!connected("AppState.updateImmediate(" + stateKey + ")"))
					return;
				if (conflict(stateKey, data))
					return;
				store(stateKey, data);
				Core.print("GameServices.AppState.updateImmediate(" + stateKey + ", " + (data == null ? 0 : data.Length) + " bytes)");
			}

			public static void resolve(int stateKey, string resolvedVersion, byte[] data)
			{
				if (!connected("AppState.resolve(" + stateKey + ")"))
					return;
				string version;
				if (conflictVersions.TryGetValue(stateKey, out version) && version != resolvedVersion)
				{
					Core.print("GameServices.AppState.resolve(" + stateKey + ", " + resolvedVersion + "): not the conflicting version " + version + ", dropped");
					return;
				}
				serverVersions.Remove(stateKey);
				conflictVersions.Remove(stateKey);
				store(stateKey, data);
				Core.print("GameServices.AppState.resolve(" + stateKey + ", " + resolvedVersion + ", " + (data == null ? 0 : data.Length) + " bytes)");
			}

			internal static void reset()
			{
				folderSet = null;
				serverVersions.Clear();
				conflictVersions.Clear();
				versions = 0;
			}
		}
	}
}
