using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

/// <summary>
/// Generates SVG pie chart markup for use with QuestPDF's Image element.
/// Supports two modes:
///   1. GenerateFullPieChart — a complete pie chart from N segments.
///   2. GenerateTwoArcPieChart — a pie chart built from a CCW arc + CW arc
///      sharing the bottom point.
/// </summary>
public static class SvgPieChartMaker
{
    /// <summary>
    /// Size is the SVG width and height in user units; Radius is derived from it, so 180 gives a
    /// radius of 90 - 14 = 76, leaving room for the tick below the circle.
    /// </summary>
    public const float Size = 180f;
    /// <summary>
    /// Sectors narrower than this get no label position, because a label would not fit inside them.
    /// </summary>
    public const float MinimumSegmentDisplayDegrees = 20f;
    private const float RadiusMargin = 14f;
    private const float TickLength = 8f;
    private const float StrokeWidth = 1.5f;
    private static readonly Color TickColor = Colors.Grey.Darken2;

    /// <summary>
    /// With Size 180 and margin 14 this is 76; the tick then ends at 90 + 76 + 8 = 174, inside the
    /// 180 viewBox.
    /// </summary>
    public static float Radius => (Size / 2f) - RadiusMargin;

    /// <summary>
    /// Generates a two-arc pie chart SVG.
    /// The arc starts at the bottom (6 o'clock) and goes counter-clockwise
    /// for <paramref name="counterClockwiseDegrees"/>, then clockwise
    /// for <paramref name="clockwiseDegrees"/>. The two arcs share one edge at the bottom.
    /// A short vertical tick extends downwards from the bottom of the circle.
    /// </summary>
    public static string GenerateTwoArcPieChart(
        float counterClockwiseDegrees, Color counterClockwiseColor,
        float clockwiseDegrees, Color clockwiseColor)
    {
        float centerX = Size / 2f;
        float centerY = Size / 2f;
        // Both arcs start at angle 0 of PointAt, which is the bottom of the circle.
        float r = Radius;

        // Point at the bottom of the circle where both arcs start
        var bottomPoint = PointAt(0, r);

        // End point after clockwise sweep
        var cwEndPoint = PointAt(clockwiseDegrees, r);

        // End point after counter-clockwise sweep
        var ccwEndPoint = PointAt(-counterClockwiseDegrees, r);

        // Large-arc flags: sweep > 180 degrees requires large-arc = 1
        int cwLargeArc = clockwiseDegrees > 180f ? 1 : 0;
        // Exactly 180 degrees gives flag 0; for a half circle both flags describe the same arc, so
        // the boundary choice is harmless.
        int ccwLargeArc = counterClockwiseDegrees > 180f ? 1 : 0;

        // CW arc: from center → start point → along circumference → back to center
        // sweep-flag=1 means arc curves in the direction of increasing angle (clockwise on screen)
        var cwArcPath = $"M {Fmt(centerX)},{Fmt(centerY)} L {Fmt(bottomPoint.x)},{Fmt(bottomPoint.y)} " +
                        $"A {Fmt(r)},{Fmt(r)} 0 {cwLargeArc},1 {Fmt(cwEndPoint.x)},{Fmt(cwEndPoint.y)} Z";

        // CCW arc: from center → start point → along circumference → back to center
        // sweep-flag=0 means arc curves in the decreasing angle direction (counterclockwise on screen)
        var ccwArcPath = $"M {Fmt(centerX)},{Fmt(centerY)} L {Fmt(bottomPoint.x)},{Fmt(bottomPoint.y)} " +
                         $"A {Fmt(r)},{Fmt(r)} 0 {ccwLargeArc},0 {Fmt(ccwEndPoint.x)},{Fmt(ccwEndPoint.y)} Z";

        // Short vertical tick going straight down from the bottom of the circle.
        var verticalLinePath =
            $"M {Fmt(centerX)},{Fmt(centerY + r)} " +
            $"L {Fmt(centerX)},{Fmt(centerY + r + TickLength)}";

        // Draw the CCW arc first (behind), then the CW arc on top.
        return
            $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{Fmt(Size)}\" height=\"{Fmt(Size)}\" viewBox=\"0 0 {Fmt(Size)} {Fmt(Size)}\">\r\n" +
            $"            <path d=\"{ccwArcPath}\" fill=\"{ToHex(counterClockwiseColor)}\" />\r\n" +
            $"            <path d=\"{cwArcPath}\" fill=\"{ToHex(clockwiseColor)}\" />\r\n" +
            $"            <path d=\"{verticalLinePath}\" stroke=\"{ToHex(TickColor)}\" stroke-width=\"{Fmt(StrokeWidth)}\" fill=\"none\" />\r\n" +
            "        </svg>";
    }

