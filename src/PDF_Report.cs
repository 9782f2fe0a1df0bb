/*
 * Builds a patient progress report as a QuestPDF document, taking all its text, numbers and images
 * from one PatientReportModel and labels from a Unity localization string table. Compose always
 * emits a summary page and then adds a therapies page, a reaching page, a tremor page and a shared
 * assessments page, each only when the model holds the matching data. Each page body is drawn by
 * its own Compose... method, and every page reuses ComposeFooter for logos and the page number. A
 * null model short-circuits to a single error page. The shared spacing, padding and graph-height
 * constants keep the sections visually aligned across pages.
 */
using System;
using System.Collections.Generic;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using UnityEngine;
using UnityEngine.Localization.Tables;
using UnityEngine.Localization.Settings;
using Control;


/// <summary>
/// Implements QuestPDF's IDocument, so the library calls GetMetadata, GetSettings and Compose when
/// the document is generated; the instance only reads from the model and never changes it.
/// </summary>
public class PDF_Report : IDocument
{
    /// <summary>
    /// Used in the shown code only as the colour of the footer page number.
    /// </summary>
    private static readonly QuestPDF.Infrastructure.Color SectionBorderColor = Colors.Grey.Medium;
    /// <summary>
    /// Gap between separate sections: column spacing on the therapy and tremor pages, spacing
    /// between side-by-side measurement boxes, and padding after each block on the summary page.
    /// </summary>
    private static readonly float InterSectionSpacing = 25f;
    /// <summary>
    /// Smaller column spacing used inside a single assessment section, between its heading and its
    /// measurement row.
    /// </summary>
    private static readonly float IntraSectionSpacing = 5f;
    private static readonly float SectionPadding = 10f;
    /// <summary>
    /// Height of most graph boxes. It is both applied to the container with Height() and passed to
    /// the helper, so the outer box and the helper's layout share one value.
    /// </summary>
    private static readonly float GraphBoxHeight = 300f;
    /// <summary>
    /// Shorter graph height for the overview heatmap, which shares the first page with the patient,
    /// training and completed-assessment sections.
    /// </summary>
    private static readonly float OverviewGraphBoxHeight = 180f;

    /// <summary>
    /// Every section reads from this model; only Compose checks it for null, so the other
    /// Compose... methods assume Compose has already returned early when it is null.
    /// </summary>
    private readonly PatientReportModel _model;
    /// <summary>
    /// Filled once in the constructor; every label lookup in this class goes through this table
    /// instance.
    /// </summary>
    private StringTable _stringTable;


    public PDF_Report(PatientReportModel model)
    {
        _model = model;
        // The table is fetched synchronously here, so it is in place before QuestPDF calls
        // Compose. Even the null-model error page reads its message from it.
        _stringTable = LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");
    }

    /// <summary>
    /// No custom metadata; the library defaults are used.
    /// </summary>
    public DocumentMetadata GetMetadata() => DocumentMetadata.Default;

    /// <summary>
    /// No custom settings; the library defaults are used.
    /// </summary>
    public DocumentSettings GetSettings() => DocumentSettings.Default;

