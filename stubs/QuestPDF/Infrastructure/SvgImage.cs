// Stand-in of the QuestPDF library (laying out and drawing with PDFsharp) for running the scripts under plain .NET.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using PdfSharp.Drawing;

namespace QuestPDF.Infrastructure
{
    /// <summary>
    /// An SVG picture. Supported: the root's width, height and viewBox; circle and path
    /// elements (path commands M, L, A, Z, absolute); fill (#RRGGBB or none, black when
    /// absent), stroke and stroke-width.
    /// </summary>
    public sealed class SvgImage
    {
        sealed class Shape
        {
            internal XGraphicsPath Path;
            internal XColor? Fill;
            internal XColor? Stroke;
            internal double StrokeWidth = 1;
        }

        static readonly Regex Tokens = new Regex(@"[A-Za-z]|[-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?", RegexOptions.Compiled);

        readonly List<Shape> shapes = new List<Shape>();
        double viewX, viewY, viewWidth, viewHeight;

        internal double Width { get; private set; }
        internal double Height { get; private set; }

        SvgImage()
        {
        }

        public static SvgImage FromText(string svg)
        {
            XElement root = XElement.Parse(svg ?? throw new ArgumentNullException(nameof(svg)));
            if (root.Name.LocalName != "svg")
            {
                throw new FormatException("The text is not an SVG document.");
            }
            var image = new SvgImage();
            double[] viewBox = Numbers((string)root.Attribute("viewBox"));
            double width = Length((string)root.Attribute("width")) ?? (viewBox.Length == 4 ? viewBox[2] : 100);
            double height = Length((string)root.Attribute("height")) ?? (viewBox.Length == 4 ? viewBox[3] : 100);
            image.Width = width;
            image.Height = height;
            (image.viewX, image.viewY, image.viewWidth, image.viewHeight) = viewBox.Length == 4
                ? (viewBox[0], viewBox[1], viewBox[2], viewBox[3])
                : (0, 0, width, height);
            foreach (XElement element in root.Descendants())
            {
                XGraphicsPath path;
                bool flat = false;
                switch (element.Name.LocalName)
                {
                    case "path":
                        (path, flat) = ParsePath((string)element.Attribute("d") ?? "");
                        break;
                    case "circle":
                        double r = Length((string)element.Attribute("r")) ?? 0;
                        path = new XGraphicsPath();
                        path.AddEllipse((Length((string)element.Attribute("cx")) ?? 0) - r, (Length((string)element.Attribute("cy")) ?? 0) - r, 2 * r, 2 * r);
                        break;
                    // Elements other than path and circle, such as rect, line, polygon or text,
                    // are skipped here without notice, whereas QuestPDF draws them.
                    default:
                        continue;
                }
                path.FillMode = XFillMode.Winding;
                // Only the element's own attributes are read, so style, opacity, transform and
                // presentation attributes inherited from a parent g are ignored here, unlike in
                // QuestPDF.
                image.shapes.Add(new Shape
                {
                    Path = path,
                    Fill = flat ? null : Paint((string)element.Attribute("fill") ?? "#000000"),
                    Stroke = Paint((string)element.Attribute("stroke")),
                    StrokeWidth = Length((string)element.Attribute("stroke-width")) ?? 1,
                });
            }
            return image;
        }

        /// <summary>Draws the picture scaled to width x height at the origin.</summary>
        internal void Draw(XGraphics graphics, double width, double height)
        {
            if (viewWidth <= 0 || viewHeight <= 0)
            {
                return;
            }
            XGraphicsState state = graphics.Save();
            // Width and height are scaled separately, so a viewBox of another aspect ratio is
            // stretched; under SVG's default preserveAspectRatio the picture would keep its shape
            // and be centred.
            graphics.ScaleTransform(width / viewWidth, height / viewHeight);
            graphics.TranslateTransform(-viewX, -viewY);
            foreach (Shape shape in shapes)
            {
                XBrush brush = shape.Fill.HasValue ? new XSolidBrush(shape.Fill.Value) : null;
                XPen pen = shape.Stroke.HasValue && shape.StrokeWidth > 0 ? new XPen(shape.Stroke.Value, shape.StrokeWidth) : null;
                if (brush != null && pen != null)
                {
                    graphics.DrawPath(pen, brush, shape.Path);
                }
                else if (brush != null)
                {
                    graphics.DrawPath(brush, shape.Path);
                }
                else if (pen != null)
                {
                    graphics.DrawPath(pen, shape.Path);
                }
            }
            graphics.Restore(state);
        }

