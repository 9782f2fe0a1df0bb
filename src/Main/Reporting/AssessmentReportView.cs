/*
 * Builds the on-screen charts for assessment reports. It is a plain class that receives chart
 * templates, a scroll chart and five dropdowns, and it switches which of them are visible for each
 * kind of report. Reaching reports clone the grid template four times, one clone per mode, and
 * fill the clones in a coroutine run on another object's component. Tremor reports clone the line
 * template once and plot one or two frequency series chosen from two date dropdowns, while other
 * reports feed the shared scroll chart. Each entry point stores the report in _currentReport
 * first, and later redraws read that stored report together with the current dropdown values.
 * Cloned charts are kept in a four-slot array and destroyed at the start of each reaching or
 * tremor redraw.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Main.Reporting;
using UnityEngine;
using Localization = UnityEngine.Localization.Settings.LocalizationSettings;

namespace Main.Reporting
{
    /// <summary>
    /// Handles rendering of different assessment report types.
    /// </summary>
    public class AssessmentReportView
    {
        /// <summary>
        /// Used only by RedrawGeneralChart, which activates it and fills it through FillChart.
        /// </summary>
        private readonly ScrollChart _chart;
        /// <summary>
        /// Template cloned once per tremor redraw into slot 0 of the instance array.
        /// </summary>
        private readonly GameObject _oldChart;
        /// <summary>
        /// Parent for cloned charts; it is shown for reaching and tremor reports and hidden for
        /// general reports, which draw into _chart instead.
        /// </summary>
        private readonly GameObject _oldGraph;
        /// <summary>
        /// Template cloned four times by the reaching routine, once per mode.
        /// </summary>
        private readonly GameObject _oldChartGrid;

        // Dropdown references
        private readonly TMP_Dropdown _galterioDropdown;
        /// <summary>
        /// This and the dropdown above are hidden by every entry point; only their visibility is
        /// touched here.
        /// </summary>
        private readonly TMP_Dropdown _difficultyDropdown;
        /// <summary>
        /// Holds one option per AdvancedDropdownOptions entry; its selected index picks the
        /// parameter for reaching charts or the series for general charts.
        /// </summary>
        private readonly TMP_Dropdown _firstSettingDropdown;
        /// <summary>
        /// The selected index maps directly onto entryDate and scoresTremor.
        /// </summary>
        private readonly TMP_Dropdown _tremorDateStartDropdown;
        /// <summary>
        /// Its first option is a "---" placeholder, so its index minus one gives the comparison
        /// entry, and index 0 means no comparison.
        /// </summary>
        private readonly TMP_Dropdown _tremorDateEndDropdown;

        // runtime state
        private AssessmentReport _currentReport;
        /// <summary>
        /// Kept in the same order as the first-setting dropdown options, so a dropdown index reads
        /// the matching dataIndex, unit and preLocalizedUnit in RedrawGeneralChart.
        /// </summary>
        private List<AdvancedDropdownOptions> _dropdownOptions;

        // chart instances reference for reaching assessment
        private readonly GameObject[] _chartInstances = new GameObject[4];

        // Constructor to inject dependencies
        public AssessmentReportView(
            ScrollChart chart,
            GameObject oldChart,
            GameObject oldGraph,
            GameObject oldChartGrid,
            TMP_Dropdown galterioDropdown,
            TMP_Dropdown difficultyDropdown,
            TMP_Dropdown firstSettingDropdown,
            TMP_Dropdown tremorDateStartDropdown,
            TMP_Dropdown tremorDateEndDropdown)
        {
            // References are stored as given; the show methods use the dropdowns without checks,
            // so each one must be supplied.
            this._chart = chart;
            this._oldChart = oldChart;
            this._oldGraph = oldGraph;
            this._oldChartGrid = oldChartGrid;
            this._galterioDropdown = galterioDropdown;
            this._difficultyDropdown = difficultyDropdown;
            this._firstSettingDropdown = firstSettingDropdown;
            this._tremorDateStartDropdown = tremorDateStartDropdown;
            this._tremorDateEndDropdown = tremorDateEndDropdown;
        }

        /// <summary>
        /// Destroys old chart instances.
        /// </summary>
        public void DestroyChartInstances()
        {
            if (this._chartInstances == null)
                return;

            // Walks all four slots, although a tremor redraw fills only slot 0; empty slots are
            // skipped.
            foreach (var chart in this._chartInstances)
            {
                if (chart != null)
                {
                    // Destroy is deferred until the end of the frame, so deactivating first hides
                    // the old chart at once and keeps it from overlapping new clones created in
                    // the same frame.
                    chart.SetActive(false);
                    GameObject.Destroy(chart);
                }
            }
        }

        /// <summary>
        /// Shows the reaching assessment report. This is called after the report has been processed.
        /// </summary>
        public void ShowReachingList(AssessmentReport report, List<AdvancedDropdownOptions> dropdownOptions)
        {
            // Stored so the coroutine and later dropdown changes read this report.
            _currentReport = report;
            // Reaching uses only the first-setting dropdown; the other four are hidden.
            this._galterioDropdown.gameObject.SetActive(false);
            this._difficultyDropdown.gameObject.SetActive(false);
            this._tremorDateStartDropdown.gameObject.SetActive(false);
            this._tremorDateEndDropdown.gameObject.SetActive(false);
            this._firstSettingDropdown.gameObject.SetActive(true);

            // The option list is rebuilt before the refresh, so the label shows text from the new
            // list.
            PopulateFirstSettingDropdown(dropdownOptions);

            this._firstSettingDropdown.RefreshShownValue();
            // This class is not a MonoBehaviour, so the routine runs on the component reached
            // through Control.LocationPointer.currentReport; the charts are built over two frames,
            // not during this call.
            Control.LocationPointer.currentReport.StartCoroutine(ShowReachingReportRoutine());
        }

        /// <summary>
        /// Populates the first setting dropdown.
        /// </summary>
        private void PopulateFirstSettingDropdown(List<AdvancedDropdownOptions> dropdownOptions)
        {
            // Keeps the list so later dropdown indices map back to these entries.
            this._dropdownOptions = dropdownOptions;
            List<TMP_Dropdown.OptionData> options = new();
            foreach (var option in this._dropdownOptions)
            {
                // Option text is the localized parameter name, in list order, so option i matches
                // _dropdownOptions[i].
                options.Add(new TMP_Dropdown.OptionData(option.parameterName.GetLocalizedString()));
            }
            // Clearing before adding keeps options from an earlier report from piling up.
            this._firstSettingDropdown.ClearOptions();
            this._firstSettingDropdown.AddOptions(options);
        }


        /// <summary>
        /// Rebuilds the four reaching charts. It clones and configures them, takes one score per
        /// aggregated session for each mode, and sets axes and date labels. It then waits a frame
        /// before calling UpdateChart and turning legends off. It reads _currentReport, so a report
        /// must have been stored first.
        /// </summary>
        private IEnumerator ShowReachingReportRoutine()
        {
            // Previous clones are removed first so the four new ones take their slots.
            this.DestroyChartInstances();
            if (this._oldGraph != null)
            {
                this._oldGraph.SetActive(true);
            }

            // Read once; a dropdown change restarts the whole routine rather than altering a run
            // in progress.
            var parameterIndex = this._firstSettingDropdown.value;

            for (int i = 0; i < 4; i++)
            {
                // If either template reference is missing, the routine stops before any data is
                // built.
                if (this._oldGraph == null || this._oldChartGrid == null)
                {
                    Debug.LogError("AssessmentReportView: _oldGraph or _oldChartGrid is null. Cannot instantiate reaching charts.");
                    yield break;
                }

                // Each clone is parented to _oldGraph so the four charts appear together inside
                // it.
                this._chartInstances[i] = GameObject.Instantiate(_oldChartGrid, this._oldGraph.transform);

                if (this._chartInstances[i].GetComponent<ChartUtil.ChartOptions>() != null)
                {
                    // Stacking and number culture are set only when the clone carries
                    // ChartOptions; the culture name is the selected locale's code, or an empty
                    // string when no locale is selected.
                    this._chartInstances[i].GetComponent<ChartUtil.ChartOptions>().plotOptions.columnStacking = ChartUtil.ColumnStacking.normal;
                    var currentLocale = Localization.SelectedLocale;
                    this._chartInstances[i].GetComponent<ChartUtil.ChartOptions>().plotOptions.cultureInfoName = currentLocale != null ? currentLocale.Identifier.Code : "";
                }
            }

            // Get data for all 4 charts, aligned with entryDate
            List<List<ChartUtil.Data>> dataForCharts = new(); // List of 4 ChartUtil.Data lists
            // One data list per mode chart, indexed the same way as _chartInstances.
            for (int i = 0; i < 4; i++)
            {
                dataForCharts.Add(new List<ChartUtil.Data>()); // Initialize each list
            }

            // Dates and scores are reversed together, so position k in both lists still refers to
            // the same session.
            var sessionDatesOriginal = _currentReport.entryDate.AsEnumerable().Reverse().ToList(); // Capture original dates
            var allSessionScores = _currentReport.scores.AsEnumerable().Reverse().ToList(); // Capture all scores

            // Use DataSmoother to get aggregated session data
            DataSmoother.DownsampleSessions(sessionDatesOriginal, allSessionScores, 10, out var aggregatedDates, out var aggregatedSessionScores);

            // Populate dataForCharts using the *aggregated* scores
            for (var sessionIdx = 0; sessionIdx < aggregatedSessionScores.Count; sessionIdx++)
            {
                // Each aggregated session holds one flat list of scores covering all four modes.
                var currentSessionScores = aggregatedSessionScores[sessionIdx];

                // Ensure there are enough scores for the current session and parameterIndex
                // parameterIndex is the offset of the parameter within each chart's block of 8 scores
                // We need parameterIndex + 0, parameterIndex + 8, parameterIndex + 16, parameterIndex + 24
                if (currentSessionScores.Count < parameterIndex + 1 + (8 * 3))
                {
                    // Example: with parameterIndex 2 the routine needs indices 2, 10, 18 and 26,
                    // so a session with fewer than 27 scores ends up here.
                    Debug.LogWarning($"AssessmentReportView: Session {sessionIdx} scores count ({currentSessionScores.Count}) is insufficient for parameterIndex {parameterIndex}. Skipping data points for this session.");
                    // For each chart, add a placeholder data point if the session data is missing
                    for (int i = 0; i < 4; i++)
                    {
                        // Hidden zero points keep every chart at one point per aggregated session,
                        // so x values stay aligned with aggregatedDates.
                        ChartUtil.Data dataPoint = new() { x = sessionIdx, value = 0, show = false };
                        dataForCharts[i].Add(dataPoint);
                    }
                    continue; // Skip to the next session
                }

                // Add a data point for each chart from the current session
                for (int i = 0; i < 4; i++) // 4 charts correspond to 4 modes
                {
                    // Example: chart 3 with parameterIndex 5 reads index 3 * 8 + 5 = 29.
                    var valueIndex = i * 8 + parameterIndex; // Calculate the correct score index for this chart
                    if (valueIndex < currentSessionScores.Count)
                    {
                        ChartUtil.Data data = new();
                        // x is the aggregated session position, which the category loop below uses
                        // to look up the date label.
                        data.x = sessionIdx; // Use the aggregated session index (0, 1, 2, ...) for chart X-axis
                        data.value = currentSessionScores[valueIndex];
                        data.show = true;
                        dataForCharts[i].Add(data);
                    }
                    else
                    {
                        // Add a placeholder if this specific score is missing within a valid session
                        ChartUtil.Data dataPoint = new() { x = sessionIdx, value = 0, show = false };
                        // The same hidden placeholder as above, used here for a single missing
                        // score.
                        dataForCharts[i].Add(dataPoint);
                    }
                }
            }

            // Prepare series names for the 4 charts
            List<string> seriesNames = new List<string>
            {
                    Localization.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Galterio_Mode_Bimanual_Pad"),
                    Localization.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Galterio_Mode_Unimanual_Pad"),
                    Localization.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Galterio_Mode_Bimanual_Vertical"),
                    Localization.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Galterio_Mode_Unimanual_Vertical")
                };


            // Populate and update each chart
            for (var i = 0; i < 4; i++)
            {
                // A clone without ChartData gets no series, axis settings or categories in this
                // loop.
                if (this._chartInstances[i] == null || this._chartInstances[i].GetComponent<ChartUtil.ChartData>() == null)
                {
                    Debug.LogError($"AssessmentReportView: Chart instance {i} or its ChartData component is null. Skipping chart setup.");
                    continue;
                }

                // Series are cleared because the clone carries whatever series the template had.
                this._chartInstances[i].GetComponent<ChartUtil.ChartData>().series.Clear();

                // Add the single series for this specific chart
                if (i < dataForCharts.Count && dataForCharts[i] != null)
                {
                    // colorIndex follows the chart index, so each mode keeps its own colour slot.
                    ChartUtil.Series series = new();
                    series.name = seriesNames[i];
                    series.show = true;
                    series.colorIndex = i;
                    series.data = dataForCharts[i];
                    this._chartInstances[i].GetComponent<ChartUtil.ChartData>().series.Add(series);
                }
                else
                {
                    // Add an empty series if no data for this chart
                    ChartUtil.Series emptySeries = new() { name = seriesNames[i], show = true, data = new List<ChartUtil.Data>() };
                    // This fallback leaves each chart with exactly one named series even when no
                    // data list exists.
                    this._chartInstances[i].GetComponent<ChartUtil.ChartData>().series.Add(emptySeries);
                    Debug.LogWarning($"AssessmentReportView: dataForCharts[{i}] is null or out of bounds. Adding empty series to chart {i}.");
                }

                // Auto scaling is turned off so all four charts share the fixed range from 0 to 10
                // and can be compared directly.
                this._chartInstances[i].GetComponent<ChartUtil.ChartOptions>().yAxis.autoAxisValues = false;
                this._chartInstances[i].GetComponent<ChartUtil.ChartOptions>().yAxis.min = 0;
                this._chartInstances[i].GetComponent<ChartUtil.ChartOptions>().yAxis.max = 10;
                this._chartInstances[i].GetComponent<ChartUtil.ChartOptions>().yAxis.axisDivision = 5;

                // Ensure Y-axis labels are enabled for reaching charts
                this._chartInstances[i].GetComponent<ChartUtil.ChartOptions>().yAxis.enableLabel = true;
                this._chartInstances[i].GetComponent<ChartUtil.ChartOptions>().xAxis.enableLabel = true;

                // Set a Y-axis title in seconds only for parameterIndex 6
                if (parameterIndex == 6)
                {
                    // Only parameter index 6 gets a title, the localized seconds label; every
                    // other parameter has the title switched off.
                    this._chartInstances[i].GetComponent<ChartUtil.ChartOptions>().yAxis.enableTitle = true;
                    this._chartInstances[i].GetComponent<ChartUtil.ChartOptions>().yAxis.title = Localization.StringDatabase.GetTable("GalterioLanguagesTable").GetEntry("Result_Value_Seconds").GetLocalizedString();
                }
                else
                {
                    this._chartInstances[i].GetComponent<ChartUtil.ChartOptions>().yAxis.enableTitle = false;
                }

                // Set the categories (dates) for this specific chart
                var chartData = this._chartInstances[i].GetComponent<ChartUtil.ChartData>();
                // Categories are rebuilt with one entry per data point, in data order.
                chartData.categories.Clear();
                if (dataForCharts[i].Count > 0)
                {
                    // Get the aggregated dates matching the x-values of the processed series
                    for (var dataIdx = 0; dataIdx < dataForCharts[i].Count; dataIdx++)
                    {
                        // x was set from the aggregated session index, so it indexes
                        // aggregatedDates directly.
                        var sessionIndex = (int)dataForCharts[i][dataIdx].x; // Get the x value (chart index)

                        // Example: if aggregatedDates has 4 entries and x is 5, the label becomes
                        // "S6".
                        if (sessionIndex < aggregatedDates.Count)
                        {
                            // Add the date string from the aggregated list
                            chartData.categories.Add(aggregatedDates[sessionIndex]);
                        }
                        else
                        {
                            // Fallback: Use a generic label if the date is missing
                            chartData.categories.Add($"S{sessionIndex + 1}");
                        }
                    }
                }
                else
                {
                    Debug.LogWarning($"AssessmentReportView: Reaching chart {i}: No data points, no categories added.");
                }
            }

            // Waits one frame so the deactivated old clones are destroyed and the new clones have
            // run their Unity start-up before the charts are drawn.
            yield return null;

            // Update all 4 charts at once
            for (var i = 0; i < 4; i++)
            {
                if (this._chartInstances[i] != null)
                {
                    // Drawing happens only after all four charts have their series, axes and
                    // categories set.
                    this._chartInstances[i].GetComponent<ChartUtil.Chart>().UpdateChart();
                }
            }

            // Disable legends for all 4 charts
            for (var i = 0; i < 4; i++)
            {
                if (this._chartInstances[i] != null)
                {
                    // Legends are looked for among the children of the clone's second child, and
                    // any ChartLegend found there is disabled.
                    foreach (Transform child in this._chartInstances[i].transform.GetChild(1))
                    {
                        var chartLegend = child.GetComponent<ChartUtil.ChartLegend>();
                        if (chartLegend != null)
                        {
                            chartLegend.enabled = false;
                        }
                    }
                }
            }
        }

        #region Tremor Report

        /// <summary>
        /// Shows the tremor report.
        /// </summary>
        public void ListTremorReports(AssessmentReport report)
        {
            // Stored so ShowTremorReport works on this report.
            _currentReport = report;
            this._galterioDropdown.gameObject.SetActive(false);
            this._difficultyDropdown.gameObject.SetActive(false);
            this._tremorDateStartDropdown.gameObject.SetActive(true);
            this._tremorDateEndDropdown.gameObject.SetActive(true);

            // Options are rebuilt from scratch for each report.
            this._tremorDateStartDropdown.options.Clear();
            this._tremorDateEndDropdown.options.Clear();

            // This placeholder is added only to the end dropdown; choosing it turns comparison off
            // in ShowTremorReport.
            this._tremorDateEndDropdown.options.Add(new TMP_Dropdown.OptionData() { text = "---" });
            if (_currentReport.entryDate != null)
            {
                for (int i = 0; i < _currentReport.entryDate.Count; i++)
                {
                    // Both dropdowns show the same formatted dates, so start index k and end index
                    // k + 1 refer to the same entry.
                    string formattedDate = Control.StringFormatter.DateParser(_currentReport.entryDate[i]);
                    this._tremorDateStartDropdown.options.Add(new TMP_Dropdown.OptionData() { text = formattedDate });
                    this._tremorDateEndDropdown.options.Add(new TMP_Dropdown.OptionData() { text = formattedDate });
                }
            }
            else
            {
                Debug.LogWarning("AssessmentReportView: No entry dates available for Tremor Report dropdown.");
            }

            // True only when the report has at least one date; otherwise the start dropdown stays
            // empty.
            if (this._tremorDateStartDropdown.options.Count > 0)
            {
                this._tremorDateStartDropdown.value = 0;
                // Defaults the end dropdown to its last option, the last entry date. Example:
                // three dates give end value 3, which is entry index 2, so the view opens in
                // comparison mode. With a single date both dropdowns point at entry 0, and only
                // one series is drawn.
                this._tremorDateEndDropdown.value = this._tremorDateEndDropdown.options.Count - 1;
            }

            this._tremorDateStartDropdown.RefreshShownValue();
            this._tremorDateEndDropdown.RefreshShownValue();

            // Draws at once with the defaults chosen above.
            this.ShowTremorReport();
        }

        /// <summary>
        /// Shows the tremor report.
        /// </summary>
        public void ShowTremorReport()
        {
            // Reads both dropdown values and _currentReport on every call, so it redraws from
            // whatever is currently selected.
            this.DestroyChartInstances();
            if (this._oldGraph != null)
            {
                this._oldGraph.SetActive(true);
            }

            var start = this._tremorDateStartDropdown.value;
            // An empty scoresTremor list, or a start value beyond it, stops the redraw here before
            // any clone is made.
            if (start < 0 || start >= _currentReport.scoresTremor.Count)
            {
                Debug.LogError($"AssessmentReportView.ShowTremorReport: Invalid index for scoresTremor: {start}, scoresTremor count: {_currentReport.scoresTremor.Count}.");
                return; // Cannot proceed without valid start index
            }

            // Example: end value 0 ("---") gives -1 and a single series; end value 3 gives entry
            // index 2.
            var end = this._tremorDateEndDropdown.value - 1;
            bool isCompareMode = end >= 0;

            // Tremor uses only slot 0 of the instance array.
            this._chartInstances[0] = GameObject.Instantiate(_oldChart, this._oldGraph.transform);
            // The number of colours in the template's palette, used below as a colour index.
            var colorCount = this._chartInstances[0].GetComponent<ChartUtil.ChartOptions>().plotOptions.dataColor.Length;

            // Only points with x from 3 to 12 inclusive are kept, sorted by x; these x values
            // later become the Hz labels.
            var startSeries = _currentReport.scoresTremor[start];
            // Example: with a palette of 5 colours, a single series gets colorIndex 5, while
            // comparison mode gives the start series 1 and the end series 5.
            var lineStart2 = isCompareMode ? 1 : colorCount; // Offset color index if comparing
            ChartUtil.Series seriesDataStart = new()
            {
                name = Control.StringFormatter.DateParser(_currentReport.entryDate[start]),
                show = true,
                colorIndex = lineStart2,
                data = startSeries.data.Where(d => d.x >= 3 && d.x <= 12).OrderBy(d => d.x).ToList()
            };

            // Nullable because it is built only in comparison mode.
            ChartUtil.Series? seriesDataEnd = null;
            // These starting values are placeholders; the first shown point replaces both.
            float overallMin = float.MaxValue;
            float overallMax = float.MinValue;
            bool anyDataFound = false;

            if (isCompareMode)
            {
                // end indexes both scoresTremor and entryDate.
                var endSeries = _currentReport.scoresTremor[end];
                seriesDataEnd = new()
                {
                    name = Control.StringFormatter.DateParser(_currentReport.entryDate[end]),
                    show = true,
                    colorIndex = colorCount, // Default color index for end series
                    data = endSeries.data.Where(d => d.x >= 3 && d.x <= 12).OrderBy(d => d.x).ToList()
                };
            }

            // Calculate min/max across both series if comparing
            var dataToCompare = new List<ChartUtil.Data>();
            // The range covers only points that are actually plotted, so an end series equal to
            // the start is left out of both the range and the chart.
            dataToCompare.AddRange(seriesDataStart.data);
            if (isCompareMode && start != end)
            {
                dataToCompare.AddRange(seriesDataEnd.data);
            }

            if (dataToCompare.Count > 0)
            {
                foreach (var dataPoint in dataToCompare)
                {
                    // Hidden points do not affect the range.
                    if (dataPoint.show)
                    {
                        if (!anyDataFound)
                        {
                            overallMin = dataPoint.value;
                            overallMax = dataPoint.value;
                            anyDataFound = true;
                        }
                        else
                        {
                            if (dataPoint.value < overallMin) overallMin = dataPoint.value;
                            if (dataPoint.value > overallMax) overallMax = dataPoint.value;
                        }
                    }
                }
            }

            if (anyDataFound)
            {
                this._chartInstances[0].GetComponent<ChartUtil.ChartOptions>().yAxis.autoAxisValues = false;
                // Example: shown values from 0.2 to 1.5 give a range of 0 to 1.65; a minimum of
                // -0.3 puts the bottom at -0.4, and a maximum of exactly 0 puts the top at 0.1.
                float calcMin = overallMin > 0 ? 0 : overallMin - 0.1f;
                float calcMax = overallMax == 0 ? 0.1f : overallMax + (overallMax * .1f);
                this._chartInstances[0].GetComponent<ChartUtil.ChartOptions>().yAxis.min = calcMin;
                this._chartInstances[0].GetComponent<ChartUtil.ChartOptions>().yAxis.max = calcMax;
            }
            else
            {
                // With no shown points the chart falls back to automatic scaling.
                this._chartInstances[0].GetComponent<ChartUtil.ChartOptions>().yAxis.autoAxisValues = true;
            }

            // Divisions, labels, culture and stacking are set the same way whether or not
            // comparison is on.
            this._chartInstances[0].GetComponent<ChartUtil.ChartOptions>().yAxis.axisDivision = 10;
            this._chartInstances[0].GetComponent<ChartUtil.ChartOptions>().yAxis.enableLabel = true;
            this._chartInstances[0].GetComponent<ChartUtil.ChartOptions>().xAxis.enableLabel = true;
            var currentLocale = Localization.SelectedLocale;
            // An empty culture name is used when no locale is selected, as in the reaching charts.
            this._chartInstances[0].GetComponent<ChartUtil.ChartOptions>().plotOptions.cultureInfoName = currentLocale != null ? currentLocale.Identifier.Code : "";
            this._chartInstances[0].GetComponent<ChartUtil.ChartOptions>().plotOptions.columnStacking = ChartUtil.ColumnStacking.normal;

            var localizedYAxisTitle = Localization.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Title_Amplitude");
            this._chartInstances[0].GetComponent<ChartUtil.ChartOptions>().yAxis.title = localizedYAxisTitle;

            // The clone is set to a line chart whatever type the template had.
            this._chartInstances[0].GetComponent<ChartUtil.Chart>().chartType = ChartUtil.ChartType.Line;
            this._chartInstances[0].GetComponent<ChartUtil.ChartData>().series.Clear();
            // The start series goes first; the end series is added only when it refers to a
            // different entry.
            this._chartInstances[0].GetComponent<ChartUtil.ChartData>().series.Add(seriesDataStart);
            if (isCompareMode && start != end)
            {
                this._chartInstances[0].GetComponent<ChartUtil.ChartData>().series.Add(seriesDataEnd);
            }

            // Labels come from the start series only, in its sorted order; for example, x 3
            // becomes "3Hz".
            this._chartInstances[0].GetComponent<ChartUtil.ChartData>().categories.Clear();
            foreach (var data in seriesDataStart.data)
            {
                this._chartInstances[0].GetComponent<ChartUtil.ChartData>().categories.Add(Control.StringFormatter.formatFloat(data.x, "F0") + "Hz");
            }

            // The true argument also finds legends on inactive child objects; unlike the reaching
            // charts, legends are turned on here.
            foreach (var chartLegend in this._chartInstances[0].GetComponentsInChildren<ChartUtil.ChartLegend>(true))
            {
                chartLegend.enabled = true;
            }

            // Drawn within this call, with no frame wait.
            this._chartInstances[0].GetComponent<ChartUtil.Chart>().UpdateChart();
        }

        #endregion Tremor Report

        /// <summary>
        /// General show report method, for any report type.
        /// </summary>
        public void GeneralShowReport(AssessmentReport report, List<AdvancedDropdownOptions> dropdownOptions)
        {
            // Entry point for report kinds drawn on the shared scroll chart.
            _currentReport = report;

            // Clones from an earlier reaching or tremor view are removed, and their container is
            // hidden because this path draws only into _chart.
            this.DestroyChartInstances();

            if (this._oldGraph != null)
            {
                this._oldGraph.SetActive(false);
            }

            this._galterioDropdown.gameObject.SetActive(false);
            this._difficultyDropdown.gameObject.SetActive(false);
            this._tremorDateStartDropdown.gameObject.SetActive(false); // Tremor Report dropdowns
            this._tremorDateEndDropdown.gameObject.SetActive(false); // Tremor Report dropdowns

            // The first-setting dropdown is reset to option 0, so the dropdown and the chart drawn
            // below start in step.
            PopulateFirstSettingDropdown(dropdownOptions);
            this._firstSettingDropdown.value = 0;
            this._firstSettingDropdown.RefreshShownValue();
            // Shown only when there is more than one option; with a single option it stays hidden,
            // but option 0 is still drawn.
            this._firstSettingDropdown.gameObject.SetActive(this._firstSettingDropdown.options.Count() > 1);

            this.RedrawGeneralChart(0);
        }

        /// <summary>
        /// Reacts to a change of the first-setting dropdown using the report stored by the last
        /// entry point; nothing happens before any report has been shown.
        /// </summary>
        public void DropdownFirstSettingOnChange()
        {
            if (_currentReport == null)
                return;

            var optionIndex = this._firstSettingDropdown.value;

            // type is an int cast to the Assessments enum; types not listed fall through to
            // default and do nothing.
            switch ((Assessments)this._currentReport.type)
            {
                // Reaching reruns the whole coroutine, which destroys and rebuilds its four clones
                // and reads the new dropdown value itself.
                case Assessments.Reaching:
                    // Reaching is handled by ShowReachingReportRoutine, not generic redraw
                    Control.LocationPointer.currentReport.StartCoroutine(ShowReachingReportRoutine());
                    break;
                case Assessments.ROM_Shoulder_Flexion_Extension:
                case Assessments.Stability_Assisted:
                case Assessments.Stability_Unassisted:
                case Assessments.Rapid_Baseline:
                case Assessments.Precision_And_Motor_Control:
                case Assessments.Bimanual_Synergy:
                case Assessments.Functional_Speed_And_Reaction:
                    // These report types redraw the shared chart for the newly chosen option.
                    this.RedrawGeneralChart(optionIndex);
                    break;
                // These types ignore the first-setting dropdown here.
                case Assessments.Tracking:
                case Assessments.Tremor:
                case Assessments.ROM_Elbow_Flexion_Extension:
                    break;
                default:
                    // No specific dropdown change handling for other report types
                    break;
            }
        }

        /// <summary>
        /// Handles drawing a general report (not Reaching or Tremor) based on dropdown selection.
        /// </summary>
        private void RedrawGeneralChart(int optionIndex)
        {
            // Prepare data series
            var sessionScores = _currentReport.scores.AsEnumerable().Reverse().ToList();
            // Dates and scores are reversed together, as in the reaching view. Each label takes
            // five characters from index 5, which for a yyyy-MM-dd date is the MM-dd part, so
            // every date must be at least 10 characters long.
            var labels = _currentReport.entryDate.AsEnumerable().Reverse().Select(d => d.Substring(5, 5)).ToList(); // MM-dd

            List<ChartUtil.Series> seriesdata = new();

            // Stability reports with option 2 selected switch to a four-zone bar chart; every
            // other case draws a single line series.
            bool isStabilityZoneChart = (this._currentReport.type == (int)Assessments.Stability_Assisted ||
                                         this._currentReport.type == (int)Assessments.Stability_Unassisted) &&
                                        optionIndex == 2;

            if (isStabilityZoneChart)
            {
                // Score indices 2 to 5 hold the four zones, in the order of zoneNames.
                var zoneIndices = new int[] { 2, 3, 4, 5 }; // TL, TR, BL, BR
                var zoneNames = new string[] { "Top Left", "Top Right", "Bottom Left", "Bottom Right" };
                for (int i = 0; i < zoneIndices.Length; i++)
                {
                    var dIndex = zoneIndices[i];
                    // Sessions too short for the zone index get 0 rather than being skipped, so
                    // every series keeps one point per session.
                    var chartData = sessionScores.Select(session =>
                        new ChartUtil.Data { value = session.Count > dIndex ? session[dIndex] : 0f }).ToList();
                    // Use localization or readable string for zone name
                    string zoneName = Localization.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Assessment_Stability_" + zoneNames[i].Replace(" ", "_"));
                    // The key is built from the English zone name with spaces replaced by
                    // underscores, as in "Assessment_Stability_Top_Left"; an empty localized
                    // result falls back to the English name.
                    if (string.IsNullOrEmpty(zoneName))
                        zoneName = zoneNames[i];
                    seriesdata.Add(new ChartUtil.Series
                    {
                        name = zoneName,
                        colorIndex = i,
                        data = chartData
                    });
                }
            }
            else
            {
                // Single series for all other reports
                var chartData = sessionScores.Select(session =>
                    new ChartUtil.Data { value = session.Count > this._dropdownOptions[optionIndex].dataIndex ? session[this._dropdownOptions[optionIndex].dataIndex] : 0f }).ToList();
                // Values come from the option's dataIndex, with 0 for sessions that are too short;
                // the series name is the dropdown option text and its colour index is the option
                // index.
                var chartName = this._firstSettingDropdown.options[optionIndex].text;
                seriesdata.Add(new ChartUtil.Series { name = chartName, colorIndex = optionIndex, data = chartData });
            }

            // The unit comes from the option's localized reference when that is set and not empty,
            // and from preLocalizedUnit otherwise.
            var unitRef = this._dropdownOptions[optionIndex].unit;
            string unit = unitRef != null && !unitRef.IsEmpty
                ? unitRef.GetLocalizedString()
                : this._dropdownOptions[optionIndex].preLocalizedUnit;
            // A result beginning with "No translation found" also falls back to preLocalizedUnit.
            if (unit.StartsWith("No translation found"))
            {
                unit = this._dropdownOptions[optionIndex].preLocalizedUnit;
            }
            // Zone charts always end with a percent unit: " %" is appended unless one is already
            // present, so "points" becomes "points %", and an empty unit becomes "%".
            if (isStabilityZoneChart && !string.IsNullOrEmpty(unit) && !unit.Contains("%"))
            {
                unit = unit.Trim() + " %";
            }
            else if (isStabilityZoneChart && string.IsNullOrEmpty(unit))
            {
                unit = "%";
            }

            // Tracking, both ROM types and Tremor pass true for beginAtZero; all other types pass
            // false.
            var beginAtZero = this._currentReport.type == (int)Assessments.Tracking || this._currentReport.type == (int)Assessments.ROM_Shoulder_Flexion_Extension ||
                              this._currentReport.type == (int)Assessments.ROM_Elbow_Flexion_Extension || this._currentReport.type == (int)Assessments.Tremor;
            // Zone charts are drawn as bars and all other charts as lines.
            var chartType = isStabilityZoneChart ? ChartUtil.ChartType.Bar : ChartUtil.ChartType.Line;

            // Activated on every redraw, then given the unit, the series, the MM-dd labels, the
            // chart type and the zero flag.
            this._chart.gameObject.SetActive(true);
            this._chart.FillChart(unit, seriesdata.ToArray(), labels, chartType, beginAtZero);
        }
    }
}
