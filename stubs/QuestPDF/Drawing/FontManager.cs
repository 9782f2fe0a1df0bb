// Stand-in of the QuestPDF library (laying out and drawing with PDFsharp) for running the scripts under plain .NET.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace QuestPDF.Drawing
{
    /// <summary>Registers font files for the documents to use.</summary>
    public static class FontManager
    {
        /// <summary>
        /// Registers the font in <paramref name="stream"/> under the family name in its 'name'
        /// table. The stream is read to its end but not closed.
        /// </summary>
        public static void RegisterFont(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            using var copy = new MemoryStream();
            stream.CopyTo(copy);
            byte[] bytes = copy.ToArray();
            string family = FontResolver.ReadFamilyName(bytes)
                ?? throw new ArgumentException("The stream does not hold a TrueType/OpenType font with a family name.");
            FontResolver.Register(family, bytes);
        }
    }

    /// <summary>
    /// PDFsharp's font resolver for all documents. A family that was registered resolves to
    /// its file; any other family resolves to the first registered font, or, when none was
    /// registered, to a sans-serif font file found on the machine. Bold, semibold and italic
    /// are simulated from the one file.
    /// </summary>
    internal sealed class FontResolver : IFontResolver
    {
        static readonly FontResolver Instance = new FontResolver();
        static readonly object Gate = new object();
        static readonly Dictionary<string, byte[]> Faces = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(string, float, bool, bool), XFont> Fonts = new Dictionary<(string, float, bool, bool), XFont>();
        static string firstRegistered;
        static string fallbackFace;
        static bool installed;

        static readonly string[] PreferredFallbacks =
        {
            "Roboto-Regular.ttf", "DejaVuSans.ttf", "LiberationSans-Regular.ttf", "Arial.ttf", "arial.ttf",
            "NotoSans-Regular.ttf", "FreeSans.ttf",
        };

        /// <summary>Installs the resolver in PDFsharp, once, and again after a registration has reset PDFsharp's font caches.</summary>
        internal static void Install()
        {
            lock (Gate)
            {
                if (!installed)
                {
                    GlobalFontSettings.FontResolver = Instance;
                    installed = true;
                }
            }
        }

        internal static void Register(string family, byte[] bytes)
        {
            lock (Gate)
            {
                Faces[family] = bytes;
                firstRegistered ??= family;
                Fonts.Clear();
                if (installed)
                {
                    // PDFsharp caches resolved typefaces; forget them so the new font is used.
                    GlobalFontSettings.ResetFontManagement();
                    installed = false;
                }
            }
        }

        /// <summary>The PDFsharp font of a family (QuestPDF's default "Lato" when none), size and style.</summary>
        internal static XFont Font(string family, float size, bool bold, bool italic)
        {
            Install();
            lock (Gate)
            {
                var key = (family ?? "Lato", size, bold, italic);
                if (!Fonts.TryGetValue(key, out XFont font))
                {
                    var style = bold ? (italic ? XFontStyleEx.BoldItalic : XFontStyleEx.Bold) : (italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
                    font = new XFont(key.Item1, size, style, new XPdfFontOptions(PdfSharp.Pdf.PdfFontEncoding.Unicode));
                    Fonts[key] = font;
                }
                return font;
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            lock (Gate)
            {
                string face = familyName != null && Faces.ContainsKey(familyName) ? familyName : firstRegistered ?? FallbackFace();
                return new FontResolverInfo(face, bold, italic);
            }
        }

        public byte[] GetFont(string faceName)
        {
            lock (Gate)
            {
                return Faces.TryGetValue(faceName, out byte[] bytes) ? bytes : null;
            }
        }

        /// <summary>Finds a font file on the machine and registers it under its file name.</summary>
        static string FallbackFace()
        {
            if (fallbackFace != null)
            {
                return fallbackFace;
            }
            var folders = new List<string> { "/usr/share/fonts", "/usr/local/share/fonts", "/Library/Fonts", "/System/Library/Fonts" };
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            if (!string.IsNullOrEmpty(home))
            {
                folders.Add(Path.Combine(home, ".fonts"));
                folders.Add(Path.Combine(home, ".local/share/fonts"));
            }
            string windowsFonts = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            if (!string.IsNullOrEmpty(windowsFonts))
            {
                folders.Add(windowsFonts);
            }
            var files = new List<string>();
            foreach (string folder in folders)
            {
                if (Directory.Exists(folder))
                {
                    try
                    {
                        files.AddRange(Directory.EnumerateFiles(folder, "*.ttf", SearchOption.AllDirectories));
                    }
                    catch (Exception)
                    {
                        // An unreadable folder is skipped.
                    }
                }
            }
            string chosen = null;
            foreach (string name in PreferredFallbacks)
            {
                chosen = files.Find(f => string.Equals(Path.GetFileName(f), name, StringComparison.Ordinal));
                if (chosen != null)
                {
                    break;
                }
            }
            chosen ??= files.Count > 0 ? files[0] : null;
            if (chosen == null)
            {
                throw new InvalidOperationException(
                    "No font is available: register one with FontManager.RegisterFont, or install a TrueType font " +
                    "(e.g. DejaVuSans.ttf or LiberationSans-Regular.ttf under /usr/share/fonts).");
            }
            fallbackFace = "fallback:" + Path.GetFileName(chosen);
            Faces[fallbackFace] = File.ReadAllBytes(chosen);
            return fallbackFace;
        }

        /// <summary>Reads the family name (name ID 1) from a TrueType/OpenType file or the first font of a collection.</summary>
        internal static string ReadFamilyName(byte[] font)
        {
            try
            {
                int fontOffset = Tag(font, 0) == "ttcf" ? (int)U32(font, 12) : 0;
                int numTables = U16(font, fontOffset + 4);
                for (int i = 0; i < numTables; i++)
                {
                    int record = fontOffset + 12 + 16 * i;
                    if (Tag(font, record) != "name")
                    {
                        continue;
                    }
                    int table = (int)U32(font, record + 8);
                    int count = U16(font, table + 2);
                    int strings = table + U16(font, table + 4);
                    string mac = null;
                    for (int j = 0; j < count; j++)
                    {
                        int r = table + 6 + 12 * j;
                        int platform = U16(font, r), nameId = U16(font, r + 6);
                        int length = U16(font, r + 8), offset = strings + U16(font, r + 10);
                        if (nameId != 1)
                        {
                            continue;
                        }
                        if (platform == 0 || platform == 3)
                        {
                            return Encoding.BigEndianUnicode.GetString(font, offset, length);
                        }
                        if (platform == 1)
                        {
                            mac ??= Encoding.Latin1.GetString(font, offset, length);
                        }
                    }
                    return mac;
                }
            }
            catch (IndexOutOfRangeException)
            {
                // A truncated file has no readable name.
            }
            catch (ArgumentException)
            {
            }
            return null;
        }

        static string Tag(byte[] b, int o) => Encoding.ASCII.GetString(b, o, 4);
        static int U16(byte[] b, int o) => (b[o] << 8) | b[o + 1];
        static uint U32(byte[] b, int o) => ((uint)b[o] << 24) | ((uint)b[o + 1] << 16) | ((uint)b[o + 2] << 8) | b[o + 3];
    }
}

namespace QuestPDF.Drawing.Exceptions
{
    /// <summary>Thrown when the content cannot be laid out on the pages (it does not fit, or never ends).</summary>
    public class DocumentLayoutException : Exception
    {
        public DocumentLayoutException(string message) : base(message)
        {
        }
    }
}