        /// <summary>The path, and whether it encloses no area (only collinear lines, e.g. a pie sector whose arc was dropped).</summary>
        static (XGraphicsPath, bool) ParsePath(string d)
        {
            var path = new XGraphicsPath();
            var points = new List<XPoint>();
            bool curved = false;
            var tokens = new List<string>();
            foreach (Match m in Tokens.Matches(d))
            {
                tokens.Add(m.Value);
            }
            int i = 0;
            char command = 'M';
            XPoint current = default, start = default;
            double Next() => double.Parse(tokens[i++], CultureInfo.InvariantCulture);
            while (i < tokens.Count)
            {
                if (char.IsLetter(tokens[i][0]))
                {
                    command = tokens[i++][0];
                }
                switch (command)
                {
                    case 'M':
                        path.StartFigure();
                        current = start = new XPoint(Next(), Next());
                        points.Add(current);
                        command = 'L'; // Further pairs after M are lines.
                        break;
                    case 'L':
                        var to = new XPoint(Next(), Next());
                        path.AddLine(current, to);
                        current = to;
                        points.Add(current);
                        break;
                    case 'A':
                        double rx = Math.Abs(Next()), ry = Math.Abs(Next()), rotation = Next();
                        bool large = Next() != 0, sweep = Next() != 0;
                        var end = new XPoint(Next(), Next());
                        curved |= AddArc(path, current, end, rx, ry, rotation, large, sweep);
                        current = end;
                        points.Add(current);
                        break;
                    case 'Z':
                        path.CloseFigure();
                        current = start;
                        break;
                    // Lowercase relative commands and the curve and shorthand commands such as C,
                    // Q, H and V end in this exception here, though QuestPDF draws them.
                    default:
                        throw new NotSupportedException($"The SVG path command '{command}' is not supported.");
                }
            }
            return (path, !curved && Collinear(points));
        }

        static bool Collinear(List<XPoint> points)
        {
            XPoint a = points.Count > 0 ? points[0] : default;
            XPoint b = points.Find(p => Math.Abs(p.X - a.X) + Math.Abs(p.Y - a.Y) > 1e-6);
            return points.TrueForAll(p => Math.Abs((b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X)) < 1e-6);
        }

        /// <summary>
        /// An SVG elliptical arc as Bézier curves (endpoint to centre parameterisation of the SVG
        /// spec): none when the ends coincide, a line when a radius is zero, radii enlarged when
        /// too small. Returns whether a curve was added.
        /// </summary>
        static bool AddArc(XGraphicsPath path, XPoint from, XPoint to, double rx, double ry, double rotation, bool large, bool sweep)
        {
            if (Math.Abs(from.X - to.X) < 1e-9 && Math.Abs(from.Y - to.Y) < 1e-9)
            {
                return false;
            }
            if (rx < 1e-9 || ry < 1e-9)
            {
                path.AddLine(from, to);
                return false;
            }
            double phi = rotation * Math.PI / 180, cos = Math.Cos(phi), sin = Math.Sin(phi);
            double dx = (from.X - to.X) / 2, dy = (from.Y - to.Y) / 2;
            double x1 = cos * dx + sin * dy, y1 = -sin * dx + cos * dy;
            double lambda = x1 * x1 / (rx * rx) + y1 * y1 / (ry * ry);
            if (lambda > 1)
            {
                rx *= Math.Sqrt(lambda);
                ry *= Math.Sqrt(lambda);
            }
            double num = rx * rx * ry * ry - rx * rx * y1 * y1 - ry * ry * x1 * x1;
            double den = rx * rx * y1 * y1 + ry * ry * x1 * x1;
            double coef = Math.Sqrt(Math.Max(0, num / den)) * (large == sweep ? -1 : 1);
            double cxp = coef * rx * y1 / ry, cyp = -coef * ry * x1 / rx;
            double cx = cos * cxp - sin * cyp + (from.X + to.X) / 2, cy = sin * cxp + cos * cyp + (from.Y + to.Y) / 2;
            double start = Math.Atan2((y1 - cyp) / ry, (x1 - cxp) / rx);
            double delta = Math.Atan2((-y1 - cyp) / ry, (-x1 - cxp) / rx) - start;
            if (sweep && delta <= 0)
            {
                delta += 2 * Math.PI;
            }
            else if (!sweep && delta >= 0)
            {
                delta -= 2 * Math.PI;
            }
            XPoint At(double a) => new XPoint(cx + rx * Math.Cos(a) * cos - ry * Math.Sin(a) * sin, cy + rx * Math.Cos(a) * sin + ry * Math.Sin(a) * cos);
            XVector Tangent(double a) => new XVector(-rx * Math.Sin(a) * cos - ry * Math.Cos(a) * sin, -rx * Math.Sin(a) * sin + ry * Math.Cos(a) * cos);
            int segments = (int)Math.Ceiling(Math.Abs(delta) / (Math.PI / 2) - 1e-9);
            double step = delta / segments, k = 4.0 / 3 * Math.Tan(step / 4);
            for (int i = 0; i < segments; i++)
            {
                double a = start + i * step, b = a + step;
                XPoint p0 = i == 0 ? from : At(a), p3 = i == segments - 1 ? to : At(b);
                path.AddBezier(p0, p0 + k * Tangent(a), p3 - k * Tangent(b), p3);
            }
            return true;
        }

        static XColor? Paint(string value)
        {
            if (value == null || value.Trim() == "none")
            {
                return null;
            }
            // Only #RRGGBB works in this stub: named colours, #RGB, rgb() or currentColor make
            // FromHex throw ArgumentException, though SVG accepts them.
            return Color.FromHex(value).ToXColor();
        }

        static double? Length(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            // A length with a unit or percentage, such as 10px or 50%, makes double.Parse throw
            // FormatException here, though SVG lengths may carry them.
            return double.Parse(value.Trim(), CultureInfo.InvariantCulture);
        }

        static double[] Numbers(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return Array.Empty<double>();
            }
            return Array.ConvertAll(value.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries),
                s => double.Parse(s, CultureInfo.InvariantCulture));
        }
    }
}
