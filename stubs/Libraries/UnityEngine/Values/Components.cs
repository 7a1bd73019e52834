// Stand-in for Unity's scene components that draw, collide or animate (Camera, Renderer family, colliders, Rigidbody2D,
// Animator, ParticleSystem ...), plus LayerMask, Physics2D, RaycastHit and Font: they hold their state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 1f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;
        /// <summary>Orthographic projection around the camera's position (its rotation is ignored).</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = orthographicSize * 2f / pixelHeight; Vector3 o = transform.position;
            return new Vector3(o.x + (p.x - pixelWidth / 2f) * unit, o.y + (p.y - pixelHeight / 2f) * unit, o.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = orthographicSize * 2f / pixelHeight; Vector3 o = transform.position;
            return new Vector3((p.x - o.x) / unit + pixelWidth / 2f, (p.y - o.y) / unit + pixelHeight / 2f, p.z - o.z);
        }
        public void RenderDontRestore() { }
    }

    public class Renderer : Component
    {
        Material m_Material;
        public bool enabled { get; set; } = true;
        public Material material { get => m_Material ??= new Material(); set => m_Material = value; }
        public Material sharedMaterial { get => material; set => m_Material = value; }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { }
    public class LineRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public Gradient colorGradient { get; set; } = new Gradient();
        public void Clear() { }
    }

    public class Collider : Component { public bool enabled { get; set; } = true; }
    public class BoxCollider : Collider { public Vector3 center { get; set; } public Vector3 size { get; set; } = Vector3.one; }
    public class Collider2D : Behaviour { }
    public class Collision2D { public Collider2D collider { get; internal set; } public GameObject gameObject => collider?.gameObject; }
    public class Rigidbody2D : Component
    {
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;
        public Vector2 velocity { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider?.transform;
    }
    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
    }
    /// <summary>No physics is simulated: rays hit nothing.</summary>
    public static class Physics2D
    {
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray) => new RaycastHit2D[0];
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance) => new RaycastHit2D[0];
    }

    /// <summary>Layers named in the project's settings are not here: a name gets the next free user layer (8..31) when first asked.</summary>
    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
        public static int NameToLayer(string layerName)
        {
            lock (names)
            {
                int i = names.IndexOf(layerName);
                if (i >= 0 || string.IsNullOrEmpty(layerName)) return i;
                if (names.Count >= 32) return -1;
                names.Add(layerName); return names.Count - 1;
            }
        }
    }

    public class Font : Object { }

    public class AnimationClip : Object { public float length { get; set; } }
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get; set; } = new AnimationClip[0]; }
    /// <summary>Keeps the state it was told to play and its speed; it animates nothing. Its clips are scene data: each clip's
    /// length, and the method that the clip's event calls on the animator's object at its end.</summary>
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        /// <summary>Scene data ("wire Animator.clips", "value Animator.clips=Clip:seconds[:Method],..."): the controller's clips.</summary>
        public string[] clips;
        RuntimeAnimatorController controller;
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller ??= new RuntimeAnimatorController { animationClips = Array.ConvertAll(clips ?? new string[0], c => new AnimationClip { name = c.Split(':')[0], length = Length(c) }) };
            set => controller = value;
        }
        /// <summary>Stand-in only: the last state given to Play.</summary>
        public string playingState { get; private set; }
        public void Play(string stateName) { playingState = stateName; RaiseEvent(stateName); }
        public void Play(string stateName, int layer) => Play(stateName);
        public void Play(string stateName, int layer, float normalizedTime) => Play(stateName);

        static float Length(string clip) => float.Parse(clip.Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);

        // The played clip's event: its method is called on the animator's object once the clip has run (an Invoke of each script there).
        void RaiseEvent(string stateName)
        {
            foreach (string clip in clips ?? new string[0])
            {
                string[] parts = clip.Split(':');
                if (parts[0] != stateName || parts.Length < 3) continue;
                foreach (Component c in m_GameObject.m_Components)
                    if (c is MonoBehaviour mb && Engine.FindMethod(mb.GetType(), parts[2], false) != null)
                        Engine.invokes.Add(new Engine.Invocation { owner = mb, method = parts[2], due = Time.time + Length(clip) / (speed > 0f ? speed : 1f), rate = -1f });
            }
        }
    }

    [Serializable]
    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    [Serializable]
    public struct GradientAlphaKey { public float alpha; public float time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }

    /// <summary>Blends its keys linearly, colour and alpha apart.</summary>
    [Serializable]
    public class Gradient
    {
        GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = (GradientColorKey[])colorKeys.Clone(); Array.Sort(this.colorKeys, (a, b) => a.time.CompareTo(b.time));
            this.alphaKeys = (GradientAlphaKey[])alphaKeys.Clone(); Array.Sort(this.alphaKeys, (a, b) => a.time.CompareTo(b.time));
        }
        public Color Evaluate(float time)
        {
            Color c = Blend(colorKeys, k => k.time, k => (Vector4)k.color, time);
            c.a = Blend(alphaKeys, k => k.time, k => new Vector4(k.alpha, 0, 0, 0), time).x;
            return c;
        }
        static Vector4 Blend<K>(K[] keys, Func<K, float> t, Func<K, Vector4> v, float time)
        {
            if (keys.Length == 0) return Vector4.one;
            if (time <= t(keys[0])) return v(keys[0]);
            for (int i = 1; i < keys.Length; i++)
                if (time <= t(keys[i])) return Vector4.Lerp(v(keys[i - 1]), v(keys[i]), Mathf.InverseLerp(t(keys[i - 1]), t(keys[i]), time));
            return v(keys[keys.Length - 1]);
        }
    }
}
