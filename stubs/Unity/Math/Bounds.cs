// Stand-in of UnityEngine.Bounds (Unity's engine API) for running the scripts under plain .NET.
using System;

namespace UnityEngine
{
    /// <summary>Axis-aligned box given by its centre and half-size (extents).</summary>
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 _center;
        private Vector3 _extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            _center = center;
            _extents = size * 0.5f;
        }

        public Vector3 size => _extents * 2f;

        public Vector3 extents => _extents;

        public Vector3 min => _center - _extents;
        public Vector3 max => _center + _extents;

        public bool Equals(Bounds other) => _center.Equals(other._center) && _extents.Equals(other._extents);
        public override bool Equals(object other) => other is Bounds b && Equals(b);
        public override int GetHashCode() => _center.GetHashCode() ^ (_extents.GetHashCode() << 2);

        public override string ToString() => "Center: " + _center + ", Extents: " + _extents;
    }
}
