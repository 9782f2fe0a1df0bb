// Stand-in of UnityEngine.ParticleSystem.MinMaxCurve and MinMaxGradient (Unity's engine API) for running the
// scripts under plain .NET.
namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        /// <summary>A value that is a constant here (curves are not needed), read as constantMax.</summary>
        public struct MinMaxCurve
        {
            private readonly float constantValue;

            public MinMaxCurve(float constant)
            {
                constantValue = constant;
            }

            public float constantMax => constantValue;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>A particle colour; nothing draws it, so it is not kept.</summary>
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
            }
        }
    }
}
