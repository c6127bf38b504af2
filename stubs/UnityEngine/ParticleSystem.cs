// Stand-in for the game engine (UnityEngine): particle systems and trail renderers. No particle
// is simulated or drawn here: a system keeps its settings, the particles last set on it, and its
// playing state, which ends (for a system that does not loop) when its duration has run on the game clock.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each particle system's play, pause and stop state as a start time on Time.time, so
    /// time, isPlaying and IsAlive come from elapsed time rather than from any simulated particles.
    /// </summary>
    public enum ParticleSystemRenderMode
    {
        Billboard = 0,
        Stretch = 1,
        HorizontalBillboard = 2,
        VerticalBillboard = 3,
        Mesh = 4
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Color32 color { get; set; }
        }

        bool m_Playing, m_Paused;
        float m_Start, m_PausedAt;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        /// <summary>
        /// Nothing here plays a system when it wakes, so it starts stopped, unlike the engine,
        /// which plays it then.
        /// </summary>
        public bool playOnAwake { get; set; } = true;
        public float startDelay { get; set; }
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;
        public uint randomSeed { get; set; }

        float Elapsed => (m_Paused ? m_PausedAt : Time.time) - m_Start;

        bool Running => m_Playing && (loop || Elapsed < startDelay + duration);

        public float time
        {
            get => m_Playing ? (loop && duration > 0f ? Mathf.Repeat(Elapsed, duration) : Mathf.Min(Elapsed, duration)) : 0f;
            set => m_Start = Time.time - value;
        }

        public bool isPlaying => Running && !m_Paused;
        public bool isStopped => !IsAlive(false);

        ParticleSystem[] Family(bool withChildren)
            => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (var ps in Family(withChildren))
            {
                if (ps.m_Paused) { ps.m_Start += Time.time - ps.m_PausedAt; ps.m_Paused = false; }
                else if (!ps.Running) ps.m_Start = Time.time;
                ps.m_Playing = true;
            }
        }

        public void Pause() => Pause(true);

        public void Pause(bool withChildren)
        {
            foreach (var ps in Family(withChildren))
                if (ps.Running && !ps.m_Paused) { ps.m_Paused = true; ps.m_PausedAt = Time.time; }
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            foreach (var ps in Family(withChildren)) { ps.m_Playing = false; ps.m_Paused = false; }
        }

        public void Clear() => Clear(true);

        /// <summary>
        /// The body is empty, so the particles stored by SetParticles stay and particleCount does
        /// not change, unlike the engine, which removes all particles.
        /// </summary>
        public void Clear(bool withChildren) { }

        public bool IsAlive() => IsAlive(true);

        public bool IsAlive(bool withChildren) => Family(withChildren).Any(ps => ps.Running);

        public void Simulate(float t) => Simulate(t, true, true);

        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true);

        // Moves the system on to time t and leaves it paused there, as the engine does.
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (var ps in Family(withChildren))
            {
                float at = restart ? t : ps.Elapsed + t;
                ps.m_Playing = true;
                ps.m_Paused = true;
                ps.m_PausedAt = Time.time;
                ps.m_Start = Time.time - at;
            }
        }


        Particle[] m_Particles = new Particle[0];

        public int particleCount => m_Particles.Length;

        public int GetParticles(Particle[] particles)
        {
            int count = Mathf.Min(particles.Length, m_Particles.Length);
            System.Array.Copy(m_Particles, particles, count);
            return count;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles = new Particle[size];
            System.Array.Copy(particles, m_Particles, size);
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public void Clear() { }
    }
}
