// Stand-in for the Unity engine (UnityEngine): GameObject (components, activation, lookups, messages by name). Plain, no rendering.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool dontDestroyOnLoad;
        internal bool isPrefab;   // set on the root of a prefab asset: it and its children are outside the scene
        Transform tr;

        [ThreadStatic] internal static GameObject constructing;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components ?? new Type[0], typeof(RectTransform)) >= 0)
        {
            if (components == null) return;
            foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            tr = (Transform)CreateComponent(rect ? typeof(RectTransform) : typeof(Transform));
            EngineLoop.objects.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => tr;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t is not null; t = t.parentField)
                    if (!t.gameObject.activeSelfField) return false;
                return true;
            }
        }
        /// <summary>
        /// Any int is stored as the layer in this stub, while Unity accepts only layers 0 to 31 and
        /// logs an error for anything else.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored as the tag in this stub, whereas Unity throws when a tag that is
        /// not defined in the project's tag list is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) => this.tag == tag;

        internal bool IsLive
        {
            get
            {
                if (destroyed) return false;
                Transform t = tr;
                while (true)
                {
                    GameObject g = t.go;
                    if (!g.activeSelfField) return false;
                    if (t.parentField is null) return !g.isPrefab;
                    t = t.parentField;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value || destroyed) return;
            bool was = IsLive;
            activeSelfField = value;
            bool now = IsLive;
            if (was && !now) EngineLoop.Deactivate(this);
            else if (!was && now) EngineLoop.Activate(this);
        }

        // ---- components ----
        internal Component CreateComponent(Type type)
        {
            var prev = constructing;
            constructing = this;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                c.go = this;
                components.Add(c);
                if (c is Behaviour b) EngineLoop.behaviours.Add(b);
                return c;
            }
            catch (TargetInvocationException e) when (e.InnerException != null) { throw e.InnerException; }
            finally { constructing = prev; }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return tr;
            if (componentType == typeof(RectTransform))
            {
                if (tr is RectTransform) return tr;
                var rt = (RectTransform)CreateComponent(typeof(RectTransform));
                EngineLoop.RemoveRef(components, rt);
                tr.ReplaceWith(rt);
                components[EngineLoop.IndexOfRef(components, tr)] = rt;
                tr.destroyed = true;
                tr = rt;
                return rt;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            Component c = CreateComponent(componentType);
            if (c is MonoBehaviour mb && IsLive) EngineLoop.Awaken(mb);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (var c in components) if (!c.destroyed && c is T t) return t;
            return default;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(list, includeInactive);
            return list.ToArray();
        }
        void Collect<T>(List<T> list, bool includeInactive)
        {
            foreach (var c in components) if (!c.destroyed && c is T t) list.Add(t);
            foreach (var child in tr.children.ToArray())
                if (!child.destroyed && (includeInactive || child.gameObject.activeSelfField)) child.gameObject.Collect(list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t is not null; t = t.parentField)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        // ---- messages by name ----
        public void SendMessage(string methodName, object value)
        {
            bool got = IsLive && Deliver(methodName, value);
            if (!got) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool got = IsLive && Broadcast(methodName, parameter);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        bool Broadcast(string methodName, object parameter)
        {
            bool got = Deliver(methodName, parameter);
            foreach (var child in tr.children.ToArray())
                if (!child.destroyed && child.gameObject.activeSelfField && child.gameObject.Broadcast(methodName, parameter)) got = true;
            return got;
        }
        bool Deliver(string methodName, object parameter)
        {
            bool got = false;
            foreach (var c in components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour mb)) continue;
                MethodInfo m = Messages.FindByName(c.GetType(), methodName, parameter);
                if (m == null) continue;
                got = true;
                Messages.Invoke(mb, m, m.GetParameters().Length == 0 ? null : new[] { parameter });
            }
            return got;
        }

        // ---- scene search ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            foreach (var go in EngineLoop.objects.ToArray())
            {
                if (go.destroyed || go.name != parts[parts.Length - 1] || !go.IsLive) continue;
                Transform t = go.tr; bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    if (parts[i].Length == 0) { ok = rooted && i == 0 && t.parentField == null; break; }
                    t = t.parentField;
                    ok = t != null && t.gameObject.name == parts[i];
                }
                if (ok && (!rooted || parts.Length > 1)) return go;
            }
            return null;
        }
    }
}
