// Stand-in of UnityEngine.Texture, Texture2D, RenderTexture and TextureFormat (Unity's engine API) for running the scripts under plain .NET.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    /// <summary>Base of every texture; nothing is drawn.</summary>
    public class Texture : Object
    {
        protected Texture()
        {
        }
    }

    /// <summary>
    /// A texture with a real pixel buffer of 8-bit channels (GetPixel returns what SetPixel stored, rounded to bytes).
    /// Pixels start transparent black; row 0 is the bottom row, as in Unity.
    /// </summary>
    public sealed class Texture2D : Texture
    {
        private int widthValue;
        private int heightValue;
        private TextureFormat formatValue;
        /// <summary>Allocated on the first write, so large blank textures cost nothing.</summary>
        private Color32[] pixels;

        private Texture2D()
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0)
            {
                throw new UnityException($"Failed to create texture because of invalid parameters ({width}x{height}).");
            }
            widthValue = width;
            heightValue = height;
            formatValue = textureFormat;
        }

        public int width => widthValue;

        public int height => heightValue;

        private bool HasAlpha => formatValue != TextureFormat.RGB24;

        private Color32[] Buffer => pixels ??= new Color32[widthValue * heightValue];

        /// <summary>Coordinates outside the texture wrap around (the default Repeat wrap mode).</summary>
        public Color GetPixel(int x, int y)
        {
            if (pixels == null || pixels.Length == 0)
            {
                return new Color(0f, 0f, 0f, HasAlpha ? 0f : 1f);
            }
            x = ((x % widthValue) + widthValue) % widthValue;
            y = ((y % heightValue) + heightValue) % heightValue;
            return pixels[y * widthValue + x];
        }

        /// <summary>Writes outside the texture are ignored.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= widthValue || y >= heightValue)
            {
                return;
            }
            Color32 value = color;
            if (!HasAlpha)
            {
                value.a = 255;
            }
            Buffer[y * widthValue + x] = value;
        }

        /// <summary>Uploads to the GPU in Unity; here the buffer is already what is shown.</summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Copies the given region of the active render target to (destX, destY). Nothing is rendered
        /// in the stand-in, so the copied region comes out blank (transparent black).
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            int w = (int)source.width;
            int h = (int)source.height;
            var blank = new Color32(0, 0, 0, (byte)(HasAlpha ? 0 : 255));
            for (int y = Math.Max(0, destY); y < Math.Min(heightValue, destY + h); y++)
            {
                for (int x = Math.Max(0, destX); x < Math.Min(widthValue, destX + w); x++)
                {
                    Buffer[y * widthValue + x] = blank;
                }
            }
        }

        /// <summary>A PNG file of the pixel buffer: 8-bit RGBA, or RGB for formats without alpha
        /// (null for an empty texture, which PNG cannot hold).</summary>
        public byte[] EncodeToPNG()
        {
            if (widthValue == 0 || heightValue == 0)
            {
                return null;
            }
            Color32[] source = pixels ?? new Color32[widthValue * heightValue];
            if (pixels == null && !HasAlpha)
            {
                Array.Fill(source, new Color32(0, 0, 0, 255));
            }
            return PngEncoder.Encode(source, widthValue, heightValue, HasAlpha);
        }
    }

    /// <summary>A render target: a size that cameras draw to in Unity; nothing is drawn here.</summary>
    public class RenderTexture : Texture
    {
        private int widthValue;
        private int heightValue;

        private RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            widthValue = width;
            heightValue = height;
        }

        /// <summary>The render target ReadPixels reads from; null means the screen.</summary>
        public static RenderTexture active { get; set; }

        public int width => widthValue;

        public int height => heightValue;
    }
}
