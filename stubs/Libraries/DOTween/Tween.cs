// Stand-in for DOTween (Demigiant): tweens and sequences that move values over the engine's frames for real.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only some of DOTween's eases are here, and DOTween's Ease has Unset before Linear, so the
    /// enum numbers differ from DOTween's.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, OutCubic, OutBack, OutBounce }
    /// <summary>
    /// There is no Incremental loop type here, unlike DOTween.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// There is no FastBeyond360 mode here, unlike DOTween.
    /// </summary>
    public enum RotateMode { Fast, WorldAxisAdd, LocalAxisAdd }

    /// <summary>A tween or a sequence: delay, duration, loops, ease and callbacks; driven by the runner or by its sequence.</summary>
    public abstract class Tween
    {
        public object id;
        internal object target;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal TweenCallback onStart, onUpdate, onComplete;
        internal Action onStartup;   // extra start values read by the shortcuts
        internal bool playing = true, killed, completed, initialized;
        internal float elapsed;
        internal Sequence parent;

        internal float LoopCount => loops < 0 ? (parent != null ? 1 : float.PositiveInfinity) : Math.Max(1, loops);
        internal float FullLength => delay + duration * LoopCount;

        /// <summary>Reads the start values when the tween is first reached.</summary>
        internal virtual void Startup() { }
        /// <summary>Sets the values at this eased fraction of one loop.</summary>
        internal abstract void Render(float eased, float frac);

        /// <summary>Moves to this time since the tween was first played (delay included); answers whether it is done.</summary>
        internal bool Goto(float time)
        {
            if (killed) return true;
            if (time < delay) return false;
            if (!initialized) { initialized = true; Startup(); onStartup?.Invoke(); onStart?.Invoke(); }
            float t = time - delay, frac; bool done;
            if (duration <= 0f) { done = true; frac = 1f; }
            else
            {
                float loopIndex = (float)Math.Floor(t / duration);
                done = loopIndex >= LoopCount;
                if (done) loopIndex = LoopCount - 1;
                frac = done ? 1f : (t - loopIndex * duration) / duration;
                if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) frac = 1f - frac;
            }
            // A nested tween that has completed is never drawn again, so when its sequence loops,
            // nested tweens play in the first loop only, while DOTween replays them on every loop.
            if (completed) return true;
            Render(EaseValue(frac), frac);
            onUpdate?.Invoke();
            if (done) { completed = true; onComplete?.Invoke(); }
            return done;
        }

        float EaseValue(float t)
        {
            if (curve != null) return curve.Evaluate(t);
            const float back = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.OutBack: { float u = t - 1f; return 1f + (back + 1f) * u * u * u + back * u * u; }
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
            }
            return t;
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>A sequence of nested tweens placed on its own time line.</summary>
    public sealed class Sequence : Tween
    {
        internal readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        internal float lastStart;
        internal Sequence() { ease = Ease.Linear; }

        internal void Add(float at, Tween t)
        {
            if (t == null || t.parent != null) return;
            DOTween.Unregister(t);
            t.parent = this;
            items.Add(new KeyValuePair<float, Tween>(at, t));
            lastStart = at;
            duration = Math.Max(duration, at + t.FullLength);
        }

        internal override void Render(float eased, float frac)
        {
            // The uneased fraction is used, so an ease set on a sequence does nothing here, while
            // DOTween eases the sequence's whole time line.
            float p = frac * duration;
            foreach (var item in items.ToArray())
                if (p >= item.Key && !item.Value.killed) item.Value.Goto(p - item.Key);
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tweener of one value, from its getter's value (or a given start) to an end value.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        readonly Func<T1, T2, float, T1> lerp;
        readonly T2 endValue;
        T1 startValue;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration; this.lerp = lerp;
            DOTween.Register(this);
        }

        internal override void Startup() { if (getter != null) startValue = getter(); }
        internal override void Render(float eased, float frac) => setter(lerp(startValue, endValue, eased));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    internal struct NoOptions { }
}