    public void Compose(IDocumentContainer container)
    {
        // With no model there is nothing to report. A single page with the localized error message
        // is emitted instead, so the caller still gets a valid document.
        if (_model == null)
        {

            container
                .Page(page =>
                {
                    page.Margin(50);
                    // The error page has its own font size and a uniform 50-point margin, unlike
                    // the report pages below, which set margins per axis.
                    page.DefaultTextStyle(style => style.FontFamily("Roboto").FontSize(12));
                    page.Content().Text(_stringTable.GetEntry("Report_Error_Report_Model_Null").GetLocalizedString());
                });
            return;
        }
        
        // The summary page is always added when a model exists. Every later page repeats the same
        // font and margin setup so that all pages match.
        container.Page(page =>
        {
            page.DefaultTextStyle(style => style.FontFamily("Roboto"));
            page.MarginHorizontal(40);
            page.MarginVertical(25);
            
            page.Content().Element(ComposePage1Content);
            page.Footer().Element(ComposeFooter);
        });

        // Page 3: Therapies
        if (!String.IsNullOrEmpty(_model.MostPlayedGameName))
        {
            container.Page(page =>
            {
                page.DefaultTextStyle(style => style.FontFamily("Roboto"));
                page.MarginHorizontal(40);
                page.MarginVertical(25);

                page.Content().Element(ComposeTherapiesContent);
                page.Footer().Element(ComposeFooter);
            });
        }
        // Page 4: Reaching Assessment
        if (_model.ReachingDone)
        {
            container.Page(page =>
            {
                page.DefaultTextStyle(style => style.FontFamily("Roboto"));
                page.MarginHorizontal(40);
                page.MarginVertical(25);

                page.Content().Element(ComposeReachingContent);
                page.Footer().Element(ComposeFooter);
            });
        }

        // Page 6: Tremor
        if (_model.TremorDone)
        {
            container.Page(page =>
            {
                page.DefaultTextStyle(style => style.FontFamily("Roboto"));
                page.MarginHorizontal(40);
                page.MarginVertical(25);

                page.Content().Element(ComposeTremorContent);
                page.Footer().Element(ComposeFooter);
            });
        }

        #region Assessments PDFs

        // The eight assessment types share one page. If none of them has a first measurement, that
        // page is left out entirely. Only the first measurements decide this; a final measurement
        // on its own never triggers a section.
        bool hasAnyAssessmentData =
            _model.ROMElbowFirstMeasurement != null ||
            _model.ROMShoulderFirstMeasurement != null ||
            _model.RapidBaselineFirstMeasurement != null ||
            _model.PrecisionAndMotorControlFirstMeasurement != null ||
            _model.BimanualSynergyFirstMeasurement != null ||
            _model.FunctionalSpeedAndReactionFirstMeasurement != null ||
            _model.StabilityAssistedFirstMeasurement != null ||
            _model.StabilityUnassistedFirstMeasurement != null;

        if (hasAnyAssessmentData)
        {
            container.Page(page =>
            {
                page.DefaultTextStyle(style => style.FontFamily("Roboto"));
                page.MarginHorizontal(40);
                page.MarginVertical(25);

                // The sections are stacked in one column, so the page flows onto further pages as
                // needed. ShowEntire keeps each assessment block on a single page and moves it to
                // the next page rather than splitting it.
                page.Content().Column(column =>
                {
                    // Each section is added only when its first measurement exists. The order here
                    // (ROM, stability, then the four reaching-style assessments) differs from the
                    // order in which GetCompletedAssessments lists them on the summary page.
                    if (_model.ROMElbowFirstMeasurement != null)
                    {
                        column.Item()
                            .ShowEntire()
                            .Element(ComposeElbowROM);
                    }
                    
                    if (_model.ROMShoulderFirstMeasurement != null)
                    {
                        column.Item()
                            .ShowEntire()
                            .Element(ComposeShoulderROM);
                    }

                    // The two stability variants share ComposeStabilityContent and differ only in
                    // the heading key and the pair of measurements passed in.
                    if (_model.StabilityAssistedFirstMeasurement != null)
                    {
                        column.Item()
                            .ShowEntire()
                            .Element(c => ComposeStabilityContent(c,
                                _stringTable.GetEntry("Assessment_Stability_Assisted").GetLocalizedString(),
                                _model.StabilityAssistedFirstMeasurement, _model.StabilityAssistedFinalMeasurement));
                    }
                    if (_model.StabilityUnassistedFirstMeasurement != null)
                    {
                        column.Item()
                            .ShowEntire()
                            .Element(c => ComposeStabilityContent(c,
                                _stringTable.GetEntry("Assessment_Stability_Unassisted").GetLocalizedString(),
                                _model.StabilityUnassistedFirstMeasurement, _model.StabilityUnassistedFinalMeasurement));
                    }
                    // The four reaching-style assessments share one layout. The enum value passed
                    // in decides which labels and how many scores FormatSingleModeReachingResults
                    // expects.
                    if (_model.RapidBaselineFirstMeasurement != null)
                    {
                        column.Item()
                            .ShowEntire()
                            .Element(c => ComposeSingleModeReachingContent(c,
                                Assessments.Rapid_Baseline,
                                _stringTable.GetEntry("Assessment_Rapid_Baseline").GetLocalizedString(),
                                _model.RapidBaselineFirstMeasurement, _model.RapidBaselineFinalMeasurement));
                    }
                    if (_model.PrecisionAndMotorControlFirstMeasurement != null)
                    {
                        column.Item()
                            .ShowEntire()
                            .Element(c => ComposeSingleModeReachingContent(c,
                                Assessments.Precision_And_Motor_Control,
                                _stringTable.GetEntry("Assessment_Precision_And_Motor_Control").GetLocalizedString(),
                                _model.PrecisionAndMotorControlFirstMeasurement, _model.PrecisionAndMotorControlFinalMeasurement));
                    }
                    if (_model.BimanualSynergyFirstMeasurement != null)
                    {
                        column.Item()
                            .ShowEntire()
                            .Element(c => ComposeSingleModeReachingContent(c,
                                Assessments.Bimanual_Synergy,
                                _stringTable.GetEntry("Assessment_Bimanual_Synergy").GetLocalizedString(),
                                _model.BimanualSynergyFirstMeasurement, _model.BimanualSynergyFinalMeasurement));
                    }
                    if (_model.FunctionalSpeedAndReactionFirstMeasurement != null)
                    {
                        column.Item()
                            .ShowEntire()
                            .Element(c => ComposeSingleModeReachingContent(c,
                                Assessments.Functional_Speed_And_Reaction,
                                _stringTable.GetEntry("Assessment_Functional_Speed_And_Reaction").GetLocalizedString(),
                                _model.FunctionalSpeedAndReactionFirstMeasurement, _model.FunctionalSpeedAndReactionFinalMeasurement));
                    }
                });

                // The footer is attached to the assessments page as well, so it repeats on every
                // page that this column overflows onto.
                page.Footer().Element(ComposeFooter);
            });
        }

        #endregion
    }


