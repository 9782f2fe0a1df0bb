// Stand-in of the QuestPDF library (laying out and drawing with PDFsharp) for running the scripts under plain .NET.
using System;
using System.Collections.Generic;
using System.Globalization;
using PdfSharp.Drawing;
using QuestPDF.Drawing;
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements
{
    internal sealed class TextSpan
    {
        internal string Text;
        internal bool IsPageNumber;
        internal readonly TextStyle Style = new TextStyle();
    }

    /// <summary>
    /// A paragraph of styled spans, wrapped at spaces (and inside words longer than a line) to the
    /// available width; drawn whole or not at all.
    /// </summary>
    internal sealed class TextBlock : Element
    {
        internal readonly List<TextSpan> Spans = new List<TextSpan>();
        /// <summary>0 = left, 0.5 = centre, 1 = right.</summary>
        internal float AlignX;

        sealed class Run
        {
            internal string Text;
            internal XFont Font;
            internal XBrush Brush;
            internal float X;
        }

        sealed class Line
        {
            internal readonly List<Run> Runs = new List<Run>();
            internal float Width, Height, Ascent;

            internal void Include(XFont font)
            {
                Height = Math.Max(Height, (float)font.GetHeight());
                Ascent = Math.Max(Ascent, (float)(font.Metrics.Ascent * font.Size / font.Metrics.UnitsPerEm));
            }
        }

        static float Width(string text, XFont font) => (float)Canvas.Graphics.MeasureString(text, font).Width;

        List<Line> Layout(float maxWidth)
        {
            var lines = new List<Line> { new Line() };
            foreach (TextSpan span in Spans)
            {
                TextStyle style = span.Style.Over(Canvas.PageStyle);
                XFont font = FontResolver.Font(style.Family, style.Size ?? 12, (style.Weight ?? 400) >= 600, style.Italic ?? false);
                XBrush brush = new XSolidBrush((style.Color ?? Color.FromHex("#000000")).ToXColor());
                string text = span.IsPageNumber ? Canvas.PageNumber.ToString(CultureInfo.InvariantCulture) : span.Text ?? "";
                float space = Width(" ", font);
                string[] paragraphs = text.Replace("\r\n", "\n").Split('\n');
                for (int p = 0; p < paragraphs.Length; p++)
                {
                    if (p > 0)
                    {
                        lines.Add(new Line());
                    }
                    lines[^1].Include(font);
                    float gap = 0;
                    foreach (string word in paragraphs[p].Split(' '))
                    {
                        string rest = word;
                        while (rest.Length > 0)
                        {
                            Line line = lines[^1];
                            float x = line.Runs.Count > 0 ? line.Width + gap : 0;
                            float w = Width(rest, font);
                            if (x + w > maxWidth + Epsilon && line.Runs.Count > 0)
                            {
                                lines.Add(new Line());
                                lines[^1].Include(font);
                                continue;
                            }
                            string piece = rest;
                            if (w > maxWidth + Epsilon)
                            {
                                int n = 1;
                                while (n < rest.Length && Width(rest.Substring(0, n + 1), font) <= maxWidth + Epsilon)
                                {
                                    n++;
                                }
                                piece = rest.Substring(0, n);
                                w = Width(piece, font);
                            }
                            line.Runs.Add(new Run { Text = piece, Font = font, Brush = brush, X = x });
                            line.Width = x + w;
                            gap = 0;
                            rest = rest.Substring(piece.Length);
                            if (rest.Length > 0)
                            {
                                lines.Add(new Line());
                                lines[^1].Include(font);
                            }
                        }
                        gap += space;
                    }
                }
            }
            return lines;
        }

        internal override SpacePlan Measure(Size available)
        {
            if (available.Width <= 0)
            {
                return SpacePlan.Wrap;
            }
            float width = 0, height = 0;
            foreach (Line line in Layout(available.Width))
            {
                width = Math.Max(width, line.Width);
                height += line.Height;
            }
            // In this stub, a paragraph taller than the space it is given returns Wrap and moves
            // whole to the next page. QuestPDF instead draws the lines that fit and carries the
            // rest onto the following page.
            return width > available.Width + Epsilon || height > available.Height + Epsilon
                ? SpacePlan.Wrap
                : SpacePlan.Full(width, height);
        }

        internal override void Draw(Size available)
        {
            float y = 0;
            foreach (Line line in Layout(Math.Max(available.Width, 1)))
            {
                float x = (available.Width - line.Width) * AlignX;
                foreach (Run run in line.Runs)
                {
                    Canvas.Graphics.DrawString(run.Text, run.Font, run.Brush, x + run.X, y + line.Ascent, XStringFormats.BaseLineLeft);
                }
                y += line.Height;
            }
        }
    }
}
