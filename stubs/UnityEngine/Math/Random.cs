// Stand-in for the Unity engine: Random (xorshift128 generator whose state can be saved and restored).
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            public uint s0, s1, s2, s3;
        }

        // A fixed start seed, so that runs repeat; the start program may call InitState.
        static State s_State = Seeded(0);

        static State Seeded(int seed)
        {
            State st;
            st.s0 = (uint)seed;
            st.s1 = st.s0 * 1812433253u + 1u;
            st.s2 = st.s1 * 1812433253u + 1u;
            st.s3 = st.s2 * 1812433253u + 1u;
            return st;
        }

        public static void InitState(int seed) { s_State = Seeded(seed); }

        public static State state { get => s_State; set => s_State = value; }

        // The seed that the current state was drawn from is not kept: reading gives a number
        // derived from the state, writing re-seeds the generator.
        public static int seed { get => (int)s_State.s0; set => InitState(value); }

        static uint Next()
        {
            uint t = s_State.s0 ^ (s_State.s0 << 11);
            s_State.s0 = s_State.s1;
            s_State.s1 = s_State.s2;
            s_State.s2 = s_State.s3;
            s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
            return s_State.s3;
        }

        // 0..1, both ends included.
        public static float value => (Next() & 0x7FFFFFu) / 8388607f;

        public static float Range(float min, float max) => min + (max - min) * value;

        // min included, max excluded; min when the range is empty.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max > min) return min + (int)(Next() % (uint)(max - min));
            return min - (int)(Next() % (uint)(min - max));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 p = onUnitSphere;
                return p * (float)Math.Pow(value, 1.0 / 3.0);
            }
        }

        static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), a = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(a), r * (float)Math.Sin(a), z);
            }
        }

        // Uniform over all rotations (Shoemake's method).
        public static Quaternion rotation
        {
            get
            {
                double u1 = value, u2 = value * 2 * Math.PI, u3 = value * 2 * Math.PI;
                double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
