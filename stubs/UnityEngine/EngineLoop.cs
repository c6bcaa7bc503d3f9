// Stand-in for the Unity engine (UnityEngine): the frame loop the host drives (EngineLoop), object lifecycle and reflected messages. Plain, no rendering.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();      // every GameObject, roots in sibling order
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();     // every Behaviour, in creation order
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<(Object obj, double due)> timedDestroys = new List<(Object, double)>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static string pendingScene;
        internal static bool inStep;

        internal class PendingInvoke { public MonoBehaviour target; public string method; public double due; }

        /// <summary>Raised once per frame after Update and coroutines (DOTween advances its tweens here).</summary>
        public static event Action AfterUpdate;
        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; set; }
        /// <summary>Exceptions thrown by messages, coroutines, invokes and AfterUpdate handlers (they are logged, not rethrown, as Unity does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Runs one frame: Start, fixed steps, Update, Invoke, coroutines, AfterUpdate, OnEngineFrame, LateUpdate,
        /// end-of-frame coroutines, destroys, scene load, input edges.</summary>
        public static void Step()
        {
            inStep = true;
            try
            {
                Time.Advance();
                objects.RemoveAll(g => g.destroyed);
                behaviours.RemoveAll(b => b.destroyed);

                foreach (var b in behaviours.ToArray())
                    if (b is MonoBehaviour mb && !mb.started && Live(mb)) { mb.started = true; Messages.Send(mb, "Start"); }

                float dt = Time.deltaTime;
                while (Time.fixedD + Time.fixedDeltaTime <= Time.timeD + 1e-7)
                {
                    Time.fixedD += Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    SendAll("FixedUpdate");
                    Time.deltaTime = dt;
                }

                SendAll("Update");
                RunInvokes();
                Coroutines.RunFrame();
                if (AfterUpdate != null)
                    foreach (Action a in AfterUpdate.GetInvocationList())
                        try { a(); } catch (Exception e) { Report(e); }
                foreach (var b in behaviours.ToArray())
                    if (Live(b)) try { b.OnEngineFrame(); } catch (Exception e) { Report(e); }
                SendAll("LateUpdate");
                Coroutines.RunEndOfFrame();

                // Queued destroys are carried out only here, after the end-of-frame coroutines, so
                // those coroutines still see objects destroyed this frame. In Unity, Destroy
                // completes before rendering, and rendering comes before WaitForEndOfFrame
                // resumes.
                foreach (var t in timedDestroys.FindAll(t => t.due <= Time.timeD + 1e-9))
                {
                    timedDestroys.RemoveAll(x => ReferenceEquals(x.obj, t.obj) && x.due == t.due);
                    pendingDestroys.Add(t.obj);
                }
                ProcessDestroys();
                if (pendingScene != null) { string s = pendingScene; pendingScene = null; SceneManagement.SceneManager.LoadNow(s); }
            }
            finally
            {
                inStep = false;
                Input.EndFrame();
            }
        }

        /// <summary>Destroys every object (prefabs included), forgets registered prefabs, resets Time and Input.</summary>
        public static void Clear()
        {
            inStep = false;
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.transform.parentField == null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); pendingDestroys.Clear(); timedDestroys.Clear(); invokes.Clear();
            Coroutines.all.Clear();
            DG.Tweening.DOTween.KillAll();
            pendingScene = null;
            Resources.ClearRegistry();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Cursor.visible = true;
            UI.Button.clicksDisabled = false;
            QuitRequested = false;
            Exceptions.Clear();
            AudioSource.Played.Clear();
        }

        /// <summary>Turns an existing GameObject into a prefab asset (taken out of the scene; OnDisable if it was live).</summary>
        public static GameObject MarkPrefab(GameObject go)
        {
            if (Object.IsNull(go) || go.isPrefab) return go;
            bool was = go.IsLive;
            if (go.transform.parentField != null) go.transform.AttachTo(null);
            go.isPrefab = true;
            if (was) Deactivate(go);
            return go;
        }

        internal static int IndexOfRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++) if (ReferenceEquals(list[i], item)) return i;
            return -1;
        }
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = IndexOfRef(list, item);
            if (i >= 0) list.RemoveAt(i);
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static bool Live(Behaviour b) => !b.destroyed && b.enabledField && b.gameObject != null && b.gameObject.IsLive;

        static void SendAll(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b is MonoBehaviour mb && mb.started && Live(mb)) Messages.Send(mb, message);
        }

        static void RunInvokes()
        {
            var due = invokes.FindAll(i => i.due <= Time.timeD + 1e-9);
            due.Sort((a, b) => a.due.CompareTo(b.due));
            foreach (var i in due)
            {
                if (!invokes.Remove(i) || Object.IsNull(i.target)) continue;
                MethodInfo m = Messages.FindByName(i.target.GetType(), i.method, null);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called."); continue; }
                Messages.Invoke(i.target, m, null);
            }
        }

        // ---- lifecycle ----
        internal static void Awaken(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Messages.Send(mb, "Awake"); }
            if (mb.enabledField && !mb.enableCalled && !mb.destroyed && mb.gameObject.IsLive)
            {
                mb.enableCalled = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            Messages.Send(mb, "OnDisable");
        }

        // The object just became live (active in the scene): Awake/OnEnable through its subtree.
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && go.IsLive) Awaken(mb);
            foreach (var child in go.transform.children.ToArray())
                if (!child.destroyed && child.gameObject.activeSelfField && child.gameObject.IsLive) Activate(child.gameObject);
        }

        // The object just stopped being live: OnDisable and coroutines stopped through its subtree.
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) { Disable(mb); Coroutines.StopMatching(mb, _ => true); }
            foreach (var child in go.transform.children.ToArray())
                if (!child.destroyed && child.gameObject.activeSelfField) Deactivate(child.gameObject);
        }

        // ---- destruction ----
        internal static void ProcessDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                var list = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject g)
            {
                Transform t = g.transform;
                Teardown(g, g.IsLive);
                if (t.parentField is not null) RemoveRef(t.parentField.children, t);
            }
            else if (o is Transform) Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (c.gameObject.IsLive) Disable(mb);
                    Coroutines.StopMatching(mb, _ => true);
                    mb.CancelInvoke();
                    if (mb.awoken) Messages.Send(mb, "OnDestroy");
                }
                if (c.destroyed) return;
                c.destroyed = true;
                RemoveRef(c.gameObject.components, c);
                try { c.OnEngineDestroy(); } catch (Exception e) { Report(e); }
            }
            else { o.destroyed = true; try { o.OnEngineDestroy(); } catch (Exception e) { Report(e); } }
        }

        static void Teardown(GameObject g, bool live)
        {
            if (g.destroyed) return;
            var comps = g.components.ToArray();
            foreach (var c in comps)
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (live) Disable(mb);
                    Coroutines.StopMatching(mb, _ => true);
                    mb.CancelInvoke();
                }
            foreach (var c in comps)
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Messages.Send(mb, "OnDestroy");
            foreach (var child in g.transform.children.ToArray())
                Teardown(child.gameObject, live && child.gameObject.activeSelfField);
            g.destroyed = true;
            foreach (var c in g.components.ToArray())
            {
                if (c.destroyed) continue;
                c.destroyed = true;
                try { c.OnEngineDestroy(); } catch (Exception e) { Report(e); }
            }
            try { g.OnEngineDestroy(); } catch (Exception e) { Report(e); }
        }

        // ---- queries ----
        internal static IEnumerable<Object> LiveObjects(Type type)
        {
            foreach (var g in objects.ToArray())
            {
                if (!g.IsLive) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
    }

    // Finds and calls MonoBehaviour messages by name (public or private, through the class hierarchy).
    internal static class Messages
    {
        /// <summary>
        /// The loop sends only these eight messages, whereas Unity also sends others such as
        /// OnApplicationQuit, OnGUI and the physics and trigger callbacks.
        /// </summary>
        static readonly string[] names = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
        static readonly Dictionary<Type, MethodInvoker[]> cache = new Dictionary<Type, MethodInvoker[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Parameterless engine message declared below MonoBehaviour.
        internal static void Send(MonoBehaviour mb, string message)
        {
            Type type = mb.GetType();
            if (!cache.TryGetValue(type, out var table))
            {
                table = new MethodInvoker[names.Length];
                for (int i = 0; i < names.Length; i++)
                    for (Type t = type; table[i] == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                        foreach (var c in t.GetMethods(Flags))
                            if (c.Name == names[i] && c.GetParameters().Length == 0 && !c.ContainsGenericParameters) { table[i] = MethodInvoker.Create(c); break; }
                cache[type] = table;
            }
            MethodInvoker m = table[Array.IndexOf(names, message)];
            if (m == null) return;
            // The return value is dropped, so a Start or other message written as an IEnumerator
            // is only called, and its iterator body never runs; Unity runs an IEnumerator Start as
            // a coroutine.
            try { m.Invoke(mb); }
            catch (Exception e) { EngineLoop.Report(e); }
        }

        // A method for SendMessage/BroadcastMessage/Invoke/StartCoroutine(string): one parameter that fits, or none.
        internal static MethodInfo FindByName(Type type, string name, object arg)
        {
            MethodInfo none = null;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var c in t.GetMethods(Flags))
                {
                    if (c.Name != name) continue;
                    var ps = c.GetParameters();
                    if (ps.Length == 0) none ??= c;
                    else if (ps.Length == 1 && Fits(ps[0].ParameterType, arg)) return c;
                }
            return none;
        }

        static bool Fits(Type p, object arg)
        {
            if (arg == null) return !p.IsValueType || Nullable.GetUnderlyingType(p) != null;
            return p.IsInstanceOfType(arg) || (p.IsEnum && (arg is int || arg is string));
        }

        internal static void Invoke(object target, MethodInfo m, object[] args)
        {
            if (args != null && args.Length == 1)
            {
                Type p = m.GetParameters()[0].ParameterType;
                if (p.IsEnum && args[0] is int i) args = new[] { Enum.ToObject(p, i) };
                else if (p.IsEnum && args[0] is string s) args = new[] { Enum.Parse(p, s) };
            }
            try { m.Invoke(target, args); }
            catch (Exception e) { EngineLoop.Report(e); }
        }
    }
}
