// Stand-in for LitJSON: JsonReader/JsonMapper read a JSON text (through Newtonsoft.Json) into JsonData, a tree whose
// numbers keep LitJSON's kinds (int when it fits, else long, else double) so that a cast to the wrong kind throws.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
    public class JsonReader
    {
        internal readonly string text;
        public JsonReader(string json_text) { text = json_text; }
    }

    public static class JsonMapper
    {
        public static JsonData ToObject(JsonReader reader)
        {
            using var r = new JsonTextReader(new System.IO.StringReader(reader.text ?? "")) { DateParseHandling = DateParseHandling.None };
            return JsonData.From(JToken.ReadFrom(r));
        }
    }

    public class JsonData
    {
        public IDictionary<string, JsonData> inst_object;
        public IList<KeyValuePair<string, JsonData>> object_list;
        List<JsonData> inst_array;
        object value;   // int, long, double, string or bool

        internal static JsonData From(JToken token)
        {
            var d = new JsonData();
            switch (token)
            {
                case JObject o:
                    d.inst_object = new Dictionary<string, JsonData>();
                    d.object_list = new List<KeyValuePair<string, JsonData>>();
                    foreach (var p in o.Properties())
                    {
                        var child = From(p.Value);
                        d.inst_object[p.Name] = child;
                        d.object_list.Add(new KeyValuePair<string, JsonData>(p.Name, child));
                    }
                    break;
                case JArray a:
                    d.inst_array = a.Select(From).ToList();
                    break;
                case JValue v when v.Type == JTokenType.Null:
                    return null;
                case JValue v when v.Type == JTokenType.Integer:
                    long l = Convert.ToInt64(v.Value, CultureInfo.InvariantCulture);
                    d.value = l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                    break;
                case JValue v when v.Type == JTokenType.Float:
                    d.value = Convert.ToDouble(v.Value, CultureInfo.InvariantCulture);
                    break;
                case JValue v:
                    d.value = v.Type == JTokenType.Boolean ? (object)(bool)v : Convert.ToString(v.Value, CultureInfo.InvariantCulture);
                    break;
            }
            return d;
        }

        /// <summary>The member of an object by name (null when it has none).</summary>
        public JsonData this[string prop_name] => inst_object != null && inst_object.TryGetValue(prop_name, out var d) ? d : null;

        /// <summary>The element of an array, or the member of an object in its order.</summary>
        public JsonData this[int index] => inst_array != null ? inst_array[index] : object_list != null ? object_list[index].Value : throw new InvalidOperationException("JsonData is neither an array nor an object");

        /// <summary>
        /// A number, string or bool gives 0 here; LitJSON's Count throws InvalidOperationException
        /// for a JsonData that is not an array or object.
        /// </summary>
        public int Count => inst_array?.Count ?? object_list?.Count ?? 0;

        /// <summary>
        /// A null JsonData (a JSON null) throws InvalidCastException here; LitJSON's cast reads its
        /// type and so throws NullReferenceException instead.
        /// </summary>
        public static explicit operator int(JsonData d) => d?.value is int i ? i : throw new InvalidCastException("JsonData does not hold an int");
        public static explicit operator long(JsonData d) => d?.value is long l ? l : d?.value is int i ? i : throw new InvalidCastException("JsonData does not hold a long");

        public string ToJson() => ToToken().ToString(Formatting.None);

        JToken ToToken()
        {
            if (object_list != null) return new JObject(object_list.Select(p => new JProperty(p.Key, p.Value?.ToToken())));
            if (inst_array != null) return new JArray(inst_array.Select(e => e?.ToToken()));
            return new JValue(value);
        }

        public override string ToString() => object_list != null ? "JsonData object" : inst_array != null ? "JsonData array"
            : value is double dbl ? dbl.ToString(CultureInfo.InvariantCulture) : value is bool b ? (b ? "True" : "False") : value?.ToString() ?? "";
    }
}
