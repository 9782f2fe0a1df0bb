/*
 * Generates the patient progress PDF twice into a temporary desktop folder, then reads the first
 * file back with PdfPig to check its pages. The scene holds a chart capture manager, with its
 * canvases, chart, camera and render texture, beside the report generator. The generator shows a
 * loading indicator while it works. The seeded therapy and assessment sessions are chosen so that
 * the first page's totals and each later page's figures can be worked out from them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assessmnets.Reaching;
using Assessmnets.ROM;
using Assessmnets.Stability;
using ChartUtil;
using Control;
using Main;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Reports
{
    /// <summary>PDF progress report: ReportGenerator with the scene's ChartCaptureManager writes the patient's PDF.</summary>
    public class ProgressReportTests : ReportTest
    {
        [Fact]
        public void GenerateReportWritesThePatientsProgressPdfToTheDesktop()
        {
            // Entry k of the reaching data: performance, velocity and movement time grow with k,
            // while the other measures stay fixed.
            ReachingEstimation Reach(float k) => new ReachingEstimation
            {
                performance = 6 + k, optimality = 5, velocity = 4 + k, deviation = 3, smoothness = 7, support = 2, movementTime = 1.5f + k, MQI = 8
            };
            // The therapy times add to 600 + 900 + 1200 = 2700 seconds, the 45 min on the first
            // page. Algebra, played twice, is the most played game.
            WebApiFixture.Seed(new StoreData
            {
                TherapySessions =
                {
                    Therapy(TherapyScenarios.Algebra, "2025-03-01 09:00:00", 0, 100, 2, 600), Therapy(TherapyScenarios.Algebra, "2025-03-02 09:00:00", 1, 150, 2, 900),
                    Therapy(TherapyScenarios.Dots, "2025-03-04 10:00:00", 0, 60, 1, 1200)
                },
                AssessmentSessions =
                {
                    Assessment(global::Assessments.ROM_Elbow_Flexion_Extension, "2025-03-01 09:30:00", new AssessmentROMData(90f, 5f)),
                    Assessment(global::Assessments.Reaching, "2025-03-01 10:00:00", Enumerable.Range(0, 4).Select(i => Reach(i)).ToList()),
                    Assessment(global::Assessments.Tremor, "2025-03-02 10:00:00", new Series { data = Enumerable.Range(0, 16).Select(hz => new Data { x = hz, value = 0.2f }).ToList() }),
                    Assessment(global::Assessments.Stability_Assisted, "2025-03-02 11:00:00", new List<StabilityEstimation> { new StabilityEstimation(64, 2.5f, 40, 30, 20, 10) }),
                    Assessment(global::Assessments.Rapid_Baseline, "2025-03-03 11:00:00", Reach(0.5f)),
                    Assessment(global::Assessments.ROM_Elbow_Flexion_Extension, "2025-03-10 09:30:00", new AssessmentROMData(121f, 3f))
                }
            });
            ReportGenerator generator = null;
            Engine.Build(() =>
            {
                GameObject capture = new GameObject("ChartCapture");
                GameObject rings = Hidden(capture, "RingCanvas");
                rings.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 120);
                // The ring component is told not to fetch on start and sits hidden on the capture
                // object.
                Wire(rings.AddComponent<FunctionalCapacityRings>(), "fetchDataOnStart", false, "mobilityRangeRing", Ui<Image>(rings, "Mobility"),
                    "stabilityControlRing", Ui<Image>(rings, "Stability"), "speedSynergyRing", Ui<Image>(rings, "Speed"));
                ChartCaptureManager manager = capture.AddComponent<ChartCaptureManager>();
                manager.chartCaptureCanvasGO = Hidden(capture, "ChartCanvas");
                manager.ringCaptureCanvasGO = rings;
                manager.ezChartForCapture = Child(manager.chartCaptureCanvasGO, "Chart").AddComponent<Chart>();
                manager.chartCaptureCamera = Child(capture, "Camera").AddComponent<Camera>();
                manager.chartRenderTexture = new RenderTexture(400, 200, 24);
                manager.screenBlockerGO = Hidden(capture, "Blocker");
                generator = new GameObject("ReportGenerator").AddComponent<ReportGenerator>();
                // The generator's loading indicator is a copy of the connection timeout handler's
                // loading popup prefab, so the test can watch it go inactive.
                Wire(generator, "loadingIndicator", UnityEngine.Object.Instantiate(Fields.Get<GameObject>(LocationPointer.connectionTimeoutHandler, "loadingPopupPrefab")));
            });
            GameObject loading = Fields.Get<GameObject>(generator, "loadingIndicator");
            string[] files;
            // Reports are written into desktop.Folder while this block runs.
            using (DesktopInTemp desktop = new DesktopInTemp())
            {
                generator.GenerateAndSaveReport();
                // The first report is done when its loading indicator goes inactive; the second is
                // awaited by its file appearing.
                RunUntil(() => !loading.activeSelf, "the report");
                generator.GenerateAndSaveReport();
                RunUntil(() => Directory.GetFiles(desktop.Folder).Length == 2, "the second report");
                // The second report gets a (1) suffix instead of overwriting the first, and
                // ordering by path length puts the plain name first.
                files = Directory.GetFiles(desktop.Folder).OrderBy(f => f.Length).ToArray();
            }
            Assert.Equal(new[] { "GalterioReport_Ana Novak.pdf", "GalterioReport_Ana Novak (1).pdf" }, files.Select(Path.GetFileName));
            // A PDF file starts with the %PDF header.
            Assert.Equal("%PDF", File.ReadAllText(files[0]).Substring(0, 4));

            (string text, int images)[] pages = Pages(files[0]);
            Assert.Equal(7, pages.Length);
            Assert.Contains("Rehab Clinic North Patient Progress Report", pages[0].text);
            Assert.Contains("Name Ana Novak Date of birth 07 Mar 1985 Injury Cerebrovascular accident (CVA) Affected arm Left", pages[0].text);
            Assert.Contains("Total playtime 45 min Last session 04 Mar 2025 Most played Algebra", pages[0].text);
            Assert.Contains("Completed Assessments Elbow Flexion/Extension ROM Reaching Tremor Rapid Baseline Stability (Assisted)", pages[0].text);
            Assert.StartsWith("Overview", pages[1].text);
            Assert.Contains("Progression score for Algebra", pages[2].text);
            // The fourth reaching entry, k = 3, is the unimanual vertical one: performance 6 + 3 =
            // 9.0, velocity 4 + 3 = 7.0 and movement time 1.5 + 3 = 4.5 s.
            Assert.Contains("Unimanual Vertical PERF: 9.0 OPT: 5.0 VEL: 7.0 DEV: 3.0 SMO: 7.0 SUP: 2.0 MT: 4.5 s MQI: 8.0 01 Mar 2025", pages[3].text);
            Assert.StartsWith("Tremor Assessment First measurement 02 Mar 2025", pages[4].text);
            // The first and newest ROM results sit side by side, and the time in zone of 64 comes
            // from the stability estimation's first value.
            Assert.Contains("Flexion (90°) Flexion (121°) 01 Mar 2025 10 Mar 2025", pages[5].text);
            Assert.Contains("Time in zone 64.0%", pages[5].text);
            // The rapid baseline entry uses k = 0.5, so its performance is 6 + 0.5 = 6.5.
            Assert.Contains("Rapid Baseline First measurement Performance 6.5", pages[6].text);
            // Image counts per page, in page order, compared as a whole.
            Assert.Equal(new[] { 0, 1, 2, 0, 1, 0, 0 }, pages.Select(p => p.images));
        }

        /// <summary>Each page's words in reading order, and how many images it draws.</summary>
        private static (string, int)[] Pages(string path)
        {
            using UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(path);
            // Words are joined with single spaces, so the asserts match the text regardless of
            // line breaks and layout on the page.
            return document.GetPages().Select(p => (string.Join(" ", p.GetWords().Select(w => w.Text)), p.GetImages().Count())).ToArray();
        }
    }
}
