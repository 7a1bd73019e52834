// Stand-in for Unity's UnityEngine.Object: name, instance id, "== null" once destroyed, Instantiate (deep copy with references remapped), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId;
        int m_InstanceID = ++nextId;
        string m_Name = "";
        internal bool m_Destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value ?? "";
        public int GetInstanceID() => m_InstanceID;
        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsNull(this);
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        internal static bool IsNull(Object o) => o is null || o.m_Destroyed;
        public static bool operator ==(Object x, Object y) => x is null ? IsNull(y) : y is null ? IsNull(x) : ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static void Destroy(Object obj) => Engine.DestroyLater(obj);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// The allowDestroyingAssets argument is ignored here, and the object is destroyed as with
        /// the other overload. Unity refuses to destroy an asset unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Given an object that is not a root, this marks its whole root hierarchy. Unity only
            // logs a warning for a non-root object and does not apply DontDestroyOnLoad to it.
            if (!IsNull(go)) go.transform.root.gameObject.m_Scene = SceneManagement.SceneManager.DontDestroyHandle;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) { foreach (var o in Engine.Live(type, false)) return o; return null; }
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.ToArray<T>(Engine.Live(typeof(T), false));
        public static Object[] FindObjectsOfType(Type type) => Engine.ToArray<Object>(Engine.Live(type, false));

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, false, (position, rotation));

        static T Clone<T>(T original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? place) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo is null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.m_InstanceID = ++nextId;
                copy.name = original.name + "(Clone)";
                map[original] = copy;
                CopyFields(original, copy, map);
                if (copy is ScriptableObject so) Engine.scriptables.Add(so);
                return (T)copy;
            }
            var pairs = new List<(Component src, Component dst)>();
            GameObject go = CloneTree(srcGo, map, pairs);
            go.name = srcGo.name + "(Clone)";
            foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
            Transform t = go.transform, st = srcGo.transform;
            if (parent is null) { t.localPosition = st.position; t.localRotation = st.rotation; }
            else if (worldStays) { t.SetParent(parent, false); t.position = st.position; t.rotation = st.rotation; }
            else t.SetParent(parent, false);
            if (place is { } p) { t.position = p.pos; t.rotation = p.rot; }
            var created = new List<Component>();
            foreach (var (_, dst) in pairs) { created.Add(dst); if (go.m_SceneMade) LazyScene.Fill(dst, LazyScene.Depth, created); }
            Engine.Awaken(created);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, src.m_SceneMade, false) { m_ActiveSelf = src.m_ActiveSelf, layer = src.layer, m_Tag = src.m_Tag };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.m_Components)
                if (!(c is Transform)) { var d = go.AddRaw(c.GetType()); map[c] = d; pairs.Add((c, d)); if (c is Behaviour b) ((Behaviour)d).m_Enabled = b.m_Enabled; }
            foreach (var child in src.transform.m_Children.ToArray())
                CloneTree(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }

        // Copies the fields declared below the engine's own base classes; references into the copied hierarchy go to the clones.
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && !Engine.IsEngineBase(t); t = t.BaseType)
                CopyDeclared(t, src, dst, map);
        }

        // Serialized fields (and the engine stand-ins' own) are copied deep like Unity does; the others keep what the copy's
        // initializers gave them (Unity copies only serialized data).
        static void CopyDeclared(Type t, object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                bool deep = t.Assembly == typeof(Object).Assembly || !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
                if (deep) f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v is null) return null;
            if (map.TryGetValue(v, out var done)) return done;
            Type t = v.GetType();
            if (v is Delegate d && d.Target is Object o && map.TryGetValue(o, out var copy)) return Delegate.CreateDelegate(t, copy, d.Method);   // a listener of the copied hierarchy: the copy's
            if (v is Object || v is string || t.IsValueType && (t.IsPrimitive || t.IsEnum || !t.IsSerializable || t.Assembly == typeof(Object).Assembly) || v is Delegate) return v;   // a [Serializable] struct is copied field by field
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map));
                return nl;
            }
            if (t.Assembly != typeof(object).Assembly && (t.IsSerializable || t.Assembly == typeof(Object).Assembly))
            {
                object n = t.Assembly != typeof(Object).Assembly && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                map[v] = n;
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType) CopyDeclared(b, v, n, map);
                return n;
            }
            // Here a serialized field of a type not handled above, such as a Dictionary, leaves
            // the copy sharing the original's instance. Unity does not serialize dictionaries, so
            // its copy keeps what its own initializer gave.
            return v;
        }
    }
}
