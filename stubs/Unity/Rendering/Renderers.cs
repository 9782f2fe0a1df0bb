// Stand-in of UnityEngine.Renderer, SpriteRenderer, MeshRenderer, LineRenderer and TrailRenderer (Unity's engine API) for running the scripts under plain .NET.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// What a renderer would draw with; nothing is drawn. Reading material gives this renderer its own copy
    /// of the shared material the first time, as Unity does, so changing it leaves other renderers alone.
    /// </summary>
    public class Renderer : Component
    {
        private Material sharedMaterialValue;
        [NonSerialized] private bool materialIsInstance;

        public Renderer()
        {
            sharedMaterialValue = DefaultMaterials.Get(this);
        }

        public bool enabled { get; set; } = true;

        public int sortingOrder { get; set; }

        public Material material
        {
            get
            {
                if (!materialIsInstance && sharedMaterialValue != null)
                {
                    string baseName = sharedMaterialValue.name;
                    sharedMaterialValue = new Material(sharedMaterialValue) { name = baseName + " (Instance)" };
                    materialIsInstance = true;
                }
                return sharedMaterialValue;
            }
        }

        /// <summary>World-space box around what is drawn.</summary>
        public Bounds bounds => WorldBounds();

        /// <summary>Without geometry to measure: a point at the transform's position.</summary>
        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);
    }

    /// <summary>The materials a renderer starts with, one shared asset per kind as Unity's built-in ones.</summary>
    internal static class DefaultMaterials
    {
        private static Material sprite;
        private static Material standard;
        private static Material line;
        private static readonly object gate = new object();

        internal static Material Get(Renderer renderer)
        {
            lock (gate)
            {
                switch (renderer)
                {
                    case SpriteRenderer _:
                        return sprite ??= Material.Default("Sprites-Default", "Sprites/Default");
                    case LineRenderer _:
                    case TrailRenderer _:
                        return line ??= Material.Default("Default-Line", "Legacy Shaders/Particles/Alpha Blended Premultiply");
                    default:
                        return standard ??= Material.Default("Default-Material", "Standard");
                }
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        /// <summary>The sprite's local bounds through the transform (position, rotation and scale).</summary>
        internal override Bounds WorldBounds()
        {
            if (sprite == null)
            {
                return base.WorldBounds();
            }
            Bounds local = sprite.bounds;
            Vector3 min = local.min;
            Vector3 max = local.max;
            Vector3 low = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 high = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                Vector3 world = transform.TransformPoint(corner);
                low = new Vector3(Math.Min(low.x, world.x), Math.Min(low.y, world.y), Math.Min(low.z, world.z));
                high = new Vector3(Math.Max(high.x, world.x), Math.Max(high.y, world.y), Math.Max(high.z, world.z));
            }
            return new Bounds((low + high) * 0.5f, high - low);
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    /// <summary>A polyline; a new one has two points, (0, 0, 0) and (0, 0, 1), as in Unity.</summary>
    public sealed class LineRenderer : Renderer
    {
        private List<Vector3> positions = new List<Vector3> { Vector3.zero, new Vector3(0f, 0f, 1f) };

        /// <summary>Growing keeps the points and adds (0, 0, 0); shrinking drops the last ones.</summary>
        public int positionCount
        {
            get => positions.Count;
            set
            {
                int count = Math.Max(0, value);
                if (count < positions.Count)
                {
                    positions.RemoveRange(count, positions.Count - count);
                }
                while (positions.Count < count)
                {
                    positions.Add(Vector3.zero);
                }
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Count)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= positions.Count)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return Vector3.zero;
            }
            return positions[index];
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        /// <summary>How long, in seconds, a trail point lasts.</summary>
        public float time { get; set; } = 5f;

        public bool emitting { get; set; } = true;
    }
}
