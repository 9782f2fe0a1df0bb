// Stand-in of UnityEngine.Rigidbody, Rigidbody2D, RigidbodyConstraints, ForceMode and ForceMode2D (Unity's engine API)
// for running the scripts under plain .NET.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezePosition = 14,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    /// <summary>
    /// A 3D body without simulation: it never moves on its own. AddForce changes the stored velocity as one physics
    /// step would; MovePosition places the transform at once.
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

        public float mass { get; set; } = 1f;

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
            {
                return;
            }
            linearVelocity += VelocityChange(force, (int)mode, mass);
        }

        public void MovePosition(Vector3 position) => transform.position = position;

        internal static Vector3 VelocityChange(Vector3 force, int mode, float mass)
        {
            switch ((ForceMode)mode)
            {
                case ForceMode.Impulse:
                    return force / mass;
                case ForceMode.VelocityChange:
                    return force;
                case ForceMode.Acceleration:
                    return force * Time.fixedDeltaTime;
                default:
                    return force * Time.fixedDeltaTime / mass;
            }
        }
    }

    /// <summary>
    /// A 2D body without simulation: linearVelocity is kept but does not move the transform; AddForce changes the
    /// stored velocity as one physics step would (mass 1); MovePosition places the transform at once.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity { get; set; }

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            linearVelocity += (Vector2)Rigidbody.VelocityChange(force, (int)mode, 1f);
        }

        public void MovePosition(Vector2 position)
        {
            transform.position = new Vector3(position.x, position.y, transform.position.z);
        }
    }
}
