// Stands in for the Android host: org.json of the Android framework (Mono.Android's Org.Json),
// a JSON object kept as a managed dictionary (System.Text.Json reads and writes it).
using System;
using System.Collections.Generic;

namespace Org.Json
{
    public class JSONException : Java.Lang.Exception
    {
        public JSONException(string message) : base(message) { }
    }

    public class JSONObject : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new();

        public JSONObject() { }
        /// <summary>
        /// Unlike org.json, nested objects and arrays stay raw JSON text, every number becomes a
        /// double, and malformed input throws System.Text.Json's JsonException rather than
        /// JSONException.
        /// </summary>
        public JSONObject(string json) { foreach (var kv in MiniJson.ParseObject(json)) values[kv.Key] = kv.Value; }

        public JSONObject Put(string name, Java.Lang.Object value) { values[name] = value; return this; }
        public JSONObject Put(string name, string value) { values[name] = value; return this; }
        public JSONObject Put(string name, int value) { values[name] = value; return this; }
        public JSONObject Put(string name, long value) { values[name] = value; return this; }
        public JSONObject Put(string name, double value) { values[name] = value; return this; }
        public JSONObject Put(string name, bool value) { values[name] = value; return this; }
        public bool Has(string name) => values.ContainsKey(name);
        public string OptString(string name) => OptString(name, "");
        public string OptString(string name, string fallback) => values.TryGetValue(name, out var v) && v != null ? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) : fallback;
        public string GetString(string name) => values.TryGetValue(name, out var v) ? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) : throw new JSONException("No value for " + name);
        public override string ToString() => MiniJson.Write(values);
    }

    static class MiniJson
    {
        public static Dictionary<string, object> ParseObject(string json)
        {
            var doc = System.Text.Json.JsonDocument.Parse(json ?? "{}");
            var r = new Dictionary<string, object>();
            foreach (var p in doc.RootElement.EnumerateObject())
                r[p.Name] = p.Value.ValueKind switch
                {
                    System.Text.Json.JsonValueKind.String => p.Value.GetString(),
                    System.Text.Json.JsonValueKind.Number => p.Value.GetDouble(),
                    System.Text.Json.JsonValueKind.True => true,
                    System.Text.Json.JsonValueKind.False => false,
                    System.Text.Json.JsonValueKind.Null => null,
                    _ => p.Value.GetRawText(),
                };
            return r;
        }

        public static string Write(Dictionary<string, object> values)
        {
            var plain = new Dictionary<string, object>();
            foreach (var kv in values)
                plain[kv.Key] = kv.Value is Java.Lang.Object o ? o.ToString() : kv.Value;
            return System.Text.Json.JsonSerializer.Serialize(plain);
        }
    }
}
