// Stand-in of UnityEngine.Collision, Collision2D, RaycastHit and Physics (Unity's engine API) for running the scripts
// under plain .NET.
namespace UnityEngine
{
    /// <summary>What a 3D collision message receives: the other object. Tests make one with UnityStandIn.Collisions.</summary>
    public class Collision
    {
        internal GameObject other;

        internal Collision()
        {
        }

        public GameObject gameObject => other;
    }

    /// <summary>What a 2D collision message receives: the other object. Tests make one with UnityStandIn.Collisions.</summary>
    public class Collision2D
    {
        internal GameObject other;

        internal Collision2D()
        {
        }

        public GameObject gameObject => other;

        public Transform transform => other?.transform;
    }

    /// <summary>What a raycast hit; never filled here, as no raycast hits.</summary>
    public struct RaycastHit
    {
        public Collider collider => null;
    }

    public static class Physics
    {
        /// <summary>No simulation: hits nothing.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return false;
        }
    }
}
