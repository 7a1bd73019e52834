// Stand-in for Unity's UnityEngine.GameObject: active state, layer, tag, components, SendMessage and Find among live objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_SceneMade;   // made by the lazy scene (scene, prefab, asset or their clones): missing parts are made when asked
        internal bool m_Asset;       // a prefab-like asset: not in a scene, gets no messages until instantiated
        internal int m_Scene;        // scene handle of a root object
        internal string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }
        public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool sceneMade, bool asset)
        {
            this.name = name;
            m_SceneMade = sceneMade;
            m_Asset = asset;
            m_Scene = SceneManagement.SceneManager.ActiveHandle;
            AddRaw(typeof(Transform));
            Engine.Register(this);
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is taken as a layer here; Unity accepts only 0 to 31 and logs an error for other
        /// values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in its
        /// tag list.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value; }
        /// <summary>
        /// An undefined tag just compares unequal here, while Unity logs an error for it.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (m_Asset || m_Destroyed) return false;
                for (Transform t = transform; t != null; t = t.m_Parent) if (!t.gameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        internal Component AddRaw(Type type)
        {
            Component.s_Owner = this;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                c.m_GameObject = this;
                m_Components.Add(c);
                return c;
            }
            finally { Component.s_Owner = null; }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            var created = new List<Component>();
            Component c = AddWithRequired(componentType, created);
            Engine.Awaken(created);
            return c;
        }

        internal Component AddWithRequired(Type type, List<Component> created)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && Find(req) is null && LazyScene.CanMake(req)) AddWithRequired(req, created);
            Component c = AddRaw(type);
            created.Add(c);
            return c;
        }

        internal Component Find(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        /// <summary>
        /// When a scene-made object lacks the component, LazyScene.Make is asked for one instead of
        /// null being returned as in Unity.
        /// </summary>
        public Component GetComponent(Type type) => Find(type) ?? (m_SceneMade ? LazyScene.Make(this, type) : null);
        public T[] GetComponents<T>() => Engine.ToArray<T>(Collect(typeof(T), false, true, false));
        public Component[] GetComponents(Type type) => Engine.ToArray<Component>(Collect(type, false, true, false));
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (var c in Collect(type, true, includeInactive, false)) return c;
            return Find(type) ?? (m_SceneMade ? LazyScene.Make(this, type) : null);   // the object itself is searched even when inactive, as in Unity
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Engine.ToArray<T>(Collect(typeof(T), true, includeInactive, false));
        public T GetComponentInParent<T>() { foreach (var c in Collect(typeof(T), false, false, true)) return (T)(object)c; return default; }

        IEnumerable<Component> Collect(Type type, bool children, bool includeInactive, bool parents)
        {
            if (includeInactive || activeInHierarchy || m_Asset)
                foreach (var c in m_Components.ToArray()) if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
            if (children)
                foreach (var t in transform.m_Children.ToArray())
                    foreach (var c in t.gameObject.Collect(type, true, includeInactive, false)) yield return c;
            if (parents && transform.m_Parent != null)
                foreach (var c in transform.m_Parent.gameObject.Collect(type, false, includeInactive, true)) yield return c;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) received |= Engine.Call(mb, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        // A name or a path "Root/child/grandchild" among live active objects; a path through a scene-made object makes what is missing.
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/', 2);
            foreach (var go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (parts.Length == 1 ? go.name == name : go.transform.m_Parent == null && go.name == parts[0])
                {
                    if (parts.Length == 1) return go;
                    Transform t = go.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }
    }
}
