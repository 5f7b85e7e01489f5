// Stand-in for the Unity engine: ParticleSystem (play state and module values are kept; no particles are simulated).
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public float constantMin;
            public float constantMax;
            public MinMaxCurve(float constant) { constantMin = constant; constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        // A view onto the system's stored emission values, as in Unity.
        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem s) { m_System = s; }
            public bool enabled { get => m_System.m_EmissionEnabled; set => m_System.m_EmissionEnabled = value; }
            public MinMaxCurve rate { get => m_System.m_Rate; set => m_System.m_Rate = value; }
        }

        bool m_EmissionEnabled = true;
        MinMaxCurve m_Rate = new MinMaxCurve(10f);
        bool m_Playing = true;
        bool m_Paused;
        float m_Time;
        public float startLifetime = 5f;

        public EmissionModule emission => new EmissionModule(this);

        public void Play()
        {
            foreach (ParticleSystem ps in Systems(true)) { if (!ps.m_Playing) ps.m_Time = 0f; ps.m_Playing = true; ps.m_Paused = false; }
        }

        public void Stop()
        {
            foreach (ParticleSystem ps in Systems(true)) { ps.m_Playing = false; ps.m_Paused = false; }
        }

        public void Pause()
        {
            foreach (ParticleSystem ps in Systems(true)) if (ps.m_Playing) ps.m_Paused = true;
        }

        // No particles are simulated, so there are none to clear.
        public void Clear() { }

        // Moves the systems on by t seconds and leaves them paused, as Simulate does.
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (restart) ps.m_Time = 0f;
                ps.m_Time += t;
                ps.m_Playing = true;
                ps.m_Paused = true;
            }
        }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