    /// <summary>
    /// Builds the localized names listed on the summary page. It uses the same presence tests as
    /// Compose (a non-null first measurement, or the Reaching and Tremor Done flags), so every name
    /// listed matches a section that appears later. An empty list is returned when nothing is done.
    /// </summary>
    private List<string> GetCompletedAssessments()
    {
        List<string> completedAssessments = new List<string>();
        
        if (_model.ROMElbowFirstMeasurement != null)
            completedAssessments.Add(_stringTable.GetEntry("Assessment_ROM_Elbow_Flexion_Extension").GetLocalizedString());

        if (_model.ROMShoulderFirstMeasurement != null)
            completedAssessments.Add(_stringTable.GetEntry("Assessment_ROM_Shoulder_Flexion_Extension").GetLocalizedString());
        
        if (_model.ReachingDone)
            completedAssessments.Add(_stringTable.GetEntry("Assessment_Reaching").GetLocalizedString());
        
        if (_model.TremorDone)
            completedAssessments.Add(_stringTable.GetEntry("Assessment_Tremor").GetLocalizedString());
        
        if (_model.RapidBaselineFirstMeasurement != null)
            completedAssessments.Add(_stringTable.GetEntry("Assessment_Rapid_Baseline").GetLocalizedString());

        if (_model.PrecisionAndMotorControlFirstMeasurement != null)
            completedAssessments.Add(_stringTable.GetEntry("Assessment_Precision_And_Motor_Control").GetLocalizedString());

        if (_model.BimanualSynergyFirstMeasurement != null)
            completedAssessments.Add(_stringTable.GetEntry("Assessment_Bimanual_Synergy").GetLocalizedString());

        if (_model.FunctionalSpeedAndReactionFirstMeasurement != null)
            completedAssessments.Add(_stringTable.GetEntry("Assessment_Functional_Speed_And_Reaction").GetLocalizedString());

        if (_model.StabilityAssistedFirstMeasurement != null)
            completedAssessments.Add(_stringTable.GetEntry("Assessment_Stability_Assisted").GetLocalizedString());

        if (_model.StabilityUnassistedFirstMeasurement != null)
            completedAssessments.Add(_stringTable.GetEntry("Assessment_Stability_Unassisted").GetLocalizedString());
        
        return completedAssessments;
    }

