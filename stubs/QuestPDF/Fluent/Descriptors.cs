// Stand-in of the QuestPDF library (laying out and drawing with PDFsharp) for running the scripts under plain .NET.
using System;
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent
{
    public class ColumnDescriptor
    {
        internal readonly ColumnElement Column = new ColumnElement();

        public void Spacing(float value) => Column.Spacing = value;

        public IContainer Item()
        {
            var item = new Container();
            Column.Items.Add(item);
            return item;
        }
    }

    public class RowDescriptor
    {
        internal readonly RowElement Row = new RowElement();

        public void Spacing(float value) => Row.Spacing = value;

        public IContainer RelativeItem(float size = 1) => Add(RowItemKind.Relative, size);
        public IContainer ConstantItem(float size) => Add(RowItemKind.Constant, size);
        public IContainer AutoItem() => Add(RowItemKind.Auto, 0);

        IContainer Add(RowItemKind kind, float size)
        {
            var item = new RowItem { Kind = kind, Size = size };
            Row.Items.Add(item);
            return item;
        }
    }

    public class TableColumnsDefinitionDescriptor
    {
        internal readonly TableElement Table;

        internal TableColumnsDefinitionDescriptor(TableElement table) => Table = table;

        /// <summary>
        /// This stub offers only relative columns, while QuestPDF's column definition also has
        /// ConstantColumn.
        /// </summary>
        public void RelativeColumn(float size = 1) => Table.Columns.Add(size);
    }

    public class TableDescriptor
    {
        internal readonly TableElement Table = new TableElement();

        public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler) =>
            handler(new TableColumnsDefinitionDescriptor(Table));

        /// <summary>
        /// This stub adds cells as plain containers that fill the columns in the order they are
        /// added. In QuestPDF, Cell() returns a table cell container that can take Row, Column,
        /// RowSpan and ColumnSpan.
        /// </summary>
        public IContainer Cell()
        {
            var cell = new Container();
            Table.Cells.Add(cell);
            return cell;
        }
    }

    public class LayersDescriptor
    {
        internal readonly LayersElement Layers = new LayersElement();

        public IContainer Layer()
        {
            var layer = new Container();
            Layers.Layers.Add(layer);
            return layer;
        }

        public IContainer PrimaryLayer()
        {
            if (Layers.Primary != null)
            {
                throw new InvalidOperationException("Layers have only one primary layer.");
            }
            Layers.Primary = (Container)Layer();
            return Layers.Primary;
        }
    }

    /// <summary>The style of one text span.</summary>
    public class TextSpanDescriptor
    {
        internal readonly TextStyle Style;

        internal TextSpanDescriptor(TextSpan span) => Style = span.Style;
    }

    public class TextPageNumberDescriptor : TextSpanDescriptor
    {
        internal TextPageNumberDescriptor(TextSpan span) : base(span)
        {
        }
    }

    /// <summary>The span of Text(string) and the alignment of its paragraph.</summary>
    public class TextBlockDescriptor : TextSpanDescriptor
    {
        readonly TextBlock block;

        internal TextBlockDescriptor(TextBlock block, TextSpan span) : base(span) => this.block = block;

        /// <summary>
        /// This stub gives the text block only left and right alignment, while QuestPDF's text
        /// block descriptor also has AlignCenter.
        /// </summary>
        public TextBlockDescriptor AlignLeft()
        {
            block.AlignX = 0;
            return this;
        }

        public TextBlockDescriptor AlignRight()
        {
            block.AlignX = 1;
            return this;
        }
    }

    /// <summary>The spans of Text(Action&lt;TextDescriptor&gt;).</summary>
    public class TextDescriptor
    {
        internal readonly TextBlock Block = new TextBlock();

        /// <summary>The number of the page it is drawn on, counted over the whole document.</summary>
        public TextPageNumberDescriptor CurrentPageNumber()
        {
            var span = new TextSpan { IsPageNumber = true };
            Block.Spans.Add(span);
            return new TextPageNumberDescriptor(span);
        }
    }

    public static class TextSpanDescriptorExtensions
    {
        public static T FontSize<T>(this T descriptor, float value) where T : TextSpanDescriptor
        {
            descriptor.Style.Size = value;
            return descriptor;
        }

        public static T FontColor<T>(this T descriptor, Color color) where T : TextSpanDescriptor
        {
            descriptor.Style.Color = color;
            return descriptor;
        }

        public static T Bold<T>(this T descriptor) where T : TextSpanDescriptor
        {
            descriptor.Style.Weight = 700;
            return descriptor;
        }

        public static T SemiBold<T>(this T descriptor) where T : TextSpanDescriptor
        {
            descriptor.Style.Weight = 600;
            return descriptor;
        }

        public static T Italic<T>(this T descriptor, bool value = true) where T : TextSpanDescriptor
        {
            descriptor.Style.Italic = value;
            return descriptor;
        }
    }

    public static class TextStyleExtensions
    {
        public static TextStyle FontFamily(this TextStyle style, string value)
        {
            TextStyle copy = style.Copy();
            copy.Family = value;
            return copy;
        }

        public static TextStyle FontSize(this TextStyle style, float value)
        {
            TextStyle copy = style.Copy();
            copy.Size = value;
            return copy;
        }
    }

    /// <summary>How an image is sized: by default to the available width; FitArea to the whole available area.</summary>
    public class ImageDescriptor
    {
        readonly Picture picture;

        internal ImageDescriptor(Picture picture) => this.picture = picture;

        public ImageDescriptor FitArea()
        {
            picture.FitArea = true;
            return this;
        }
    }

    public class SvgImageDescriptor
    {
        readonly Picture picture;

        internal SvgImageDescriptor(Picture picture) => this.picture = picture;

        public SvgImageDescriptor FitArea()
        {
            picture.FitArea = true;
            return this;
        }
    }
}
