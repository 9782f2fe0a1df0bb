// Stand-in of UnityEngine.Rigidbody, Rigidbody2D and RigidbodyConstraints (Unity's engine API)
// for running the scripts under plain .NET.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        FreezeRotation = 112,
        FreezeAll = 126
    }

    /// <summary>
    /// A 3D body of mass 1 without simulation: it never moves on its own. AddForce changes the stored velocity as one
    /// physics step would; MovePosition places the transform at once.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;

        public bool isKinematic { get; set; }

        public RigidbodyConstraints constraints { get; set; }

        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value
                ? constraints | RigidbodyConstraints.FreezeRotation
                : constraints & ~RigidbodyConstraints.FreezeRotation;
        }

        public Vector3 linearVelocity { get; set; }

        public void AddForce(Vector3 force)
        {
            if (!isKinematic)
            {
                linearVelocity += force * Time.fixedDeltaTime;
            }
        }

        public void MovePosition(Vector3 position) => transform.position = position;
    }

    /// <summary>A 2D body without simulation: linearVelocity is kept but does not move the transform.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity { get; set; }
    }
}
