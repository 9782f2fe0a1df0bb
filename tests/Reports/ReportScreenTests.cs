/*
 * Exercises the reports list, and the report screens it opens, against one seeded set of therapy
 * and assessment sessions. The list switches between games and assessment types with a mode
 * dropdown. Opening an entry builds a report whose chart is rebuilt whenever its mode, difficulty
 * or measure dropdown changes. The helpers reach into the report's private scroll chart, its
 * content and grid charts, and its panel of smaller charts. The seeded values follow small
 * arithmetic patterns, so every plotted number can be traced back to the session that produced it.
 */
using System.Collections.Generic;
using System.Linq;
using Assessmnets.Reaching;
using Assessmnets.ROM;
using Assessmnets.Stability;
using ChartUtil;
using Main;
using Main.Reporting;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;

namespace Tests.Reports
{
    /// <summary>The reports list, the therapy report chart and the assessment report charts.</summary>
    public class ReportScreenTests : ReportTest
    {
        public ReportScreenTests()
        {
            // The constructor reseeds the store before each test, since xUnit builds a new
            // instance per test. In each Therapy row the last three values are difficulty, score
            // and mode index, as the therapy report test reads them.
            WebApiFixture.Seed(new StoreData
            {
                TherapySessions =
                {
                    Therapy(TherapyScenarios.Algebra, "2025-03-01 09:00:00", 0, 100, 2), Therapy(TherapyScenarios.Algebra, "2025-03-02 09:00:00", 1, 150, 2),
                    Therapy(TherapyScenarios.Algebra, "2025-03-03 09:00:00", 2, 90, 0), Therapy(TherapyScenarios.Algebra, "2025-03-05 09:00:00", 1, 180, 2),
                    Therapy(TherapyScenarios.Dots, "2025-03-02 10:00:00", 0, 40, 1), Therapy(TherapyScenarios.Dots, "2025-03-04 10:00:00", 0, 60, 1),
                    Therapy(TherapyScenarios.Fog, "2025-03-06 10:00:00", 1, 70, 3), Therapy(TherapyScenarios.BlockBreaker, "2025-03-01 11:00:00", 2, 20, 0)
                },
                AssessmentSessions =
                {
                    Assessment(global::Assessments.ROM_Elbow_Flexion_Extension, "2025-03-01 09:30:00", new AssessmentROMData(90f, 5f)),
                    Assessment(global::Assessments.Reaching, "2025-03-01 10:00:00", Reaching(1)),
                    Assessment(global::Assessments.Tremor, "2025-03-02 10:00:00", Tremor(1)),
                    Assessment(global::Assessments.Stability_Assisted, "2025-03-02 11:00:00", new List<StabilityEstimation> { new StabilityEstimation(55, 2.5f, 40, 30, 20, 10) }),
                    Assessment(global::Assessments.ROM_Elbow_Flexion_Extension, "2025-03-10 09:30:00", new AssessmentROMData(120.5f, 3f)),
                    Assessment(global::Assessments.Reaching, "2025-03-10 10:00:00", Reaching(2)),
                    Assessment(global::Assessments.Tremor, "2025-03-11 10:00:00", Tremor(2)),
                    Assessment(global::Assessments.Stability_Assisted, "2025-03-12 11:00:00", new List<StabilityEstimation> { new StabilityEstimation(70, 1.5f, 25, 25, 25, 25) })
                }
            });
        }

        /// <summary>Four modes; mode i has performance k + i and movement time 2k + i.</summary>
        private static List<ReachingEstimation> Reaching(int k) => Enumerable.Range(0, 4).Select(i => new ReachingEstimation
        {
            performance = k + i, optimality = 5, velocity = 5, deviation = 5, smoothness = 5, support = 5, movementTime = 2 * k + i, MQI = 5
        }).ToList();

        /// <summary>An FFT of 0-15 Hz with amplitude 0.1k, peaking at 0.3k at 5 Hz.</summary>
        private static Series Tremor(int k) => new Series
        {
            name = "FFT", data = Enumerable.Range(0, 16).Select(hz => new Data { x = hz, value = k * (hz == 5 ? 0.3f : 0.1f) }).ToList()
        };

        /// <summary>
        /// The scroll chart keeps the plotted content and the axis grid as two separate charts.
        /// </summary>
        private static Chart Content(CurrentReport graph) => Fields.Get<Chart>(Fields.Get<ScrollChart>(graph, "_chart"), "_chartContent");

        private static Chart Grid(CurrentReport graph) => Fields.Get<Chart>(Fields.Get<ScrollChart>(graph, "_chart"), "_chartGrid");

        /// <summary>
        /// Reaching and tremor reports draw into the _oldGraph panel instead, one chart per series
        /// set.
        /// </summary>
        private static Chart[] Graphs(CurrentReport graph) => Fields.Get<GameObject>(graph, "_oldGraph").GetComponentsInChildren<Chart>();

