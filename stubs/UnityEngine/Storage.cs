// Stand-in for UnityEngine.PlayerPrefs, Resources and SceneManagement (Unity is not here): prefs kept in a file
// under Application.persistentDataPath, data files read from the Resources folder shipped beside the program,
// blank placeholders for art, and scenes built by the host's builders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('\t');
                        if (i > 0) values[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
                    }
                return values;
            }
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// <summary>Forgets the values in memory: the next read loads them from the file, as a new run does.</summary>
        internal static void Reload() { values = null; }

        public static void SetInt(string key, int value) { Values[key] = "i" + value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = "s" + value; }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && v[0] == 'i' ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out var v) && v[0] == 'f' ? float.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v[0] == 's' ? v.Substring(1) : defaultValue;
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>The shipped data folder: UNITY_RESOURCES_PATH, else "Resources" beside the program.</summary>
        public static string folder = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") ?? Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Like Unity, a path loads the same object again until it is unloaded.</summary>
        public static Object Load(string path, Type type)
        {
            if (EngineLoop.resources.TryGetValue(path, out var o) && type.IsInstanceOfType(o)) return o;
            string key = type.FullName + ":" + path;
            if (loaded.TryGetValue(key, out o) && o) return o;
            o = LoadNew(path, type);
            if (o != null) loaded[key] = o;
            return o;
        }

        static Object LoadNew(string path, Type type)
        {
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                var dir = Path.GetDirectoryName(Path.Combine(folder, path));
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                if (type == typeof(TextAsset)) return null;
            }
            // An asset that is missing gives a blank placeholder of the asked type here, or null
            // for Object, components, GameObject, abstract and ScriptableObject types, unlike
            // Unity, which gives null for any path with no asset.
            return Placeholder(type, path);
        }

        static Object Placeholder(Type type, string path)
        {
            if (type == typeof(Object) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsAbstract
                || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            Object o;
            if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            else o = (Object)Copier.NewInstance(type);
            o.name = Path.GetFileName(path);
            return o;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest();
            // The load runs in a callback delayed by one frameTime and progress jumps straight
            // from 0 to 1, unlike Unity, which loads in the background and reports progress along
            // the way.
            EngineLoop.Delay(EngineLoop.frameTime, () => { r.asset = Load(path, type); r.progress = 1f; r.isDone = true; });
            return r;
        }
        /// <summary>
        /// Any path gives a blank placeholder, or null for the types Placeholder skips, unlike
        /// Unity, which returns the named built-in asset.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object { return (T)Placeholder(typeof(T), path); }
        public static void UnloadAsset(Object o) { foreach (var k in loaded.Where(kv => kv.Value == (object)o).Select(kv => kv.Key).ToList()) loaded.Remove(k); }
        /// <summary>
        /// The whole load cache is cleared at once and the operation is already finished, unlike
        /// Unity, which frees only unreferenced assets in the background.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { loaded.Clear(); return new AsyncOperation { isDone = true, progress = 1f }; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = EngineLoop.activeScene }; }
        public static void LoadScene(string sceneName) { EngineLoop.pendingScene = sceneName; }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(EngineLoop.sceneNames[sceneBuildIndex]); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var a = new AsyncOperation { scene = sceneName };
            EngineLoop.pendingAsync = a;
            return a;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(EngineLoop.sceneNames[sceneBuildIndex]); }
    }
}
