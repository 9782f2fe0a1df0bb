// Stand-in of UnityEngine.Random (Unity's engine API) for running the scripts under plain .NET.
using System;

namespace UnityEngine
{
    /// <summary>Shared pseudo-random source; thread-safe (one lock), seedable with InitState.</summary>
    public static class Random
    {
        private static readonly object Gate = new object();
        private static System.Random _rng = new System.Random();

        public static void InitState(int seed)
        {
            lock (Gate)
            {
                _rng = new System.Random(seed);
            }
        }

        /// <summary>Uniform in [0, 1], both ends included.</summary>
        public static float value
        {
            get
            {
                lock (Gate)
                {
                    return NextInclusive();
                }
            }
        }

        /// <summary>Uniform in [minInclusive, maxInclusive].</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t;
            lock (Gate)
            {
                t = NextInclusive();
            }
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        /// <summary>Integer in [minInclusive, maxExclusive); min when they are equal; (max, min] when reversed, as Unity.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            long span = Math.Abs((long)maxExclusive - minInclusive);
            long offset;
            lock (Gate)
            {
                offset = _rng.NextInt64(span);
            }
            return minInclusive < maxExclusive ? (int)(minInclusive + offset) : (int)(minInclusive - offset);
        }

        /// <summary>Uniform point inside the unit circle.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double r, a;
                lock (Gate)
                {
                    r = Math.Sqrt(_rng.NextDouble());
                    a = _rng.NextDouble() * 2.0 * Math.PI;
                }
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
            }
        }

        /// <summary>Uniformly distributed random rotation.</summary>
        public static Quaternion rotation
        {
            get
            {
                double u1, u2, u3;
                lock (Gate)
                {
                    u1 = _rng.NextDouble();
                    u2 = _rng.NextDouble() * 2.0 * Math.PI;
                    u3 = _rng.NextDouble() * 2.0 * Math.PI;
                }
                double s1 = Math.Sqrt(1.0 - u1);
                double s2 = Math.Sqrt(u1);
                return new Quaternion((float)(s1 * Math.Sin(u2)), (float)(s1 * Math.Cos(u2)), (float)(s2 * Math.Sin(u3)), (float)(s2 * Math.Cos(u3)));
            }
        }

        // Caller holds Gate.
        private static float NextInclusive() => (float)(_rng.Next() / (double)(int.MaxValue - 1));
    }
}
