/*
 * Builds QuestPDF report sections for a Unity app: bordered boxes with captions, key/value lists,
 * an assessments table, graph images, reaching results and legend, range-of-motion pie charts and
 * a stability quadrant chart. Most public compose methods pass their inner layout as a delegate to
 * ComposeSectionBorderWithLabels, which draws the border and overlays a header at top-left and a
 * footer at bottom-right. Pie charts are SVG text from SvgPieChartMaker, with label boxes placed
 * on extra layers at the positions it returns. Display strings are looked up by key in a
 * localization string table. ProcessTherapySessionData turns pipe-separated web result rows into
 * summary strings through StringFormatter.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Control;
using Color = QuestPDF.Infrastructure.Color;

/// <summary>
/// Holds no mutable state: every field is a static readonly layout or colour setting, so these
/// methods can be called in any order from any report composer.
/// </summary>
public static class ReportGeneratorHelper
{
    #region Constants

    // Section & text styles
    static readonly Color SectionBorderColor = Colors.Grey.Medium;
    /// <summary>
    /// Border thickness shared by every bordered section drawn in ComposeSectionBorderWithLabels.
    /// </summary>
    static readonly float SectionBorderSize = 0.5f;

    static readonly Color SectionTitleColor = Colors.Grey.Darken2;
    static readonly float SectionTitleFontSize = 9f;

    static readonly float LabelFontSize = 9f;
    static readonly float ValueFontSize = 9f;

    static readonly float SectionPadding = 15f;              // Inner padding for all sections
    static readonly float IntraSectionSpacing = 5f;          // Space between items inside a section

    /// <summary>
    /// Fixed height for the completed-assessments box, so the box has the same size whether it
    /// lists one assessment or many.
    /// </summary>
    static readonly float CompletedAssessmentsBoxHeight = 90f;

    // --- Border label (header/footer text over border) ---
    static readonly float BorderLabelBackgroundPadding = 5f;
    static readonly float BorderLabelFontSize = 8f;
    /// <summary>
    /// Worked value: 8 / 2 + 1 = 5, so the header label moves up 5 units and its text straddles the
    /// top border line.
    /// </summary>
    static readonly float BorderLabelTranslateYDown = -(BorderLabelFontSize / 2 + 1f); // Sits on top of the header line
    /// <summary>
    /// Same 5-unit shift, but downward, so the footer text straddles the bottom border line.
    /// </summary>
    static readonly float BorderLabelTranslateYUp = (BorderLabelFontSize / 2 + 1f); // Sits on top of the footer line
    /// <summary>
    /// Header labels sit 10 units in from the left edge; the matching negative value below moves
    /// footer labels 10 units in from the right edge.
    /// </summary>
    static readonly float BorderLabelTranslateXRight = 10f;
    static readonly float BorderLabelTranslateXLeft = -10f;
    static readonly Color BorderLabelFontColor = Colors.Grey.Darken2;
    /// <summary>
    /// The white fill behind a border label hides the part of the border line running under its
    /// text.
    /// </summary>
    static readonly Color BorderLabelBackgroundColor = Colors.White;

    // --- Reaching measurement ---
    static readonly float ReachingModeRowSpacing = 25f;       // Between modes
    static readonly float ReachingModeTitleSpacing = 10f;     // Below mode title

    static readonly float LegendRowSpacing= 15f;
    /// <summary>
    /// Legend entries per row; for example 10 metrics give rows of 4, 4 and 2 in AddReachingLegend.
    /// </summary>
    static readonly int LegendItemsPerRow = 4;

    // --- Pie chart labels ---
    static readonly float PieChartLabelRadiusRatio = 0.6f;
    /// <summary>
    /// Each pie label is drawn in a square of this size, centred on its computed point by
    /// AddPieChartLabel.
    /// </summary>
    static readonly float PieChartLabelBoxSize = 40f;
    static readonly float PieChartLabelFontSize = 11f;
    static readonly Color PieChartLabelColor = Colors.White;

    // --- ROM measurement ---
    static readonly float ROMLegendRowSpacing = 4f;
    static readonly float ROMLegendSwatchTextSpacing = 6f;    // Space between color box and label text
    /// <summary>
    /// Gap between a pie chart and its legend; the stability section also uses it as top padding
    /// above its chart.
    /// </summary>
    static readonly float ROMPieChartLegendSpacing = 10f;

    /// <summary>
    /// Colours used by ComposeROMPieChartMeasurement; inside AddROMPieChartLegend, parameters with
    /// the same names take precedence over these fields.
    /// </summary>
    static readonly Color flexionColor = Color.FromHex("#006687");
    static readonly Color extensionColor = Color.FromHex("#4CC0F1");
    #endregion

    /// <summary>
    /// Quadrant colours, in the order top-left, top-right, bottom-left, bottom-right, matching the
    /// order of rawQuadrants in ComposeStabilityMeasurement.
    /// </summary>
    static readonly Color StabilityTopLeftColor = Color.FromHex("#006687");
    static readonly Color StabilityTopRightColor = Color.FromHex("#4CC0F1");
    static readonly Color StabilityBottomLeftColor = Color.FromHex("#7D4898");
    static readonly Color StabilityBottomRightColor = Color.FromHex("#D79DF4");

#region Localization

/// <summary>
/// Looks the table up again on each access, so every GetEntry call in this class goes through a
/// fresh GetTable lookup.
/// </summary>
static UnityEngine.Localization.Tables.StringTable _stringTable =>
    UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetTable(
        "GalterioLanguagesTable"
    );
#endregion

    #region General Helpers

    /// <summary>
    /// Returns the file bytes, or null when the file is missing or reading throws; both cases are
    /// logged rather than thrown, so callers must handle null.
    /// </summary>
    public static byte[] LoadLogo(string path, string logoName)
    {
        byte[] logo = null;
        try
        {
            if (File.Exists(path))
            {
                logo = File.ReadAllBytes(path);
            }
            else
            {
                Debug.LogWarning($"{logoName} logo not found: {path}");
            }
        }
        catch (Exception ex)
        {
            Debug.LogError($"Error loading {logoName} logo: {ex.Message}");
        }
        return logo;
    }

    /// <summary>
    /// Each row is split on '|' and its second field is read as a date; the last remaining row
    /// supplies the latest date. Empty input yields "0 h 0 min" and two "N/A" values.
    /// </summary>
    public static (string totalPlayTime, string latestPlayDate, string mostPlayedScenario) ProcessTherapySessionData(string[] webResult)
    {
        // Null, zero-length, or a single blank entry all return the defaults before any string
        // table lookup is made.
        if (webResult == null || webResult.Length == 0 || (webResult.Length == 1 && string.IsNullOrEmpty(webResult[0]))) return ("0 h 0 min", "N/A", "N/A");

        // Remove any trailing empty string entries in place
        if (webResult.Length > 0 && string.IsNullOrEmpty(webResult[webResult.Length - 1]))
        {
            // Resizing the ref parameter replaces only this method's reference, so the caller's
            // array is unchanged. Only one trailing blank is removed; with ["r1", "", ""] the
            // result is ["r1", ""], and the latest date then stays "N/A".
            Array.Resize(ref webResult, webResult.Length - 1);
            // After removing, if the array is now empty, return early
            if (webResult.Length == 0) return ("0 h 0 min", "N/A", "N/A");
        }

        string latestDate = "N/A";
        // A last row without a '|' has no second field and also gives "N/A".
        if (webResult.Length > 0 && !string.IsNullOrEmpty(webResult[webResult.Length - 1]))
        {
            var parts = webResult[webResult.Length - 1].Split('|');
            latestDate = parts.Length > 1 ? StringFormatter.DateParser(parts[1]) : "N/A";
        }

        // Zero is treated as no scenario and shows the localized unknown label; any other value is
        // cast to TherapyScenarios and its enum name forms a key such as "Scenario_" plus that
        // name.
        int mostPlayed = StringFormatter.MostPlayedScenario(webResult);
        string mostPlayedLabel = mostPlayed != 0 ? _stringTable.GetEntry("Scenario_" + ((TherapyScenarios)mostPlayed).ToString()).GetLocalizedString() : _stringTable.GetEntry("Scenario_Unknown").GetLocalizedString();

        // Total play time is computed over the trimmed array, so a removed trailing blank never
        // reaches TotalPlayTime.
        return (StringFormatter.TotalPlayTime(webResult), latestDate, mostPlayedLabel);
    }
    #endregion

    #region Compose Functions

    /// <summary>
    /// Each pair becomes one row in which the key takes one third of the width and the value two
    /// thirds (relative weights 1 and 2). A null value prints "-". A null or empty list still draws
    /// the padded bordered box, with no rows inside.
    /// </summary>
    public static void ComposeSectionWithKeyValuePairs(IContainer container, string title, List<KeyValuePair<string, string>> items, string footer = null, bool alignValueRight = false)
    {
        ComposeSectionBorderWithLabels(container, content =>
        {
            content.Padding(SectionPadding).Column(innerCol =>
            {
                innerCol.Spacing(IntraSectionSpacing);
                if (items != null && items.Count > 0)
                {
                    foreach (var item in items)
                    {
                        innerCol.Item().Row(row =>
                        {
                            row.RelativeItem().Text(item.Key).FontSize(LabelFontSize).SemiBold();
                            // Right alignment applies only to the value cell; keys stay
                            // left-aligned either way.
                            if (alignValueRight)
                                row.RelativeItem(2).AlignRight().Text(item.Value ?? "-").FontSize(ValueFontSize);
                            else
                                row.RelativeItem(2).Text(item.Value ?? "-").FontSize(ValueFontSize);
                        });
                    }
                }
            });
        }, title, footer);
    }

    /// <summary>
    /// Assessments fill three equal columns from left to right and wrap, so 5 assessments give a
    /// row of 3 and a row of 2.
    /// </summary>
    public static void AddCompletedAssessmentsElement(IContainer container, string title, List<string> assessments)
    {
        ComposeSectionBorderWithLabels(container, content =>
        {
            content.Height(CompletedAssessmentsBoxHeight).Padding(SectionPadding).Table(table =>
            {
                table.ColumnsDefinition(columns =>
                {
                    columns.RelativeColumn();
                    columns.RelativeColumn();
                    columns.RelativeColumn();
                });

                // A null or empty list shows a single localized "not completed" cell in the first
                // column.
                if (assessments != null && assessments.Count > 0)
                {
                    foreach (var assessment in assessments)
                    {
                        table.Cell()
                            .PaddingVertical(2)
                            .Text(assessment)
                            .FontSize(LabelFontSize);
                    }
                }
                else
                {
                    table.Cell()
                        .PaddingVertical(2)
                        .Text(_stringTable.GetEntry("Assessments_Not_Completed").GetLocalizedString())
                        .FontSize(LabelFontSize);
                }

            });
        }, title);
    }

    /// <summary>
    /// The height is set on the outer container before the border is drawn, so fixedHeight covers
    /// the border and the caller's padding as well as the image. The image is scaled with FitArea;
    /// null or empty bytes show an italic localized placeholder instead.
    /// </summary>
    public static void ComposeGraphSection(IContainer container, string title, byte[] graphImageBytes, float fixedHeight, float padding, string footer = null)
    {
        ComposeSectionBorderWithLabels(container.Height(fixedHeight), content =>
        {
            content.Padding(padding).Column(column =>
            {
                if (graphImageBytes != null && graphImageBytes.Length > 0)
                {
                    column.Item().AlignCenter().AlignMiddle().Image(graphImageBytes).FitArea();
                }
                else
                {
                    column.Item().AlignCenter().AlignMiddle().Text(_stringTable.GetEntry("Report_Graph_Not_Available").GetLocalizedString()).Italic();
                }
            });
        }, title, footer);
    }

    /// <summary>
    /// The measurement date is passed as the footer, so it appears at the bottom-right of the
    /// border. Modes are stacked with 25 units between them.
    /// </summary>
    public static void ComposeReachingMeasurement(IContainer container, string title, List<ReachingModeResult> modes, string measurementDate)
    {
        ComposeSectionBorderWithLabels(container, content =>
        {
            content.Padding(SectionPadding).Column(column =>
            {
                column.Spacing(ReachingModeRowSpacing);

                if (modes != null && modes.Count > 0)
                {
                    foreach (var mode in modes)
                    {
                        column.Item().Element(modeContainer => ComposeReachingModeRow(modeContainer, mode));
                    }
                }
                else
                {
                    // Uses the same localized placeholder text as a missing graph image.
                    column.Item().AlignCenter().AlignMiddle().Text(_stringTable.GetEntry("Report_Graph_Not_Available").GetLocalizedString()).Italic();
                }
            });
        }, title, measurementDate);
    }

    /// <summary>
    /// Lays out one mode as a title, a fixed spacer, then one row per result with the key on the
    /// left and the value on the right. ScaleToFit shrinks the results block instead of letting it
    /// grow past the available space. Null Results leaves only the title.
    /// </summary>
    static void ComposeReachingModeRow(IContainer container, ReachingModeResult mode)
    {
        container.Column(modeColumn =>
        {
            // Mode title
            modeColumn.Item()
                .Text(mode.ModeName)
                .FontSize(SectionTitleFontSize)
                .SemiBold()
                .FontColor(SectionTitleColor);
            // An explicit fixed-height item is used here because the column has no Spacing set.
            modeColumn.Item().Height(ReachingModeTitleSpacing);

            modeColumn.Item().Row(row =>
            {

                row.RelativeItem().ScaleToFit().Column(resultsColumn =>
                {
                    resultsColumn.Spacing(2);
                    if (mode.Results != null)
                    {
                        foreach (var result in mode.Results)
                        {
                            resultsColumn.Item().Row(resultRow =>
                            {
                                resultRow.RelativeItem().AlignLeft().Text(result.Key + ":").FontSize(LabelFontSize).FontColor(SectionTitleColor);
                                resultRow.RelativeItem().AlignRight().Text(result.Value ?? "-").FontSize(ValueFontSize).SemiBold();
                            });
                        }
                    }
                });
            });
        });
    }

    /// <summary>
    /// Both entries of each metric pair are localization keys, which AddReachingLegendRow resolves.
    /// The local function is passed as the content delegate of the bordered section, with the
    /// localized legend title as its header.
    /// </summary>
    public static void AddReachingLegend(IContainer container)
    {
        void LegendContent(IContainer content)
        {
            var metrics = Main.AssessmentReportBuilder.ReachingMetricAbbreviations;
            content.Padding(SectionPadding).Column(column =>
            {
                column.Spacing(IntraSectionSpacing);
                for (int itemidx = 0; itemidx < metrics.Length; itemidx += LegendItemsPerRow)
                {
                    // Copies the loop bounds into per-iteration locals so the row lambda never
                    // sees a later value of itemidx.
                    int start = itemidx;
                    // Worked example: 6 metrics give the ranges (0, 4) and (4, 6), so the last row
                    // holds two entries.
                    int end = Math.Min(start + LegendItemsPerRow, metrics.Length);

                    column.Item().Row(row =>
                    {
                        AddReachingLegendRow(row, metrics, start, end);
                    });
                }
            });
        }
        ComposeSectionBorderWithLabels(container, LegendContent, _stringTable.GetEntry("Report_Legend").GetLocalizedString());
    }

    /// <summary>
    /// Entries are auto-sized to their text. An empty RelativeItem between every pair of entries
    /// shares out the leftover width, so the first entry sits at the left edge and the last at the
    /// right. No filler follows the last entry.
    /// </summary>
    private static void AddReachingLegendRow(RowDescriptor row, (string shortHand, string longName)[] metrics, int start, int end)
    {
        row.Spacing(LegendRowSpacing);
        for (int i = start; i < end; i++)
        {
            var metric = metrics[i];
            var abbreviation = _stringTable.GetEntry(metric.shortHand).GetLocalizedString();
            var fullName = _stringTable.GetEntry(metric.longName).GetLocalizedString();
            row.AutoItem().Text($"{abbreviation} - {fullName}").FontSize(LabelFontSize);
            if(i < (end - 1))
                row.RelativeItem();
            
        }
    }

    /// <summary>
    /// Draws a 180 by 180 chart: the SVG fills the primary layer and the degree labels sit on extra
    /// layers above it. Labels use whole degrees, so 87.6 prints as "88°".
    /// </summary>
    public static void ComposeROMPieChart(
        IContainer container,
        float counterClockwiseDegrees,
        Color counterClockwiseColor,
        float clockwiseDegrees,
        Color clockwiseColor,
        bool includeClockwiseSegment = true)
    {
        // With the clockwise segment excluded, zero degrees is passed to both the SVG and the
        // label-position calls, so no clockwise arc is drawn.
        float effectiveClockwiseDegrees = includeClockwiseSegment ? clockwiseDegrees : 0f;
        var svg = SvgPieChartMaker.GenerateTwoArcPieChart(counterClockwiseDegrees, counterClockwiseColor, effectiveClockwiseDegrees, clockwiseColor);

        // Positions are nullable; a null position means that label is skipped.
        var (textPoint1, textPoint2) = SvgPieChartMaker.GetLabelPositions(counterClockwiseDegrees, effectiveClockwiseDegrees, PieChartLabelRadiusRatio);

        container.Width(180).Height(180).Layers(layers =>
        {
            layers.PrimaryLayer().Svg(SvgImage.FromText(svg)).FitArea();

            if (textPoint1.HasValue)
            {
                AddPieChartLabel(layers, textPoint1.Value, $"{counterClockwiseDegrees:0}°");
            }

            // The extra flag check keeps the clockwise label hidden even if a position comes back
            // for the zeroed segment.
            if (includeClockwiseSegment && textPoint2.HasValue)
            {
                AddPieChartLabel(layers, textPoint2.Value, $"{clockwiseDegrees:0}°");
            }
        });
    }

    /// <summary>
    /// Treats position as a label centre measured from the layer's top-left corner and moves the
    /// box back by half its size; the point (120, 60) gives a box from (100, 40) to (140, 80).
    /// </summary>
    private static void AddPieChartLabel(LayersDescriptor layers, (float x, float y) position, string label)
    {
        layers.Layer().AlignLeft().AlignTop()
            .TranslateX(position.x - PieChartLabelBoxSize / 2).TranslateY(position.y - PieChartLabelBoxSize / 2)
            .Width(PieChartLabelBoxSize).Height(PieChartLabelBoxSize)
            .AlignCenter().AlignMiddle()
            .Text(label).FontSize(PieChartLabelFontSize).SemiBold().FontColor(PieChartLabelColor);
    }

    /// <summary>
    /// One swatch-and-text row per angle, in whole degrees; the extension row is omitted when
    /// includeExtension is false.
    /// </summary>
    public static void AddROMPieChartLegend(
        IContainer container,
         float flexionAngle,
         Color flexionColor,
         float extensionAngle,
         Color extensionColor,
         bool includeExtension = true)
    {
        container.Column(column =>
        {
            column.Spacing(ROMLegendRowSpacing);
            column.Item().Element(row => AddROMLegendRow(row, flexionColor, $"{_stringTable.GetEntry("ROM_Flexion").GetLocalizedString()} ({flexionAngle:0}°)"));
            if (includeExtension)
            {
                column.Item().Element(row => AddROMLegendRow(row, extensionColor, $"{_stringTable.GetEntry("ROM_Extension").GetLocalizedString()} ({extensionAngle:0}°)"));
            }
        });
    }

    /// <summary>
    /// The swatch is a square whose side equals LabelFontSize (9), followed by a 6-unit gap and the
    /// label. The stability legend reuses this row.
    /// </summary>
    static void AddROMLegendRow(IContainer container, Color swatchColor, string label)
    {
        container.Row(row =>
        {
            row.Spacing(ROMLegendSwatchTextSpacing);
            row.ConstantItem(LabelFontSize).AlignMiddle().Width(LabelFontSize).Height(LabelFontSize).Background(swatchColor);
            row.AutoItem().AlignMiddle().Text(label).FontSize(LabelFontSize);
        });
    }

    /// <summary>
    /// Always uses the class's flexion and extension colours; the chart and legend are centred in a
    /// box of the given fixed height, with the caller's padding.
    /// </summary>
    public static void ComposeROMPieChartMeasurement(
    IContainer container,
    string title,
    float flexionAngle,
    float extensionAngle,
    float fixedHeight,
    float padding,
    string footer = null,
    bool includeExtension = true)
    {
        ComposeSectionBorderWithLabels(container.Height(fixedHeight), content =>
        {
            content.Padding(padding).AlignCenter().AlignMiddle().Column(innerColumn =>
            {
                innerColumn.Spacing(ROMPieChartLegendSpacing);
                innerColumn.Item().AlignCenter().Element(pieContainer =>
                    ComposeROMPieChart(pieContainer, flexionAngle, flexionColor, extensionAngle, extensionColor, includeExtension));
                innerColumn.Item().AlignCenter().Element(legendContainer =>
                    AddROMPieChartLegend(legendContainer, flexionAngle, flexionColor, extensionAngle, extensionColor, includeExtension));
            });
        }, title, footer);
    }

    /// <summary>
    /// Reads measurementData by position: index 0 is time in zone (%), index 1 is mean radial error
    /// (degrees), and indexes 2 to 5 are the four quadrant percentages, so at least six values are
    /// needed. A null date shows "N/A" in the footer.
    /// </summary>
    public static void ComposeStabilityMeasurement(IContainer container, string title, Measurement stabilityMeasurement)
    {
        void StabilityContent(IContainer content)
        {
            float timeInZonePercentage = stabilityMeasurement.measurementData[0];
            float meanRadialErrorDegrees = stabilityMeasurement.measurementData[1];

            // Quadrant data: [0]=Top-Left, [1]=Top-Right, [2]=Bottom-Left, [3]=Bottom-Right
            var rawQuadrants = new List<(string label, float percentage, Color color)>
            {
                (_stringTable.GetEntry("Assessment_Stability_Top_Left").GetLocalizedString(), stabilityMeasurement.measurementData[2], StabilityTopLeftColor),
                (_stringTable.GetEntry("Assessment_Stability_Top_Right").GetLocalizedString(), stabilityMeasurement.measurementData[3], StabilityTopRightColor),
                (_stringTable.GetEntry("Assessment_Stability_Bottom_Left").GetLocalizedString(), stabilityMeasurement.measurementData[4], StabilityBottomLeftColor),
                (_stringTable.GetEntry("Assessment_Stability_Bottom_Right").GetLocalizedString(), stabilityMeasurement.measurementData[5], StabilityBottomRightColor)
            };

            // Round percentages ensuring they sum to 100
            int[] roundedPercentages = RoundPercentagesToSum(rawQuadrants, 100);

            // Use rounded percentages for displaying percentages, but keep original for pie chart segment angles
            var quadrants = new List<(string label, float percentage, Color color)>();
            // Builds the list with the rounded integers in place of the raw values; this list is
            // what both ComposeStabilityQuadrantChart and AddStabilityQuadrantLegend receive.
            for (int i = 0; i < rawQuadrants.Count; i++)
            {
                quadrants.Add((rawQuadrants[i].label, roundedPercentages[i], rawQuadrants[i].color));
            }

            content.Padding(SectionPadding).Column(column =>
            {
                column.Spacing(IntraSectionSpacing);

                // Time in Zone row
                column.Item().Row(row =>
                {
                    row.RelativeItem().Text(_stringTable.GetEntry("Assessment_Stability_Time_In_Zone").GetLocalizedString()).FontSize(LabelFontSize).SemiBold();
                    // Both numeric rows go through StringFormatter.formatFloat with the "F1"
                    // format before the unit is appended.
                    row.RelativeItem(2).AlignRight().Text($"{StringFormatter.formatFloat(timeInZonePercentage, "F1")}%").FontSize(ValueFontSize);
                });

                // Mean Radial Error row
                column.Item().Row(row =>
                {
                    row.RelativeItem().Text(_stringTable.GetEntry("Assessment_Stability_Mean_Radial_Error").GetLocalizedString()).FontSize(LabelFontSize).SemiBold();
                    row.RelativeItem(2).AlignRight().Text($"{StringFormatter.formatFloat(meanRadialErrorDegrees, "F1")}°").FontSize(ValueFontSize);
                });

                // Pie chart and legend
                column.Item().PaddingTop(ROMPieChartLegendSpacing).AlignCenter().Column(innerColumn =>
                {
                    innerColumn.Spacing(ROMPieChartLegendSpacing);
                    innerColumn.Item().AlignCenter().Element(pieContainer =>
                        ComposeStabilityQuadrantChart(pieContainer, quadrants));
                    innerColumn.Item().AlignCenter().Element(legendContainer =>
                        AddStabilityQuadrantLegend(legendContainer, quadrants));
                });
            });
        }

        // The measurement title goes in the header label and the date in the footer label of the
        // same bordered box.
        ComposeSectionBorderWithLabels(container, StabilityContent, title, stabilityMeasurement.date ?? "N/A");
    }

    /// <summary>
    /// Rounds a list of percentages to whole numbers while ensuring they sum to exactly 100.
    /// Uses the "largest remainder method" (Hare quota method) for fair rounding.
    /// </summary>
    static int[] RoundPercentagesToSum(List<(string label, float percentage, Color color)> quadrants, int total)
    {
        // Worked example: 33.4, 33.3, 33.3 and 0 floor to 33, 33, 33 and 0 (sum 99). One unit
        // remains, and it goes to the largest remainder (0.4), giving 34, 33, 33 and 0.
        int n = quadrants.Count;
        int[] result = new int[n];
        float[] remainders = new float[n];

        int floorSum = 0;
        for (int i = 0; i < n; i++)
        {
            // Ensure percentage is non-negative (handle -0 case)
            float clampedPercentage = Mathf.Max(0f, quadrants[i].percentage);
            // Negative inputs are clamped to zero first, so they floor to 0 with no remainder.
            result[i] = Mathf.FloorToInt(clampedPercentage);
            remainders[i] = clampedPercentage - result[i];
            floorSum += result[i];
        }

        // If the floors already sum to more than total, remaining is negative, the loop below
        // never runs and the result keeps its larger sum.
        int remaining = total - floorSum;

        // Create index array sorted by remainder descending
        int[] indices = new int[n];
        for (int i = 0; i < n; i++) indices[i] = i;
        // Sorts indexes by remainder, largest first; Array.Sort is not stable, so ties may come
        // out in any order.
        Array.Sort(indices, (a, b) => remainders[b].CompareTo(remainders[a]));

        // Distribute remaining units to indices with highest remainders
        for (int i = 0; i < remaining; i++)
        {
            // The modulo lets remaining exceed n; for example four zero inputs leave 100 units,
            // and each index receives 25.
            result[indices[i % n]]++;
        }

        return result;
    }

    /// <summary>
    /// Segments keep the list order, and labelPositions is read by the same index, so label i
    /// belongs to segment i. Each label prints its value as a whole-number percentage, and a null
    /// position is skipped.
    /// </summary>
    static void ComposeStabilityQuadrantChart(IContainer container, List<(string label, float percentage, Color color)> quadrants)
    {
        // Convert quadrants to segment format for SVG generator
        var segments = new List<(float percentage, Color color)>();
        foreach (var quadrant in quadrants)
        {
            segments.Add((quadrant.percentage, quadrant.color));
        }

        var svg = SvgPieChartMaker.GenerateFullPieChart(segments);

        // Get label positions using a separate method
        var labelPositions = SvgPieChartMaker.GetFullPieChartLabelPositions(segments, PieChartLabelRadiusRatio);

        container.Width(180).Height(180).Layers(layers =>
        {
            layers.PrimaryLayer().Svg(SvgImage.FromText(svg)).FitArea();

            // Add percentage labels using the calculated positions
            for (int i = 0; i < segments.Count; i++)
            {
                if (labelPositions[i].HasValue)
                {
                    AddPieChartLabel(layers, labelPositions[i].Value, $"{segments[i].percentage:0}%");
                }
            }
        });
    }

    /// <summary>
    /// Lays the legend out as a 2 by 2 grid in the fixed order top-left, top-right, bottom-left,
    /// bottom-right, so the list needs at least four entries; each entry takes half the row width.
    /// </summary>
    static void AddStabilityQuadrantLegend(IContainer container, List<(string label, float percentage, Color color)> quadrants)
    {
        container.Column(column =>
        {
            column.Spacing(ROMLegendRowSpacing);

            // First row: Top-Left and Top-Right
            column.Item().Row(row1 =>
            {
                row1.RelativeItem().Element(row => AddROMLegendRow(row, quadrants[0].color, $"{quadrants[0].label} ({quadrants[0].percentage:0}%)"));
                row1.RelativeItem().Element(row => AddROMLegendRow(row, quadrants[1].color, $"{quadrants[1].label} ({quadrants[1].percentage:0}%)"));
            });

            // Second row: Bottom-Left and Bottom-Right
            column.Item().Row(row2 =>
            {
                row2.RelativeItem().Element(row => AddROMLegendRow(row, quadrants[2].color, $"{quadrants[2].label} ({quadrants[2].percentage:0}%)"));
                row2.RelativeItem().Element(row => AddROMLegendRow(row, quadrants[3].color, $"{quadrants[3].label} ({quadrants[3].percentage:0}%)"));
            });
        });
    }

    #endregion

    #region Section Renderers

    /// <summary>
    /// Same bordered box with no header or footer label.
    /// </summary>
    public static void ComposeSectionBorder(IContainer container, Action<IContainer> content)
    {
        ComposeSectionBorderWithLabels(container, content, null, null);
    }

    /// <summary>
    /// The primary layer holds the bordered content and sets the box size; label layers are drawn
    /// above it. The header is anchored top-left and moved 10 units right and 5 up, and the footer
    /// is anchored bottom-right and moved 10 left and 5 down, so each label sits across the border
    /// line. A null or empty header or footer is skipped.
    /// </summary>
    public static void ComposeSectionBorderWithLabels(IContainer container, Action<IContainer> content, string header = null, string footer = null)
    {
        container.Layers(layers =>
        {
            layers.PrimaryLayer()
                .Border(SectionBorderSize)
                .BorderColor(SectionBorderColor)
                .Element(content);

            if (!string.IsNullOrEmpty(header))
            {
                layers.Layer()
                    .AlignLeft().AlignTop()
                    .TranslateX(BorderLabelTranslateXRight).TranslateY(BorderLabelTranslateYDown)
                    .Background(BorderLabelBackgroundColor)
                    .PaddingHorizontal(BorderLabelBackgroundPadding)
                    .Text(header)
                    .FontSize(BorderLabelFontSize)
                    .FontColor(BorderLabelFontColor);
            }

            if (!string.IsNullOrEmpty(footer))
            {
                layers.Layer()
                    .AlignRight().AlignBottom()
                    .TranslateX(BorderLabelTranslateXLeft).TranslateY(BorderLabelTranslateYUp)
                    .Background(BorderLabelBackgroundColor)
                    .PaddingHorizontal(BorderLabelBackgroundPadding)
                    .Text(footer)
                    .FontSize(BorderLabelFontSize)
                    .FontColor(BorderLabelFontColor);
            }
        });
    }


    #endregion
}
