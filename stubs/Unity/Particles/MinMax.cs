// Stand-in of UnityEngine.ParticleSystem.MinMaxCurve and MinMaxGradient (Unity's engine API) for running the
// scripts under plain .NET.
namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        /// <summary>A value that is a constant here (curves are not needed): constant and constantMax are the same.</summary>
        public struct MinMaxCurve
        {
            private float constantValue;

            public MinMaxCurve(float constant)
            {
                constantValue = constant;
            }

            public float constant
            {
                get => constantValue;
                set => constantValue = value;
            }

            public float constantMax
            {
                get => constantValue;
                set => constantValue = value;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>A colour or a gradient.</summary>
        public struct MinMaxGradient
        {
            private Color colorValue;
            private Gradient gradientValue;

            public MinMaxGradient(Color color)
            {
                colorValue = color;
                gradientValue = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                colorValue = Color.white;
                gradientValue = gradient;
            }

            public Color color
            {
                get => colorValue;
                set => colorValue = value;
            }

            public Gradient gradient
            {
                get => gradientValue;
                set => gradientValue = value;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);

            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }
    }
}
