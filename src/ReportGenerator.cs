/*
 * Builds a patient progress report as a PDF and saves it to disk. A public entry point starts a
 * coroutine that shows a loading indicator and fetches the current patient's assessment sessions,
 * then therapy sessions, through two callback handlers. It waits on flags that those handlers set.
 * From the fetched data it captures chart images through the scene's chart capture manager, and it
 * keeps the first and final measurement of each assessment type in fields. One final step copies
 * those fields into a report model, renders it with QuestPDF and writes it under a file name that
 * does not collide with an existing file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Control;
using Main;
using QuestPDF.Fluent;
using UnityEngine.Localization.Tables;
using UnityEngine.Localization.Settings;
using System.IO;

/// <summary>
/// The work runs as a coroutine started with StartCoroutine, so this component must be on an active
/// GameObject when a report is requested.
/// </summary>
public class ReportGenerator : MonoBehaviour
{
    /// <summary>
    /// Optional. When it is assigned, it must carry a LoadingTextController, because the coroutine
    /// calls GetComponent on it and uses the result directly. It is shown for the whole run and
    /// hidden in the finally block.
    /// </summary>
    [SerializeField]
    private GameObject loadingIndicator;
    
    /// <summary>
    /// Encoded chart images handed back by the capture callbacks. Each one stays null when its
    /// chart is skipped because the input is empty, and the report model receives that null
    /// unchanged.
    /// </summary>
    private byte[] _capturedOverviewGraphBytes;
    private byte[] _capturedTherapiesOverviewGraphBytes;
    private byte[] _capturedProgressionScoreGraphBytes;
    /// <summary>
    /// Localized name of the most played therapy scenario. It is null when the scenario id comes
    /// back as 0.
    /// </summary>
    private string _mostPlayedGameName;

    /// <summary>
    /// Tremor graphs for the earliest and latest tremor session. The final graph and its date stay
    /// null when only one session exists. Dates are stored already formatted by
    /// StringFormatter.DateParser.
    /// </summary>
    private byte[] _capturedTremorFirstGraphBytes;
    private byte[] _capturedTremorFinalGraphBytes;
    private string _tremorFirstMeasurementDate;
    private string _tremorFinalMeasurementDate;
    
    /// <summary>
    /// Reaching mode results for the earliest and latest reaching session. The final pair stays
    /// null when there is only one session.
    /// </summary>
    private List<ReachingModeResult> _reachingFirstMeasurementModes;
    private List<ReachingModeResult> _reachingFinalMeasurementModes;
    private string _reachingFirstMeasurementDate;
    private string _reachingFinalMeasurementDate;

    /// <summary>
    /// Each pair holds the measurement built from index 0 and from the last index of that
    /// assessment's scores. The final field stays null when scores has a single entry, because
    /// first and final would be the same session.
    /// </summary>
    private Measurement _romElbowFirstMeasurement;
    private Measurement _romElbowFinalMeasurement;
    private Measurement _romShoulderFirstMeasurement;
    private Measurement _romShoulderFinalMeasurement;
    private Measurement _rapidBaselineFirstMeasurement;
    private Measurement _rapidBaselineFinalMeasurement;
    private Measurement _precisionAndMotorControlFirstMeasurement;
    private Measurement _precisionAndMotorControlFinalMeasurement;
    private Measurement _bimanualSynergyFirstMeasurement;
    private Measurement _bimanualSynergyFinalMeasurement;
    private Measurement _functionalSpeedAndReactionFirstMeasurement;
    private Measurement _functionalSpeedAndReactionFinalMeasurement;
    private Measurement _stabilityAssistedFirstMeasurement;
    private Measurement _stabilityAssistedFinalMeasurement;
    private Measurement _stabilityUnassistedFirstMeasurement;
    private Measurement _stabilityUnassistedFinalMeasurement;

    /// <summary>
    /// Assessment sessions grouped by assessment type, filled by the assessment handler. A missing
    /// key means the assessment has no sessions. That skips its extraction block and sets its Done
    /// flag in the model to false.
    /// </summary>
    private Dictionary<Assessments, List<TimestampedRawSession>> _completedAssessmentReports;
    /// <summary>
    /// The unparsed assessment response, kept because the overview chart capture takes the raw
    /// string rather than the grouped sessions.
    /// </summary>
    private string _rawAssessmentSessionData; 
    /// <summary>
    /// The therapy response split on tab characters. The playtime summary, the therapies chart, the
    /// most played scenario and the progression sessions are all derived from this one array.
    /// </summary>
    private string[] _rawTherapySessionData;  

    /// <summary>
    /// Completion flags that the coroutine polls with WaitUntil. Each is set back to false just
    /// before its request, so a true left over from an earlier run cannot release the wait early.
    /// </summary>
    private bool _assessmentDataProcessed = false;
    private bool _therapyDataFetched = false;

    /// <summary>
    /// Training summary strings for the report info table. They default to N/A and are reset to it
    /// when there is no patient.
    /// </summary>
    private string _parsedTotalPlaytime = "N/A";
    private string _parsedLastSession = "N/A";
    private string _parsedMostPlayed = "N/A";
    
    /// <summary>
    /// Per-game data for the therapies overview chart. The chart capture is skipped when this list
    /// is empty.
    /// </summary>
    private List<ChartConfigurationHelper.GameOverviewData> _therapiesOverviewChartData = new List<ChartConfigurationHelper.GameOverviewData>();

    /// <summary>
    /// Looked up by name on every access instead of being cached, so each string comes from the
    /// table for the locale selected at that moment.
    /// </summary>
    private static StringTable _stringTable => LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");

    /// <summary>
    /// Returns immediately. Fetching, chart capture and PDF writing happen later, spread over
    /// several frames inside the coroutine.
    /// </summary>
    public void GenerateAndSaveReport()
    {
        StartCoroutine(GenerateReportCoroutine());
    }

    /// <summary>
    /// Nulls every captured image, date and measurement so that a new report never shows data from
    /// an earlier run or patient. It leaves the grouped reports, the raw data and the parsed
    /// summary strings alone, and each caller clears those itself.
    /// </summary>
    private void ResetCapturedData()
    {
        _capturedOverviewGraphBytes = null;
        _capturedTherapiesOverviewGraphBytes = null;
        _capturedProgressionScoreGraphBytes = null;
        _mostPlayedGameName = null;
        _reachingFirstMeasurementModes = null; _reachingFinalMeasurementModes = null;
        _reachingFirstMeasurementDate = null; _reachingFinalMeasurementDate = null;
        _capturedTremorFirstGraphBytes = null; _capturedTremorFinalGraphBytes = null;
        _tremorFirstMeasurementDate = null; _tremorFinalMeasurementDate = null;
        _romElbowFirstMeasurement = null; _romElbowFinalMeasurement = null;
        _romShoulderFirstMeasurement = null; _romShoulderFinalMeasurement = null;
        _rapidBaselineFirstMeasurement = null; _rapidBaselineFinalMeasurement = null;
        _precisionAndMotorControlFirstMeasurement = null; _precisionAndMotorControlFinalMeasurement = null;
        _bimanualSynergyFirstMeasurement = null; _bimanualSynergyFinalMeasurement = null;
        _functionalSpeedAndReactionFirstMeasurement = null; _functionalSpeedAndReactionFinalMeasurement = null;
        _stabilityAssistedFirstMeasurement = null; _stabilityAssistedFinalMeasurement = null;
        _stabilityUnassistedFirstMeasurement = null; _stabilityUnassistedFinalMeasurement = null;
    }

    /// <summary>
    /// The stages run in a fixed order. First the indicator is shown and fonts are registered. Then
    /// assessments are fetched and therapies are fetched. The therapy-derived charts are captured,
    /// then the per-assessment first and final measurements are extracted, then the tremor graphs
    /// are captured, and last the PDF is built. Later stages read fields filled by earlier ones, so
    /// moving a stage earlier can leave it reading nulls.
    /// </summary>
    private IEnumerator GenerateReportCoroutine()
    {
        if (loadingIndicator != null)
        {
            loadingIndicator.SetActive(true);
            loadingIndicator.GetComponent<LoadingTextController>().BeginSequence(false);
        }
        // Waits one frame so the indicator is drawn before the heavier work starts.
        yield return null;
        
        // Fonts must be registered with QuestPDF before any document is generated. This runs on
        // every report request.
        FontRegistration.RegisterQuestPdfFonts();
        yield return null;

        // The block uses try/finally because C# allows yield return inside a try only when it has
        // no catch. The finally hides the indicator on every exit, including yield break and
        // exceptions.
        try
        {
            // Without the capture manager no chart can be made, so the run ends here and no PDF is
            // written.
            if (ChartCaptureManager.Instance == null)
            {
                Debug.LogError("ReportGenerator: ChartCaptureManager not found in the scene!");
                yield break;
            }
            
            // When there is no patient, or the patient has no id, nothing is fetched. A PDF is
            // still written, with N/A training info and no assessment charts or measurements.
            if (LocationPointer.currentPatient == null || string.IsNullOrEmpty(LocationPointer.currentPatient.id))
            {
                Debug.LogWarning("ReportGenerator: No valid current patient or patient ID. PDF will have placeholder training info and no assessment graphs.");
                ResetCapturedData();
                // Cleared here because ResetCapturedData does not touch these fields, and stale
                // values would otherwise set the Done flags or the summary from a previous run.
                _completedAssessmentReports = null; _rawAssessmentSessionData = null;
                _parsedTotalPlaytime = "N/A"; _parsedLastSession = "N/A"; _parsedMostPlayed = "N/A";
                // Both logos are read from the Logos folder under StreamingAssets. The second
                // argument is a label passed to LoadLogo.
                byte[] galterioLogoBytesNoPatient = ReportGeneratorHelper.LoadLogo(Path.Combine(Application.streamingAssetsPath, "Logos", "galterio_logo.png"), "Galterio");
                byte[] ellevikLogoBytesNoPatient = ReportGeneratorHelper.LoadLogo(Path.Combine(Application.streamingAssetsPath, "Logos", "ellevik_logo.png"), "Ellevik");
                // PopulateModelAndGeneratePdf still reads LocationPointer.currentPatient, so a
                // patient object with an empty id still supplies name, birth date, injury and arm.
                PopulateModelAndGeneratePdf(galterioLogoBytesNoPatient, ellevikLogoBytesNoPatient);
            }
            else 
            {
                ResetCapturedData();
                _completedAssessmentReports = null; _rawAssessmentSessionData = null;
                // Emptied so that the count check further down reflects only this patient's
                // therapy data.
                _therapiesOverviewChartData.Clear();
                _assessmentDataProcessed = false; 

                string patientId = LocationPointer.currentPatient.id;

                // The handler stores the raw response, groups it by assessment type and then sets
                // the flag.
                LocationPointer.connectionTimeoutHandler.ListAssessmentSessions(patientId, ResultHandlerListAssessmentSessions);
                // The coroutine resumes only after the handler has run, so the grouped reports are
                // available from here on.
                yield return new WaitUntil(() => _assessmentDataProcessed);

                // Reset before the request so the wait below blocks until this request's handler
                // has filled the array.
                _rawTherapySessionData = null; _therapyDataFetched = false;
                LocationPointer.connectionTimeoutHandler.ListTherapySessions(patientId, ResultHandlerListTherapySessions);
                yield return new WaitUntil(() => _therapyDataFetched);

                (_parsedTotalPlaytime, _parsedLastSession, _parsedMostPlayed) = ReportGeneratorHelper.ProcessTherapySessionData(_rawTherapySessionData);
                // The same split array feeds the summary strings above, this chart data and the
                // scenario id below.
                _therapiesOverviewChartData = ChartConfigurationHelper.ProcessTherapyDataForTherapiesOverviewChart(_rawTherapySessionData);
                // The value 0 is treated as no most played scenario. The id also selects which
                // sessions go into the progression chart.
                int mostPlayedScenarioId = ChartConfigurationHelper.DetermineMostPlayedScenarioId(_rawTherapySessionData);
                // The localization key is "Scenario_" followed by the enum member name that the id
                // casts to. An id with no matching member gives its number instead of a name.
                _mostPlayedGameName = mostPlayedScenarioId != 0 ? _stringTable.GetEntry("Scenario_" + (TherapyScenarios)mostPlayedScenarioId).GetLocalizedString() : null;
                
                // The overview chart is captured only when the assessment response has non-blank
                // content.
                if (!string.IsNullOrWhiteSpace(_rawAssessmentSessionData))
                {
                    bool captureDone = false;
                    // yield return on StartCoroutine suspends until the capture coroutine ends.
                    // The WaitUntil after it also covers a callback that fires later than that.
                    yield return StartCoroutine(ChartCaptureManager.Instance.ConfigureAndCaptureOverview(_rawAssessmentSessionData, bytes => 
                    {
                        _capturedOverviewGraphBytes = bytes;
                        captureDone = true;
                    }));
                    yield return new WaitUntil(() => captureDone);
                }

                // The therapies chart is skipped when no games were found, and its bytes stay
                // null.
                if (_therapiesOverviewChartData.Count > 0)
                {
                    bool therapiesOverviewCaptureDone = false;
                    yield return StartCoroutine(ChartCaptureManager.Instance.ConfigureAndCaptureTherapiesOverview(_therapiesOverviewChartData, bytes =>
                    {
                        _capturedTherapiesOverviewGraphBytes = bytes;
                        therapiesOverviewCaptureDone = true;
                    }));
                    yield return new WaitUntil(() => therapiesOverviewCaptureDone);
                }

                // Built from the therapy sessions of the most played scenario only, as pairs of
                // session time and score.
                List<(DateTime sessionTime, int score)> progressionSessions = ChartConfigurationHelper.BuildProgressionScoreSessions(_rawTherapySessionData, mostPlayedScenarioId);

                // An empty list means there is nothing to plot, so no progression image is
                // captured.
                if (progressionSessions.Count > 0)
                {
                    bool progressionCaptureDone = false;
                    yield return StartCoroutine(ChartCaptureManager.Instance.ConfigureAndCaptureProgressionScore(progressionSessions, bytes =>
                    {
                        _capturedProgressionScoreGraphBytes = bytes;
                        progressionCaptureDone = true;
                    }));
                    yield return new WaitUntil(() => progressionCaptureDone);
                }
                // From here on, each assessment block is followed by a one-frame yield so the
                // report building is spread across frames.
                yield return null; 
                
                // Only the earliest and latest reaching sessions are kept. With 4 scores, indices
                // 0 and 3 are used. With 1 score, only the first fields are set.
                if (_completedAssessmentReports.TryGetValue(Assessments.Reaching, out var reachingRawSessions))
                {
                    AssessmentReport reachingReport = AssessmentReportBuilder.BuildReport(Assessments.Reaching, reachingRawSessions);
                    if (reachingReport != null) {
                        if (reachingReport.scores != null && reachingReport.scores.Count > 0) {
                            // The dates are read with the same indices as the scores, which relies
                            // on entryDate lining up with scores one to one.
                            int firstMeasIdx = 0; int finalMeasIdx = reachingReport.scores.Count - 1;
                            _reachingFirstMeasurementModes = AssessmentReportBuilder.BuildReachingModeResults(reachingReport.scores[firstMeasIdx]);
                            _reachingFirstMeasurementDate = StringFormatter.DateParser(reachingReport.entryDate[firstMeasIdx]);
                            // For a single session the two indices are equal, so the final fields
                            // keep the null set by ResetCapturedData.
                            if (finalMeasIdx != firstMeasIdx) {
                                _reachingFinalMeasurementModes = AssessmentReportBuilder.BuildReachingModeResults(reachingReport.scores[finalMeasIdx]);
                                _reachingFinalMeasurementDate = StringFormatter.DateParser(reachingReport.entryDate[finalMeasIdx]);
                            }
                        }
                    }
                }
                yield return null;
                // Same first and final pattern as reaching. ExtractRelevantSessionResults receives
                // the assessment type, the formatted date and that session's scores, and returns
                // one Measurement.
                if (_completedAssessmentReports.TryGetValue(Assessments.ROM_Elbow_Flexion_Extension, out var elbowRawSessions)) {
                    AssessmentReport elbowReport = AssessmentReportBuilder.BuildReport(Assessments.ROM_Elbow_Flexion_Extension, elbowRawSessions);
                    if (elbowReport != null) {
                        if (elbowReport.scores != null && elbowReport.scores.Count > 0) {
                            int firstMeasIdx = 0; int finalMeasIdx = elbowReport.scores.Count - 1; 
                            _romElbowFirstMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.ROM_Elbow_Flexion_Extension, StringFormatter.DateParser(elbowReport.entryDate[firstMeasIdx]), elbowReport.scores[firstMeasIdx]);
                            if (finalMeasIdx != firstMeasIdx) { _romElbowFinalMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.ROM_Elbow_Flexion_Extension, StringFormatter.DateParser(elbowReport.entryDate[finalMeasIdx]), elbowReport.scores[finalMeasIdx]); }
                        }
                    }
                }
                yield return null;
                
                // Same first and final extraction for shoulder range of motion.
                if (_completedAssessmentReports.TryGetValue(Assessments.ROM_Shoulder_Flexion_Extension, out var shoulderRawSessions)) {
                    AssessmentReport shoulderReport = AssessmentReportBuilder.BuildReport(Assessments.ROM_Shoulder_Flexion_Extension, shoulderRawSessions);
                    if (shoulderReport != null) {
                        if (shoulderReport.scores != null && shoulderReport.scores.Count > 0) {
                            int firstMeasIdx = 0; int finalMeasIdx = shoulderReport.scores.Count - 1;
                             _romShoulderFirstMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.ROM_Shoulder_Flexion_Extension, StringFormatter.DateParser(shoulderReport.entryDate[firstMeasIdx]), shoulderReport.scores[firstMeasIdx]);
                            if (finalMeasIdx != firstMeasIdx) { _romShoulderFinalMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.ROM_Shoulder_Flexion_Extension, StringFormatter.DateParser(shoulderReport.entryDate[finalMeasIdx]), shoulderReport.scores[finalMeasIdx]); }
                        }
                    }
                }
                yield return null;
                // Same first and final extraction for the rapid baseline assessment.
                if (_completedAssessmentReports.TryGetValue(Assessments.Rapid_Baseline, out var rapidBaselineRawSessions)) {
                    AssessmentReport rapidBaselineReport = AssessmentReportBuilder.BuildReport(Assessments.Rapid_Baseline, rapidBaselineRawSessions);
                    if (rapidBaselineReport != null) {
                        if (rapidBaselineReport.scores != null && rapidBaselineReport.scores.Count > 0) {
                            int firstMeasIdx = 0; int finalMeasIdx = rapidBaselineReport.scores.Count - 1;
                             _rapidBaselineFirstMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.Rapid_Baseline, StringFormatter.DateParser(rapidBaselineReport.entryDate[firstMeasIdx]), rapidBaselineReport.scores[firstMeasIdx]);
                            if (finalMeasIdx != firstMeasIdx) { _rapidBaselineFinalMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.Rapid_Baseline, StringFormatter.DateParser(rapidBaselineReport.entryDate[finalMeasIdx]), rapidBaselineReport.scores[finalMeasIdx]); }
                        }
                    }
                }
                yield return null;
                // Same first and final extraction for precision and motor control.
                if (_completedAssessmentReports.TryGetValue(Assessments.Precision_And_Motor_Control, out var precisionRawSessions)) {
                    AssessmentReport precisionReport = AssessmentReportBuilder.BuildReport(Assessments.Precision_And_Motor_Control, precisionRawSessions);
                     if (precisionReport != null) {
                        if (precisionReport.scores != null && precisionReport.scores.Count > 0) {
                            int firstMeasIdx = 0; int finalMeasIdx = precisionReport.scores.Count - 1;
                             _precisionAndMotorControlFirstMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.Precision_And_Motor_Control, StringFormatter.DateParser(precisionReport.entryDate[firstMeasIdx]), precisionReport.scores[firstMeasIdx]);
                            if (finalMeasIdx != firstMeasIdx) { _precisionAndMotorControlFinalMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.Precision_And_Motor_Control, StringFormatter.DateParser(precisionReport.entryDate[finalMeasIdx]), precisionReport.scores[finalMeasIdx]); }
                        }
                    }
                }
                yield return null;
                // Same first and final extraction for bimanual synergy.
                if (_completedAssessmentReports.TryGetValue(Assessments.Bimanual_Synergy, out var bimanualRawSessions)) {
                    AssessmentReport bimanualReport = AssessmentReportBuilder.BuildReport(Assessments.Bimanual_Synergy, bimanualRawSessions);
                     if (bimanualReport != null) {
                        if (bimanualReport.scores != null && bimanualReport.scores.Count > 0) {
                            int firstMeasIdx = 0; int finalMeasIdx = bimanualReport.scores.Count - 1;
                             _bimanualSynergyFirstMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.Bimanual_Synergy, StringFormatter.DateParser(bimanualReport.entryDate[firstMeasIdx]), bimanualReport.scores[firstMeasIdx]);
                            if (finalMeasIdx != firstMeasIdx) { _bimanualSynergyFinalMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.Bimanual_Synergy, StringFormatter.DateParser(bimanualReport.entryDate[finalMeasIdx]), bimanualReport.scores[finalMeasIdx]); }
                        }
                    }
                }
                yield return null;
                // Same first and final extraction for functional speed and reaction.
                if (_completedAssessmentReports.TryGetValue(Assessments.Functional_Speed_And_Reaction, out var functionalRawSessions)) {
                    AssessmentReport functionalReport = AssessmentReportBuilder.BuildReport(Assessments.Functional_Speed_And_Reaction, functionalRawSessions);
                    if (functionalReport != null) {
                        if (functionalReport.scores != null && functionalReport.scores.Count > 0) {
                            int firstMeasIdx = 0; int finalMeasIdx = functionalReport.scores.Count - 1;
                             _functionalSpeedAndReactionFirstMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.Functional_Speed_And_Reaction, StringFormatter.DateParser(functionalReport.entryDate[firstMeasIdx]), functionalReport.scores[firstMeasIdx]);
                            if (finalMeasIdx != firstMeasIdx) { _functionalSpeedAndReactionFinalMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.Functional_Speed_And_Reaction, StringFormatter.DateParser(functionalReport.entryDate[finalMeasIdx]), functionalReport.scores[finalMeasIdx]); }
                        }
                    }
                }
                yield return null;
                // Same first and final extraction for assisted stability.
                if (_completedAssessmentReports.TryGetValue(Assessments.Stability_Assisted, out var stabilityAssistedRawSessions)) {
                    AssessmentReport stabilityAssistedReport = AssessmentReportBuilder.BuildReport(Assessments.Stability_Assisted, stabilityAssistedRawSessions);
                    if (stabilityAssistedReport != null) {
                        if (stabilityAssistedReport.scores != null && stabilityAssistedReport.scores.Count > 0) {
                            int firstMeasIdx = 0; int finalMeasIdx = stabilityAssistedReport.scores.Count - 1;
                             _stabilityAssistedFirstMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.Stability_Assisted, StringFormatter.DateParser(stabilityAssistedReport.entryDate[firstMeasIdx]), stabilityAssistedReport.scores[firstMeasIdx]);
                            if (finalMeasIdx != firstMeasIdx) { _stabilityAssistedFinalMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.Stability_Assisted, StringFormatter.DateParser(stabilityAssistedReport.entryDate[finalMeasIdx]), stabilityAssistedReport.scores[finalMeasIdx]); }
                        }
                    }
                }
                yield return null;
                // Same first and final extraction for unassisted stability.
                if (_completedAssessmentReports.TryGetValue(Assessments.Stability_Unassisted, out var stabilityUnassistedRawSessions)) {
                    AssessmentReport stabilityUnassistedReport = AssessmentReportBuilder.BuildReport(Assessments.Stability_Unassisted, stabilityUnassistedRawSessions);
                    if (stabilityUnassistedReport != null) {
                        if (stabilityUnassistedReport.scores != null && stabilityUnassistedReport.scores.Count > 0) {
                            int firstMeasIdx = 0; int finalMeasIdx = stabilityUnassistedReport.scores.Count - 1;
                             _stabilityUnassistedFirstMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.Stability_Unassisted, StringFormatter.DateParser(stabilityUnassistedReport.entryDate[firstMeasIdx]), stabilityUnassistedReport.scores[firstMeasIdx]);
                            if (finalMeasIdx != firstMeasIdx) { _stabilityUnassistedFinalMeasurement = AssessmentReportBuilder.ExtractRelevantSessionResults(Assessments.Stability_Unassisted, StringFormatter.DateParser(stabilityUnassistedReport.entryDate[finalMeasIdx]), stabilityUnassistedReport.scores[finalMeasIdx]); }
                        }
                    }
                }
                yield return null; 

                // Tremor reads scoresTremor rather than scores, and it produces captured graph
                // images instead of Measurement values.
                if (_completedAssessmentReports.TryGetValue(Assessments.Tremor, out var tremorRawSessions))
                {
                    AssessmentReport tremorReportContainer = AssessmentReportBuilder.BuildReport(Assessments.Tremor, tremorRawSessions);
                    if (tremorReportContainer != null && tremorReportContainer.scoresTremor != null && tremorReportContainer.scoresTremor.Count > 0)
                    {
                        int firstTremorIndex = 0; int finalTremorIndex = tremorReportContainer.scoresTremor.Count - 1;
                        // One y-axis maximum is shared by both tremor graphs so that they are
                        // drawn on the same scale. It stays null, and null is passed, when there
                        // is only one session.
                        float? sharedTremorYAxisMax = null;
                        if (finalTremorIndex != firstTremorIndex)
                        {
                            // Only data entries whose x lies between 3 and 12, inclusive, count
                            // toward the maximum.
                            var firstData = tremorReportContainer.scoresTremor[firstTremorIndex].data.Where(d => d.x >= 3f && d.x <= 12f);
                            var finalData = tremorReportContainer.scoresTremor[finalTremorIndex].data.Where(d => d.x >= 3f && d.x <= 12f);
                            // The larger of the two peaks is used. For example, if the first peak
                            // is 0.8 and the final peak is 1.4, both graphs use 1.4.
                            sharedTremorYAxisMax = Mathf.Max(firstData.Max(d => d.value), finalData.Max(d => d.value));
                        }

                        bool firstCaptureDone = false;
                        // The two captures run one after the other because each one configures the
                        // same capture manager.
                        yield return StartCoroutine(ChartCaptureManager.Instance.ConfigureAndCaptureTremor(tremorReportContainer, firstTremorIndex, sharedTremorYAxisMax, bytes => 
                        { _capturedTremorFirstGraphBytes = bytes; firstCaptureDone = true; }));
                        yield return new WaitUntil(() => firstCaptureDone);
                        // The date comes from entryDate at the same index that was used for the
                        // graph.
                        _tremorFirstMeasurementDate = StringFormatter.DateParser(tremorReportContainer.entryDate[firstTremorIndex]);

                        // The final graph is captured only when a second, distinct session exists.
                        if (finalTremorIndex != firstTremorIndex)
                        {
                            bool finalCaptureDone = false;
                            yield return StartCoroutine(ChartCaptureManager.Instance.ConfigureAndCaptureTremor(tremorReportContainer, finalTremorIndex, sharedTremorYAxisMax, bytes => 
                            { _capturedTremorFinalGraphBytes = bytes; finalCaptureDone = true; }));
                            yield return new WaitUntil(() => finalCaptureDone);
                            _tremorFinalMeasurementDate = StringFormatter.DateParser(tremorReportContainer.entryDate[finalTremorIndex]);
                        }
                    }
                }
                yield return null;

                // The logos are loaded after all captures, just before the model is built.
                byte[] galterioLogoBytes = ReportGeneratorHelper.LoadLogo(Path.Combine(Application.streamingAssetsPath, "Logos", "galterio_logo.png"), "Galterio");
                byte[] ellevikLogoBytes = ReportGeneratorHelper.LoadLogo(Path.Combine(Application.streamingAssetsPath, "Logos", "ellevik_logo.png"), "Ellevik");
                PopulateModelAndGeneratePdf(galterioLogoBytes, ellevikLogoBytes);
            }
        }
        finally
        {
            // Runs on every exit from the try, including the early yield break.
            if (loadingIndicator != null)
            {
                loadingIndicator.SetActive(false);
            }
        }
    }
    

    /// <summary>
    /// Stores the raw string for the overview chart and the grouped form for the per-assessment
    /// blocks. The flag is set last, so the waiting coroutine sees both fields already filled.
    /// </summary>
    private void ResultHandlerListAssessmentSessions(string webResult)
    {
        _rawAssessmentSessionData = webResult;
        _completedAssessmentReports = AssessmentReportBuilder.GroupSessionsByType(webResult);
        _assessmentDataProcessed = true;
    }

    /// <summary>
    /// Each tab-separated segment of the response becomes one element that the therapy helpers
    /// parse.
    /// </summary>
    private void ResultHandlerListTherapySessions(string webResult)
    {
        _rawTherapySessionData = webResult.Split('\t');
        _therapyDataFetched = true;
    }
    
    /// <summary>
    /// Fills the report model from the fields the coroutine has set, renders it to bytes and writes
    /// the file. Any rendering or saving failure is logged and nothing is returned to the caller.
    /// </summary>
    private void PopulateModelAndGeneratePdf(byte[] galterioLogo, byte[] ellevikLogo)
    {
        // Every patient field starts as N/A, so missing data prints as N/A instead of blank.
        string patientName = "N/A", patientBirthDate = "N/A", patientInjuryTypeLocalized = "N/A", patientAffectedArmLocalized = "N/A";
        if(LocationPointer.currentPatient != null)
        {
            patientName = LocationPointer.currentPatient.nameSurname ?? "N/A";
            // The N/A fallback applies when DateParser returns null.
            patientBirthDate = StringFormatter.DateParser(LocationPointer.currentPatient.dateOfBirth) ?? "N/A";

            if (!string.IsNullOrEmpty(LocationPointer.currentPatient.injury))
            {
                string rawInjuryString = LocationPointer.currentPatient.injury;
                string extractedInjuryKey = rawInjuryString;

                // The injury key is taken from between the first '(' and the first ')'. For "Label
                // (Key)" the key is "Key". When there is no '(', or the first ')' comes before it,
                // the whole string is used.
                int firstParenIndex = rawInjuryString.IndexOf('(');
                int closeParenIndex = rawInjuryString.IndexOf(')');

                if (firstParenIndex != -1 && closeParenIndex > firstParenIndex)
                {
                    extractedInjuryKey = rawInjuryString.Substring(firstParenIndex + 1, closeParenIndex - firstParenIndex - 1);
                }
                string localizationKey;
                // "Other" in any casing maps to the shared key "Option_Other". Every other value
                // maps to "Injury_" followed by the key, for example "Injury_Key".
                if (extractedInjuryKey.Equals("Other", StringComparison.OrdinalIgnoreCase))
                {
                    localizationKey = "Option_Other"; 
                }
                else
                {
                    localizationKey = "Injury_" + extractedInjuryKey;
                }
                patientInjuryTypeLocalized = _stringTable.GetEntry(localizationKey).GetLocalizedString();
            }

            if (!string.IsNullOrEmpty(LocationPointer.currentPatient.arm))
            {
                // The arm value is appended to "Arm_" unchanged to form the localization key.
                string armKey = "Arm_" + LocationPointer.currentPatient.arm;
                patientAffectedArmLocalized = _stringTable.GetEntry(armKey).GetLocalizedString();
            }
        }
        
        // Offline mode always prints N/A. Online, a null institution prints "Institution Not Set".
        string instName = DBManager.IsOfflineModeActive ? "N/A" : (DBManager.institution ?? "Institution Not Set");
        
        // These flags are true whenever the type appears in the grouped reports, even when none of
        // its scores could be extracted.
        bool reachingDone = _completedAssessmentReports != null && _completedAssessmentReports.TryGetValue(Assessments.Reaching, out _);
        bool tremorDone = _completedAssessmentReports != null && _completedAssessmentReports.TryGetValue(Assessments.Tremor, out _);
        
        // All titles and labels are localized through the string table at build time.
        var reportModel = new PatientReportModel
        {
            MainTitle = _stringTable.GetEntry("Report_Title_Galterio").GetLocalizedString(),
            PatientInfoTitle = _stringTable.GetEntry("Report_Section_PatientInfo").GetLocalizedString(),
            TrainingInfoTitle = _stringTable.GetEntry("Report_Section_TrainingInfo").GetLocalizedString(),
            OverviewTitle = _stringTable.GetEntry("Report_Section_Overview").GetLocalizedString(),
            ReachingAssessmentTitle = _stringTable.GetEntry("Report_Section_Reaching").GetLocalizedString(),
            TremorAssessmentTitle = _stringTable.GetEntry("Report_Section_Tremor").GetLocalizedString(),
            InstitutionName = instName, InstitutionAddress = "Address", InstitutionEmail = "Email",
            PatientName = patientName, BirthDate = patientBirthDate, InjuryType = patientInjuryTypeLocalized, AffectedArm = patientAffectedArmLocalized,
            NameLabel = _stringTable.GetEntry("Label_Name").GetLocalizedString(),
            BirthDateLabel = _stringTable.GetEntry("Label_BirthDate").GetLocalizedString(),
            InjuryTypeLabel = _stringTable.GetEntry("Label_Injury").GetLocalizedString(),
            AffectedArmLabel = _stringTable.GetEntry("Label_Affected_Arm").GetLocalizedString()
        };

        // The report date uses today's local date in day.month.four-digit-year form.
        reportModel.TrainingAndReportInfo = new List<KeyValuePair<string, string>> {
            new KeyValuePair<string,string>(_stringTable.GetEntry("Label_ReportDate").GetLocalizedString(), DateTime.Now.ToString("dd.MM.yyyy")),
            new KeyValuePair<string,string>(_stringTable.GetEntry("Title_Total_Playtime").GetLocalizedString(), _parsedTotalPlaytime),
            new KeyValuePair<string,string>(_stringTable.GetEntry("Title_Last_Session").GetLocalizedString(), _parsedLastSession),
            new KeyValuePair<string,string>(_stringTable.GetEntry("Title_Most_Played").GetLocalizedString(), _parsedMostPlayed)
        };
        
        // Images that were never captured are passed on as null.
        reportModel.OverviewImageBytes = _capturedOverviewGraphBytes;
        reportModel.TherapiesOverviewGraphImageBytes = _capturedTherapiesOverviewGraphBytes;
        reportModel.MostPlayedGameName = _mostPlayedGameName;
        reportModel.ProgressionScoreGraphImageBytes = _capturedProgressionScoreGraphBytes;

        // Reaching and tremor get explicit Done flags. The other assessments pass only their
        // measurements, which are null when absent.
        reportModel.ReachingDone = reachingDone;
        reportModel.ReachingFirstMeasurementModes = _reachingFirstMeasurementModes;
        reportModel.ReachingFirstMeasurementDate = _reachingFirstMeasurementDate;
        reportModel.ReachingFinalMeasurementModes = _reachingFinalMeasurementModes;
        reportModel.ReachingFinalMeasurementDate = _reachingFinalMeasurementDate;

        reportModel.TremorDone = tremorDone;
        reportModel.TremorFirstMeasurementImage = _capturedTremorFirstGraphBytes;
        reportModel.TremorFirstMeasurementDate = _tremorFirstMeasurementDate;
        reportModel.TremorFinalMeasurementImage = _capturedTremorFinalGraphBytes;
        reportModel.TremorFinalMeasurementDate = _tremorFinalMeasurementDate;

        reportModel.ROMElbowFirstMeasurement = _romElbowFirstMeasurement;
        reportModel.ROMElbowFinalMeasurement = _romElbowFinalMeasurement;
        reportModel.ROMShoulderFirstMeasurement = _romShoulderFirstMeasurement;
        reportModel.ROMShoulderFinalMeasurement = _romShoulderFinalMeasurement;
        reportModel.RapidBaselineFirstMeasurement = _rapidBaselineFirstMeasurement;
        reportModel.RapidBaselineFinalMeasurement = _rapidBaselineFinalMeasurement;
        reportModel.PrecisionAndMotorControlFirstMeasurement = _precisionAndMotorControlFirstMeasurement;
        reportModel.PrecisionAndMotorControlFinalMeasurement = _precisionAndMotorControlFinalMeasurement;
        reportModel.BimanualSynergyFirstMeasurement = _bimanualSynergyFirstMeasurement;
        reportModel.BimanualSynergyFinalMeasurement = _bimanualSynergyFinalMeasurement;
        reportModel.FunctionalSpeedAndReactionFirstMeasurement = _functionalSpeedAndReactionFirstMeasurement;
        reportModel.FunctionalSpeedAndReactionFinalMeasurement = _functionalSpeedAndReactionFinalMeasurement;
        reportModel.StabilityAssistedFirstMeasurement = _stabilityAssistedFirstMeasurement;
        reportModel.StabilityAssistedFinalMeasurement = _stabilityAssistedFinalMeasurement;
        reportModel.StabilityUnassistedFirstMeasurement = _stabilityUnassistedFirstMeasurement;
        reportModel.StabilityUnassistedFinalMeasurement = _stabilityUnassistedFinalMeasurement;
        
        reportModel.FooterGalterioLogoBytes = galterioLogo;
        reportModel.FooterEllevikLogoBytes = ellevikLogo;

        // GeneratePdf is the QuestPDF extension that renders the whole document to an in-memory
        // byte array.
        var reportDocument = new PDF_Report(reportModel);
        byte[] pdfBytes = null;
        try {
            pdfBytes = reportDocument.GeneratePdf(); 
            // A null or empty result is treated as a failure, and nothing is written.
            if (pdfBytes == null || pdfBytes.Length == 0) {
                Debug.LogError("PopulateModelAndGeneratePdf: PDF generation returned null/empty bytes."); return;
            }
        } catch (Exception ex) { Debug.LogError($"PopulateModelAndGeneratePdf: Error generating PDF bytes: {ex}"); return; }

        // The PDF goes to the user's Desktop. It falls back to persistentDataPath when that folder
        // is empty or cannot be resolved.
        string savePath = Application.persistentDataPath; 
        try {
            string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
            if (!string.IsNullOrEmpty(desktopPath)) { savePath = desktopPath; }
            else { Debug.LogWarning("PopulateModelAndGeneratePdf: Desktop path empty, using persistentDataPath."); }
        } catch (Exception ex) { Debug.LogError("PopulateModelAndGeneratePdf: Could not get Desktop path: " + ex.Message + ". Using persistentDataPath."); }

        // The name is split on characters that are invalid in file names and joined back with
        // underscores. For example, "N/A" becomes "N_A", and each invalid character becomes its
        // own underscore.
        string safePatientName = string.Join("_", (patientName ?? "UnknownPatient").Split(Path.GetInvalidFileNameChars()));
        string baseFileName = "GalterioReport_" + safePatientName;
        string fileName = baseFileName + ".pdf";
        string fullPath = Path.Combine(savePath, fileName);
        // The numbered suffix starts at 1 and only increases while the candidate name is already
        // taken.
        int counter = 1;
        // Existing files are never overwritten. The first free name wins: "GalterioReport_Ana.pdf",
        // then "GalterioReport_Ana (1).pdf", "GalterioReport_Ana (2).pdf", and so on.
        while (File.Exists(fullPath)) { fileName = $"{baseFileName} ({counter}).pdf"; fullPath = Path.Combine(savePath, fileName); counter++; }
        try {
            // A write failure is logged with the full path, and the generated bytes are then
            // discarded.
            File.WriteAllBytes(fullPath, pdfBytes);
            Debug.Log($"Successfully generated file {fileName} at {fullPath}");
        } catch (Exception ex) { Debug.LogError($"PopulateModelAndGeneratePdf: Error saving PDF to {fullPath}: {ex}"); }
    }
}