    private void ComposePage1Content(IContainer container)
    {
        // The summary page is one column laid out top to bottom: title row, patient details,
        // optional training info, completed assessments, then the overview graph filling whatever
        // height is left.
        container.Column(column =>
        {
            // Top Title
            column.Item().MinHeight(150);
            // The title and the institution name share the row equally. The 20-point constant item
            // between them keeps long texts from touching, and the fallback strings are used when
            // the model leaves these values null.
            column.Item().Row(row =>
            {
                row.RelativeItem().Text(_model.MainTitle ?? "Galterio Report")
                    .FontSize(24).Bold();
                row.ConstantItem(20);
                row.RelativeItem().AlignRight().Column(institutionCol =>
                {
                    institutionCol.Spacing(2);
                    institutionCol.Item().Text(_model.InstitutionName ?? "Institution Name").FontSize(10).AlignRight();
                    
                });
            });

            // An empty item with vertical padding acts as a spacer between the title row and the
            // patient details.
            column.Item().PaddingVertical(InterSectionSpacing);

            // Patient details
            ReportGeneratorHelper.ComposeSectionWithKeyValuePairs(
                container: column.Item(),
                title: _model.PatientInfoTitle,
                items: new List<KeyValuePair<string, string>>
                {
                    new(_model.NameLabel, _model.PatientName),
                    new(_model.BirthDateLabel, _model.BirthDate),
                    new(_model.InjuryTypeLabel, _model.InjuryType),
                    new(_model.AffectedArmLabel, _model.AffectedArm)
                }
            );
            // An empty padded item after each section produces the gap, because these sections are
            // added directly and not through column spacing.
            column.Item().PaddingBottom(InterSectionSpacing);

            // Training info, if present
            if (_model.TrainingAndReportInfo != null && _model.TrainingAndReportInfo.Count > 0)
            {
                ReportGeneratorHelper.ComposeSectionWithKeyValuePairs(
                    column.Item(),
                    _model.TrainingInfoTitle, 
                    _model.TrainingAndReportInfo);
                column.Item().PaddingBottom(InterSectionSpacing);
            }
            
            // Completed Assessments
            ReportGeneratorHelper.AddCompletedAssessmentsElement(
                column.Item(),
                _stringTable.GetEntry("Assessments_Completed").GetLocalizedString(),
                GetCompletedAssessments()
            );
            column.Item().PaddingBottom(InterSectionSpacing);
            
            // Overview heatmap
            column.Item()
                .ExtendVertical()
                .Element(graphContainer =>
                ReportGeneratorHelper.ComposeGraphSection(graphContainer, _model.OverviewTitle, _model.OverviewImageBytes, 
                    OverviewGraphBoxHeight, 
                    SectionPadding)
                );
        });
    }
    
    /// <summary>
    /// The therapies page holds a heading and two equal-height graph sections. The column spacing
    /// separates the graphs, and the heading gets an extra 25-point bottom padding on top of that.
    /// </summary>
    private void ComposeTherapiesContent(IContainer container)
    {
        container.PaddingVertical(10).Column(column =>
        {
            column.Spacing(InterSectionSpacing);
            column.Item().PaddingBottom(25).Text(_stringTable.GetEntry("Report_Section_Therapies").GetLocalizedString())
                .FontSize(16).Bold().AlignLeft();
            

            column.Item().Element(ComposeGamesOverviewContent);
            column.Item().Element(ComposeProgressionScoreContent);
        });
    }

    /// <summary>
    /// Fixes the container to GraphBoxHeight so that both therapy graphs occupy identical boxes,
    /// whatever size the image has.
    /// </summary>
    private void ComposeGamesOverviewContent(IContainer container)
    {
        container.Height(GraphBoxHeight).Element(graphContainer =>
            ReportGeneratorHelper.ComposeGraphSection(graphContainer,
            _stringTable.GetEntry("Report_Section_Therapies_Overview").GetLocalizedString(),
            _model.TherapiesOverviewGraphImageBytes, 
            GraphBoxHeight, 
            SectionPadding)
        );
    }
    
