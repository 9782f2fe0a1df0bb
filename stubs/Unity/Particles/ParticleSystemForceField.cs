// Stand-in of UnityEngine.ParticleSystemForceField (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    /// <summary>A force field that pushes nothing; scripts only scale its transform.</summary>
    public class ParticleSystemForceField : Behaviour
    {
    }
}
