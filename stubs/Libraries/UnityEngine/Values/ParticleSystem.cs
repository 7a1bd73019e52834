// Stand-in for Unity's ParticleSystem (and its modules, Particle, trigger lists): it keeps its particles and settings,
// plays and stops, and simulates nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemTriggerEventType { Inside, Outside, Enter, Exit }

    public class ParticleSystem : Component
    {
        readonly List<Particle> particles = new List<Particle>();
        MinMaxCurve m_Rate = new MinMaxCurve(10f), m_StartSize = new MinMaxCurve(1f);

        public bool isPlaying { get; private set; }
        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        public void Play() => isPlaying = true;
        public void Play(bool withChildren) => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Clear() => particles.Clear();
        public void Clear(bool withChildren) => particles.Clear();
        /// <summary>
        /// Every new particle starts at the origin and nothing caps how many are added. Unity
        /// places them with its shape module and stops at maxParticles.
        /// </summary>
        public void Emit(int count) { for (int i = 0; i < count; i++) particles.Add(new Particle { startSize = m_StartSize.constant, size = m_StartSize.constant, startColor = new Color32(255, 255, 255, 255), startLifetime = 5f, remainingLifetime = 5f }); }
        public int GetParticles(Particle[] into) { int n = Math.Min(into?.Length ?? 0, particles.Count); particles.CopyTo(0, into, 0, n); return n; }
        public void SetParticles(Particle[] from, int size) { particles.Clear(); for (int i = 0; i < size && i < from.Length; i++) particles.Add(from[i]); }

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rate { get => ps.m_Rate; set => ps.m_Rate = value; }
        }
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve startSize { get => ps.m_StartSize; set => ps.m_StartSize = value; }
        }
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float rotation { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
            public float startSize { get; set; }
            public float size { get => startSize; set => startSize = value; }
            public Color32 startColor { get; set; }
            public Color32 color { get => startColor; set => startColor = value; }
        }
    }

    public static class ParticlePhysicsExtensions
    {
        /// <summary>Nothing moves, so no particle is ever in a trigger.</summary>
        public static int GetTriggerParticles(this ParticleSystem ps, ParticleSystemTriggerEventType type, List<ParticleSystem.Particle> particles) { particles.Clear(); return 0; }
        public static void SetTriggerParticles(this ParticleSystem ps, ParticleSystemTriggerEventType type, List<ParticleSystem.Particle> particles) { }
    }
}