    private void ComposeProgressionScoreContent(IContainer container)
    {
        // The title joins the localized prefix and the game name with one space. For example, a
        // prefix "Progression score for" and a game "Balloons" give "Progression score for
        // Balloons". This is why Compose requires the name before adding this page.
        container.Height(GraphBoxHeight).Element(graphContainer =>
            ReportGeneratorHelper.ComposeGraphSection(
            graphContainer, 
            $"{_stringTable.GetEntry("Report_Progression_Score_For").GetLocalizedString()} {_model.MostPlayedGameName}",
            _model.ProgressionScoreGraphImageBytes,
            GraphBoxHeight, 
            SectionPadding
        ));
    }

    // Reaching content method
    private void ComposeReachingContent(IContainer container)
    {
        // The two measurements sit side by side in equal relative columns, with the legend
        // underneath shared by both.
        container.PaddingVertical(10).Column(pageColumn =>
        {
            pageColumn.Spacing(IntraSectionSpacing);
            pageColumn.Item().PaddingBottom(25).Text(_model.ReachingAssessmentTitle ?? "Reaching assessment").FontSize(16).Bold().AlignLeft();

            pageColumn.Item().Row(row =>
            {
                row.Spacing(InterSectionSpacing);

                // The mode data is passed straight to the helper; only the date is given a
                // fallback here, "N/A" when it is null.
                row.RelativeItem().Element(measurementContainer =>
                    ReportGeneratorHelper.ComposeReachingMeasurement(
                        measurementContainer,
                        _stringTable.GetEntry("Report_First_Measurement").GetLocalizedString(),
                        _model.ReachingFirstMeasurementModes,
                        _model.ReachingFirstMeasurementDate ?? "N/A")
                );

                row.RelativeItem().Element(measurementContainer =>
                    ReportGeneratorHelper.ComposeReachingMeasurement(
                        measurementContainer,
                        _stringTable.GetEntry("Report_Final_Measurement").GetLocalizedString(),
                        _model.ReachingFinalMeasurementModes,
                        _model.ReachingFinalMeasurementDate ?? "N/A")
                );
            });

            // The extra top padding adds to the column's small intra-section spacing, so the
            // legend stands clearly apart from the measurement row.
            pageColumn.Item()
                .PaddingTop(InterSectionSpacing)
                .Element(ReportGeneratorHelper.AddReachingLegend);
        });
    }


    // Tremor Content
    private void ComposeTremorContent(IContainer container)
    {
        // Unlike reaching and ROM, tremor stacks the first and final measurement graphs
        // vertically, each in its own fixed-height box, with a date passed for each.
        container.PaddingVertical(10).Column(column =>
        {
            column.Spacing(InterSectionSpacing);
            column.Item().PaddingBottom(25).Text(_model.TremorAssessmentTitle ?? "Tremor assessment").FontSize(16).Bold().AlignLeft();

            column.Item().Height(GraphBoxHeight).Element(graphContainer =>
                ReportGeneratorHelper.ComposeGraphSection(graphContainer, 
                _stringTable.GetEntry("Report_First_Measurement").GetLocalizedString(),
                _model.TremorFirstMeasurementImage, 
                GraphBoxHeight, SectionPadding, _model.TremorFirstMeasurementDate ?? "N/A")
            );
            column.Item().Height(GraphBoxHeight).Element(graphContainer =>
                ReportGeneratorHelper.ComposeGraphSection(graphContainer, 
                _stringTable.GetEntry("Report_Final_Measurement").GetLocalizedString(),
                _model.TremorFinalMeasurementImage, 
                GraphBoxHeight, 
                SectionPadding, _model.TremorFinalMeasurementDate ?? "N/A")
            );
        });
    }
    
