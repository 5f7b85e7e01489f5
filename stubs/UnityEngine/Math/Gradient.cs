// Stand-in for the Unity engine: Gradient with colour and alpha keys.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        // Blends linearly between the keys around t (keys in time order).
        public Color Evaluate(float t)
        {
            // Only blends linearly between keys; Unity's Gradient also has a mode that can make it
            // step from key to key, which this stub lacks.
            Color c = Color.white;
            if (colorKeys != null && colorKeys.Length > 0)
            {
                int i = 0;
                while (i < colorKeys.Length - 1 && colorKeys[i + 1].time < t) i++;
                GradientColorKey k0 = colorKeys[i], k1 = i + 1 < colorKeys.Length ? colorKeys[i + 1] : k0;
                float span = k1.time - k0.time;
                c = span > 0f ? Color.Lerp(k0.color, k1.color, (t - k0.time) / span) : (t < k0.time || i + 1 >= colorKeys.Length ? k0.color : k1.color);
            }
            float a = 1f;
            if (alphaKeys != null && alphaKeys.Length > 0)
            {
                int i = 0;
                while (i < alphaKeys.Length - 1 && alphaKeys[i + 1].time < t) i++;
                GradientAlphaKey k0 = alphaKeys[i], k1 = i + 1 < alphaKeys.Length ? alphaKeys[i + 1] : k0;
                float span = k1.time - k0.time;
                a = span > 0f ? Mathf.Lerp(k0.alpha, k1.alpha, (t - k0.time) / span) : k0.alpha;
            }
            c.a = a;
            return c;
        }
    }
}
