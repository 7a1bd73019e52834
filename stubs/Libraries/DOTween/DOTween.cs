// Stand-in for DOTween (Demigiant): the tween list, DOTween.To/Sequence/Kill, and the hidden runner that plays them each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Init takes no settings and returns nothing here, while DOTween's Init takes recycling,
    /// safe-mode and log options and returns an object for further settings.
    /// </summary>
    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static TweenRunner runner;

        public static void Init() => EnsureRunner();

        public static Sequence Sequence() { var s = new Sequence(); Register(s); return s; }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * (double)t));
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => new TweenerCore<Vector3, Vector3, NoOptions>(getter, setter, endValue, duration, LerpV3);
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => new TweenerCore<Color, Color, NoOptions>(getter, setter, endValue, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
        /// <summary>A "virtual" tween: calls the setter with values from startValue to endValue.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
            => To(() => startValue, setter, endValue, duration);

        /// <summary>Kills every tween whose id or target is this object; answers how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int n = 0;
            foreach (var t in active.ToArray())
                if (Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId)) { t.Kill(complete); n++; }
            return n;
        }

        internal static Vector3 LerpV3(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);

        internal static void Register(Tween t) { EnsureRunner(); active.Add(t); }
        internal static void Unregister(Tween t) => active.Remove(t);

        static void EnsureRunner()
        {
            if (runner != null) return;
            active.Clear();   // a new runner after the old one was destroyed (a new game): old tweens are gone with their objects
            var go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<TweenRunner>();
        }

        /// <summary>One frame: every playing top-level tween moves on by the frame's time.</summary>
        internal static void Step(float dt)
        {
            foreach (var t in active.ToArray())
            {
                if (t.killed || !t.playing) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.Kill(); continue; }
                bool done;
                try { t.elapsed += dt; done = t.Goto(t.elapsed); }
                catch (Exception e) { Debug.LogWarning("DOTween: a tween failed and was killed: " + e); t.Kill(); continue; }
                if (done) t.Kill();
            }
        }
    }

    internal sealed class TweenRunner : MonoBehaviour
    {
        void Update() => DOTween.Step(Time.deltaTime);
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete && !t.completed && !float.IsInfinity(t.FullLength)) t.Goto(t.FullLength);
            t.killed = true;
            DOTween.Unregister(t);
        }
        public static T Play<T>(this T t) where T : Tween { if (t != null && !t.killed) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        public static bool IsActive(this Tween t) => t != null && !t.killed;
        public static bool IsPlaying(this Tween t) => t != null && !t.killed && t.playing && !t.completed;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.curve = curve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.duration, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Add(s.lastStart, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            for (int i = 0; i < s.items.Count; i++) s.items[i] = new KeyValuePair<float, Tween>(s.items[i].Key + interval, s.items[i].Value);
            s.lastStart += interval; s.duration += interval;
            return s;
        }
    }
}
