// Stand-in of the QuestPDF library (laying out and drawing with PDFsharp) for running the scripts under plain .NET.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements
{
    internal readonly struct Size
    {
        public readonly float Width;
        public readonly float Height;

        public Size(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }

    internal enum PlanKind
    {
        /// <summary>Nothing of the element fits in the space.</summary>
        Wrap,
        /// <summary>A part fits; the rest goes on the next page.</summary>
        Partial,
        Full,
    }

    /// <summary>The result of measuring: whether and how much fits, and the size taken.</summary>
    internal readonly struct SpacePlan
    {
        public readonly PlanKind Kind;
        public readonly float Width;
        public readonly float Height;

        public SpacePlan(PlanKind kind, float width, float height)
        {
            Kind = kind;
            Width = width;
            Height = height;
        }

        public static SpacePlan Wrap => new SpacePlan(PlanKind.Wrap, 0, 0);
        public static SpacePlan Full(float width, float height) => new SpacePlan(PlanKind.Full, width, height);
        public static SpacePlan Partial(float width, float height) => new SpacePlan(PlanKind.Partial, width, height);
    }

    /// <summary>The state of the page being laid out and drawn.</summary>
    internal static class Canvas
    {
        [ThreadStatic] internal static XGraphics Graphics;
        [ThreadStatic] internal static int PageNumber;
        [ThreadStatic] internal static TextStyle PageStyle;
        /// <summary>How many items of each column were drawn on earlier pages.</summary>
        [ThreadStatic] internal static Dictionary<Element, int> Progress;

        internal static void DrawAt(Element element, float x, float y, Size size)
        {
            XGraphicsState state = Graphics.Save();
            Graphics.TranslateTransform(x, y);
            element.Draw(size);
            Graphics.Restore(state);
        }
    }

    /// <summary>
    /// A layout element. Measure says how much of it fits in the available space; Draw draws it
    /// at the origin of the current transform within the space its parent gives it. Only Draw
    /// changes state (a column's progress across pages).
    /// </summary>
    internal abstract class Element : IElement
    {
        internal const float Epsilon = 0.01f;

        internal abstract SpacePlan Measure(Size available);
        internal abstract void Draw(Size available);
    }

    /// <summary>A single-child slot; empty, it takes no space.</summary>
    internal class Container : Element, IContainer
    {
        public IElement Child { get; set; }

        Element Inner => Child as Element;

        internal override SpacePlan Measure(Size available) => Inner?.Measure(available) ?? SpacePlan.Full(0, 0);

        internal override void Draw(Size available) => Inner?.Draw(available);

        protected void DrawChildAt(float x, float y, Size size)
        {
            if (Inner != null)
            {
                Canvas.DrawAt(Inner, x, y, size);
            }
        }
    }

    internal sealed class Padding : Container
    {
        internal float Left, Top, Right, Bottom;

        Size Inside(Size a) => new Size(a.Width - Left - Right, a.Height - Top - Bottom);

        internal override SpacePlan Measure(Size available)
        {
            Size inside = Inside(available);
            if (inside.Width < -Epsilon || inside.Height < -Epsilon)
            {
                return SpacePlan.Wrap;
            }
            SpacePlan plan = base.Measure(new Size(Math.Max(0, inside.Width), Math.Max(0, inside.Height)));
            return plan.Kind == PlanKind.Wrap ? plan : new SpacePlan(plan.Kind, plan.Width + Left + Right, plan.Height + Top + Bottom);
        }

        internal override void Draw(Size available)
        {
            Size inside = Inside(available);
            DrawChildAt(Left, Top, new Size(Math.Max(0, inside.Width), Math.Max(0, inside.Height)));
        }
    }

    /// <summary>Width, Height, MinHeight, MaxHeight.</summary>
    internal sealed class Constrained : Container
    {
        internal float? MinWidth, MaxWidth, MinHeight, MaxHeight;

        Size Inside(Size a) => new Size(Math.Min(MaxWidth ?? float.MaxValue, a.Width), Math.Min(MaxHeight ?? float.MaxValue, a.Height));

        internal override SpacePlan Measure(Size available)
        {
            if ((MinWidth ?? 0) > available.Width + Epsilon || (MinHeight ?? 0) > available.Height + Epsilon)
            {
                return SpacePlan.Wrap;
            }
            Size inside = Inside(available);
            SpacePlan plan = base.Measure(inside);
            if (plan.Kind == PlanKind.Wrap)
            {
                return plan;
            }
            return new SpacePlan(plan.Kind,
                Math.Min(Math.Max(plan.Width, MinWidth ?? 0), inside.Width),
                Math.Min(Math.Max(plan.Height, MinHeight ?? 0), inside.Height));
        }

        internal override void Draw(Size available) => base.Draw(Inside(available));
    }

    /// <summary>ExtendVertical: takes the whole available height.</summary>
    internal sealed class Extend : Container
    {
        internal override SpacePlan Measure(Size available)
        {
            SpacePlan plan = base.Measure(available);
            return plan.Kind == PlanKind.Wrap ? plan : new SpacePlan(plan.Kind, plan.Width, available.Height);
        }
    }

    /// <summary>
    /// Places the child at its measured size within the available space along the aligned axes
    /// (0 = start, 0.5 = centre, 1 = end); an axis that is not aligned is left as given.
    /// </summary>
    internal sealed class Alignment : Container
    {
        internal float? Horizontal, Vertical;

        internal override void Draw(Size available)
        {
            SpacePlan plan = base.Measure(available);
            if (plan.Kind == PlanKind.Wrap)
            {
                return;
            }
            float width = Horizontal.HasValue ? plan.Width : available.Width;
            float height = Vertical.HasValue ? plan.Height : available.Height;
            float x = (available.Width - width) * (Horizontal ?? 0);
            float y = (available.Height - height) * (Vertical ?? 0);
            DrawChildAt(x, y, new Size(width, height));
        }
    }

    internal sealed class Translate : Container
    {
        internal float X, Y;

        internal override void Draw(Size available) => DrawChildAt(X, Y, available);
    }

    internal sealed class Background : Container
    {
        internal Color Color;

        internal override void Draw(Size available)
        {
            Canvas.Graphics.DrawRectangle(new XSolidBrush(Color.ToXColor()), 0, 0, available.Width, available.Height);
            base.Draw(available);
        }
    }

    /// <summary>A rectangle stroked over the child along the edges of its space.</summary>
    internal sealed class Border : Container
    {
        /// <summary>
        /// There is one thickness for all four sides in this stub; QuestPDF's border element keeps
        /// a separate thickness for the left, top, right and bottom edges.
        /// </summary>
        internal float Thickness;
        internal Color Color = Color.FromHex("#000000");

        internal override void Draw(Size available)
        {
            base.Draw(available);
            if (Thickness > 0)
            {
                Canvas.Graphics.DrawRectangle(new XPen(Color.ToXColor(), Thickness), 0, 0, available.Width, available.Height);
            }
        }
    }

    /// <summary>Scales the child down until it fits entirely.</summary>
    internal sealed class ScaleToFit : Container
    {
        float Scale(Size available)
        {
            if (base.Measure(available).Kind == PlanKind.Full)
            {
                return 1;
            }
            float low = 0, high = 1;
            for (int i = 0; i < 16; i++)
            {
                float mid = (low + high) / 2;
                if (base.Measure(new Size(available.Width / mid, available.Height / mid)).Kind == PlanKind.Full)
                {
                    low = mid;
                }
                else
                {
                    high = mid;
                }
            }
            return low > 0.001f ? low : 0;
        }

        internal override SpacePlan Measure(Size available)
        {
            float scale = Scale(available);
            if (scale == 0)
            {
                return SpacePlan.Wrap;
            }
            SpacePlan plan = base.Measure(new Size(available.Width / scale, available.Height / scale));
            return SpacePlan.Full(plan.Width * scale, plan.Height * scale);
        }

        internal override void Draw(Size available)
        {
            float scale = Scale(available);
            if (scale == 0)
            {
                return;
            }
            XGraphicsState state = Canvas.Graphics.Save();
            Canvas.Graphics.ScaleTransform(scale);
            base.Draw(new Size(available.Width / scale, available.Height / scale));
            Canvas.Graphics.Restore(state);
        }
    }

    /// <summary>All or nothing: a child that would be split across pages does not fit.</summary>
    internal sealed class ShowEntire : Container
    {
        internal override SpacePlan Measure(Size available)
        {
            SpacePlan plan = base.Measure(available);
            return plan.Kind == PlanKind.Partial ? SpacePlan.Wrap : plan;
        }
    }

    /// <summary>Items stacked vertically; across pages it continues after the last item drawn.</summary>
    internal sealed class ColumnElement : Element
    {
        internal readonly List<Container> Items = new List<Container>();
        internal float Spacing;

        internal override SpacePlan Measure(Size available) => Layout(available, false);

        internal override void Draw(Size available) => Layout(available, true);

        SpacePlan Layout(Size available, bool draw)
        {
            Canvas.Progress.TryGetValue(this, out int first);
            float y = 0, width = 0;
            int placed = 0;
            for (int i = first; i < Items.Count; i++)
            {
                float top = placed > 0 ? y + Spacing : y;
                SpacePlan plan = top > available.Height + Epsilon
                    ? SpacePlan.Wrap
                    : Items[i].Measure(new Size(available.Width, Math.Max(0, available.Height - top)));
                if (plan.Kind == PlanKind.Wrap)
                {
                    return placed > 0 ? SpacePlan.Partial(width, y) : SpacePlan.Wrap;
                }
                if (draw)
                {
                    Canvas.DrawAt(Items[i], 0, top, new Size(available.Width, plan.Height));
                }
                y = top + plan.Height;
                width = Math.Max(width, plan.Width);
                placed++;
                if (plan.Kind == PlanKind.Partial)
                {
                    return SpacePlan.Partial(width, y);
                }
                if (draw)
                {
                    Canvas.Progress[this] = i + 1;
                }
            }
            return SpacePlan.Full(width, y);
        }
    }

    internal enum RowItemKind
    {
        Relative,
        Constant,
        Auto,
    }

    internal sealed class RowItem : Container
    {
        internal RowItemKind Kind;
        internal float Size;
    }

    /// <summary>
    /// Items side by side: constant items take their width, auto items their content's width,
    /// relative items share the rest in proportion; every item gets the row's height.
    /// </summary>
    internal sealed class RowElement : Element
    {
        internal readonly List<RowItem> Items = new List<RowItem>();
        internal float Spacing;

        /// <summary>Constant widths first, then each auto item measured in the width still free, then the relative shares.</summary>
        float[] Widths(Size available)
        {
            var widths = new float[Items.Count];
            float free = available.Width - Spacing * Math.Max(0, Items.Count - 1), relative = 0;
            foreach (RowItem item in Items)
            {
                free -= item.Kind == RowItemKind.Constant ? item.Size : 0;
                relative += item.Kind == RowItemKind.Relative ? item.Size : 0;
            }
            for (int i = 0; i < Items.Count; i++)
            {
                RowItem item = Items[i];
                if (item.Kind == RowItemKind.Constant)
                {
                    widths[i] = item.Size;
                }
                else if (item.Kind == RowItemKind.Auto)
                {
                    SpacePlan plan = free < -Epsilon ? SpacePlan.Wrap : item.Measure(new Size(Math.Max(0, free), available.Height));
                    if (plan.Kind == PlanKind.Wrap)
                    {
                        return null;
                    }
                    widths[i] = plan.Width;
                    free -= plan.Width;
                }
            }
            if (free < -Epsilon)
            {
                return null;
            }
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Kind == RowItemKind.Relative)
                {
                    widths[i] = Math.Max(0, free) * Items[i].Size / relative;
                }
            }
            return widths;
        }

        internal override SpacePlan Measure(Size available)
        {
            float[] widths = Widths(available);
            if (widths == null)
            {
                return SpacePlan.Wrap;
            }
            float width = Spacing * Math.Max(0, Items.Count - 1), height = 0;
            bool partial = false;
            for (int i = 0; i < Items.Count; i++)
            {
                SpacePlan plan = Items[i].Measure(new Size(widths[i], available.Height));
                if (plan.Kind == PlanKind.Wrap)
                {
                    return SpacePlan.Wrap;
                }
                partial |= plan.Kind == PlanKind.Partial;
                width += widths[i];
                height = Math.Max(height, plan.Height);
            }
            return new SpacePlan(partial ? PlanKind.Partial : PlanKind.Full, width, height);
        }

        internal override void Draw(Size available)
        {
            float[] widths = Widths(available);
            if (widths == null)
            {
                return;
            }
            float x = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                Canvas.DrawAt(Items[i], x, 0, new Size(widths[i], available.Height));
                x += widths[i] + Spacing;
            }
        }
    }

    /// <summary>
    /// Relative columns; cells flow left to right, row by row; across pages it continues after
    /// the last whole row drawn.
    /// </summary>
    internal sealed class TableElement : Element
    {
        internal readonly List<float> Columns = new List<float>();
        internal readonly List<Container> Cells = new List<Container>();

        internal override SpacePlan Measure(Size available) => Layout(available, false);

        internal override void Draw(Size available) => Layout(available, true);

        SpacePlan Layout(Size available, bool draw)
        {
            int n = Columns.Count;
            Canvas.Progress.TryGetValue(this, out int first);
            if (n == 0 || first >= Cells.Count)
            {
                return SpacePlan.Full(0, 0);
            }
            float total = 0;
            Columns.ForEach(c => total += c);
            var widths = Columns.ConvertAll(c => available.Width * c / total);
            float y = 0;
            for (int start = first; start < Cells.Count; start += n)
            {
                float height = 0;
                for (int c = 0; c < n && start + c < Cells.Count; c++)
                {
                    SpacePlan plan = Cells[start + c].Measure(new Size(widths[c], Math.Max(0, available.Height - y)));
                    // A row is placed only whole here: a cell that does not fully fit moves its
                    // entire row to the next page, whereas QuestPDF can split a cell's content so
                    // that a row continues across pages.
                    if (plan.Kind != PlanKind.Full)
                    {
                        return start > first ? SpacePlan.Partial(available.Width, y) : SpacePlan.Wrap;
                    }
                    height = Math.Max(height, plan.Height);
                }
                if (draw)
                {
                    float x = 0;
                    for (int c = 0; c < n && start + c < Cells.Count; c++)
                    {
                        Canvas.DrawAt(Cells[start + c], x, y, new Size(widths[c], height));
                        x += widths[c];
                    }
                    Canvas.Progress[this] = start + n;
                }
                y += height;
            }
            return SpacePlan.Full(available.Width, y);
        }
    }

    /// <summary>The primary layer sets the size; every layer is drawn over that space in declaration order.</summary>
    internal sealed class LayersElement : Element
    {
        internal readonly List<Container> Layers = new List<Container>();
        internal Container Primary;

        internal override SpacePlan Measure(Size available) => Primary?.Measure(available) ?? SpacePlan.Full(0, 0);

        internal override void Draw(Size available)
        {
            foreach (Container layer in Layers)
            {
                layer.Draw(available);
            }
        }
    }

    /// <summary>A picture of a fixed aspect ratio: FitWidth by default, FitArea on request.</summary>
    internal abstract class Picture : Element
    {
        internal bool FitArea;

        protected abstract double IntrinsicWidth { get; }
        protected abstract double IntrinsicHeight { get; }
        protected abstract void Paint(Size size);

        Size Fit(Size available)
        {
            double w = IntrinsicWidth, h = IntrinsicHeight;
            if (w <= 0 || h <= 0)
            {
                return new Size(0, 0);
            }
            double scale = FitArea ? Math.Min(available.Width / w, available.Height / h) : available.Width / w;
            scale = Math.Max(0, scale);
            return new Size((float)(w * scale), (float)(h * scale));
        }

        internal override SpacePlan Measure(Size available)
        {
            Size size = Fit(available);
            return size.Height > available.Height + Epsilon ? SpacePlan.Wrap : SpacePlan.Full(size.Width, size.Height);
        }

        internal override void Draw(Size available)
        {
            Size size = Fit(available);
            if (size.Width > 0 && size.Height > 0)
            {
                Paint(size);
            }
        }
    }

    internal sealed class ImageElement : Picture
    {
        readonly XImage image;

        internal ImageElement(byte[] bytes)
        {
            image = XImage.FromStream(new MemoryStream(bytes ?? throw new ArgumentNullException(nameof(bytes))));
        }

        protected override double IntrinsicWidth => image.PixelWidth;
        protected override double IntrinsicHeight => image.PixelHeight;
        protected override void Paint(Size size) => Canvas.Graphics.DrawImage(image, 0, 0, size.Width, size.Height);
    }

    internal sealed class SvgElement : Picture
    {
        readonly SvgImage svg;

        internal SvgElement(SvgImage svg)
        {
            this.svg = svg ?? throw new ArgumentNullException(nameof(svg));
        }

        protected override double IntrinsicWidth => svg.Width;
        protected override double IntrinsicHeight => svg.Height;
        protected override void Paint(Size size) => svg.Draw(Canvas.Graphics, size.Width, size.Height);
    }
}
