/*
 * Loads Unity Resources assets by path through one persistent component and remembers each asset
 * by name with a weak reference, so repeated requests reuse it while something else still holds
 * it. Get loads synchronously. WithRes queues an enumerator that Update advances one step per
 * frame, in request order, and then hands the asset to a callback. Both paths share the same
 * name-keyed cache, so an asset loaded by one path is found by the other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

//Ce script s'utilise en mode singleton ResLoader.I.Get<T>(resref);
public class ResLoader : MonoBehaviour
{
    static ResLoader i;
    public Dictionary<string, WeakReference> cache;

    public static ResLoader I
    {
        get
        {
            // Unity's overloaded bool check treats a destroyed component as missing, so a new one
            // is found or created.
            if (!i)
            {
                i = FindObjectOfType<ResLoader>();
                if (!i)
                {
                    var go = new GameObject("ResLoader");
                    i = go.AddComponent<ResLoader>();
                    DontDestroyOnLoad(go);
                }
            }
            return i;
        }
    }

    /* Assure la responsabilité de l'unload de la référence. N utiliser ce que si l'on sait ce que l'on fait. */
    public void Unload(UnityEngine.Object obj)
    {
        Resources.UnloadAsset(obj);
    }

    /* Assure la responsabilité de l'unload de la référence. N utiliser ce que si l'on sait ce que l'on fait. */
    public void GC()
    {
        // Managed garbage is collected before UnloadUnusedAssets so that dropped managed
        // references no longer keep assets counted as used, then collected again afterwards.
        System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced);
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Optimized);
        System.GC.Collect();
    }

    public T Get<T>(ResRef r) where T: UnityEngine.Object
    {
        return Get<T>(r.res);
    }

    public T Get<T>(string name) where T : UnityEngine.Object
    {
        if (cache == null)
            cache = new Dictionary<string, WeakReference>();

        // A stale entry is removed and the asset is reloaded: its target was collected, destroyed,
        // or is not a T. A null load result is still cached and is dropped on the next request.
        if (cache.ContainsKey(name))
        {
            var w = cache[name];
            if (w.IsAlive)
            {
                var t = w.Target as T;
                if (t)
                    return (T)w.Target;
            }
            cache.Remove(name);
        }

        var r = Resources.Load<T>(name);
        cache.Add(name, new WeakReference(r));
        return r;
    }

    public List<IEnumerator> actions { get; private set; }

    public void WithRes<T>(ResRef r, Action<T> action) where T : UnityEngine.Object
    {
        WithRes<T>(r.res, action);
    }

    public void WithRes<T>(string s, Action<T> action) where T : UnityEngine.Object
    {
        if (actions == null)
            actions = new List<IEnumerator>();

        actions.Add(Assync<T>(s, action));
    }

    void Update()
    {
        if (actions != null && actions.Count > 0)
        {
            // Only the head of the queue advances, so a second request waits until the first has
            // finished.
            var act = actions[0];
            if (!act.MoveNext())
                actions.RemoveAt(0);
        }
    }

    IEnumerator Assync<T>(string name, Action<T> action) where T : UnityEngine.Object
    {
        if (cache == null)
            cache = new Dictionary<string, WeakReference>();

        if (cache.ContainsKey(name))
        {
            var w = cache[name];
            if (w.IsAlive)
            {
                var t = w.Target as T;
                if (t)
                {
                    action(t);
                    yield break;
                }
            }
            cache.Remove(name);
        }

        var request = Resources.LoadAsync<T>(name);
        request.priority = 0;
        while (!request.isDone)
            yield return false;

        cache[name] = new WeakReference(request.asset);
        action((T)request.asset);
    }
}

[Serializable]
public class ResRef
{
    public string res;
}

[Serializable]
public class AssetPath
{
    public string res;
}
