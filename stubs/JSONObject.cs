// Stands in for the JSONObject library (a JSON reader): only what the loader reads, handed on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public class JSONObject
{
    JsonElement element;

    public JSONObject(string json) : this(JsonDocument.Parse(json).RootElement)
    {
    }

    JSONObject(JsonElement element)
    {
        this.element = element;
    }

    public JSONObject this[string key]
    {
        get { return new JSONObject(element.GetProperty(key)); }
    }

    public List<JSONObject> list
    {
        get { return element.EnumerateArray().Select(e => new JSONObject(e)).ToList(); }
    }

    public bool b
    {
        get { return element.GetBoolean(); }
    }

    public float n
    {
        get { return element.GetSingle(); }
    }
}
