// Stand-in for Unity's Gradient: colour and alpha keys evaluated by time (blend or fixed).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only Fixed is named; Unity also has Blend with value 0, which is what the mode's default of
    /// 0 acts as here.
    /// </summary>
    public enum GradientMode
    {
        Fixed = 1
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// Unity exposes colorKeys, alphaKeys and SetKeys, and this stub has none of them.
        /// </summary>
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// Private and never assigned, so in this stub every gradient blends; Unity exposes mode as
        /// a public property.
        /// </summary>
        private GradientMode mode { get; set; }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                Pick(m_ColorKeys.Length, i => m_ColorKeys[i].time, time, out int lo, out int hi, out float f);
                c = Color.Lerp(m_ColorKeys[lo].color, m_ColorKeys[hi].color, f);
            }
            float a = 1f;
            if (m_AlphaKeys.Length > 0)
            {
                Pick(m_AlphaKeys.Length, i => m_AlphaKeys[i].time, time, out int lo, out int hi, out float f);
                a = Mathf.Lerp(m_AlphaKeys[lo].alpha, m_AlphaKeys[hi].alpha, f);
            }
            c.a = a;
            return c;
        }

        private void Pick(int count, Func<int, float> keyTime, float time, out int lo, out int hi, out float f)
        {
            lo = 0;
            hi = 0;
            f = 0f;
            if (time <= keyTime(0))
                return;
            if (time >= keyTime(count - 1))
            {
                lo = hi = count - 1;
                return;
            }
            int next = 1;
            while (keyTime(next) < time)
                next++;
            if (mode == GradientMode.Fixed)
            {
                lo = hi = next;
                return;
            }
            lo = next - 1;
            hi = next;
            float span = keyTime(hi) - keyTime(lo);
            f = span > 0f ? (time - keyTime(lo)) / span : 0f;
        }
    }
}
