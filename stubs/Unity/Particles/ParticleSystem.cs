// Stand-in of UnityEngine.ParticleSystem (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    /// <summary>
    /// A particle system that emits nothing and keeps its settings. The modules are structs that write through
    /// to their system, as in Unity: `var main = ps.main; main.duration = 2f;` changes ps.
    /// </summary>
    public sealed partial class ParticleSystem : Component
    {
        private float duration = 5f;
        private MinMaxCurve startLifetime = 5f;
        private MinMaxCurve startSize = 1f;
        private MinMaxGradient startColor;
        private float simulationSpeed = 1f;
        private bool emissionEnabled = true;
        private Vector3 shapeScale = Vector3.one;
        private bool externalForcesEnabled;

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule(this);

        public ShapeModule shape => new ShapeModule(this);

        public ExternalForcesModule externalForces => new ExternalForcesModule(this);

        /// <summary>
        /// Empty here, unlike Unity, where Play starts the system emitting; no playing state is
        /// kept, and Stop and Clear below likewise do nothing.
        /// </summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Clear()
        {
        }

        /// <summary>Runs the system ahead by t seconds: nothing to compute here.</summary>
        public void Simulate(float t)
        {
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get => system.duration;
                set => system.duration = value;
            }

            public MinMaxCurve startLifetime
            {
                get => system.startLifetime;
                set => system.startLifetime = value;
            }

            public MinMaxCurve startSize
            {
                get => system.startSize;
                set => system.startSize = value;
            }

            public MinMaxGradient startColor
            {
                get => system.startColor;
                set => system.startColor = value;
            }

            public float simulationSpeed
            {
                get => system.simulationSpeed;
                set => system.simulationSpeed = value;
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get => system.emissionEnabled;
                set => system.emissionEnabled = value;
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public Vector3 scale
            {
                get => system.shapeScale;
                set => system.shapeScale = value;
            }
        }

        public struct ExternalForcesModule
        {
            private readonly ParticleSystem system;

            internal ExternalForcesModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get => system.externalForcesEnabled;
                set => system.externalForcesEnabled = value;
            }
        }
    }
}
