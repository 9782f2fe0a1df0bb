// Stand-in of UnityEngine.Collider and SphereCollider (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    /// <summary>A 3D collider: a property bag; nothing collides on its own (tests call the trigger and collision handlers).</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }
    }

    public class SphereCollider : Collider
    {
    }
}
