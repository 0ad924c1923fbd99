// Stand-in for the JSONObject plug-in, over System.Text.Json: list, this[key], str and n.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
    private readonly JsonElement element;

    public JSONObject(string text) : this(JsonDocument.Parse(text).RootElement) { }

    private JSONObject(JsonElement element) { this.element = element; }

    /// <summary>The items of an array, or the values of an object.</summary>
    public List<JSONObject> list
    {
        get
        {
            List<JSONObject> items = new List<JSONObject>();
            if (element.ValueKind == JsonValueKind.Array)
                foreach (JsonElement e in element.EnumerateArray()) items.Add(new JSONObject(e));
            else if (element.ValueKind == JsonValueKind.Object)
                foreach (JsonProperty p in element.EnumerateObject()) items.Add(new JSONObject(p.Value));
            return items;
        }
    }

    /// <summary>The field of that name, or null when there is none.</summary>
    public JSONObject this[string key]
    {
        get
        {
            JsonElement value;
            return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out value) ? new JSONObject(value) : null;
        }
    }

    public string str { get { return element.ValueKind == JsonValueKind.String ? element.GetString() : null; } }

    public float n { get { return element.ValueKind == JsonValueKind.Number ? element.GetSingle() : 0f; } }
}