    /// <summary>
    /// Elbow ROM shows the first and final measurements as pie charts side by side. Only the first
    /// score of each measurement is used, the second angle is fixed at 0, and includeExtension is
    /// false.
    /// </summary>
    private void ComposeElbowROM(IContainer container)
    {
        container.PaddingVertical(10).Column(column =>
        {
            column.Spacing(IntraSectionSpacing);
            column.Item().PaddingBottom(25).Text(_stringTable.GetEntry("Assessment_ROM_Elbow_Flexion_Extension").GetLocalizedString()).FontSize(16).Bold().AlignLeft();

            column.Item().Row(row =>
            {
                row.Spacing(InterSectionSpacing);

                row.RelativeItem().Element(boxContainer =>
                    ReportGeneratorHelper.ComposeROMPieChartMeasurement(boxContainer,
                        _stringTable.GetEntry("Report_First_Measurement").GetLocalizedString(),
                        _model.ROMElbowFirstMeasurement?.measurementData[0] ?? 0f, 0f,
                        GraphBoxHeight, SectionPadding, _model.ROMElbowFirstMeasurement?.date ?? "N/A", includeExtension: false)
                );

                row.RelativeItem().Element(boxContainer =>
                    ReportGeneratorHelper.ComposeROMPieChartMeasurement(boxContainer,
                        _stringTable.GetEntry("Report_Final_Measurement").GetLocalizedString(),
                        _model.ROMElbowFinalMeasurement?.measurementData[0] ?? 0f, 0f,
                        GraphBoxHeight, SectionPadding, _model.ROMElbowFinalMeasurement?.date ?? "N/A", includeExtension: false)
                );
            });
        });
    }
    
    /// <summary>
    /// Shoulder ROM uses the same layout as elbow but passes two scores per measurement, data[0]
    /// and data[1], and keeps the helper's default for extension. A missing final measurement shows
    /// as 0 and 0 with date "N/A".
    /// </summary>
    private void ComposeShoulderROM(IContainer container)
    {
        container.PaddingVertical(10).Column(column =>
        {
            column.Spacing(IntraSectionSpacing);
            column.Item().PaddingBottom(25).Text(_stringTable.GetEntry("Assessment_ROM_Shoulder_Flexion_Extension").GetLocalizedString()).FontSize(16).Bold().AlignLeft();

            column.Item().Row(row =>
            {
                row.Spacing(InterSectionSpacing);

                row.RelativeItem().Element(boxContainer =>
                    ReportGeneratorHelper.ComposeROMPieChartMeasurement(boxContainer,
                        _stringTable.GetEntry("Report_First_Measurement").GetLocalizedString(),
                        _model.ROMShoulderFirstMeasurement?.measurementData[0] ?? 0f, _model.ROMShoulderFirstMeasurement?.measurementData[1] ?? 0f,
                        GraphBoxHeight, SectionPadding, _model.ROMShoulderFirstMeasurement?.date ?? "N/A")
                );

                row.RelativeItem().Element(boxContainer =>
                    ReportGeneratorHelper.ComposeROMPieChartMeasurement(boxContainer,
                        _stringTable.GetEntry("Report_Final_Measurement").GetLocalizedString(),
                        _model.ROMShoulderFinalMeasurement?.measurementData[0] ?? 0f, _model.ROMShoulderFinalMeasurement?.measurementData[1] ?? 0f,
                        GraphBoxHeight,
                        SectionPadding, _model.ROMShoulderFinalMeasurement?.date ?? "N/A")
                );
            });
        });
    }
    
