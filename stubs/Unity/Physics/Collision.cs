// Stand-in of UnityEngine.Collision, Collision2D, RaycastHit and Physics (Unity's engine API) for running the scripts
// under plain .NET.
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>What a 3D collision message receives: the other object. Tests make one with UnityStandIn.Collisions.</summary>
    public class Collision
    {
        internal GameObject other;
        internal Collider otherCollider;

        internal Collision()
        {
        }

        public GameObject gameObject => other;

        public Collider collider => otherCollider;

        public Transform transform => other?.transform;
    }

    /// <summary>What a 2D collision message receives: the other object. Tests make one with UnityStandIn.Collisions.</summary>
    public class Collision2D
    {
        internal GameObject other;
        internal Collider2D otherCollider;

        internal Collision2D()
        {
        }

        public GameObject gameObject => other;

        public Collider2D collider => otherCollider;

        public Transform transform => other?.transform;
    }

    public struct RaycastHit
    {
        internal Collider hitCollider;

        public Collider collider => hitCollider;

        public Vector3 point { get; set; }

        public Transform transform => hitCollider?.transform;
    }

    public static class Physics
    {
        /// <summary>No simulation: hits nothing, unless a test set UnityStandIn.Collisions.RaycastTarget.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Collider target = Collisions.RaycastTarget?.Invoke(ray, maxDistance);
            if (target == null)
            {
                return false;
            }
            Vector3 toTarget = target.transform.position - ray.origin;
            float along = Mathf.Clamp(Vector3.Dot(toTarget, ray.direction), 0f, maxDistance);
            hitInfo.hitCollider = target;
            hitInfo.point = ray.GetPoint(along);
            return true;
        }
    }
}
