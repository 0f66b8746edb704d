// Stand-in for the Unity engine (UnityEngine): particle system, state only (particles are kept, not simulated). Not Unity's code; only what the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public Color32 color;
            public float lifetime;
            public float size;
        }

        private const int MaxParticles = 1000;   // Unity's default cap

        public bool enableEmission = true;
        public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;
        public float playbackSpeed = 1f;
        public float startLifetime = 5f;

        private bool m_playing;
        private float m_stopTime = float.NegativeInfinity;
        private readonly List<Particle> m_particles = new List<Particle>();

        public bool isPlaying => m_playing;
        public int particleCount => m_particles.Count;

        public void Play()
        {
            m_playing = true;
        }

        public void Stop()
        {
            if (!m_playing) return;
            m_playing = false;
            m_stopTime = Time.time;
        }

        // Alive while playing, then while the last emitted particles live (startLifetime, at playbackSpeed).
        public bool IsAlive()
        {
            return m_playing || (Time.time - m_stopTime) * playbackSpeed < startLifetime;
        }

        /// <summary>
        /// Emit puts every new particle at one point (the transform's position in world space, the
        /// origin in local space), white and of size 1. Unity instead spreads them by the system's
        /// shape and start settings.
        /// </summary>
        public void Emit(int count)
        {
            Vector3 pos = simulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero;
            for (int i = 0; i < count && m_particles.Count < MaxParticles; ++i)
                m_particles.Add(new Particle { position = pos, color = new Color32(255, 255, 255, 255), lifetime = startLifetime, size = 1f });
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_particles.Count);
            m_particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_particles.Clear();
            for (int i = 0; i < size && i < particles.Length && i < MaxParticles; ++i)
                m_particles.Add(particles[i]);
        }
    }
}