    /// <summary>
    /// Turns a raw score array into localized label/value pairs for one assessment type. It returns
    /// null for null scores, an unknown type, or an array shorter than that type needs. Extra
    /// elements are ignored: a Precision array of length 4 uses only indices 0 to 2.
    /// </summary>
    private List<KeyValuePair<string, string>> FormatSingleModeReachingResults(Assessments assessmentType, float[] scores)
    {
        // Callers pass measurementData through ?., so a missing measurement arrives here as null
        // and ends as a null result.
        if (scores == null) return null;

        // The seconds unit is looked up on every call, even though only the Functional Speed case
        // uses it.
        string secondsUnitString = _stringTable.GetEntry("Result_Value_Seconds").GetLocalizedString();

        switch (assessmentType)
        {
            // Rapid Baseline needs two scores. For example, {72.46, 3.1} gives a performance row
            // for 72.46 and an MQI row for 3.1, each passed through formatFloat with "F1"; an
            // array of length 1 returns null.
            case Assessments.Rapid_Baseline:
                if (scores.Length < 2) return null;
                return new List<KeyValuePair<string, string>>
                {
                    new(_stringTable.GetEntry("Reaching_Performance").GetLocalizedString(), scores[0].formatFloat("F1")),
                    new(_stringTable.GetEntry("Reaching_MQI").GetLocalizedString(), scores[1].formatFloat("F1"))
                };

            case Assessments.Precision_And_Motor_Control:
                if (scores.Length < 3) return null;
                return new List<KeyValuePair<string, string>>
                {
                    new(_stringTable.GetEntry("Reaching_Smoothness").GetLocalizedString(), scores[0].formatFloat("F1")),
                    new(_stringTable.GetEntry("Reaching_Deviation").GetLocalizedString(), scores[1].formatFloat("F1")),
                    new(_stringTable.GetEntry("Reaching_Optimality").GetLocalizedString(), scores[2].formatFloat("F1"))
                };

            case Assessments.Bimanual_Synergy:
                if (scores.Length < 3) return null;
                return new List<KeyValuePair<string, string>>
                {
                    new(_stringTable.GetEntry("Reaching_Smoothness").GetLocalizedString(), scores[0].formatFloat("F1")),
                    new(_stringTable.GetEntry("Reaching_Support").GetLocalizedString(), scores[1].formatFloat("F1")),
                    new(_stringTable.GetEntry("Reaching_MQI").GetLocalizedString(), scores[2].formatFloat("F1"))
                };

            // Only the third value here is a time. It gets the localized seconds unit appended
            // after a space, while the other two are formatted without a unit.
            case Assessments.Functional_Speed_And_Reaction:
                if (scores.Length < 3) return null;
                return new List<KeyValuePair<string, string>>
                {
                    new(_stringTable.GetEntry("Reaching_Performance").GetLocalizedString(), scores[0].formatFloat("F1")),
                    new(_stringTable.GetEntry("Reaching_Velocity").GetLocalizedString(), scores[1].formatFloat("F1")),
                    new(_stringTable.GetEntry("Reaching_Movement_Time").GetLocalizedString(), $"{scores[2].formatFloat("F1")} {secondsUnitString}")
                };

            default:
                return null;
        }
    }
    
    /// <summary>
    /// Draws one reaching-style assessment: a heading, the first measurement box, and either the
    /// final measurement box or an empty slot of the same width.
    /// </summary>
    private void ComposeSingleModeReachingContent(
    IContainer container,
    Assessments assessmentType,
    string title,
    Measurement firstMeasurement,
    Measurement finalMeasurement)
    {
        // Both measurements are formatted before layout, so the decision about the final box can
        // rely on the formatted result rather than the raw object.
        List<KeyValuePair<string, string>> firstMeasurementResults = FormatSingleModeReachingResults(assessmentType, firstMeasurement?.measurementData);
        List<KeyValuePair<string, string>> finalMeasurementResults = FormatSingleModeReachingResults(assessmentType, finalMeasurement?.measurementData);

        // A final measurement is shown only if it formats into at least one row. A final
        // measurement whose array is too short therefore counts as missing, just like a null one.
        bool hasFinalMeasurement = finalMeasurementResults != null && finalMeasurementResults.Count > 0;

        container.PaddingVertical(10).Column(column =>
        {
            column.Spacing(IntraSectionSpacing);
            column.Item().PaddingBottom(25).Text(title).FontSize(16).Bold().AlignLeft();

            column.Item().Row(row =>
            {
                row.Spacing(InterSectionSpacing);

                // First Measurement Box
                row.RelativeItem().Element(boxContainer =>
                    ReportGeneratorHelper.ComposeSectionWithKeyValuePairs(boxContainer, 
                            _stringTable.GetEntry("Report_First_Measurement").GetLocalizedString(),
                            firstMeasurementResults, firstMeasurement?.date ?? "N/A", true)
                );

                if (hasFinalMeasurement)
                {
                    row.RelativeItem().Element(boxContainer =>
                        ReportGeneratorHelper.ComposeSectionWithKeyValuePairs(boxContainer, 
                            _stringTable.GetEntry("Report_Final_Measurement").GetLocalizedString(),
                            finalMeasurementResults, finalMeasurement?.date ?? "N/A", true)
                    );
                }
                else
                {
                    // The empty relative item keeps the first box at half the row width instead of
                    // letting it stretch across the full page.
                    row.RelativeItem();
                }
            });
        });
    }
    
