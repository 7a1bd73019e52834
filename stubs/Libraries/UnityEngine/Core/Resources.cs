// Stand-in for Unity's UnityEngine.Resources: a GameObject asked by path is a scene-made prefab of that name; other assets are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        /// <summary>Stand-in only: a prefab-like asset (not in a scene, no messages) made by the lazy scene; Instantiate makes live copies.
        /// Used for Resources and asset bundles.</summary>
        public static GameObject MakeSceneObject(string name)
        {
            var go = new GameObject(name, true, true);
            if (prefabs.TryGetValue(name, out var types)) foreach (var t in types) go.GetComponent(t);
            return go;
        }

        static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>();

        /// <summary>Stand-in only: the host says which components the prefab of that name holds (what Unity reads from the prefab file).</summary>
        public static void RegisterPrefab(string name, params Type[] components) => prefabs[name] = components;

        /// <summary>Stand-in only: the elements a scene or prefab holds in a serialized array ("Class.field"): each a child of
        /// the element's class name holding that component, in that order (what Unity reads from the scene file).</summary>
        public static void RegisterArray(string classAndField, params Type[] elements) => LazyScene.arrays[classAndField] = elements;

        /// <summary>Stand-in only: where the scene places the objects of that name in their parent (a grid's rows laid out in the scene file).</summary>
        public static void RegisterPosition(string name, Vector3 position) => LazyScene.positions[name] = position;

        /// <summary>Stand-in only: the names of the array's children, when they are not their classes' names.</summary>
        public static void RegisterArrayNames(string classAndField, string[] names) => LazyScene.arrayNames[classAndField] = names;

        /// <summary>Stand-in only: a serialized field ("Class.field") that the scenes leave empty.</summary>
        public static void RegisterEmpty(string classAndField) => LazyScene.empty.Add(classAndField);

        /// <summary>Stand-in only: the text a scene gives a serialized string field ("Class.field").</summary>
        public static void RegisterValue(string classAndField, string text) => LazyScene.values[classAndField] = text;

        /// <summary>Stand-in only: a library component's field ("UIScrollView.verticalScrollBar") that the scenes wire.</summary>
        public static void RegisterWired(string classAndField) => LazyScene.wired.Add(classAndField);

        /// <summary>Stand-in only: the components of the ready-made children that the object made for a field holds ("Class.field").</summary>
        public static void RegisterChildren(string classAndField, params Type[] components) => LazyScene.children[classAndField] = components;

        /// <summary>Stand-in only: the names of those children, when they are not their classes' names.</summary>
        public static void RegisterChildNames(string classAndField, string[] names) => LazyScene.childNames[classAndField] = names;

        /// <summary>Stand-in only: the object made for that field ("Class.field") is saved inactive in the scene (the game shows it).</summary>
        public static void RegisterInactive(string classAndField) => LazyScene.inactive.Add(classAndField);

        /// <summary>Stand-in only: a serialized reference ("Class.field") to an existing scene object of that name (a sibling, a parent, a scene root).</summary>
        public static void RegisterReference(string classAndField, string objectName) => LazyScene.refs[classAndField] = objectName;

        /// <summary>Stand-in only: objects of that class are filled at least that many levels deep wherever they sit (deep prefabs).</summary>
        public static void RegisterDepth(string className, int depth) => LazyScene.depths[className] = depth;

        /// <summary>Stand-in only: the object made for that field ("Class.field") sits in a child of that name holding that component (a group).</summary>
        public static void RegisterGroup(string classAndField, Type component, string name) => LazyScene.groups[classAndField] = (component, name);

        /// <summary>Stand-in only: what a prefab wires ("click Class.path=Method(arg)"): the object at that field or child path of an
        /// object of that class runs Method of that object when clicked (list "onClick"), changed ("onChange") or submitted ("onSubmit").</summary>
        public static void RegisterWiring(string classAndPath, string list, string method, string arg)
        {
            int dot = classAndPath.IndexOf('.');
            string owner = classAndPath.Substring(0, dot);
            if (!LazyScene.wirings.TryGetValue(owner, out var wires)) LazyScene.wirings[owner] = wires = new List<(string, string, string, string)>();
            var wire = (classAndPath.Substring(dot + 1), list, method, arg);
            if (!wires.Contains(wire)) wires.Add(wire);   // each start of the host registers its scene data again
        }

        /// <summary>Stand-in only: the other components that a scene's object of that class holds beside it (on the same object).</summary>
        public static void RegisterComponents(string className, params Type[] components) => LazyScene.companions[className] = components;

        /// <summary>Stand-in only: the components of the object that a scene's object of that class sits under (a camera above a loader).</summary>
        public static void RegisterParent(string className, params Type[] components) => LazyScene.parents[className] = components;

        /// <summary>Stand-in only: where in its prefab the object of a serialized field ("Class.field") sits, when deeper than a child ("Panel/Grid").</summary>
        public static void RegisterPath(string classAndField, string path) => LazyScene.paths[classAndField] = path;


        public static Object Load(string path) => Load(path, typeof(GameObject));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (loaded.TryGetValue((path, systemTypeInstance), out var o) && !Object.IsNull(o)) return o;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (systemTypeInstance == typeof(GameObject)) o = MakeSceneObject(name);
            else if (typeof(Component).IsAssignableFrom(systemTypeInstance)) o = MakeSceneObject(name).GetComponent(systemTypeInstance);
            else if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract) o = ScriptableObject.CreateInstance(systemTypeInstance);
            else o = Placeholder(systemTypeInstance);
            if (o != null) o.name = name;
            return loaded[(path, systemTypeInstance)] = o;
        }

        // A blank asset: the type itself, or the first concrete engine type derived from it, made with its parameterless constructor.
        static Object Placeholder(Type type)
        {
            Type t = new[] { type }.Concat(typeof(Object).Assembly.GetTypes().Where(type.IsAssignableFrom))
                .FirstOrDefault(c => !c.IsAbstract && c.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
            return t == null ? null : (Object)Activator.CreateInstance(t, true);
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { asset = Load(path, type == typeof(Object) ? typeof(GameObject) : type) };
            r.Finish();
            return r;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var k in loaded.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToArray()) loaded.Remove(k);
        }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.ToArray<T>(Engine.Live(typeof(T), true));

        internal static void Forget() => loaded.Clear();
    }
}
