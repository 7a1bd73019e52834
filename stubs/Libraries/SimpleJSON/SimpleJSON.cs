// Stand-in for SimpleJSON (Unify wiki, Bunny83): a JSON tree read through Newtonsoft.Json, with SimpleJSON's indexers and
// conversions; a missing key answers an empty node that equals null.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONNode.Parse(aJSON);
    }

    public class JSONNode
    {
        /// <summary>
        /// The indexers here only read. SimpleJSON's indexers can also be assigned through, to add
        /// or replace a key or an item, and its placeholder for a missing key adds that key to its
        /// parent on assignment. A missing key here gives a JSONMissing that is tied to nothing.
        /// </summary>
        public virtual JSONNode this[string aKey] => new JSONMissing();
        public virtual JSONNode this[int aIndex] => new JSONMissing();
        public virtual string Value => "";
        public virtual int Count => 0;

        public virtual int AsInt => (int)AsDouble;
        public virtual float AsFloat => (float)AsDouble;
        public virtual double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0d;
        public virtual bool AsBool => bool.TryParse(Value, out var b) ? b : !string.IsNullOrEmpty(Value) && Value != "0";
        public JSONArray AsArray => this as JSONArray;

        internal virtual bool IsNullLike => false;
        internal virtual JToken ToToken() => JValue.CreateNull();
        public override string ToString() => ToToken().ToString(Formatting.None);

        /// <summary>Reads a JSON text (an object, an array or a value) into a tree; a bad text answers null.</summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrEmpty(aJSON)) return null;
            // Malformed text falls to null here. SimpleJSON throws for some malformed text, such
            // as unbalanced quotation marks, and reads other malformed text leniently.
            try
            {
                using var reader = new JsonTextReader(new System.IO.StringReader(aJSON)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal };
                return From(JToken.ReadFrom(reader));
            }
            catch (JsonException) { return null; }
        }

        internal static JSONNode From(JToken token)
        {
            switch (token)
            {
                case JObject o:
                    var c = new JSONClass();
                    foreach (var p in o.Properties()) c.dict[p.Name] = From(p.Value);
                    return c;
                case JArray a:
                    var arr = new JSONArray();
                    foreach (var item in a) arr.m_List.Add(From(item));
                    return arr;
                case JValue v when v.Type == JTokenType.Null || v.Type == JTokenType.Undefined:
                    return new JSONData(null, JTokenType.Null);
                case JValue v when v.Type == JTokenType.Boolean:
                    return new JSONData((bool)v ? "true" : "false", JTokenType.Boolean);
                case JValue v when v.Type == JTokenType.String:
                    return new JSONData((string)v, JTokenType.String);
                case JValue v:
                    return new JSONData(System.Convert.ToString(v.Value, CultureInfo.InvariantCulture), v.Type);
            }
            return new JSONData(token.ToString(), JTokenType.String);
        }

        public static implicit operator string(JSONNode d) => d?.Value;

        public static bool operator ==(JSONNode a, object b)
        {
            if (b is null) return a is null || a.IsNullLike;
            if (a is null) return b is JSONNode bn && bn.IsNullLike;
            if (b is string s) return a.Value == s;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => base.GetHashCode();
    }

    /// <summary>A value: text, number, boolean or null, kept as its text like SimpleJSON does.</summary>
    internal sealed class JSONData : JSONNode
    {
        readonly string value;
        readonly JTokenType type;
        internal JSONData(string aData, JTokenType type) { value = aData; this.type = aData == null ? JTokenType.Null : type; }
        public override string Value => value ?? "";
        internal override bool IsNullLike => value == null;
        internal override JToken ToToken()
        {
            if (value == null) return JValue.CreateNull();
            if (type == JTokenType.Boolean) return new JValue(value == "true");
            if (type == JTokenType.Integer || type == JTokenType.Float) return new JRaw(value);
            return new JValue(value);
        }
    }

    public class JSONArray : JSONNode
    {
        public List<JSONNode> m_List = new List<JSONNode>();
        public override JSONNode this[int aIndex] => aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : new JSONMissing();
        public override int Count => m_List.Count;
        internal override JToken ToToken() => new JArray(m_List.Select(n => n == null ? JValue.CreateNull() : n.ToToken()));
    }

    /// <summary>
    /// Internal here, so game code reaches an object only through JSONNode, whereas SimpleJSON's
    /// JSONClass is public.
    /// </summary>
    internal sealed class JSONClass : JSONNode
    {
        internal readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();
        public override JSONNode this[string aKey] => aKey != null && dict.TryGetValue(aKey, out var n) ? n : new JSONMissing();
        public override JSONNode this[int aIndex] => aIndex >= 0 && aIndex < dict.Count ? dict.Values.ElementAt(aIndex) : new JSONMissing();
        public override int Count => dict.Count;
        internal override JToken ToToken() => new JObject(dict.Select(p => new JProperty(p.Key, p.Value == null ? JValue.CreateNull() : p.Value.ToToken())));
    }

    /// <summary>What a missing key or index answers: empty, zero, false, and equal to null.</summary>
    internal sealed class JSONMissing : JSONNode
    {
        internal override bool IsNullLike => true;
        public override string ToString() => "";
    }
}
