// Stand-in of Unity's PNG encoding (behind Texture2D.EncodeToPNG), for running the scripts under plain .NET.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    /// <summary>Writes 8-bit RGBA or RGB PNG files: IHDR, one zlib-compressed IDAT, IEND.</summary>
    internal static class PngEncoder
    {
        private static readonly uint[] crcTable = BuildCrcTable();

        /// <summary>Pixels are bottom row first (Unity's order); PNG rows go top first.</summary>
        internal static byte[] Encode(Color32[] pixels, int width, int height, bool alpha)
        {
            int channels = alpha ? 4 : 3;
            int stride = width * channels + 1;
            var raw = new byte[stride * height];
            for (int row = 0; row < height; row++)
            {
                int source = (height - 1 - row) * width;
                int offset = row * stride;
                // Every row is written with filter None and the whole image goes into one IDAT
                // chunk, so the file decodes to the same pixels as Unity's output, though its
                // bytes may not match Unity's.
                raw[offset++] = 0; // filter type None
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[source + x];
                    raw[offset++] = c.r;
                    raw[offset++] = c.g;
                    raw[offset++] = c.b;
                    if (alpha)
                    {
                        raw[offset++] = c.a;
                    }
                }
            }

            byte[] compressed;
            using (var buffer = new MemoryStream())
            {
                using (var zlib = new ZLibStream(buffer, CompressionLevel.Optimal, true))
                {
                    zlib.Write(raw, 0, raw.Length);
                }
                compressed = buffer.ToArray();
            }

            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8; // bit depth
            header[9] = (byte)(alpha ? 6 : 2); // colour type: truecolour with or without alpha
            header[10] = 0; // compression
            header[11] = 0; // filter method
            header[12] = 0; // no interlace

            using var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed);
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            stream.Write(length);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            stream.Write(typeBytes);
            stream.Write(data);
            uint crc = 0xFFFFFFFFu;
            crc = UpdateCrc(crc, typeBytes);
            crc = UpdateCrc(crc, data);
            var crcBytes = new byte[4];
            WriteBigEndian(crcBytes, 0, crc ^ 0xFFFFFFFFu);
            stream.Write(crcBytes);
        }

        /// <summary>Runs the CRC-32 (PNG's, also Animator.StringToHash's) over the bytes.</summary>
        internal static uint UpdateCrc(uint crc, byte[] data)
        {
            foreach (byte b in data)
            {
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        private static uint[] BuildCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }
}