    /// <summary>
    /// Calculates the center positions of the CCW and CW arcs for label placement.
    /// <paramref name="radiusRatio"/> controls where along the radius each label sits (0 = center, 1 = edge).
    /// Arcs smaller than <see cref="MinimumSegmentDisplayDegrees"/> return null.
    /// </summary>
    public static (
        (float x, float y)? counterClockwisePosition,
        (float x, float y)? clockwisePosition
    ) GetLabelPositions(
        float counterClockwiseDegrees, float clockwiseDegrees, float radiusRatio = 0.6f)
    {
        // With the defaults the label sits 76 * 0.6 = 45.6 units from the center.
        float labelRadius = Radius * radiusRatio;

        (float x, float y)? ccwPos = counterClockwiseDegrees >= MinimumSegmentDisplayDegrees
            ? PointAt(-counterClockwiseDegrees / 2f, labelRadius)
            : null;

        (float x, float y)? cwPos = clockwiseDegrees >= MinimumSegmentDisplayDegrees
            ? PointAt(clockwiseDegrees / 2f, labelRadius)
            : null;

        // Either element may be null, so callers must check each before placing a label.
        return (ccwPos, cwPos);
    }

    /// <summary>
    /// Generates the complete pie chart SVG.
    /// A single segment is drawn as a full circle;<br />
    /// otherwise the segments are drawn as sectors clockwise from the top,
    /// each sized in proportion to its percentage.
    /// </summary>
    public static string GenerateFullPieChart(IReadOnlyList<(float percentage, Color color)> segments)
    {
        float centerX = Size / 2f;
        float centerY = Size / 2f;
        // An empty list skips the single-segment branch and yields an svg with no paths.
        float r = Radius;

        // Special case: single segment => full circle
        if (segments.Count == 1)
        {
            // A single sector of 360 degrees would have equal start and end points, and SVG drops
            // such an arc, so a circle is drawn instead.
            return
                $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{Fmt(Size)}\" height=\"{Fmt(Size)}\" viewBox=\"0 0 {Fmt(Size)} {Fmt(Size)}\">\r\n" +
                $"                <circle cx=\"{Fmt(centerX)}\" cy=\"{Fmt(centerY)}\" r=\"{Fmt(r)}\" fill=\"{ToHex(segments[0].color)}\" />\r\n" +
                "            </svg>";
        }

        // Multiple segments: sectors drawn clockwise from top
        float[] drawnDegrees = ComputeDrawnDegrees(segments);

        // Percentages are not normalised; if they do not add up to 100 the sectors leave a gap or
        // overlap.
        var sb = new StringBuilder();

        float startAngleFromTopInDeg = 0f;
        for (int i = 0; i < segments.Count; i++)
        {
            float sweep = drawnDegrees[i];
            var start = PointAtFromTop(startAngleFromTopInDeg, r);
            var end = PointAtFromTop(startAngleFromTopInDeg + sweep, r);
            // Sweep flag 1 with y pointing down draws clockwise on screen; for example 75% gives
            // 270 degrees and so the large-arc flag.
            int largeArc = sweep > 180f ? 1 : 0;

            sb.Append(
                $"<path d=\"M {Fmt(centerX)},{Fmt(centerY)} L {Fmt(start.x)},{Fmt(start.y)} " +
                $"A {Fmt(r)},{Fmt(r)} 0 {largeArc},1 {Fmt(end.x)},{Fmt(end.y)} Z\" " +
                $"fill=\"{ToHex(segments[i].color)}\" />");

            // Each sector starts where the previous one ended, so segment order sets the order
            // around the circle.
            startAngleFromTopInDeg += sweep;
        }

        return
            $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{Fmt(Size)}\" height=\"{Fmt(Size)}\" viewBox=\"0 0 {Fmt(Size)} {Fmt(Size)}\">\r\n" +
            $"            {sb}\r\n" +
            "        </svg>";
    }

