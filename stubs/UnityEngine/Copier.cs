// Part of the Unity engine stand-in (Unity is not here): Instantiate's copy, which follows Unity's serialization
// rules: public and [SerializeField] fields of serializable types are copied, references inside the copied
// hierarchy point at the copies, and everything else keeps the value the new object was built with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Copier
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static object NewInstance(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name) { layer = src.layer, tag = src.tag, isStatic = src.isStatic };
            if (src.transform is RectTransform) g.AddComponent(typeof(RectTransform));
            if (!src.activeSelf) g.SetActive(false);
            map[src] = g; map[src.transform] = g.transform;
            foreach (var c in src.components.Skip(1))
            {
                if (!c) continue;
                var nc = (Component)NewInstance(c.GetType());
                nc.gameObject = g;
                g.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                var cg = CloneHierarchy(child.gameObject, map);
                cg.transform.SetParentInternal(g.transform);
            }
            return g;
        }

        static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var f)) return f;
            var l = new List<FieldInfo>();
            for (var ty = t; ty != null && ty != typeof(Object); ty = ty.BaseType)
                foreach (var fi in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((fi.Attributes & FieldAttributes.NotSerialized) != 0 || fi.IsInitOnly) continue;
                    bool ownEngine = ty.Assembly == engine;
                    if (ownEngine || ((fi.IsPublic || fi.IsDefined(typeof(SerializeField), true)) && Serializable(fi.FieldType, 0))) l.Add(fi);
                }
            return fieldCache[t] = l.ToArray();
        }

        static bool Serializable(Type t, int depth)
        {
            if (depth > 1) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], depth + 1);
            if (t.Assembly == engine) return !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t);
            return IsSerializable(t) && !t.IsAbstract && !t.IsInterface && !t.IsGenericTypeDefinition && !typeof(Delegate).IsAssignableFrom(t)
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>));
        }

        /// <summary>What Unity's serializer does to a new component or asset: serialized fields are never null
        /// (strings empty, arrays and lists empty, [Serializable] classes built); object references stay null.</summary>
        internal static void InitSerialized(object o, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType()))
            {
                var t = f.FieldType;
                if (f.DeclaringType.Assembly == engine || t.IsValueType || typeof(Object).IsAssignableFrom(t)) continue;
                object v = f.GetValue(o);
                if (v != null)
                {
                    if (t != typeof(string) && !t.IsArray && !(v is System.Collections.IList)) InitSerialized(v, depth + 1);
                    continue;
                }
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (!t.IsAbstract && !t.IsInterface) { v = NewInstance(t); InitSerialized(v, depth + 1); }
                if (v != null) f.SetValue(o, v);
            }
        }

        static bool IsSerializable(Type t) { return (t.Attributes & TypeAttributes.Serializable) != 0; }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            foreach (var f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Delegate d) return Remap(d, map);
            if (depth > 10) return null;
            if (t.IsArray)
            {
                var a = (Array)v;
                if (a.Rank != 1) return a.Clone();
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in list) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsValueType && t.Assembly == engine) return v;
            if (t.Assembly != engine && !IsSerializable(t)) return v;
            // The copy is built from the value's runtime type, so a field holding a subclass of
            // its declared [Serializable] type stays that subclass in the clone. Unity's
            // serializer, without [SerializeReference], rebuilds such a field as its declared type
            // and drops the subclass's own fields.
            var copy = t.IsValueType ? v : NewInstance(t);
            if (t.IsValueType) { copy = RuntimeHelpers.GetObjectValue(v); }
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            var parts = d.GetInvocationList();
            Delegate r = null;
            foreach (var p in parts)
            {
                var np = p.Target != null && map.TryGetValue(p.Target, out var nt) ? Delegate.CreateDelegate(p.GetType(), nt, p.Method) : p;
                r = Delegate.Combine(r, np);
            }
            return r;
        }
    }
}
