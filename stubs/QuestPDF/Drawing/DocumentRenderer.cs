// Stand-in of the QuestPDF library (laying out and drawing with PDFsharp) for running the scripts under plain .NET.
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using QuestPDF.Drawing.Exceptions;
using QuestPDF.Elements;
using QuestPDF.Fluent;

namespace QuestPDF.Drawing
{
    /// <summary>
    /// Paginates each page set: every physical page gets the footer (measured and drawn afresh,
    /// so its page number is that page's) at the bottom and as much content as fits above it;
    /// a column that does not fit continues on the next page after its last whole item.
    /// </summary>
    internal static class DocumentRenderer
    {
        /// <summary>
        /// Every page here is 595 x 842 pt, whatever size the page set asks for; in QuestPDF each
        /// page set chooses its own page size, A4 by default.
        /// </summary>
        const float PageWidth = 595;
        const float PageHeight = 842;
        const int MaxPagesPerSet = 1000;

        internal static byte[] Render(List<PageDescriptor> pageSets)
        {
            if (pageSets.Count == 0)
            {
                throw new DocumentLayoutException("The document has no pages.");
            }
            using var pdf = new PdfDocument();
            int pageNumber = 0;
            try
            {
                foreach (PageDescriptor set in pageSets)
                {
                    var area = new Size(PageWidth - set.MarginLeft - set.MarginRight, PageHeight - set.MarginTop - set.MarginBottom);
                    var progress = new Dictionary<Element, int>();
                    for (int pagesInSet = 1; ; pagesInSet++)
                    {
                        if (pagesInSet > MaxPagesPerSet)
                        {
                            throw new DocumentLayoutException($"The content generates an endless document (over {MaxPagesPerSet} pages).");
                        }
                        PdfPage page = pdf.AddPage();
                        page.Width = XUnit.FromPoint(PageWidth);
                        page.Height = XUnit.FromPoint(PageHeight);
                        using XGraphics graphics = XGraphics.FromPdfPage(page);
                        Canvas.Graphics = graphics;
                        Canvas.PageNumber = ++pageNumber;
                        Canvas.PageStyle = set.Style;

                        Canvas.Progress = new Dictionary<Element, int>();
                        SpacePlan footer = area.Width > 0 && area.Height > 0 ? set.FooterSlot.Measure(area) : SpacePlan.Wrap;
                        if (footer.Kind != PlanKind.Full)
                        {
                            throw new DocumentLayoutException($"The footer does not fit on page {pageNumber} ({area.Width:0.#} x {area.Height:0.#} pt inside the margins).");
                        }
                        var body = new Size(area.Width, area.Height - footer.Height);
                        Canvas.Progress = progress;
                        SpacePlan content = set.ContentSlot.Measure(body);
                        if (content.Kind == PlanKind.Wrap)
                        {
                            throw new DocumentLayoutException(
                                $"The content does not fit on page {pageNumber}, not even at the top of an empty page ({body.Width:0.#} x {body.Height:0.#} pt); " +
                                "an element that cannot be split (e.g. a ShowEntire block, a text or a fixed size) is larger than the page.");
                        }
                        Canvas.DrawAt(set.ContentSlot, set.MarginLeft, set.MarginTop, body);
                        Canvas.Progress = new Dictionary<Element, int>();
                        Canvas.DrawAt(set.FooterSlot, set.MarginLeft, set.MarginTop + body.Height, new Size(area.Width, footer.Height));
                        if (content.Kind == PlanKind.Full)
                        {
                            break;
                        }
                    }
                }
            }
            finally
            {
                Canvas.Graphics = null;
                Canvas.Progress = null;
                Canvas.PageStyle = null;
            }
            using var stream = new MemoryStream();
            pdf.Save(stream, false);
            return stream.ToArray();
        }
    }
}