    /// <summary>
    /// Returns label center positions for the full pie chart, aligned per segment index.
    /// Segments smaller than <see cref="MinimumSegmentDisplayDegrees"/> return null.
    /// </summary>
    public static List<(float x, float y)?> GetFullPieChartLabelPositions(
        IReadOnlyList<(float percentage, Color color)> segments, float radiusRatio = 0.6f)
    {
        float r = Radius * radiusRatio;
        float[] drawnDegrees = ComputeDrawnDegrees(segments);

        // Same sweep sequence as GenerateFullPieChart so index i here labels segment i there,
        // including a null for narrow ones.
        var result = new List<(float x, float y)?>(segments.Count);
        float startAngleFromTopInDeg = 0f;

        foreach (float sweep in drawnDegrees)
        {
            // The label goes at the sector's middle angle; 25% starting at 0 puts it at 45 degrees
            // from the top.
            result.Add(sweep >= MinimumSegmentDisplayDegrees
                ? PointAtFromTop(startAngleFromTopInDeg + sweep / 2f, r)
                : null);
            startAngleFromTopInDeg += sweep;
        }

        return result;
    }

    /// <summary>
    /// Computes per-segment sweep angles (percentage mapped to 0–360°) for the drawn pie chart.
    /// </summary>
    private static float[] ComputeDrawnDegrees(IReadOnlyList<(float percentage, Color color)> segments)
    {
        var degrees = new float[segments.Count];
        for (int i = 0; i < segments.Count; i++)
        {
            // Example: 12.5 percent maps to 45 degrees.
            degrees[i] = (segments[i].percentage / 100f) * 360f;
        }
        return degrees;
    }

    // Angle measured clockwise from the bottom (6 o'clock).
    private static (float x, float y) PointAt(float degreesFromZero, float radius)
    {
        float cx = Size / 2f;
        float cy = Size / 2f;
        // Adding 180 turns the top-based angle into a bottom-based one; positive angles move
        // clockwise on screen because SVG y grows downward.
        double radians = (degreesFromZero + 180f) * Math.PI / 180d;
        var x = cx + radius * (float)Math.Sin(radians);
        var y = cy - radius * (float)Math.Cos(radians);
        return (x, y);
    }

    // Angle measured clockwise from the top (12 o'clock).
    private static (float x, float y) PointAtFromTop(float degreesFromTop, float radius)
    {
        float cx = Size / 2f;
        float cy = Size / 2f;
        double radians = degreesFromTop * Math.PI / 180d;
        // At 0 degrees this gives (cx, cy - radius), the top; at 90 degrees it gives (cx + radius,
        // cy), the right side.
        var x = cx + radius * (float)Math.Sin(radians);
        var y = cy - radius * (float)Math.Cos(radians);
        return (x, y);
    }

    /// <summary>
    /// Invariant culture keeps the decimal point a dot, since a comma decimal separator would break
    /// the SVG syntax; up to two decimals are kept.
    /// </summary>
    private static string Fmt(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    /// <summary>
    /// Only the RGB channels are written; alpha is not included.
    /// </summary>
    private static string ToHex(Color color) =>
        $"#{color.Red:X2}{color.Green:X2}{color.Blue:X2}";
}
