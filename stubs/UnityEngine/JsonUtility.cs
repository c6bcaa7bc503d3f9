// Stand-in for the Unity engine (UnityEngine): JsonUtility and ISerializationCallbackReceiver. Real JSON through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    /// <summary>Unity's rules: public and [SerializeField] instance fields of [Serializable] classes/structs (and of the
    /// root object), arrays and List&lt;T&gt;, enums as numbers; missing keys keep the field's value.</summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var stream = new MemoryStream();
            var options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var w = new Utf8JsonWriter(stream, options)) WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                // Create here builds an instance of any type, including types derived from
                // UnityEngine.Object, whereas Unity's FromJson rejects MonoBehaviour and
                // ScriptableObject types with an ArgumentException.
                object obj = Create(type);
                ReadObject(doc.RootElement, obj, 0);
                return obj;
            }
        }

        // ---- writing ----

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            w.WriteStartObject();
            if (depth <= MaxDepth)
                foreach (FieldInfo f in Fields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.FieldType, f.GetValue(obj), depth + 1);
                }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float)) WriteFloat(w, (float)v);
            else if (t == typeof(double)) WriteFloat(w, (double)v);
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t == typeof(char)) w.WriteNumberValue((char)v);
            else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (IsList(t, out Type elem))
            {
                w.WriteStartArray();
                if (v != null)
                    foreach (object e in (IEnumerable)v) WriteValue(w, elem, e, depth);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Create(t), depth);
        }

        static void WriteFloat(Utf8JsonWriter w, double d)
        {
            if (double.IsFinite(d)) w.WriteNumberValue(d);
            else w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
        }

        static void WriteFloat(Utf8JsonWriter w, float f)
        {
            if (float.IsFinite(f)) w.WriteNumberValue(f);
            else w.WriteStringValue(f.ToString(CultureInfo.InvariantCulture));
        }

        // ---- reading ----

        static void ReadObject(JsonElement e, object obj, int depth)
        {
            if (depth <= MaxDepth)
                foreach (FieldInfo f in Fields(obj.GetType()))
                    if (e.TryGetProperty(f.Name, out JsonElement v) && TryRead(v, f.FieldType, f.GetValue(obj), depth + 1, out object value))
                        f.SetValue(obj, value);
            (obj as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static bool TryRead(JsonElement e, Type t, object current, int depth, out object value)
        {
            value = null;
            try
            {
                if (t == typeof(string))
                {
                    if (e.ValueKind != JsonValueKind.String) return false;
                    value = e.GetString();
                    return true;
                }
                if (t == typeof(bool))
                {
                    if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) value = e.GetBoolean();
                    else if (e.ValueKind == JsonValueKind.Number) value = e.GetDouble() != 0;
                    else return false;
                    return true;
                }
                if (t.IsEnum || t.IsPrimitive)
                {
                    double d;
                    if (e.ValueKind == JsonValueKind.Number) d = e.GetDouble();
                    else if (e.ValueKind == JsonValueKind.String) d = double.Parse(e.GetString(), CultureInfo.InvariantCulture);
                    else return false;
                    if (t.IsEnum) value = Enum.ToObject(t, (long)d);
                    else if (t == typeof(float)) value = (float)d;
                    else if (t == typeof(double)) value = d;
                    else if (t == typeof(long) && e.ValueKind == JsonValueKind.Number && e.TryGetInt64(out long l)) value = l;
                    else if (t == typeof(ulong) && e.ValueKind == JsonValueKind.Number && e.TryGetUInt64(out ulong u)) value = u;
                    else if (t == typeof(char)) value = (char)(long)d;
                    else value = Convert.ChangeType((long)d, t, CultureInfo.InvariantCulture);
                    return true;
                }
                if (IsList(t, out Type elem))
                {
                    if (e.ValueKind != JsonValueKind.Array) return false;
                    var items = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                        items.Add(TryRead(item, elem, null, depth, out object o) ? o : Create(elem));
                    if (t.IsArray)
                    {
                        Array a = Array.CreateInstance(elem, items.Count);
                        for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                        value = a;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(t);
                        foreach (object o in items) list.Add(o);
                        value = list;
                    }
                    return true;
                }
                if (e.ValueKind != JsonValueKind.Object) return false;
                object target = current ?? Create(t);
                ReadObject(e, target, depth);
                value = target;
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException)
            {
                return false;
            }
        }

        // ---- reflection ----

        static object Create(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsValueType) return Activator.CreateInstance(t);
            try { return Activator.CreateInstance(t, nonPublic: true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        static bool IsList(Type t, out Type elem)
        {
            elem = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
                 : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            return elem != null;
        }

        static bool IsSupported(Type t)
        {
            if (t == typeof(string) || t.IsEnum || t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (IsList(t, out Type elem)) return !IsList(elem, out _) && IsSupported(elem);
            // Fields whose type derives from UnityEngine.Object are left out entirely in this
            // stub, unlike Unity's JsonUtility.ToJson, which writes such references as an
            // instanceID value.
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
            if (t.Assembly == typeof(object).Assembly) return false; // BCL types (Dictionary, Nullable, ...) are skipped, as in Unity
            return Attribute.IsDefined(t, typeof(SerializableAttribute), false)
                || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var cached)) return cached;
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
                var list = new List<FieldInfo>();
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (IsSupported(f.FieldType)) list.Add(f);
                    }
                fieldCache[type] = list;
                return list;
            }
        }
    }
}