        private static string[] Names(Chart chart) => chart.chartData.series.Select(s => s.name).ToArray();

        [Fact]
        public void ReportsListShowsTheGamesPlayedThenTheAssessmentTypesChosenInTheModeDropdown()
        {
            ReportsList list = OpenReports();
            TMP_Dropdown mode = Dropdown(list, "reportMode");
            Assert.Equal(new[] { "Therapy", "Assessment" }, Options(mode));
            // Games appear in the list's order, each with its newest session date. Algebra, with
            // four sessions, and Dots, with two, come before the single-session games.
            Assert.Equal(new[] { "Algebra", "Dots", "Block Breaker", "Fog" }, ReportButtons().Select(b => Text(b, "_reportName")));
            Assert.Equal(new[] { "05 Mar 2025", "04 Mar 2025", "01 Mar 2025", "06 Mar 2025" }, ReportButtons().Select(b => Text(b, "_lastEntry")));
            Assert.Equal(2, Fields.Get<GameObject>(list, "_verticalReportsLayout").transform.childCount);

            // Setting the dropdown's value fires its change handler, and the step lets the list
            // rebuild.
            mode.value = 1;
            Engine.Step();
            Assert.Equal(new[] { "Elbow Flexion/Extension ROM", "Reaching", "Tremor", "Stability (Assisted)" }, ReportButtons().Select(b => Text(b, "_reportName")));
            Assert.Equal(new[] { "10 Mar 2025", "10 Mar 2025", "11 Mar 2025", "12 Mar 2025" }, ReportButtons().Select(b => Text(b, "_lastEntry")));
            Assert.Equal(2, Fields.Get<GameObject>(list, "_verticalReportsLayout").transform.childCount);
            // The chosen mode is kept in PlayerPrefs as the enum's integer.
            Assert.Equal((int)ReportsList.ReportMode.Assessment, PlayerPrefs.GetInt("LastSelectedReportMode"));
        }

        [Fact]
        public void TherapyReportChartsTheScoresOfTheChosenModeAndDifficulty()
        {
            OpenReports();
            // Algebra was played in two modes. The report opens on the first, bimanual pad, where
            // only the hard session scoring 90 exists, so the difficulty options are All and Hard.
            CurrentReport graph = Open("Algebra");
            TMP_Dropdown modes = Dropdown(graph, "GalterioDropdown"), difficulty = Dropdown(graph, "DifficultyDropdown");
            Chart chart = Content(graph);
            Assert.Equal(new[] { "Bimanual Pad", "Bimanual Vertical" }, Options(modes));
            Assert.Equal(new[] { "All", "Hard" }, Options(difficulty));
            Assert.Equal(new[] { "Easy", "Medium", "Hard" }, Names(chart));
            Assert.Equal(new float?[] { 90 }, Points(chart.chartData.series[2]));
            Assert.Equal(new[] { "03-03" }, chart.chartData.categories);

            // In the second mode, the easy 100 and the medium 150 and 180 fill their series. There
            // is one point per session date, newest first, with null where a series has no session
            // that day.
            modes.value = 1;
            Assert.Equal(new[] { "All", "Easy", "Medium" }, Options(difficulty));
            Assert.Equal(new[] { new float?[] { null, null, 100 }, new float?[] { 180, 150, null }, new float?[] { null, null, null } },
                chart.chartData.series.Select(Points));
            Assert.Equal(new[] { "03-05", "03-02", "03-01" }, chart.chartData.categories);

            // Option 2 is Medium here, so a single Score series keeps just the two medium
            // sessions.
            difficulty.value = 2;
            Assert.Equal(new[] { "Score" }, Names(chart));
            Assert.Equal(new float?[] { 180, 150 }, Points(chart.chartData.series[0]));
            Assert.Equal(new[] { "03-05", "03-02" }, chart.chartData.categories);
            // The grid chart holds the same series as the content chart and scales its axis
            // itself.
            Assert.Equal(chart.chartData.series, Grid(graph).chartData.series);
            Assert.True(Grid(graph).chartOptions.yAxis.autoAxisValues);
        }

