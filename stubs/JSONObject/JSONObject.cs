// Stand-in for the JSONObject parser (global JSONObject): a small read-only tree over System.Text.Json.
using System.Text.Json;

public class JSONObject
{
    readonly JsonElement _e;
    readonly bool _valid;       // false for empty or broken text: no fields, not an array

    public string str;          // the value when it is a string
    public long i;              // the value when it is a number
    public bool b;              // the value when it is true/false

    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        if (string.IsNullOrWhiteSpace(str)) return;
        try
        {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument doc = JsonDocument.Parse(str, options)) { _e = doc.RootElement.Clone(); }
            _valid = true;
            Read();
        }
        catch (JsonException) { }
    }

    JSONObject(JsonElement e) { _e = e; _valid = true; Read(); }

    void Read()
    {
        switch (_e.ValueKind)
        {
            case JsonValueKind.String: str = _e.GetString(); break;
            case JsonValueKind.Number: i = _e.TryGetInt64(out long l) ? l : (long)_e.GetDouble(); break;
            case JsonValueKind.True: b = true; break;
        }
    }

    JsonValueKind Kind => _valid ? _e.ValueKind : JsonValueKind.Undefined;

    public bool IsArray => Kind == JsonValueKind.Array;

    public int Count => Kind == JsonValueKind.Array ? _e.GetArrayLength() : 0;

    // Array item; null when out of range.
    public JSONObject this[int index]
    {
        get
        {
            int k = 0;
            if (Kind == JsonValueKind.Array) foreach (JsonElement e in _e.EnumerateArray()) { if (k++ == index) return new JSONObject(e); }
            return null;
        }
    }

    public bool HasField(string name) => Kind == JsonValueKind.Object && _e.TryGetProperty(name, out _);

    public JSONObject GetField(string name)
        => Kind == JsonValueKind.Object && _e.TryGetProperty(name, out JsonElement v) ? new JSONObject(v) : null;

    public bool GetField(out string field, string name, string fallback)
    {
        JSONObject f = GetField(name);
        bool found = f != null && f.str != null;
        field = found ? f.str : fallback;
        return found;
    }

    public static implicit operator bool(JSONObject o) => !ReferenceEquals(o, null);
}
