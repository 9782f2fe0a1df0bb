// Stand-in of UnityEngine.Random (Unity's engine API) for running the scripts under plain .NET.
using System;

namespace UnityEngine
{
    /// <summary>Shared pseudo-random source; thread-safe (System.Random.Shared).</summary>
    public static class Random
    {
        private static System.Random Rng => System.Random.Shared;

        /// <summary>Uniform in [minInclusive, maxInclusive].</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = (float)(Rng.Next() / (double)(int.MaxValue - 1));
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
            long offset = Rng.NextInt64(span);
            return minInclusive < maxExclusive ? (int)(minInclusive + offset) : (int)(minInclusive - offset);
        }

        /// <summary>Uniform point inside the unit circle.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double r = Math.Sqrt(Rng.NextDouble());
                double a = Rng.NextDouble() * 2.0 * Math.PI;
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
            }
        }

        /// <summary>Uniformly distributed random rotation.</summary>
        public static Quaternion rotation
        {
            get
            {
                double u1 = Rng.NextDouble();
                double u2 = Rng.NextDouble() * 2.0 * Math.PI;
                double u3 = Rng.NextDouble() * 2.0 * Math.PI;
                double s1 = Math.Sqrt(1.0 - u1);
                double s2 = Math.Sqrt(u1);
                return new Quaternion((float)(s1 * Math.Sin(u2)), (float)(s1 * Math.Cos(u2)), (float)(s2 * Math.Sin(u3)), (float)(s2 * Math.Cos(u3)));
            }
        }
    }
}
