// Stand-in for the Unity engine (UnityEngine): Resources (text files beside the binaries, prefabs registered by the host, blank placeholders), TextAsset. Plain, no rendering.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text ?? ""; }
        public string text => content;
    }

    public sealed class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(string, Type), Object> placeholders = new Dictionary<(string, Type), Object>();

        /// <summary>Host: registers a prefab under a Resources path (it becomes a prefab asset, outside the scene).</summary>
        public static void Register(string path, GameObject prefab)
        {
            EngineLoop.MarkPrefab(prefab);
            prefabs[Norm(path)] = prefab;
        }
        internal static void ClearRegistry() { prefabs.Clear(); placeholders.Clear(); }
        static string Norm(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            Type type = systemTypeInstance ?? typeof(Object);
            prefabs.TryGetValue(path, out var prefab);
            if (Object.IsNull(prefab)) prefab = null;
            if (type.IsAssignableFrom(typeof(GameObject)) && prefab != null) return prefab;
            if (typeof(Component).IsAssignableFrom(type)) return prefab?.GetComponent(type);
            if (type == typeof(GameObject)) return null;
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (var ext in new[] { ".json", ".txt", ".bytes" })
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = LastSegment(path) };
                }
                if (type == typeof(TextAsset) || type == typeof(Object)) return null;
            }
            if (type.IsAbstract) return null;
            if (placeholders.TryGetValue((path, type), out var cached) && !Object.IsNull(cached)) return cached;
            Object o;
            // A path with no asset still yields a new blank instance of a concrete type, kept per
            // path and type, unlike Unity, which returns null for a missing asset.
            try { o = (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return null; }
            o.name = LastSegment(path);
            placeholders[(path, type)] = o;
            return o;
        }
        static string LastSegment(string path) { int i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var kv in new List<KeyValuePair<(string, Type), Object>>(placeholders))
                if (ReferenceEquals(kv.Value, assetToUnload)) placeholders.Remove(kv.Key);
        }
        /// <summary>
        /// Does nothing here, unlike Unity, which frees unreferenced assets and returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }
}
