// Stand-in of UnityEngine.Gradient, GradientColorKey and GradientAlphaKey (Unity's engine API) for running the scripts under plain .NET.
using System.Linq;

namespace UnityEngine
{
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

    /// <summary>Colour and alpha keys blended linearly over time 0..1.</summary>
    public class Gradient
    {
        private GradientColorKey[] _colorKeys =
        {
            new GradientColorKey(Color.white, 0f),
            new GradientColorKey(Color.white, 1f),
        };

        private GradientAlphaKey[] _alphaKeys =
        {
            new GradientAlphaKey(1f, 0f),
            new GradientAlphaKey(1f, 1f),
        };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            _colorKeys = SortedColors(colorKeys);
            _alphaKeys = SortedAlphas(alphaKeys);
        }

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = EvaluateColor(time);
            c.a = EvaluateAlpha(time);
            return c;
        }

        private Color EvaluateColor(float t)
        {
            GradientColorKey[] k = _colorKeys;
            if (k.Length == 0)
            {
                return Color.white;
            }
            if (t <= k[0].time)
            {
                return k[0].color;
            }
            for (int i = 1; i < k.Length; i++)
            {
                if (t <= k[i].time)
                {
                    float span = k[i].time - k[i - 1].time;
                    float f = span > 0f ? (t - k[i - 1].time) / span : 1f;
                    return Color.LerpUnclamped(k[i - 1].color, k[i].color, f);
                }
            }
            return k[k.Length - 1].color;
        }

        private float EvaluateAlpha(float t)
        {
            GradientAlphaKey[] k = _alphaKeys;
            if (k.Length == 0)
            {
                return 1f;
            }
            if (t <= k[0].time)
            {
                return k[0].alpha;
            }
            for (int i = 1; i < k.Length; i++)
            {
                if (t <= k[i].time)
                {
                    float span = k[i].time - k[i - 1].time;
                    float f = span > 0f ? (t - k[i - 1].time) / span : 1f;
                    return k[i - 1].alpha + (k[i].alpha - k[i - 1].alpha) * f;
                }
            }
            return k[k.Length - 1].alpha;
        }

        private static GradientColorKey[] SortedColors(GradientColorKey[] keys)
        {
            return keys == null ? new GradientColorKey[0] : keys.OrderBy(k => k.time).ToArray();
        }

        private static GradientAlphaKey[] SortedAlphas(GradientAlphaKey[] keys)
        {
            return keys == null ? new GradientAlphaKey[0] : keys.OrderBy(k => k.time).ToArray();
        }
    }
}
