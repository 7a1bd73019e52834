// Stand-in for Unity's UnityEngine.SceneManagement: loads the scenes that the host registered (EngineHost.RegisterScene) by making
// their root components, scene-made, on new root objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        public string name => SceneManager.loaded.TryGetValue(handle, out var s) ? s.name : null;
        public int buildIndex => SceneManager.loaded.TryGetValue(handle, out var s) ? s.index : -1;
        public bool isLoaded => SceneManager.loaded.ContainsKey(handle);
        public bool IsValid() => isLoaded;
    }

    public static class SceneManager
    {
        internal const int DontDestroyHandle = -1;
        static readonly Dictionary<int, (string name, Type[] roots)> registered = new Dictionary<int, (string, Type[])>();
        internal static readonly Dictionary<int, (int index, string name)> loaded = new Dictionary<int, (int, string)>();
        static int nextHandle;
        internal static int ActiveHandle { get; private set; }

        internal static void Register(int buildIndex, string name, Type[] roots) => registered[buildIndex] = (name, roots);

        internal static void Forget() { registered.Clear(); loaded.Clear(); ActiveHandle = 0; }

        static int IndexOf(string sceneName)
        {
            foreach (var r in registered) if (r.Value.name == sceneName || sceneName.EndsWith("/" + r.Value.name)) return r.Key;
            throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
        }

        public static Scene GetActiveScene() => new Scene { handle = ActiveHandle };

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName), LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(IndexOf(sceneName), mode);
        /// <summary>
        /// The scene is built and its components awakened before this call returns, and in Single
        /// mode the old scene's roots are destroyed at once. Unity's LoadScene only completes on
        /// the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (!registered.TryGetValue(sceneBuildIndex, out var scene))
                throw new ArgumentException($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings.");
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in EngineHost.RootObjects) if (go.m_Scene != DontDestroyHandle) Engine.DestroyNow(go);
                loaded.Clear();
            }
            int handle = ++nextHandle;
            loaded[handle] = (sceneBuildIndex, scene.name);
            if (mode == LoadSceneMode.Single || ActiveHandle == 0 || !loaded.ContainsKey(ActiveHandle)) ActiveHandle = handle;
            var created = new List<Component>();
            foreach (var type in scene.roots)
            {
                var root = new GameObject(type.Name, true, false) { m_Scene = handle };
                if (LazyScene.parents.TryGetValue(type.Name, out var holders))   // "parent Class=A": it sits under an object holding A
                {
                    var parent = new GameObject(holders[0].Name, true, false) { m_Scene = handle };
                    foreach (var holder in holders) parent.AddWithRequired(holder, created);
                    root.transform.SetParent(parent.transform, false);
                }
                root.AddWithRequired(type, created);
                if (LazyScene.companions.TryGetValue(type.Name, out var others)) foreach (var other in others) root.AddWithRequired(other, created);   // "component Class=A,B"
            }
            for (int i = 0, n = created.Count; i < n; i++) LazyScene.Fill(created[i], LazyScene.Depth, created);
            foreach (var type in scene.roots)   // "path Class=a/b": the scene's object of that class sits at that path (the home page's, below the menu root)
                if (LazyScene.paths.TryGetValue(type.Name, out var path))
                {
                    GameObject root = EngineHost.RootObjects.First(g => g.name == type.Name && g.m_Scene == handle), holder = null;
                    foreach (var g in EngineHost.RootObjects) if (g.name == path.Split('/')[0] && g.m_Scene == handle) holder = g;
                    root.transform.SetParent(path.Contains('/') ? holder.transform.Find(path.Substring(path.IndexOf('/') + 1)) : holder.transform, false);
                }
            Engine.Awaken(created);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(IndexOf(sceneName), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(IndexOf(sceneName), mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Engine.pendingOps.Add(() => { LoadScene(sceneBuildIndex, mode); op.Finish(); });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(IndexOf(sceneName));
        /// <summary>
        /// Every loaded instance of that build index is unloaded here, even when it is the last
        /// loaded scene. Unity does not allow unloading the last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            Engine.pendingOps.Add(() =>
            {
                foreach (int handle in loaded.Where(s => s.Value.index == sceneBuildIndex).Select(s => s.Key).ToArray())
                {
                    foreach (var go in EngineHost.RootObjects) if (go.m_Scene == handle) Engine.DestroyNow(go);
                    loaded.Remove(handle);
                    if (ActiveHandle == handle) ActiveHandle = loaded.Keys.FirstOrDefault();
                }
                op.Finish();
            });
            return op;
        }
    }
}
