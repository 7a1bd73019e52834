// Stand-in for Unity's player loop: messages found by name (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy),
// coroutines, Invoke, deferred Destroy. EngineHost is the stand-in-only entry for the host (Player, tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        static double frameStart = -1;

        /// <summary>Other stand-ins' per-frame work (tweens, web requests), run after the Update messages.</summary>
        public static event Action FrameUpdate;

        public static void RegisterScene(int buildIndex, string name, params Type[] rootComponents) =>
            SceneManagement.SceneManager.Register(buildIndex, name, rootComponents);

        public static void Step() { frameStart = Time.Real; Engine.Step(FrameUpdate); }

        /// <summary>Frames for that much game time, paced at Application.targetFrameRate (no pacing once Time.timeScale &gt; 1).</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.time + seconds;
            double realEnd = Time.Real + seconds;
            do { Pace(); Step(); } while (Time.time < end && !(Time.timeScale <= 0f && Time.Real >= realEnd));
        }

        /// <summary>Frames until done() answers true (true) or timeoutSeconds of real time passed (false).</summary>
        public static bool RunUntil(Func<bool> done, float timeoutSeconds)
        {
            double realEnd = Time.Real + timeoutSeconds;
            while (!done())
            {
                if (Time.Real >= realEnd) return false;
                Pace();
                Step();
            }
            return true;
        }

        static void Pace()
        {
            if (Time.timeScale > 1f || frameStart < 0) return;
            int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            double wait = frameStart + 1.0 / rate - Time.Real;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
        }

        public static void Reset() { Engine.Reset(); frameStart = -1; }

        public static IEnumerable<GameObject> RootObjects => Engine.LiveObjects().Where(g => g.transform.m_Parent == null).ToArray();
    }

    internal static class Engine
    {
        internal struct Invocation { public MonoBehaviour owner; public string method; public float due, rate; }

        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Action> pendingOps = new List<Action>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static double lastReal = -1;
        static float fixedTime;

        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.m_Destroyed && !g.m_Asset).ToArray();
        internal static T[] ToArray<T>(IEnumerable items) => items.Cast<T>().ToArray();

        internal static IEnumerable<Object> Live(Type type, bool all)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
                foreach (var so in scriptables.ToArray()) if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
            foreach (var go in objects.ToArray())
            {
                if (go.m_Destroyed || !(all || go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_Components.ToArray()) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (var t in go.transform.m_Children.ToArray())
                foreach (var g in Tree(t.gameObject)) yield return g;
        }

        internal static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject);

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            if (methods.TryGetValue((type, name, withArg), out var m)) return m;
            for (Type t = type; m == null && t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (c.Name != name || c.IsGenericMethodDefinition) continue;
                    int n = c.GetParameters().Length;
                    if (n == 0 || (n == 1 && withArg)) { m = c; if (n == (withArg ? 1 : 0)) break; }
                }
            return methods[(type, name, withArg)] = m;
        }

        /// <summary>Calls a message by name; an exception is logged like Unity does. A returned IEnumerator runs as a coroutine.</summary>
        internal static bool Call(object target, string name, object arg, bool withArg)
        {
            var m = FindMethod(target.GetType(), name, withArg);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                // Any message that returns an IEnumerator, Update included, starts a coroutine
                // here; in Unity only some messages such as Start may be coroutines, and an
                // IEnumerator Update is reported as an error.
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        internal static void Awaken(List<Component> created)
        {
            LazyScene.ResolveRefs();   // scene references to objects made in the same pass
            foreach (var c in created)
                if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Activate(mb);
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_Awoken) { mb.m_Awoken = true; behaviours.Add(mb); Call(mb, "Awake", null, false); }
            if (mb.m_Enabled && !mb.m_EnableSent && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) { mb.m_EnableSent = true; Call(mb, "OnEnable", null, false); }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.m_EnableSent) return;
            mb.m_EnableSent = false;
            Call(mb, "OnDisable", null, false);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    if (active) Activate(mb);
                    else { Deactivate(mb); StopCoroutines(mb, _ => true); }
                }
            foreach (var t in go.transform.m_Children.ToArray())
                if (t.gameObject.m_ActiveSelf) ActiveChanged(t.gameObject, active);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_Enabled) Activate(mb); else Deactivate(mb);
        }

        // ---- destroy ----
        internal static void DestroyLater(Object obj) { if (!Object.IsNull(obj) && !toDestroy.Contains(obj)) toDestroy.Add(obj); }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    var tree = Tree(go).ToList();
                    foreach (var g in tree) foreach (var c in g.m_Components.ToArray()) if (c is MonoBehaviour mb) Deactivate(mb);
                    foreach (var g in tree) foreach (var c in g.m_Components.ToArray()) if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy", null, false);
                    foreach (var g in tree) { g.m_Destroyed = true; foreach (var c in g.m_Components) Forget(c); }
                    go.transform.m_Parent?.m_Children.Remove(go.transform);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    if (c is MonoBehaviour m) { Deactivate(m); if (m.m_Awoken) Call(m, "OnDestroy", null, false); }
                    Forget(c);
                    c.m_GameObject.m_Components.Remove(c);
                    break;
                case ScriptableObject so:
                    Call(so, "OnDisable", null, false);
                    Call(so, "OnDestroy", null, false);
                    so.m_Destroyed = true;
                    scriptables.Remove(so);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb) { StopCoroutines(mb, _ => true); invokes.RemoveAll(i => i.owner == (object)mb); }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) { Debug.LogError("routine is null"); return null; }
            if (Object.IsNull(owner) || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner?.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_Method = method };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines) if (co.m_Owner == (object)owner && which(co)) co.m_Done = true;
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co.m_Done) return;
            if (!more) { co.m_Done = true; return; }
            object y = co.m_Routine.Current;
            co.m_Frame = Time.frameCount;
            co.m_Wait = y;
            if (y is WaitForSeconds w) co.m_Until = Time.time + w.m_Seconds;
            else if (y is IEnumerator e && !(y is CustomYieldInstruction)) co.m_Wait = StartCoroutine(co.m_Owner, e, null);
        }

        static bool Ready(Coroutine co)
        {
            if (co.m_Frame >= Time.frameCount) return false;
            switch (co.m_Wait)
            {
                case WaitForSeconds _: return Time.time >= co.m_Until;
                case WaitForEndOfFrame _: return false;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.m_Done;
                default: return true;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (Object.IsNull(co.m_Owner)) { co.m_Done = true; continue; }
                bool ready;
                try { ready = endOfFrame ? co.m_Wait is WaitForEndOfFrame : Ready(co); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; continue; }
                if (ready) Advance(co);
            }
        }

        // ---- the frame ----
        internal static void Step(Action frameUpdate)
        {
            double now = Time.Real;
            // The frame delta is the real time since the previous step, with no cap, so after a
            // long stall deltaTime is that whole gap; Unity clamps Time.deltaTime to
            // Time.maximumDeltaTime. The first step, having no previous one, counts 1/60 s.
            float udt = lastReal < 0 ? 1f / 60f : (float)(now - lastReal);
            lastReal = now;
            Time.frameCount++;
            Time.unscaledDeltaTime = udt;
            Time.unscaledTime += udt;
            Time.deltaTime = udt * Time.timeScale;
            Time.time += Time.deltaTime;

            var ops = pendingOps.ToArray();
            pendingOps.Clear();
            foreach (var op in ops) op();

            fixedTime += Time.deltaTime;
            // Every owed fixed step is drained from fixedTime, but at most five FixedUpdate
            // messages go out per frame and the rest are dropped, and Time.deltaTime keeps the
            // frame value during them; in Unity the catch-up is bounded through maximumDeltaTime,
            // and deltaTime reads fixedDeltaTime inside FixedUpdate.
            for (int n = 0; fixedTime >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0; n++)
            {
                fixedTime -= Time.fixedDeltaTime;
                if (n < 5) Each("FixedUpdate");
            }
            // Start runs after this frame's FixedUpdate pass, and Each skips unstarted behaviours,
            // so a new behaviour gets its first FixedUpdate one frame later; Unity's loop calls
            // Start before FixedUpdate.
            foreach (var mb in behaviours.ToArray())
                if (!mb.m_Started && mb.isActiveAndEnabled) { mb.m_Started = true; Call(mb, "Start", null, false); }
            Each("Update");
            try { frameUpdate?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            foreach (var inv in invokes.Where(i => i.due <= Time.time).ToArray())
            {
                int at = invokes.IndexOf(inv);
                if (at < 0) continue;
                if (inv.rate >= 0f) invokes[at] = new Invocation { owner = inv.owner, method = inv.method, due = inv.due + Math.Max(inv.rate, 0.001f), rate = inv.rate };
                else invokes.RemoveAt(at);
                if (!Object.IsNull(inv.owner)) Call(inv.owner, inv.method, null, false);
            }
            RunCoroutines(false);
            Each("LateUpdate");
            RunCoroutines(true);
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            behaviours.RemoveAll(b => b.m_Destroyed);
            coroutines.RemoveAll(c => c.m_Done);
            objects.RemoveAll(g => g.m_Destroyed);
        }

        static void Each(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.m_Started && mb.isActiveAndEnabled) Call(mb, message, null, false);
        }

        internal static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.transform.m_Parent == null) DestroyNow(go);
            foreach (var so in scriptables.ToArray()) DestroyNow(so);
            objects.Clear(); scriptables.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear(); pendingOps.Clear();
            Resources.Forget();
            SceneManagement.SceneManager.Forget();
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = 0f;
            Time.frameCount = 0;
            Input.Forget();
            Time.timeScale = 1f;
            lastReal = -1;
            fixedTime = 0f;
        }
    }
}
