// Stand-in for DOTween (Demigiant): the Transform shortcuts (move, scale, rotate, shake) the game calls, built on DOTween.To.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly System.Random random = new System.Random();

        static T On<T>(T tween, Transform target) where T : Tween { tween.target = target; return tween; }
        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => On(DOTween.To(() => t.localPosition, v => t.localPosition = Snap(v, snapping), endValue, duration), t);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
            => On(DOTween.To(() => t.localPosition.x, v => { var p = t.localPosition; p.x = Snap(v, snapping); t.localPosition = p; }, endValue, duration), t);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
            => On(DOTween.To(() => t.localPosition.y, v => { var p = t.localPosition; p.y = Snap(v, snapping); t.localPosition = p; }, endValue, duration), t);

        /// <summary>Moves by the given amount relative to wherever the transform is, so other tweens on it still add up.</summary>
        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 byValue, float duration, bool snapping = false)
        {
            Vector3 applied = Vector3.zero;
            return On(DOTween.To(() => Vector3.zero, v =>
            {
                var p = t.localPosition;
                t.localPosition = Snap(new Vector3(p.x + v.x - applied.x, p.y + v.y - applied.y, p.z + v.z - applied.z), snapping);
                applied = v;
            }, byValue, duration), t);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => On(DOTween.To(() => t.localScale, v => t.localScale = v, endValue, duration), t);
        public static Tweener DOScale(this Transform t, float endValue, float duration)
            => t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
            => On(DOTween.To(() => t.localScale.x, v => { var s = t.localScale; s.x = v; t.localScale = s; }, endValue, duration), t);
        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
            => On(DOTween.To(() => t.localScale.y, v => { var s = t.localScale; s.y = v; t.localScale = s; }, endValue, duration), t);

        /// <summary>
        /// Each Euler angle is tweened on its own, and both AxisAdd modes add to the angles the
        /// same way, where DOTween turns about world axes or local axes respectively.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(t, endValue, duration, mode, false);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(t, endValue, duration, mode, true);

        /// <summary>Turns the Euler angles: Fast goes the short way to the end angles, the *AxisAdd modes add the given angles.</summary>
        static Tweener Rotate(Transform t, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            Func<Vector3> get = () => local ? t.localEulerAngles : t.eulerAngles;
            Action<Vector3> set = v => { if (local) t.localEulerAngles = v; else t.eulerAngles = v; };
            Vector3 start = Vector3.zero;
            var tween = DOTween.To(() => 0f, f =>
            {
                if (mode != RotateMode.Fast) { set(new Vector3(start.x + endValue.x * f, start.y + endValue.y * f, start.z + endValue.z * f)); return; }
                set(new Vector3(start.x + Shortest(start.x, endValue.x) * f, start.y + Shortest(start.y, endValue.y) * f, start.z + Shortest(start.z, endValue.z) * f));
            }, 1f, duration);
            tween.onStartup = () => start = get();
            return On(tween, t);
        }

        static float Shortest(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f; else if (d < -180f) d += 360f;
            return d;
        }

        /// <summary>
        /// Vibrato and randomness are ignored: each frame takes a fresh random offset within the
        /// given strength, where DOTween moves between shake points whose number is set by vibrato
        /// and whose angles are set by randomness.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
            => t.DOShakePosition(duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
            => Shake(t, duration, strength, fadeOut, () => t.localPosition, v => t.localPosition = Snap(v, snapping));
        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => Shake(t, duration, new Vector3(strength, strength, strength), fadeOut, () => t.localScale, v => t.localScale = v);

        /// <summary>Random offsets around the start value, smaller as the shake ends (fadeOut), back to the start value at the end.</summary>
        static Tweener Shake(Transform t, float duration, Vector3 strength, bool fadeOut, Func<Vector3> get, Action<Vector3> set)
        {
            Vector3 origin = Vector3.zero;
            var tween = DOTween.To(() => 0f, f =>
            {
                if (f >= 1f) { set(origin); return; }
                float k = fadeOut ? 1f - f : 1f;
                Func<float> r = () => (float)(random.NextDouble() * 2 - 1) * k;
                set(new Vector3(origin.x + strength.x * r(), origin.y + strength.y * r(), origin.z + strength.z * r()));
            }, 1f, duration).SetEase(Ease.Linear);
            tween.onStartup = () => origin = get();
            return On(tween, t);
        }
    }
}
