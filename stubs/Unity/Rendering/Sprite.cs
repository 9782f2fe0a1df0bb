// Stand-in of UnityEngine.Sprite (Unity's engine API) for running the scripts under plain .NET.
using System;

namespace UnityEngine
{
    /// <summary>A region of a texture with a pivot and a pixels-per-unit scale; bounds are in local units.</summary>
    public sealed class Sprite : Object
    {
        private Texture2D textureValue;
        private Rect rectValue;
        private Vector2 pivotValue;
        private float pixelsPerUnitValue = 100f;

        private Sprite()
        {
        }

        public Texture2D texture => textureValue;

        /// <summary>Size is the rect over pixels per unit (z 0); the pivot sits at the origin.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 size = rectValue.size / pixelsPerUnitValue;
                Vector2 center = new Vector2((0.5f - pivotValue.x) * size.x, (0.5f - pivotValue.y) * size.y);
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => Create(texture, rect, pivot, 100f);

        /// <summary>The rect must lie inside the texture, as Unity requires; pivot is normalized to the rect.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null)
            {
                throw new ArgumentNullException(nameof(texture));
            }
            if (rect.x < 0f || rect.y < 0f || rect.width <= 0f || rect.height <= 0f
                || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                throw new ArgumentException(
                    $"Could not create sprite ({rect.x}, {rect.y}, {rect.width}, {rect.height}) from a {texture.width}x{texture.height} texture.");
            }
            return new Sprite
            {
                textureValue = texture,
                rectValue = rect,
                pivotValue = pivot,
                pixelsPerUnitValue = pixelsPerUnit <= 0f ? 100f : pixelsPerUnit
            };
        }
    }
}
