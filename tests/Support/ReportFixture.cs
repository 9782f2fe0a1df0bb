using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ChartUtil;
using Control;
using Main;
using Main.Reporting;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Support
{
    /// <summary>
    /// Base of the report tests: the online screens of WebTest plus the Report and Graph menus
    /// (ReportsList, CurrentReport with its ScrollChart, chart templates and dropdowns), and the
    /// patient Ana Novak (id 1) on the server and selected.
    /// </summary>
    public abstract class ReportTest : WebTest
    {
        protected ReportTest()
        {
            PatientSessionManager.InvalidateCache();
            WebApiFixture.Seed(new StoreData
            {
                Patients = { new PatientRow { Id = 1, InstitutionId = 1, Name = "Ana", Surname = "Novak", DateOfBirth = "1985-03-07", Gender = "Female",
                    Height = "168", Injury = "Cerebrovascular Accident (CVA)", Arm = "Left" } }
            });
            App.AddMenu(MenusList.Report, MenusList.Main, ReportsScreen);
            App.AddMenu(MenusList.Graph, MenusList.Report, GraphScreen);
            LocationPointer.currentPatient.SelectPatient(new Patient("1", "Ana", "Novak", "1985-03-07", "Female", "168", "Cerebrovascular Accident (CVA)", "Left", ""));
        }

        public override void Dispose()
        {
            base.Dispose();
            PatientSessionManager.InvalidateCache();
        }

        /// <summary>A therapy session of the patient as CreateTherapySession stores it.</summary>
        public static TherapySessionRow Therapy(TherapyScenarios game, string date, int difficulty, int score, int mode, int seconds = 300) => new TherapySessionRow
        {
            PatientId = 1, ClinicianId = 1, InstitutionId = 1, ScenarioId = (int)game, DateTime = date, Difficulty = difficulty,
            TimePlayed = seconds, SetTime = 300, Score = score, DeviceMode = mode, Arm = 1, SecondSetting = -1
        };

        /// <summary>An assessment session whose result_data is the result serialized as the assessment controllers do.</summary>
        public static AssessmentSessionRow Assessment(global::Assessments type, string date, object result) => new AssessmentSessionRow
        {
            PatientId = 1, ClinicianId = 1, AssessmentId = (int)type, DateTime = date, ResultData = JsonConvert.SerializeObject(result)
        };

        public ReportButton[] ReportButtons() => App.Menu.GetComponentsInChildren<ReportsList>().Last().GetComponentsInChildren<ReportButton>();

        /// <summary>Goes to the Reports screen as the Reports card does and waits for its buttons.</summary>
        public ReportsList OpenReports()
        {
            ReportsList list = App.GoTo<ReportsList>(MenusList.Report);
            RunUntil(() => ReportButtons().Length > 0, "the report buttons");
            return list;
        }

        /// <summary>
        /// Presses the report button of that name as its onClick does (to the Graph menu, then
        /// SelectReport), with the Graph screen's dropdowns wired to their CurrentReport handlers
        /// as in the scene; waits for the slide to end.
        /// </summary>
        public CurrentReport Open(string reportName)
        {
            if (App.Active != MenusList.Report)
            {
                App.Menu.ButtonPrevousMenu();
                RunUntil(() => App.Active == MenusList.Report && ReportButtons().Length > 0, "the report list");
            }
            ReportButton button = ReportButtons().Single(b => Text(b, "_reportName") == reportName);
            App.Menu.ButtonNextMenu(MenusList.Graph);
            CurrentReport graph = LocationPointer.currentReport;
            Dropdown(graph, "GalterioDropdown").onValueChanged.AddListener(_ => graph.CheckPlayedDifficulties());
            Dropdown(graph, "DifficultyDropdown").onValueChanged.AddListener(_ => graph.ShowReport());
            Dropdown(graph, "FirstSettingDropdown").onValueChanged.AddListener(_ => graph.DropdownFirstSettingOnChange());
            Dropdown(graph, "TremorDateStartDropdown").onValueChanged.AddListener(_ => graph.ShowTremorReport());
            Dropdown(graph, "TremorDateEndDropdown").onValueChanged.AddListener(_ => graph.ShowTremorReport());
            button.SelectReport();
            RunUntil(() => App.Active == MenusList.Graph);
            return graph;
        }

        public static TMP_Dropdown Dropdown(Component owner, string field) => Fields.Get<TMP_Dropdown>(owner, field);

        public static string[] Options(TMP_Dropdown dropdown) => dropdown.options.Select(o => o.text).ToArray();

        /// <summary>A series' points as the chart shows them: the value, or null for a hidden point.</summary>
        public static float?[] Points(Series series) => series.data.Select(d => d.show ? d.value : (float?)null).ToArray();

        private static void ReportsScreen(GameObject go)
        {
            Wire(go.AddComponent<ReportsList>(),
                "_report", Engine.Prefab("ReportButton", p => Wire(p.AddComponent<ReportButton>(), "_reportName", Ui<TextMeshProUGUI>(p, "Name"),
                    "_lastEntry", Ui<TextMeshProUGUI>(p, "Date"), "_anagram", Ui<TextMeshProUGUI>(p, "Anagram"))),
                "_reportColumn", Engine.Prefab("ReportColumn", null),
                "_verticalReportsLayout", Child(go, "Columns"),
                "loading", Hidden(go, "Loading"),
                "_reportFeedback", Hidden(go, "Feedback"),
                "reportMode", Ui<TMP_Dropdown>(go, "Mode"));
        }

        /// <summary>
        /// The Graph menu: the ScrollChart (a scrolling content chart and a fixed grid chart), the
        /// graph area the reaching and tremor charts are cloned into from their templates, and the
        /// dropdowns with the option lists of the prefab.
        /// </summary>
        private static void GraphScreen(GameObject go)
        {
            GameObject area = Child(go, "ChartArea");
            GameObject scroll = Child(area, "Scroll");
            scroll.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 400);
            ScrollChart chart = area.AddComponent<ScrollChart>();
            Wire(chart, "_chartContent", NewChart(scroll, "Content"), "_chartGrid", NewChart(area, "Grid"),
                "_scrollRect", scroll.GetComponent<RectTransform>(), "_chartHiderRect", Child(area, "Hider").GetComponent<RectTransform>());
            GameObject templates = Child(go, "Templates");
            string[] metrics = { "Performance", "Optimality", "Velocity", "Deviation", "Smoothness", "Support", "Movement_Time", "MQI" };
            List<AdvancedDropdownOptions> reaching = metrics.Select((m, i) => Option("Reaching_" + m, i, m == "Movement_Time" ? "s" : "")).ToList();
            Wire(go.AddComponent<CurrentReport>(),
                "_chart", chart,
                "_oldChart", Child(templates, "TremorChart").AddComponent<Chart>().gameObject,
                "_oldChartGrid", Child(templates, "ReachingChart").AddComponent<Chart>().gameObject,
                "_oldGraph", Hidden(go, "Graphs"),
                "GalterioDropdownOptions", ModeNames(6),
                "GalterioDropdown", LocalizedDropdown(go, "Mode"),
                "DifficultyDropdownOptions", new List<LocalizedString> { new LocalizedString(OptionTable, "All"), Key("Difficulty_Easy"), Key("Difficulty_Medium"), Key("Difficulty_Hard") },
                "DifficultyDropdown", LocalizedDropdown(go, "Difficulty"),
                "FirstSettingDropdown", Ui<TMP_Dropdown>(go, "Parameter"),
                "TremorDateStartDropdown", Ui<TMP_Dropdown>(go, "TremorStart"),
                "TremorDateEndDropdown", Ui<TMP_Dropdown>(go, "TremorEnd"),
                "_reachingModeDropdownOptions", reaching,
                "_elbowModeDropdownOptions", new List<AdvancedDropdownOptions> { Option("ROM_Flexion", 0, "°") },
                "_shoulderModeDropdownOptions", new List<AdvancedDropdownOptions> { Option("ROM_Flexion", 0, "°"), Option("ROM_Extension", 1, "°") },
                "_stabilityModeDropdownOptions", new List<AdvancedDropdownOptions> { Option("Assessment_Stability_Time_In_Zone", 0, "%"),
                    Option("Assessment_Stability_Mean_Radial_Error", 1, "cm"), Option("Assessment_Stability_Top_Left", 2, "") },
                "_rapidBaselineDropdownOptions", reaching,
                "_precisionAndMotorControlDropdownOptions", reaching,
                "_bimanualSynergyDropdownOptions", reaching,
                "_functionalSpeedAndReactionModeDropdownOptions", reaching);
        }

        private static Chart NewChart(GameObject parent, string name)
        {
            Chart chart = Child(parent, name).AddComponent<Chart>();
            chart.gameObject.AddComponent<PostChartGeneration>();
            return chart;
        }

        private static AdvancedDropdownOptions Option(string key, int dataIndex, string unit) => new AdvancedDropdownOptions
        {
            parameterName = Key(key), preLocalizedUnit = unit, unit = new LocalizedString(), dataIndex = dataIndex
        };

        private static TMP_Dropdown LocalizedDropdown(GameObject parent, string name)
        {
            TMP_Dropdown dropdown = Ui<TMP_Dropdown>(parent, name);
            dropdown.gameObject.AddComponent<LocalizeCustomDropdown>();
            return dropdown;
        }
    }

    /// <summary>
    /// Points the user's Desktop folder (Environment.SpecialFolder.DesktopDirectory, which .NET
    /// reads from HOME and XDG_CONFIG_HOME on each call) at an empty folder under the test's
    /// persistent data path, for this process only, until disposed.
    /// </summary>
    public sealed class DesktopInTemp : IDisposable
    {
        private static readonly string[] Variables = { "HOME", "XDG_CONFIG_HOME" };
        private readonly string[] saved = Variables.Select(Environment.GetEnvironmentVariable).ToArray();

        public string Folder { get; }

        public DesktopInTemp()
        {
            string home = Path.Combine(Settings.PersistentDataPath, "home");
            Folder = Directory.CreateDirectory(Path.Combine(home, "Desktop")).FullName;
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
            Assert.Equal(Folder, Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
        }

        public void Dispose()
        {
            for (int i = 0; i < Variables.Length; i++)
            {
                Environment.SetEnvironmentVariable(Variables[i], saved[i]);
            }
        }
    }
}
