// Stand-in for Unity's UnityEngine.JsonUtility, through Newtonsoft.Json with Unity's rules: public or [SerializeField] instance
// fields (not [NonSerialized], static or readonly), properties ignored, nested types only when [Serializable], arrays and
// List<T>; missing keys keep their defaults; unset arrays, lists and nested objects come out empty, never null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) => Fields(t).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
            {
                var p = base.CreateProperty(m, ms);
                p.Readable = p.Writable = true;
                if (p.PropertyType == typeof(string)) p.ValueProvider = new NullAsEmpty(p.ValueProvider);   // Unity writes "" for null
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                var c = base.CreateObjectContract(t);   // Unity fills a class without a parameterless constructor without calling one
                if (!t.IsValueType && t.GetConstructor(Type.EmptyTypes) == null && !t.IsAbstract)
                { c.OverrideCreator = null; c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); c.DefaultCreatorNonPublic = false; }
                return c;
            }
        }

        sealed class NullAsEmpty : IValueProvider
        {
            readonly IValueProvider inner;
            public NullAsEmpty(IValueProvider inner) { this.inner = inner; }
            public object GetValue(object target) => inner.GetValue(target) ?? "";
            public void SetValue(object target, object value) => inner.SetValue(target, value);
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            Error = (s, e) => e.ErrorContext.Handled = true,   // a value of the wrong kind is skipped, as Unity does
        };

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (var c in chain)
                foreach (var f in c.GetFields(Inst))
                    if (!f.IsInitOnly && !f.IsNotSerialized && !f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Storable(f.FieldType))
                        yield return f;
        }

        static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Storable(Type t, bool inCollection = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            Type e = Element(t);
            if (e != null) return !inCollection && (t.IsArray ? t.GetArrayRank() == 1 : true) && Storable(e, true);
            return !t.IsAbstract && !t.IsInterface && !t.IsGenericTypeDefinition && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(IEnumerable).IsAssignableFrom(t)
                   && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            // Indented formatting in Newtonsoft.Json indents each level by two spaces, while
            // Unity's pretty print uses four, so the text differs even where the values match.
            var f = prettyPrint ? Formatting.Indented : Formatting.None;
            string json = JsonConvert.SerializeObject(obj, f, settings);
            if (obj.GetType().GetConstructor(Type.EmptyTypes) == null) return json;
            return JsonConvert.SerializeObject(FromJson(json, obj.GetType()), f, settings);   // a copy with the empty parts filled
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Any type goes through Newtonsoft.Json here, including MonoBehaviour and
            // ScriptableObject subclasses. Unity's FromJson rejects those with an
            // ArgumentException and expects FromJsonOverwrite for them.
            object o = Parse(json).ToObject(type, JsonSerializer.Create(settings));
            if (o == null && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) o = Activator.CreateInstance(type);
            Fill(o, 0);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            using (var r = Parse(json).CreateReader()) JsonSerializer.Create(settings).Populate(r, objectToOverwrite);
            Fill(objectToOverwrite, 0);
        }

        static JToken Parse(string json)
        {
            try
            {
                using var r = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None };
                var t = JToken.ReadFrom(r);
                while (r.Read()) if (r.TokenType != JsonToken.Comment) throw new JsonReaderException("Additional text after the value.");
                return t;
            }
            catch (JsonReaderException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        /// <summary>Unity never leaves a stored array, list or nested object null: it makes an empty one (to a depth of 10).</summary>
        static void Fill(object o, int depth)
        {
            if (o == null || depth > 10 || o is string || o.GetType().IsPrimitive || o.GetType().IsEnum) return;
            if (o is IList list) { foreach (var item in list) Fill(item, depth + 1); return; }
            foreach (var f in Fields(o.GetType()))
            {
                object v = f.GetValue(o);
                if (v == null)
                {
                    Type t = f.FieldType;
                    if (t == typeof(string)) continue;
                    if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(t);
                    else if (!t.IsAbstract && !t.IsInterface)   // a [Serializable] class without a public parameterless constructor
                        v = t.GetConstructor(Inst, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true)
                            : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                    else continue;
                    f.SetValue(o, v);
                }
                if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType != typeof(string))
                {
                    Fill(v, depth + 1);
                    if (f.FieldType.IsValueType) f.SetValue(o, v);
                }
            }
        }
    }
}