        [Fact]
        public void ReachingAndTremorReportsDrawTheirChartsFromTheDecryptedSessions()
        {
            // Option 1 is Assessment.
            Dropdown(OpenReports(), "reportMode").value = 1;
            CurrentReport graph = Open("Reaching");
            Chart[] charts = Graphs(graph);
            // One chart per mode, each with a single series, in the order of the four reaching
            // entries.
            Assert.Equal(new[] { "Bimanual Pad", "Unimanual Pad", "Bimanual Vertical", "Unimanual Vertical" }, charts.Select(c => Names(c).Single()));
            // Mode i plots performance 2 + i for the newer session and 1 + i for the older, newest
            // first, on a fixed 0 to 10 axis.
            Assert.Equal(Enumerable.Range(0, 4).Select(i => new float?[] { 2 + i, 1 + i }), charts.Select(c => Points(c.chartData.series[0])));
            Assert.All(charts, c => Assert.Equal(new[] { "10.03", "01.03" }, c.chartData.categories));
            Assert.All(charts, c => Assert.Equal((false, 0f, 10f), (c.chartOptions.yAxis.autoAxisValues, c.chartOptions.yAxis.min, c.chartOptions.yAxis.max)));

            // Option 6 of the measure dropdown plots movement time, 2k + i: 4 + i for the newer
            // session and 2 + i for the older. The rebuild takes two frames.
            Dropdown(graph, "FirstSettingDropdown").value = 6;
            Engine.Step(2);
            charts = Graphs(graph);
            Assert.Equal(Enumerable.Range(0, 4).Select(i => new float?[] { 4 + i, 2 + i }), charts.Select(c => Points(c.chartData.series[0])));
            Assert.All(charts, c => Assert.Equal("s", c.chartOptions.yAxis.title));

            graph = Open("Tremor");
            // The end-date dropdown lists a blank first entry, then each tremor session.
            Assert.Equal(new[] { "---", "02 Mar 2025", "11 Mar 2025" }, Options(Dropdown(graph, "TremorDateEndDropdown")));
            Chart tremor = Graphs(graph).Single();
            Assert.Equal(new[] { "02 Mar 2025", "11 Mar 2025" }, Names(tremor));
            // The chart keeps only 3 to 12 Hz, ten categories. The older session's first four
            // values are therefore 0.1, 0.1, the 5 Hz peak of 0.3, and 0.1.
            Assert.Equal(Enumerable.Range(3, 10).Select(hz => hz + "Hz"), tremor.chartData.categories);
            Assert.Equal(new[] { 0.1f, 0.1f, 0.3f, 0.1f }, tremor.chartData.series[0].data.Take(4).Select(d => d.value));
            Assert.Equal(0.6f, tremor.chartData.series[1].data.Max(d => d.value));
            Assert.Equal(0f, tremor.chartOptions.yAxis.min);
            // The axis runs from 0 to 0.66, which is 1.1 times the newer session's 0.6 peak.
            Assert.Equal(0.66, tremor.chartOptions.yAxis.max, 4);
        }

        [Fact]
        public void RomAndStabilityReportsFillTheScrollChartWithTheChosenMeasure()
        {
            Dropdown(OpenReports(), "reportMode").value = 1;
            CurrentReport graph = Open("Elbow Flexion/Extension ROM");
            Chart chart = Content(graph);
            // Both ROM sessions are plotted newest first. The axis is fixed from 0 up to the
            // largest value, 120.5, and the measure dropdown is hidden.
            Assert.Equal(new float?[] { 120.5f, 90 }, Points(chart.chartData.series.Single()));
            Assert.Equal(new[] { "03-10", "03-01" }, chart.chartData.categories);
            Assert.Equal("°", Grid(graph).chartOptions.yAxis.title);
            Assert.False(Dropdown(graph, "FirstSettingDropdown").gameObject.activeSelf);
            ChartOptions.AxisOptions axis = Grid(graph).chartOptions.yAxis;
            Assert.Equal((false, 0f, 120.5f), (axis.autoAxisValues, axis.min, axis.max));

            graph = Open("Stability (Assisted)");
            chart = Content(graph);
            TMP_Dropdown measure = Dropdown(graph, "FirstSettingDropdown");
            // The third option, named after the first quadrant, stands for all four quadrant
            // shares together.
            Assert.Equal(new[] { "Time in zone", "Mean radial error", "Top Left" }, Options(measure));
            // Time in zone is each estimation's first value: 70 for the newer session and 55 for
            // the older.
            Assert.Equal(new float?[] { 70, 55 }, Points(chart.chartData.series.Single()));

            measure.value = 2;
            // Choosing the quadrants turns the chart into stacked bars, one series per quadrant:
            // the newer session's even 25s against the older 40, 30, 20 and 10.
            Assert.Equal((ChartType.Bar, ColumnStacking.Stacked), (chart.chartType, chart.chartOptions.plotOptions.columnStacking));
            Assert.Equal(new[] { "Top Left", "Top Right", "Bottom Left", "Bottom Right" }, Names(chart));
            Assert.Equal(new[] { new float?[] { 25, 40 }, new float?[] { 25, 30 }, new float?[] { 25, 20 }, new float?[] { 25, 10 } }, chart.chartData.series.Select(Points));
            Assert.Equal("%", Grid(graph).chartOptions.yAxis.title);
        }
    }
}
