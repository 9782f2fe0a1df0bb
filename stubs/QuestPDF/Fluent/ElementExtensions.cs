// Stand-in of the QuestPDF library (laying out and drawing with PDFsharp) for running the scripts under plain .NET.
using System;
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent
{
    /// <summary>The fluent calls on a container: each puts one element in it and returns that element's slot.</summary>
    public static class ElementExtensions
    {
        static T Set<T>(IContainer container, T child) where T : IElement
        {
            // A null container throws ArgumentNullException in this stub. QuestPDF skips the
            // assignment and returns the child.
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }
            if (container.Child != null)
            {
                // This stub throws InvalidOperationException when a child is set a second time.
                // QuestPDF raises its own DocumentComposeException for the same mistake.
                throw new InvalidOperationException("A container holds only one child element; it already has one.");
            }
            container.Child = child;
            return child;
        }

        public static void Element(this IContainer container, Action<IContainer> handler) => handler(container);

        static IContainer Pad(IContainer container, float left, float top, float right, float bottom) =>
            Set(container, new Padding { Left = left, Top = top, Right = right, Bottom = bottom });

        public static IContainer Padding(this IContainer container, float value) => Pad(container, value, value, value, value);
        public static IContainer PaddingVertical(this IContainer container, float value) => Pad(container, 0, value, 0, value);
        public static IContainer PaddingHorizontal(this IContainer container, float value) => Pad(container, value, 0, value, 0);
        public static IContainer PaddingTop(this IContainer container, float value) => Pad(container, 0, value, 0, 0);
        public static IContainer PaddingBottom(this IContainer container, float value) => Pad(container, 0, 0, 0, value);
        public static IContainer PaddingLeft(this IContainer container, float value) => Pad(container, value, 0, 0, 0);

        public static IContainer Width(this IContainer container, float value) => Set(container, new Constrained { MinWidth = value, MaxWidth = value });
        public static IContainer Height(this IContainer container, float value) => Set(container, new Constrained { MinHeight = value, MaxHeight = value });
        public static IContainer MinHeight(this IContainer container, float value) => Set(container, new Constrained { MinHeight = value });
        public static IContainer MaxHeight(this IContainer container, float value) => Set(container, new Constrained { MaxHeight = value });

        public static IContainer ExtendVertical(this IContainer container) => Set(container, new Extend());
        public static IContainer ScaleToFit(this IContainer container) => Set(container, new ScaleToFit());
        public static IContainer ShowEntire(this IContainer container) => Set(container, new ShowEntire());

        public static IContainer AlignLeft(this IContainer container) => Set(container, new Alignment { Horizontal = 0 });
        public static IContainer AlignCenter(this IContainer container) => Set(container, new Alignment { Horizontal = 0.5f });
        public static IContainer AlignRight(this IContainer container) => Set(container, new Alignment { Horizontal = 1 });
        public static IContainer AlignTop(this IContainer container) => Set(container, new Alignment { Vertical = 0 });
        public static IContainer AlignMiddle(this IContainer container) => Set(container, new Alignment { Vertical = 0.5f });
        public static IContainer AlignBottom(this IContainer container) => Set(container, new Alignment { Vertical = 1 });

        public static IContainer TranslateX(this IContainer container, float value) => Set(container, new Translate { X = value });
        public static IContainer TranslateY(this IContainer container, float value) => Set(container, new Translate { Y = value });

        public static IContainer Background(this IContainer container, Color color) => Set(container, new Background { Color = color });
        public static IContainer Border(this IContainer container, float value) => Set(container, new Border { Thickness = value });

        /// <summary>Colours the border just added; on another container it adds a border of that colour and no width.</summary>
        public static IContainer BorderColor(this IContainer container, Color color)
        {
            if (container is Border border)
            {
                border.Color = color;
                return border;
            }
            return Set(container, new Border { Color = color });
        }

        public static void Column(this IContainer container, Action<ColumnDescriptor> handler)
        {
            var descriptor = new ColumnDescriptor();
            handler(descriptor);
            Set(container, descriptor.Column);
        }

        public static void Row(this IContainer container, Action<RowDescriptor> handler)
        {
            var descriptor = new RowDescriptor();
            handler(descriptor);
            Set(container, descriptor.Row);
        }

        public static void Table(this IContainer container, Action<TableDescriptor> handler)
        {
            var descriptor = new TableDescriptor();
            handler(descriptor);
            Set(container, descriptor.Table);
        }

        public static void Layers(this IContainer container, Action<LayersDescriptor> handler)
        {
            var descriptor = new LayersDescriptor();
            handler(descriptor);
            if (descriptor.Layers.Primary == null)
            {
                throw new InvalidOperationException("Layers need exactly one primary layer.");
            }
            Set(container, descriptor.Layers);
        }

        /// <summary>A paragraph of one span; null text is empty.</summary>
        public static TextBlockDescriptor Text(this IContainer container, string text)
        {
            var block = new TextBlock();
            var span = new TextSpan { Text = text ?? "" };
            block.Spans.Add(span);
            Set(container, block);
            return new TextBlockDescriptor(block, span);
        }

        public static void Text(this IContainer container, Action<TextDescriptor> content)
        {
            var descriptor = new TextDescriptor();
            content(descriptor);
            Set(container, descriptor.Block);
        }

        public static ImageDescriptor Image(this IContainer container, byte[] imageData) =>
            new ImageDescriptor(Set(container, new ImageElement(imageData)));

        public static SvgImageDescriptor Svg(this IContainer container, SvgImage image) =>
            new SvgImageDescriptor(Set(container, new SvgElement(image)));
    }
}
