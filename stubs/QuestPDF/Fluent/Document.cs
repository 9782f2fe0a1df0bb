// Stand-in of the QuestPDF library (laying out and drawing with PDFsharp) for running the scripts under plain .NET.
using System;
using System.Collections.Generic;
using QuestPDF.Drawing;
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent
{
    /// <summary>One page set: A4 (595 x 842 pt), margins, default text style, content and footer.</summary>
    public class PageDescriptor
    {
        internal float MarginLeft, MarginTop, MarginRight, MarginBottom;
        internal TextStyle Style = TextStyle.Default;
        internal readonly Container ContentSlot = new Container();
        internal readonly Container FooterSlot = new Container();

        public void Margin(float value)
        {
            MarginHorizontal(value);
            MarginVertical(value);
        }

        public void MarginHorizontal(float value) => MarginLeft = MarginRight = value;

        public void MarginVertical(float value) => MarginTop = MarginBottom = value;

        public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => Style = handler(TextStyle.Default);

        /// <summary>The page body; it flows onto as many pages as it needs.</summary>
        public IContainer Content() => ContentSlot;

        /// <summary>Drawn at the bottom of every page of the set.</summary>
        public IContainer Footer() => FooterSlot;
    }

    internal sealed class DocumentContainer : IDocumentContainer
    {
        internal readonly List<PageDescriptor> Pages = new List<PageDescriptor>();
    }

    public static class PageExtensions
    {
        public static void Page(this IDocumentContainer document, Action<PageDescriptor> handler)
        {
            var page = new PageDescriptor();
            handler(page);
            ((DocumentContainer)document).Pages.Add(page);
        }
    }

    public static class GenerateExtensions
    {
        /// <summary>Composes, lays out and draws the document; returns the PDF file's bytes.</summary>
        public static byte[] GeneratePdf(this IDocument document)
        {
            var container = new DocumentContainer();
            document.Compose(container);
            return DocumentRenderer.Render(container.Pages);
        }
    }
}
