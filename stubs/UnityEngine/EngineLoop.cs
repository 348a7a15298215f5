// Stand-in for Unity's player loop (Unity is not here): calls the scripts' messages by name
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), runs coroutines and Invoke,
// advances Time by a fixed step, applies Destroy at the end of the frame and builds the scenes the game loads.
// Each frame starts by handing the game the callbacks the AndroidPlugin stand-in holds, as the phone's plugin does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float frameTime = 1f / 60f;
        /// <summary>Scene builders by name: the host's part of a scene file.</summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        /// <summary>Scene names by build index.</summary>
        public static readonly List<string> sceneNames = new List<string>();
        /// <summary>Exceptions thrown by the scripts' messages (Unity logs them and goes on).</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Component> live = new List<Component>();
        static readonly HashSet<Component> awake = new HashSet<Component>(), started = new HashSet<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<KeyValuePair<float, Action>> delays = new List<KeyValuePair<float, Action>>();
        internal static readonly HashSet<UnityEngine.UI.Graphic> dirtyGraphics = new HashSet<UnityEngine.UI.Graphic>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static string activeScene = "";
        internal static string pendingScene;
        internal static AsyncOperation pendingAsync;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        class InvokeCall { public MonoBehaviour owner; public string method; public float at, repeat; }

        /// <summary>Registers an object that Resources.Load returns for this path (a prefab the repo has no file for).</summary>
        public static void AddResource(string path, Object o) { resources[path] = o; }

        /// <summary>Forgets every object, coroutine and timer, and resets Time and the prefs (tests start from here).</summary>
        public static void Reset(string persistentDataPath = null)
        {
            // objects that OnDisable/OnDestroy make on the way out go too
            for (int pass = 0; pass < 10 && objects.Count > 0; pass++)
                foreach (var g in objects.ToArray()) if (!g) objects.Remove(g); else if (g.transform.parent == null) DestroyNow(g);
            objects.Clear(); live.Clear(); awake.Clear(); started.Clear(); coroutines.Clear(); invokes.Clear(); delays.Clear();
            pendingDestroy.Clear(); disabledForDestroy.Clear(); dirtyGraphics.Clear(); resources.Clear(); exceptions.Clear(); scenes.Clear(); sceneNames.Clear();
            pendingScene = null; pendingAsync = null; activeScene = "";
            Time.Reset();
            if (persistentDataPath != null) Application.persistentDataPath = persistentDataPath;
            PlayerPrefs.Reload();
            Input.Reset();
        }

        /// <summary>Builds a scene through its registered builder, as loading the first scene does.</summary>
        public static void LoadFirstScene(string name) { SwitchScene(name); }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

        /// <summary>Runs frames until the condition holds or maxFrames pass; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Step(); }
            return condition();
        }

        public static void Step()
        {
            Time.Advance();
            AndroidPlugin.Core.runCallbacks(e => { exceptions.Add(e); Debug.LogException(e); });
            foreach (var c in Behaviours())
                if (!started.Contains(c) && Runs(c))
                {
                    started.Add(c);
                    var r = Call(c, "Start", null);
                    if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
                }
            // No FixedUpdate message is ever sent in this loop, while Unity calls FixedUpdate on
            // its own fixed timestep before Update.
            foreach (var c in Behaviours()) if (started.Contains(c) && Runs(c)) Call(c, "Update", null);
            RunCoroutines(false);
            foreach (var d in delays.Where(d => d.Key <= Time.time).ToArray()) { delays.Remove(d); d.Value(); }
            foreach (var iv in invokes.ToArray())
            {
                if (!invokes.Contains(iv) || iv.at > Time.time) continue;
                if (!iv.owner) { invokes.Remove(iv); continue; }
                if (iv.repeat >= 0) iv.at += Math.Max(iv.repeat, frameTime); else invokes.Remove(iv);
                Call(iv.owner, iv.method, null);
            }
            foreach (var c in Behaviours()) if (started.Contains(c) && Runs(c)) Call(c, "LateUpdate", null);
            foreach (var g in dirtyGraphics.ToArray()) { dirtyGraphics.Remove(g); if (g && g.isActiveAndEnabled) Guard(g.Rebuild); }
            RunCoroutines(true);
            ApplyDestroys();
            if (pendingAsync != null)
            {
                var a = pendingAsync;
                // Progress climbs a fixed 0.3 per Step and is held at 0.9. Starting from 0, the
                // scene therefore switches on the third Step after pendingAsync is set (0.3, 0.6,
                // 0.9), provided allowSceneActivation is true. In Unity, progress follows the real
                // loading work, though it too stops at 0.9 until activation is allowed.
                a.progress = Math.Min(0.9f, a.progress + 0.3f);
                if (a.progress >= 0.9f && a.allowSceneActivation) { pendingAsync = null; SwitchScene(a.scene); a.progress = 1f; a.isDone = true; }
            }
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; SwitchScene(s); }
        }

        static void ApplyDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray(); pendingDestroy.Clear();
                foreach (var o in list) if (o) DestroyNow(o);
            }
        }

        static void SwitchScene(string name)
        {
            foreach (var g in objects.ToArray())
                if (g && g.transform.parent == null && !g.keepOnLoad) DestroyNow(g);
            activeScene = name;
            if (scenes.TryGetValue(name, out var build)) build();
            else Debug.LogWarning("Scene '" + name + "' has no builder");
            ApplyDestroys();
        }

        static bool Runs(Component c) { return c && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy; }

        static List<Component> Behaviours()
        {
            return live.Where(c => c is MonoBehaviour).OrderBy(c => Order(c.GetType())).ThenBy(c => c.id).ToList();
        }

        static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
        static int Order(Type t)
        {
            if (!orders.TryGetValue(t, out int o))
                orders[t] = o = (t.GetCustomAttributes(typeof(DefaultExecutionOrder), true).FirstOrDefault() as DefaultExecutionOrder)?.order ?? 0;
            return o;
        }

        internal static bool IsAwake(Component c) { return awake.Contains(c); }

        internal static void Wake(Component c)
        {
            if (awake.Contains(c) || !c) return;
            awake.Add(c); live.Add(c);
            Call(c, "Awake", null);
            if (c && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Call(c, "OnEnable", null);
        }

        internal static void Activate(GameObject g)
        {
            foreach (var c in g.components.ToArray())
            {
                if (!c || !g.activeInHierarchy) continue;
                if (!awake.Contains(c)) Wake(c);
                else if (c is Behaviour b && b.enabled) Call(c, "OnEnable", null);
            }
            foreach (var t in g.transform.children.ToArray())
                if (t && t.gameObject.activeSelf && g.activeInHierarchy) Activate(t.gameObject);
        }

        internal static void Deactivate(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var t in g.transform.children.ToArray()) if (t) Deactivate(t.gameObject);
            foreach (var c in g.components.ToArray())
            {
                if (c is Behaviour b && b.enabled && awake.Contains(c)) Call(c, "OnDisable", null);
                if (c is MonoBehaviour mb) StopAllCoroutines(mb);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                // as Unity: the whole hierarchy is deactivated (OnDisable everywhere) before anything in it is destroyed
                if (g.activeInHierarchy) DisableTree(g);
                foreach (var t in g.transform.children.ToArray()) if (t) DestroyNow(t.gameObject);
                bool active = g.activeInHierarchy;
                foreach (var c in g.components.ToArray()) DestroyComponent(c, active);
                g.destroyed = true;
                g.transform.SetParentInternal(null);
                objects.Remove(g);
            }
            else if (o is Component c)
            {
                // Destroying a Transform takes its whole GameObject with it in this stub. Unity
                // refuses to destroy a Transform and logs an error telling the caller to destroy
                // the GameObject instead.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static readonly HashSet<Component> disabledForDestroy = new HashSet<Component>();
        static void DisableTree(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c && c is Behaviour b && b.enabled && awake.Contains(c) && disabledForDestroy.Add(c)) Call(c, "OnDisable", null);
            foreach (var t in g.transform.children.ToArray()) if (t && t.gameObject.activeSelf) DisableTree(t.gameObject);
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (active && c is Behaviour b && b.enabled && awake.Contains(c) && !disabledForDestroy.Remove(c)) Call(c, "OnDisable", null);
            disabledForDestroy.Remove(c);
            if (awake.Contains(c)) Call(c, "OnDestroy", null);
            if (c is MonoBehaviour mb) { StopAllCoroutines(mb); invokes.RemoveAll(i => i.owner == (object)mb); }
            c.destroyed = true;
            awake.Remove(c); started.Remove(c); live.Remove(c);
        }

        internal static void Delay(float t, Action a) { delays.Add(new KeyValuePair<float, Action>(Time.time + t, a)); }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type t, string name, int args)
        {
            string key = t.FullName + "." + name + "/" + args;
            if (methods.TryGetValue(key, out var m)) return m;
            for (var ty = t; ty != null && m == null; ty = ty.BaseType)
                m = ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                      .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == args && !mi.IsGenericMethodDefinition);
            methods[key] = m;
            return m;
        }

        static object Call(object target, string name, object arg)
        {
            var m = FindMethod(target.GetType(), name, 0);
            if (m == null) return null;
            object r = null;
            Guard(() => r = m.Invoke(target, null));
            return r;
        }

        internal static void CallMessage(object target, string name, object arg = null)
        {
            var m = arg != null ? FindMethod(target.GetType(), name, 1) : null;
            if (m != null) { Guard(() => m.Invoke(target, new[] { arg })); return; }
            m = FindMethod(target.GetType(), name, 0);
            if (m != null) Guard(() => m.Invoke(target, null));
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                exceptions.Add(e);
                Debug.LogException(e);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner && c.root == routine) c.stopped = true;
        }

        internal static void StopCoroutine(MonoBehaviour owner, string method)
        {
            foreach (var c in coroutines)
                if (c.owner == (object)owner && c.root.GetType().Name.StartsWith("<" + method + ">")) c.stopped = true;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner) c.stopped = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.stopped || co.done || !co.owner) { Finish(co); continue; }
                if (co.waitedFrame == Time.frameCount && !(co.wait is WaitForEndOfFrame)) continue;
                var w = co.wait;
                bool ready;
                if (w is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame) ready = false;
                else if (w is WaitForSeconds ws) ready = Time.time >= co.until;
                else if (w is Coroutine inner) ready = inner.done;
                else if (w is AsyncOperation ao) ready = ao.isDone;
                else ready = true;
                if (ready) Advance(co);
            }
        }

        static void Finish(Coroutine co) { co.done = true; coroutines.Remove(co); }

        static void Advance(Coroutine co)
        {
            while (true)
            {
                if (co.stopped || !co.owner) { Finish(co); return; }
                var top = co.stack.Peek();
                bool more = false;
                Guard(() => more = top.MoveNext());
                if (co.stopped) { Finish(co); return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = cur;
                co.waitedFrame = Time.frameCount;
                if (cur is WaitForSeconds ws) co.until = Time.time + ws.m_Seconds;
                return;
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeCall { owner = owner, method = method, at = Time.time + Math.Max(0f, time), repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }
    }
}
