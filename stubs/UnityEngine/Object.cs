// Stand-in for the Unity engine (UnityEngine): Object (fake null, Destroy, Instantiate with reference remapping, Find). Plain, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        string objName = "";
        internal bool destroyed;

        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => instanceId;

        /// <summary>Called once when the object is destroyed (after OnDestroy); stand-ins override it.</summary>
        internal virtual void OnEngineDestroy() { }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => instanceId;
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        // ---- destruction ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) EngineLoop.timedDestroys.Add((obj, Time.timeD + t));
            else EngineLoop.pendingDestroys.Add(obj);
        }
        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            // The flag goes on the root of the target's hierarchy. Unity accepts only root
            // GameObjects or components on them; for a child it logs a warning and keeps nothing.
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // ---- finding ----
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var o in EngineLoop.LiveObjects(typeof(T))) return (T)o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in EngineLoop.LiveObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        // ---- instantiation ----
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        static Object Clone(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // This is a shallow copy, so reference fields such as lists stay shared with the
                // original. Unity instead copies an instantiated object's serialized fields into
                // the clone.
                var copy = (Object)original.MemberwiseClone();
                typeof(Object).GetField(nameof(instanceId), BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, ++nextId);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = Cloner.CloneTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            Transform st = srcGo.transform, rt = root.transform;
            if (parent != null) rt.AttachTo(parent);
            else { rt.localPosition = st.position; rt.localRotation = st.rotation; }
            if (root.IsLive) EngineLoop.Activate(root);
            return (Object)map[original];
        }

        // Copies GameObject trees: same component types, fields copied, references into the tree remapped.
        static class Cloner
        {
            static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
            static readonly HashSet<Type> engineBases = new HashSet<Type>
            { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };

            public static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
            {
                var pairs = new List<(Component, Component)>();
                GameObject root = Build(src, null, map, pairs);
                foreach (var (s, d) in pairs) CopyFields(s, d, map);
                return root;
            }

            static GameObject Build(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
            {
                var go = new GameObject(src.name, src.transform is RectTransform);
                go.tag = src.tag; go.layer = src.layer; go.activeSelfField = src.activeSelf;
                map[src] = go;
                if (parent != null) go.transform.AttachTo(parent);
                Transform st = src.transform, dt = go.transform;
                dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
                map[st] = dt; pairs.Add((st, dt));
                foreach (var c in src.components)
                {
                    if (c is Transform || c.destroyed) continue;
                    Component d = go.CreateComponent(c.GetType());
                    if (c is Behaviour sb) ((Behaviour)d).enabledField = sb.enabledField;
                    map[c] = d; pairs.Add((c, d));
                }
                foreach (var child in st.children.ToArray())
                    if (!child.destroyed) Build(child.gameObject, dt, map, pairs);
                return go;
            }

            static FieldInfo[] Fields(Type t)
            {
                if (fieldCache.TryGetValue(t, out var fs)) return fs;
                var list = new List<FieldInfo>();
                // Every instance field is collected, private ones included, except [NonSerialized]
                // and delegate fields. Unity copies only serialized fields (public or
                // [SerializeField]), so a private field without that attribute keeps its default
                // in a Unity clone but is copied here.
                for (Type b = t; b != null && !engineBases.Contains(b) && b != typeof(object); b = b.BaseType)
                    foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) list.Add(f);
                return fieldCache[t] = list.ToArray();
            }

            static void CopyFields(object src, object dst, Dictionary<object, object> map)
            {
                foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map));
            }

            static object Copy(object v, Dictionary<object, object> map)
            {
                if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
                if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
                if (map.TryGetValue(v, out var done)) return done;
                Type t = v.GetType();
                if (v is Array arr)
                {
                    if (arr.Rank != 1) return map[v] = arr.Clone();
                    var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                    map[v] = na;
                    for (int i = 0; i < arr.Length; i++) na.SetValue(Copy(arr.GetValue(i), map), i);
                    return na;
                }
                if (t.IsGenericType)
                {
                    Type g = t.GetGenericTypeDefinition();
                    if (g == typeof(List<>))
                    {
                        var nl = (IList)Activator.CreateInstance(t); map[v] = nl;
                        foreach (var e in (IList)v) nl.Add(Copy(e, map));
                        return nl;
                    }
                    // Unity does not serialize Dictionary or HashSet fields, so a Unity clone does
                    // not get their contents; here they are copied.
                    if (g == typeof(Dictionary<,>))
                    {
                        var nd = (IDictionary)Activator.CreateInstance(t); map[v] = nd;
                        foreach (DictionaryEntry e in (IDictionary)v) nd[Copy(e.Key, map)] = Copy(e.Value, map);
                        return nd;
                    }
                    if (g == typeof(HashSet<>))
                    {
                        var ns = Activator.CreateInstance(t); map[v] = ns;
                        var add = t.GetMethod("Add");
                        foreach (var e in (IEnumerable)v) add.Invoke(ns, new[] { Copy(e, map) });
                        return ns;
                    }
                }
                if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !(v is IEnumerator))
                {
                    object n = RuntimeHelpers.GetUninitializedObject(t); map[v] = n;
                    for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                        foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            f.SetValue(n, typeof(Delegate).IsAssignableFrom(f.FieldType) ? f.GetValue(v) : Copy(f.GetValue(v), map));
                    return n;
                }
                return v; // other plain objects are shared
            }
        }
    }
}
