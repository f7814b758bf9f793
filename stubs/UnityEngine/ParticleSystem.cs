// Stand-in for Unity's UnityEngine.ParticleSystem (nothing is simulated here; module values are kept).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private int m_MaxParticles = 1000;
        private bool m_TrailsEnabled;
        private bool m_CollisionEnabled;
        private bool m_Loop = true;

        public struct MainModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal MainModule(ParticleSystem ps)
            {
                m_ParticleSystem = ps;
            }

            public int maxParticles
            {
                get { return m_ParticleSystem.m_MaxParticles; }
                set { m_ParticleSystem.m_MaxParticles = value; }
            }

            public bool loop
            {
                get { return m_ParticleSystem.m_Loop; }
                set { m_ParticleSystem.m_Loop = value; }
            }
        }

        public struct TrailModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal TrailModule(ParticleSystem ps)
            {
                m_ParticleSystem = ps;
            }

            public bool enabled
            {
                get { return m_ParticleSystem.m_TrailsEnabled; }
                set { m_ParticleSystem.m_TrailsEnabled = value; }
            }
        }

        public struct CollisionModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal CollisionModule(ParticleSystem ps)
            {
                m_ParticleSystem = ps;
            }

            public bool enabled
            {
                get { return m_ParticleSystem.m_CollisionEnabled; }
                set { m_ParticleSystem.m_CollisionEnabled = value; }
            }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public TrailModule trails
        {
            get { return new TrailModule(this); }
        }

        public CollisionModule collision
        {
            get { return new CollisionModule(this); }
        }

        public float time { get; set; }

        public bool isPlaying { get; private set; }

        public void Simulate(float t)
        {
            Simulate(t, true, true);
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = restart ? t : time + t;
            isPlaying = false;
            if (withChildren)
                foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
                    if (ps != this)
                        ps.Simulate(t, false, restart);
        }

        /// <summary>
        /// Only this system starts; Unity's Play also starts child particle systems by default.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        /// <summary>
        /// Only this system stops; Unity's Stop also stops child particle systems by default.
        /// </summary>
        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>
        /// Empty because no particles exist here; Unity removes the live particles.
        /// </summary>
        public void Clear()
        {
        }
    }
}