    /// <summary>
    /// Same two-column layout as the reaching-style sections. The helper receives the whole
    /// Measurement objects and does its own formatting.
    /// </summary>
    private void ComposeStabilityContent(IContainer container, string title, Measurement firstMeasurement, Measurement finalMeasurement)
    {
        // Here only null decides whether the final box appears; there is no formatting step,
        // unlike the reaching-style check.
        bool hasFinalMeasurement = finalMeasurement != null;

        container.PaddingVertical(10).Column(column =>
        {
            column.Spacing(IntraSectionSpacing);
            column.Item().PaddingBottom(25).Text(title).FontSize(16).Bold().AlignLeft();

            column.Item().Row(row =>
            {
                row.Spacing(InterSectionSpacing); // Space between the two measurement columns

                // First Measurement Column
                row.RelativeItem().Element(boxContainer =>
                    ReportGeneratorHelper.ComposeStabilityMeasurement(boxContainer, 
                        _stringTable.GetEntry("Report_First_Measurement").GetLocalizedString(), firstMeasurement)
                );
                
                // Final Measurement Column (Conditional)
                if (hasFinalMeasurement)
                {
                    row.RelativeItem().Element(boxContainer =>
                        ReportGeneratorHelper.ComposeStabilityMeasurement(boxContainer, 
                            _stringTable.GetEntry("Report_Final_Measurement").GetLocalizedString(), finalMeasurement)
                    );
                }
                else
                {
                    // The placeholder keeps the first stability box at half width when no final
                    // measurement exists.
                    row.RelativeItem();
                }
            });
        });
    }
    
    private void ComposeFooter(IContainer container)
    {
        // The footer row has a 70-point left logo slot, a 90-point right logo slot and a flexible
        // centre holding the page number. The fixed widths keep the number in the same place on
        // every page.
        container.PaddingTop(20).Row(row =>
        {
            IContainer leftLogoContainer = row.ConstantItem(70).AlignLeft();
            // An image is used only when the bytes are non-null and non-empty; otherwise a plain
            // text label fills the slot, so the footer never has a blank logo area.
            if (_model.FooterGalterioLogoBytes != null && _model.FooterGalterioLogoBytes.Length > 0)
            {
                // MaxHeight caps the left logo at 15 points, and FitArea scales it inside that
                // space while keeping its proportions.
                leftLogoContainer.MaxHeight(15).Image(_model.FooterGalterioLogoBytes).FitArea();
            }
            else
            {
                leftLogoContainer.Text("galterio").FontSize(10);
            }
            
            
            // CurrentPageNumber is resolved by QuestPDF at render time, so each page shows its own
            // number even though one footer method serves all of them.
            row.RelativeItem().PaddingLeft(10).AlignCenter().AlignMiddle().Text(text =>
            {
                text.CurrentPageNumber().FontSize(10).FontColor(SectionBorderColor);
            });

            IContainer rightLogoContainer = row.ConstantItem(90).AlignRight(); ;
            // The right logo follows the same bytes-or-text rule. It has no height cap, so FitArea
            // scales it to whatever height the footer row gives it.
            if (_model.FooterEllevikLogoBytes != null && _model.FooterEllevikLogoBytes.Length > 0)
            {
                rightLogoContainer.Image(_model.FooterEllevikLogoBytes).FitArea();
            }
            else
            {
                rightLogoContainer.Text("ellevik").FontSize(10);
            }

            
        });
    }
}
