// Stand-in of UnityEngine.Collider2D, CircleCollider2D, BoxCollider2D and PolygonCollider2D (Unity's engine API)
// for running the scripts under plain .NET.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A 2D collider. Nothing collides on its own, but bounds and ClosestPoint follow the shape placed by the
    /// transform (position, rotation, lossy scale), as the scripts do their own bounce maths with them.
    /// A collider without a shape of its own counts as the point at its position.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Bounds bounds => ShapeBounds();

        /// <summary>The point of the shape nearest to position; position itself when it lies inside.</summary>
        public Vector2 ClosestPoint(Vector2 position) => ShapeClosestPoint(position);

        internal Vector3 WorldPoint(Vector2 local) => transform.TransformPoint(new Vector3(local.x, local.y, 0f));

        internal virtual Bounds ShapeBounds() => new Bounds(WorldPoint(Vector2.zero), Vector3.zero);

        internal virtual Vector2 ShapeClosestPoint(Vector2 position) => WorldPoint(Vector2.zero);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        /// <summary>Radius in world units: scaled by the larger of the x and y lossy scales, as Unity does.</summary>
        private float WorldRadius()
        {
            Vector3 scale = transform.lossyScale;
            return radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
        }

        internal override Bounds ShapeBounds()
        {
            float r = WorldRadius();
            return new Bounds(WorldPoint(Vector2.zero), new Vector3(2f * r, 2f * r, 0f));
        }

        internal override Vector2 ShapeClosestPoint(Vector2 position)
        {
            Vector2 center = WorldPoint(Vector2.zero);
            float r = WorldRadius();
            Vector2 away = position - center;
            float distance = away.magnitude;
            if (distance <= r)
            {
                return position;
            }
            return center + away / distance * r;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Bounds ShapeBounds()
        {
            Vector2 half = size * 0.5f;
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0f);
            Vector3 max = new Vector3(float.MinValue, float.MinValue, 0f);
            for (int i = 0; i < 4; i++)
            {
                Vector2 corner = new Vector2((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y);
                Vector3 p = WorldPoint(corner);
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), 0f);
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), 0f);
            }
            Vector3 center = (min + max) * 0.5f;
            center.z = transform.position.z;
            return new Bounds(center, max - min);
        }

        /// <summary>Clamps the point in the box's own space, so rotation and non-uniform scale are honoured.</summary>
        internal override Vector2 ShapeClosestPoint(Vector2 position)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(position.x, position.y, transform.position.z));
            Vector2 half = size * 0.5f;
            float x = Mathf.Clamp(local.x, -half.x, half.x);
            float y = Mathf.Clamp(local.y, -half.y, half.y);
            if (x == local.x && y == local.y)
            {
                return position;
            }
            return WorldPoint(new Vector2(x, y));
        }
    }

    public class PolygonCollider2D : Collider2D
    {
    }
}
