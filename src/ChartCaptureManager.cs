/*
 * Renders report charts off-screen into PNG bytes for a PDF and builds the chart data from
 * pipe-separated session records. ChartCaptureManager coroutines show a blocker and a capture
 * canvas, let a frame pass, point a capture camera at a render texture, and read it back into a
 * Texture2D. They encode that texture to PNG and pass the bytes, or null when capture cannot run,
 * to a callback. The ConfigureAndCapture coroutines fill the shared capture chart through
 * ChartConfigurationHelper and then run CaptureChartForPdf, while the rings overview uses its own
 * canvas and component. ChartConfigurationHelper parses raw records into per-scenario averages,
 * picks a scenario for the progression chart, and writes series, categories and axis options
 * before calling UpdateChart.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using ChartUtil;
using Control;
using Main.Reporting;
using System.Collections.Generic; // Required for Lists in OverviewData
using Main;

/// <summary>
/// Singleton component that holds the scene objects used for off-screen capture; its coroutines
/// must be started by a caller and report only through their callbacks.
/// </summary>
public class ChartCaptureManager : MonoBehaviour
{
    /// <summary>
    /// Each capture canvas is active only while a capture runs and is deactivated again before its
    /// callback fires.
    /// </summary>
    [Header("Scene Capture Components")]
    public GameObject chartCaptureCanvasGO; 
    public GameObject ringCaptureCanvasGO;
    /// <summary>
    /// One chart is reused for every chart capture, so each configure call clears its series and
    /// categories first.
    /// </summary>
    public ChartUtil.Chart ezChartForCapture; 
    public Camera chartCaptureCamera; 
    public RenderTexture chartRenderTexture; 
    public GameObject screenBlockerGO;

    /// <summary>
    /// Reset to null at the start of each capture; if the render step is skipped, it stays null and
    /// the callback receives null.
    /// </summary>
    private byte[] capturedBytes; 

    public static ChartCaptureManager Instance { get; private set; } 

    private void Awake()
    {
        // The first instance to wake becomes Instance; any later one destroys its entire
        // GameObject, not just this component.
        if (Instance != null && Instance != this) { Destroy(gameObject); }
        else { Instance = this; }
    }

    // Generic capture method that all specific chart types will use
    // It assumes ezChartForCapture is already configured with its data and type.
    public IEnumerator CaptureChartForPdf(ChartUtil.Chart sourceInGameChart, System.Action<byte[]> onCaptureComplete)
    {
        capturedBytes = null;
        // Without the capture chart there is nothing to render, so the callback gets null and no
        // blocker or canvas is touched.
        if (ezChartForCapture == null) { onCaptureComplete?.Invoke(null); yield break; }

        if (screenBlockerGO != null) screenBlockerGO.SetActive(true);
        if (sourceInGameChart != null) CopyChartData(sourceInGameChart, ezChartForCapture);
        if (chartCaptureCanvasGO != null) chartCaptureCanvasGO.SetActive(true);
        // One frame lets the newly activated canvas build and lay out the chart before the camera
        // renders it.
        yield return null; 

        if (chartCaptureCamera != null && chartRenderTexture != null)
        {
            chartCaptureCamera.targetTexture = chartRenderTexture;
            chartCaptureCamera.enabled = true;
            // Waiting for end of frame ensures the camera has finished drawing into the render
            // texture before its pixels are read.
            yield return new WaitForEndOfFrame();
            Texture2D screenshotTexture = new Texture2D(chartRenderTexture.width, chartRenderTexture.height, TextureFormat.ARGB32, false);
            // ReadPixels copies from whichever RenderTexture is active, so it is set here and
            // cleared right after the read.
            RenderTexture.active = chartRenderTexture;
            screenshotTexture.ReadPixels(new Rect(0, 0, chartRenderTexture.width, chartRenderTexture.height), 0, 0);
            screenshotTexture.Apply();
            RenderTexture.active = null;
            chartCaptureCamera.enabled = false;
            chartCaptureCamera.enabled = false;
            capturedBytes = screenshotTexture.EncodeToPNG();
            // Texture2D is a native Unity object, so it is destroyed explicitly once its PNG bytes
            // have been taken.
            Destroy(screenshotTexture);
        }
        // Cleanup and the callback run whether or not the render block executed.
        if (chartCaptureCanvasGO != null) chartCaptureCanvasGO.SetActive(false);
        if (screenBlockerGO != null) screenBlockerGO.SetActive(false);
        onCaptureComplete?.Invoke(capturedBytes);
    }
    
    private void CopyChartData(ChartUtil.Chart source, ChartUtil.Chart destination)
    { }
    
    /// <summary>
    /// Captures the functional capacity rings from raw session data; the rings component and its
    /// RectTransform come from the ring canvas rather than from the shared chart.
    /// </summary>
    public IEnumerator ConfigureAndCaptureOverview(string rawAssessmentSessionData, System.Action<byte[]> onCaptureComplete)
    {
        capturedBytes = null;
        if (screenBlockerGO != null) screenBlockerGO.SetActive(true);
        if (ringCaptureCanvasGO != null) ringCaptureCanvasGO.SetActive(true);
        Main.FunctionalCapacityRings ringsManager =
            ringCaptureCanvasGO != null
                ? ringCaptureCanvasGO.GetComponent<Main.FunctionalCapacityRings>()
                : null;
        // GetComponentInChildren checks the GameObject itself before its children, so when the
        // canvas object carries a RectTransform, that one is returned.
        RectTransform ringsContainerRT =
            ringCaptureCanvasGO != null
                ? ringCaptureCanvasGO.GetComponentInChildren<RectTransform>()
                : null;
        
        if (chartCaptureCamera != null && chartRenderTexture != null && ringsManager != null&& ringsContainerRT != null)
        {
            // The rings must be configured before the end-of-frame wait so that the layout update
            // in that frame includes the new data.
            ringsManager.ConfigureForCapture(rawAssessmentSessionData);
            // Wait a frame for UI layout to update
            yield return new WaitForEndOfFrame();
            chartCaptureCamera.targetTexture = chartRenderTexture;
            chartCaptureCamera.enabled = true;
            yield return new WaitForEndOfFrame();
            // The size is cast to int, truncating the rect: a 812.6 by 400.2 rect gives an 812 by
            // 400 texture.
            Texture2D screenshotTexture = new Texture2D((int)ringsContainerRT.rect.width,(int)ringsContainerRT.rect.height,TextureFormat.ARGB32,false);
            RenderTexture.active = chartRenderTexture;
            // Use rect of ringsContainerRT to grab only those bounds (instead of whole screen)
            screenshotTexture.ReadPixels(new Rect(0,0, ringsContainerRT.rect.width, ringsContainerRT.rect.height), 0, 0);
            screenshotTexture.Apply();
            RenderTexture.active = null;
            chartCaptureCamera.enabled = false;
            capturedBytes = screenshotTexture.EncodeToPNG();
            Destroy(screenshotTexture);
        }
        else
        {
            // Even in this branch the canvas and blocker are hidden and the callback is invoked,
            // with null.
            Debug.LogWarning("ConfigureAndCaptureOverview: Missing ringCaptureCanvasGO, FunctionalCapacityRings, RectTransform, camera, or render texture — cannot capture overview rings.");
        }
        
        if (ringCaptureCanvasGO != null) ringCaptureCanvasGO.SetActive(false);
        if (screenBlockerGO != null) screenBlockerGO.SetActive(false);
        onCaptureComplete?.Invoke(capturedBytes);
    }
    
    public IEnumerator ConfigureAndCaptureTherapiesOverview(System.Collections.Generic.List<ChartConfigurationHelper.GameOverviewData> therapiesOverviewData, System.Action<byte[]> onCaptured)
    {
        // A missing chart is reported as an error and empty data as a warning; both end with a
        // null callback so the caller never waits forever.
        if (ezChartForCapture == null) { Debug.LogError("ConfigureAndCaptureTherapiesOverview: ezChartForCapture is null!"); onCaptured?.Invoke(null); yield break; }
        if (therapiesOverviewData == null || therapiesOverviewData.Count == 0) { Debug.LogWarning("ConfigureAndCaptureTherapiesOverview: No Therapies Overview data to capture."); onCaptured?.Invoke(null); yield break; }
        ChartConfigurationHelper.ConfigureChartForTherapiesOverview(ezChartForCapture, therapiesOverviewData);
        // Yielding the nested coroutine makes this one finish only after the capture does, and the
        // callback is passed through unchanged.
        yield return CaptureChartForPdf(ezChartForCapture, onCaptured);
    }
    
    public IEnumerator ConfigureAndCaptureProgressionScore(System.Collections.Generic.List<(System.DateTime, int score)> sessions, System.Action<byte[]> onCaptured)
    {
        if (ezChartForCapture == null) { Debug.LogError("ConfigureAndCaptureProgressionScore: ezChartForCapture is null!"); onCaptured?.Invoke(null); yield break; }
        if (sessions == null || sessions.Count == 0) { Debug.LogWarning("ConfigureAndCaptureProgressionScore: No progression score data to capture."); onCaptured?.Invoke(null); yield break; }
        ChartConfigurationHelper.ConfigureChartForProgressionScore(ezChartForCapture, sessions);
        yield return CaptureChartForPdf(ezChartForCapture, onCaptured);
    }

    public IEnumerator ConfigureAndCaptureTremor(Main.AssessmentReport tremorReportData, int tremorSeriesIndexInList, float? fixedYAxisMax, System.Action<byte[]> onCaptured)
    {
        if (ezChartForCapture == null) { Debug.LogError("ConfigureAndCaptureTremor: ezChartForCapture is null!"); onCaptured?.Invoke(null); yield break; }
        // The index is bounds-checked here because ConfigureChartForTremor indexes scoresTremor
        // directly.
        if (tremorReportData.scoresTremor == null || tremorSeriesIndexInList < 0 || tremorSeriesIndexInList >= tremorReportData.scoresTremor.Count) { Debug.LogWarning("ConfigureAndCaptureTremor: Tremor data invalid for capture."); onCaptured?.Invoke(null); yield break; }
        ChartConfigurationHelper.ConfigureChartForTremor(ezChartForCapture, tremorReportData, tremorSeriesIndexInList, fixedYAxisMax);
        yield return CaptureChartForPdf(ezChartForCapture, onCaptured);
    }
}

/// <summary>
/// Static helpers that turn raw session lines into chart inputs and write them into a ChartUtil
/// chart.
/// </summary>
public static class ChartConfigurationHelper {

    /// <summary>
    /// The table is looked up again on every access, so it follows the currently selected locale.
    /// </summary>
    private static UnityEngine.Localization.Tables.StringTable _stringTable => UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");

    public class GameOverviewData { public string GameName { get; set; } public float AverageScore { get; set; } public float AverageTimeMinutes { get; set; }}
    /// <summary>
    /// Groups records by scenario ID (field 0) and averages score (field 4) and duration in seconds
    /// (field 3). For example, "5|…|…|90|70" and "5|…|…|150|80" give average score 75 and average
    /// time (1.5+2.5)/2 = 2 minutes.
    /// </summary>
    public static List<GameOverviewData> ProcessTherapyDataForTherapiesOverviewChart(string[] webResult)
    {
        var gameData = new List<GameOverviewData>();
        // A single empty entry is treated the same as no data, and an empty list is returned.
        if (webResult == null || webResult.Length == 0 || (webResult.Length == 1 && string.IsNullOrEmpty(webResult[0])))
        { Debug.LogWarning("ProcessTherapyDataForTherapiesOverviewChart: No therapy session data to process for Therapies Overview chart."); return gameData; }
        var scoresByGame = new Dictionary<int, List<int>>();
        var timesByGame = new Dictionary<int, List<float>>();
        for (int i = 0; i < webResult.Length; i++)
        {
            if (string.IsNullOrWhiteSpace(webResult[i])) continue;
            string[] parts = webResult[i].Split('|');
            if (parts.Length < 5) { Debug.LogWarning($"ProcessTherapyDataForTherapiesOverviewChart: Skipping malformed therapy session entry (fields < 5): {webResult[i]}"); continue; }
            if (int.TryParse(parts[0], out int scenarioID) && int.TryParse(parts[4], out int score) && int.TryParse(parts[3], out int timeSeconds))
            {
                // Both dictionaries gain a key together, so timesByGame always holds each key that
                // scoresByGame has.
                if (!scoresByGame.ContainsKey(scenarioID)) { scoresByGame[scenarioID] = new List<int>(); timesByGame[scenarioID] = new List<float>(); }
                scoresByGame[scenarioID].Add(score);
                // Integer seconds are divided by a float, so 90 becomes 1.5 rather than 1.
                timesByGame[scenarioID].Add(timeSeconds / 60.0f); // Convert seconds to minutes
            } else { Debug.LogWarning($"ProcessTherapyDataForTherapiesOverviewChart: Failed to parse scenarioID, score, or time from: {webResult[i]}"); }
        }
        foreach (var kvp in scoresByGame)
        {
             int scenarioID = kvp.Key; List<int> scores = kvp.Value; List<float> times = timesByGame[scenarioID];
            float avgScore = scores.Count > 0 ? (float)scores.Average() : 0f;
            float avgTime = times.Count > 0 ? times.Average() : 0f;
            string gameName = Control.ScenarioInformation.GetLocalizedScenarioName((TherapyScenarios)scenarioID);
             // A missing or unknown localized name falls back to a label built from the numeric ID
             // so the bar still has a category.
             if (string.IsNullOrEmpty(gameName) || gameName == "Scenario_Unknown") { Debug.LogWarning($"ProcessTherapyDataForTherapiesOverviewChart: Could not get a valid localized name for TherapyScenarios ID {scenarioID}. Using fallback."); gameName = $"Game ID {scenarioID}"; } // Placeholder for missing key
             gameData.Add(new GameOverviewData { GameName = gameName, AverageScore = avgScore, AverageTimeMinutes = avgTime });
        }
        // The result is sorted by display name with the default string comparer, so bar order
        // depends on the localized names.
        return gameData.OrderBy(d => d.GameName).ToList();
    }

    /// <summary>
    /// Builds a column chart with one series of average scores; data point x = i pairs with
    /// category i, so both lists keep the input order.
    /// </summary>
    public static void ConfigureChartForTherapiesOverview(ChartUtil.Chart chart, List<GameOverviewData> therapiesOverviewData)
    {
        ChartUtil.ChartData chartData = chart.GetComponent<ChartUtil.ChartData>();
        if (chartData == null) { Debug.LogError("ConfigureChartForTherapiesOverview: ChartData component missing for Therapies Overview chart."); return; }
        // Clearing first stops series left from an earlier capture on the shared chart from piling
        // up.
        chartData.series.Clear(); chartData.categories.Clear(); chart.chartType = ChartType.Column;
        List<ChartUtil.Data> seriesEntries = new List<ChartUtil.Data>(); List<string> categories = new List<string>();
        for (int i = 0; i < therapiesOverviewData.Count; i++) { seriesEntries.Add(new ChartUtil.Data { x = i, value = therapiesOverviewData[i].AverageScore, show = true }); categories.Add(therapiesOverviewData[i].GameName); }
        ChartUtil.Series seriesData = new ChartUtil.Series { name = _stringTable.GetEntry("Legend_Average_Score").GetLocalizedString(), show = true, colorIndex = 0, data = seriesEntries };
         chartData.series.Add(seriesData);
        chartData.categories = categories; chart.UpdateChart();
    }

    // --- Configuration for Progression Score Chart ---
    public static int DetermineMostPlayedScenarioId(string[] webResult)
    { // webResult format: scenarioID|datetime|difficulty|duration|score|mode
        // Chooses the scenario with the most sessions and returns 0 when there is no usable line;
        // BuildProgressionScoreSessions treats 0 as no scenario.
        if (webResult == null || webResult.Length == 0) return 0;
        var scenarioSessions = new Dictionary<int, List<(int difficulty, int mode, DateTime dt)>>();
        foreach (var line in webResult)
        {
            if (string.IsNullOrWhiteSpace(line)) continue;
            var parts = line.Split('|');
            // Lines need six fields here; unparsed date, difficulty or mode keep their defaults
            // (DateTime.MinValue, 0, 0) and still count as sessions.
            if (parts.Length >= 6 && int.TryParse(parts[0], out int scenarioId))
            {
                DateTime.TryParse(parts[1], out DateTime dt); int.TryParse(parts[2], out int difficulty); int.TryParse(parts[5], out int mode);
                if (!scenarioSessions.ContainsKey(scenarioId))
                {
                    scenarioSessions[scenarioId] = new List<(int, int, DateTime)>();
                }
                scenarioSessions[scenarioId].Add((difficulty, mode, dt));
            }
        }
        if (scenarioSessions.Count == 0) return 0;
        int maxCount = scenarioSessions.Values.Max(sessions => sessions.Count);
        var candidates = scenarioSessions.Where(kv => kv.Value.Count == maxCount).Select(kv => kv.Key).ToList();
        if (candidates.Count == 1) return candidates[0];
        // Ties on session count are broken by each scenario's highest mode value, then its highest
        // difficulty, then its latest session date.
        int maxModePriority = candidates.Max(scenarioId => scenarioSessions[scenarioId].Max(s => s.mode));
        candidates = candidates.Where(c => scenarioSessions[c].Max(s => s.mode) == maxModePriority).ToList();
        if (candidates.Count == 1) return candidates[0];
        int maxDifficulty = candidates.Max(scenarioId => scenarioSessions[scenarioId].Max(s => s.difficulty));
        // For example, if scenarios 2 and 7 both have four sessions and the same top mode, but
        // their top difficulties are 3 and 2, scenario 2 is returned.
        candidates = candidates.Where(c => scenarioSessions[c].Max(s => s.difficulty) == maxDifficulty).ToList();
        if (candidates.Count == 1) return candidates[0];
        return candidates.OrderByDescending(scenarioId => scenarioSessions[scenarioId].Max(s => s.dt)).First();
    }
    
    public static List<(DateTime dt, int score)> BuildProgressionScoreSessions(string[] webResult, int scenarioId)
    {
        var sessions = new List<(DateTime, int)>();
        // Scenario 0 gives an empty list, matching the no-data result of
        // DetermineMostPlayedScenarioId.
        if (webResult == null || scenarioId == 0) return sessions;
        foreach (var line in webResult)
        {
            if (string.IsNullOrWhiteSpace(line)) continue;
            var parts = line.Split('|');
            // Only five fields are required here, one fewer than in DetermineMostPlayedScenarioId,
            // so a line can count here without being counted there.
            if (parts.Length >= 5 && int.TryParse(parts[0], out int sid) && sid == scenarioId && int.TryParse(parts[4], out int score))
            {
                // A date that fails to parse becomes DateTime.MinValue and so sorts before every
                // real session.
                DateTime.TryParse(parts[1], out DateTime dt); sessions.Add((dt, score));
            }
        }
        return sessions.OrderBy(s => s.Item1).ToList();
    }
    /// <summary>
    /// Draws the chosen scenario's scores as a line over time; the sessions are expected to be in
    /// date order already, as BuildProgressionScoreSessions returns them.
    /// </summary>
    public static void ConfigureChartForProgressionScore(ChartUtil.Chart chart, List<(DateTime dt, int score)> sessions)
    {
        ChartUtil.ChartData chartData = chart.GetComponent<ChartUtil.ChartData>();
        if (chartData == null) { Debug.LogError("ConfigureChartForProgressionScore: ChartData component missing for Progression Score chart."); return; }
        chartData.series.Clear(); chartData.categories.Clear();
        chart.chartType = ChartType.Line;
         List<string> timestamps = sessions.Select(s => s.dt.ToString("yyyy-MM-dd HH:mm:ss")).ToList();
        // DataSmoother.DownsampleSessions expects List<List<float>> (each series is a list of points)
        List<List<float>> sessionValues = sessions.Select(s => new List<float> { (float)s.score }).ToList();
        // The loop below reads downsampledTimestamps with the same index as downsampledValues, so
        // the two outputs must be the same length.
        DataSmoother.DownsampleSessions(timestamps, sessionValues, 10, out var downsampledTimestamps, out var downsampledValues);
        List<ChartUtil.Data> seriesEntries = new List<ChartUtil.Data>(); List<string> categoryLabels = new List<string>();
        // A point with an empty value list is plotted as 0 rather than skipped, so it keeps its
        // place on the axis.
        for (int i = 0; i < downsampledValues.Count; i++) { float value = downsampledValues[i].Count > 0 ? downsampledValues[i][0] : 0f; seriesEntries.Add(new ChartUtil.Data { x = i, value = value, show = true }); categoryLabels.Add(downsampledTimestamps[i]); }
        ChartUtil.Series seriesData = new ChartUtil.Series { name = _stringTable.GetEntry("Legend_Score").GetLocalizedString(), show = true, colorIndex = 0, data = seriesEntries };
         chartData.series.Add(seriesData); chartData.categories = categoryLabels;
        chart.UpdateChart(); // Call UpdateChart AFTER data is set
    }

    // --- Configuration for Tremor FFT Chart ---
     public static void ConfigureChartForTremor(ChartUtil.Chart chart, AssessmentReport reportData, int tremorSeriesIndexInList, float? fixedYAxisMax)
     {
         ChartUtil.ChartData chartData = chart.GetComponent<ChartUtil.ChartData>();
         // Options are optional: without them the data is still set, but the axis and culture
         // settings below are skipped.
         ChartUtil.ChartOptions chartOptions = chart.GetComponent<ChartUtil.ChartOptions>(); // Needed for fixed YAxis
         if (chartData == null) { Debug.LogError("ConfigureChartForTremor: ChartData component missing for Tremor chart."); return; }
         chartData.series.Clear(); chartData.categories.Clear();
         chart.chartType = ChartType.Line;
         // There is no bounds check here; the index must already be valid, as
         // ConfigureAndCaptureTremor ensures.
         Series originalFftSeries = reportData.scoresTremor[tremorSeriesIndexInList];
         if (originalFftSeries == null || originalFftSeries.data == null) { Debug.LogError("ConfigureChartForTremor: FFT Series data is null for Tremor chart."); return; }
         // Only frequencies from 3 to 12 Hz inclusive are kept, in ascending order; points at 2.5
         // or 12.5 are dropped.
         var subsetData = originalFftSeries.data.Where(d => d.x >= 3.0f && d.x <= 12.0f).OrderBy(d => d.x).ToList();
         Series chartSeries = new Series { name = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Title_Tremor_Amplitude"), show = originalFftSeries.show, colorIndex = originalFftSeries.colorIndex, data = subsetData };
         // One category label is added per kept point, using the "F0" format plus "Hz", so labels
         // line up with the data points.
         foreach(var item in subsetData) { chartData.categories.Add($"{Control.StringFormatter.formatFloat(item.x, "F0")}Hz"); }
         chartData.series.Add(chartSeries);
         // Configure Chart Options specific to Tremor graph (e.g., column width, spacing, max Y)
         if (chartOptions != null)
         {
             chartOptions.plotOptions.columnStacking = ChartUtil.ColumnStacking.None;
             // The culture name comes from the selected locale's code and becomes an empty string
             // when no locale is selected.
             chartOptions.plotOptions.cultureInfoName = UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale?.Identifier.Code ?? "";
             // A fixed maximum applies only when it is given and positive; null, zero or a
             // negative value leaves the axis automatic.
             if (fixedYAxisMax.HasValue && fixedYAxisMax.Value > 0) {
                chartOptions.yAxis.autoAxisValues = false; chartOptions.yAxis.min = 0; chartOptions.yAxis.max = fixedYAxisMax.Value;
             } else { chartOptions.yAxis.autoAxisValues = true; }
         }
         chart.UpdateChart(); // Call UpdateChart AFTER all options and data are set.
     }
}
