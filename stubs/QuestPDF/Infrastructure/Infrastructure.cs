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

    /// <summary>An opaque RGB colour.</summary>
    public readonly struct Color
    {
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }

        Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        /// <summary>Parses #RRGGBB (the # is optional), the form the scripts write.</summary>
        public static Color FromHex(string hex)
        {
            string h = (hex ?? "").Trim().TrimStart('#');
            if (h.Length != 6 || !uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v))
            {
                throw new ArgumentException($"The colour '{hex}' is not a valid hex colour.", nameof(hex));
            }
            return new Color((byte)(v >> 16), (byte)(v >> 8), (byte)v);
        }

        internal XColor ToXColor() => XColor.FromArgb(Red, Green, Blue);
    }
}
