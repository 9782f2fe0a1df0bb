// Stand-in of the QuestPDF library (laying out and drawing with PDFsharp) for running the scripts under plain .NET.
using System;
using System.Globalization;
using PdfSharp.Drawing;

namespace QuestPDF.Infrastructure
{
    /// <summary>A document: metadata, settings and the pages composed into an IDocumentContainer.</summary>
    public interface IDocument
    {
        DocumentMetadata GetMetadata();
        DocumentSettings GetSettings();
        void Compose(IDocumentContainer container);
    }

    public interface IDocumentContainer
    {
    }

    /// <summary>Marker of a layout element.</summary>
    public interface IElement
    {
    }

    /// <summary>A slot that takes exactly one child element.</summary>
    public interface IContainer
    {
        IElement Child { get; set; }
    }

    public class DocumentMetadata
    {
        public static DocumentMetadata Default => new DocumentMetadata();
    }

    public class DocumentSettings
    {
        public static DocumentSettings Default => new DocumentSettings();
    }

    /// <summary>
    /// A text style; unset properties fall back to the page's default style, then to
    /// 12 pt black regular in the default family.
    /// </summary>
    public class TextStyle
    {
        internal string Family;
        internal float? Size;
        internal Color? Color;
        internal int? Weight;
        internal bool? Italic;

        public static TextStyle Default => new TextStyle();

        internal TextStyle Copy() => (TextStyle)MemberwiseClone();

        /// <summary>This style's set properties over <paramref name="parent"/>'s.</summary>
        internal TextStyle Over(TextStyle parent)
        {
            if (parent == null)
            {
                return this;
            }
            return new TextStyle
            {
                Family = Family ?? parent.Family,
                Size = Size ?? parent.Size,
                Color = Color ?? parent.Color,
                Weight = Weight ?? parent.Weight,
                Italic = Italic ?? parent.Italic,
            };
        }
    }

    /// <summary>An ARGB colour.</summary>
    public readonly struct Color
    {
        public byte Alpha { get; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }

        Color(byte alpha, byte red, byte green, byte blue)
        {
            Alpha = alpha;
            Red = red;
            Green = green;
            Blue = blue;
        }

        /// <summary>Parses #RGB, #ARGB, #RRGGBB or #AARRGGBB (the # is optional).</summary>
        public static Color FromHex(string hex)
        {
            string h = (hex ?? "").Trim().TrimStart('#');
            if (h.Length == 3 || h.Length == 4)
            {
                var expanded = new char[h.Length * 2];
                for (int i = 0; i < h.Length; i++)
                {
                    expanded[2 * i] = expanded[2 * i + 1] = h[i];
                }
                h = new string(expanded);
            }
            if ((h.Length != 6 && h.Length != 8) || !uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v))
            {
                throw new ArgumentException($"The colour '{hex}' is not a valid hex colour.", nameof(hex));
            }
            if (h.Length == 6)
            {
                v |= 0xFF000000;
            }
            return new Color((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
        }

        internal XColor ToXColor() => XColor.FromArgb(Alpha, Red, Green, Blue);
    }
}
