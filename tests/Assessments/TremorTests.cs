using System;
using System.Linq;
using Assessmnets.Tremor;
using ChartUtil;
using Control;
using Control.Positioning;
using Newtonsoft.Json;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Assessments
{
    /// <summary>
    /// Tremor: the patient traces the spiral after the countdown, sampled at 50 Hz; the
    /// distances to the reference go through the FFT and the amplitude per whole hertz is saved.
    /// </summary>
    public class TremorTests : AssessmentTest
    {
        private const int Points = 2193;
        private const float Radius = 7f;

        private TremorMain main;
        private LineRenderer reference;
        private CircleCollider2D cursorCollider, startCollider;
        private GameObject rom, reportCard, graphParent;
        private Button continueButton, startButton, saveButton;

        /// <summary>
        /// How far below the spiral the hand draws at sample k: 0.4 on average, with a 6 Hz tremor
        /// of 0.1 on it.
        /// </summary>
        private static double Offset(int k) => 0.4 + 0.1 * Math.Sin(2 * Math.PI * 6 * k / 50.0);

        [Fact]
        public void ATremorWhileTracingTheSpiralIsSavedAsItsSpectrum()
        {
            StartAssessment(global::Assessments.Tremor, BuildScene);
            Assert.Equal(DeviceMode.PadUnimanual, LocationPointer.handMovementScript.deviceModeValue);
            Assert.InRange(reference.GetPosition(Points - 1).magnitude, Radius - 0.03f, Radius);
            continueButton.onClick.Invoke();
            Assert.True(rom.activeSelf);
            Fields.Get<Button>(rom.GetComponent<RangeOfMotionSetter>(), "_forwardButton").onClick.Invoke();
            Assert.False(rom.activeSelf);

            // The hand waits on Start; the cursor's collider (so the contact) comes on after 3-2-1.
            Hand(0f, 0f);
            startButton.onClick.Invoke();
            Engine.RunFor(2.5f);
            Assert.False(cursorCollider.enabled);
            RunUntil(() => cursorCollider.enabled, "the countdown", 1f);
            Send(main, "OnTriggerEnter2D", startCollider);
            float started = Time.time;

            // The hand follows the reference cursor along the spiral, a sample each 0.02 s.
            int frames = 0;
            while (!reportCard.activeSelf)
            {
                int k = Fields.Get<int>(main, "count") + 1;
                Vector3 p = reference.GetPosition(Math.Min(k, Points - 1));
                Hand(p.x / Radius, (p.y - (float)Offset(k)) / Radius);
                Engine.Step();
                Assert.True(++frames < 3000, "the spiral takes 2193 samples of 0.02 s");
            }
            Assert.Equal(Points * 0.02f, Time.time - started, 0.02f);

            ChartData chart = graphParent.GetComponentInChildren<ChartData>();
            Assert.Equal(Enumerable.Range(3, 10).Select(x => x.ToString()), chart.categories);
            Assert.Equal(6f, chart.series[0].data.OrderByDescending(d => d.value).First().x);

            saveButton.onClick.Invoke();
            AssessmentSessionRow row = Saved(global::Assessments.Tremor);
            Series saved = JsonConvert.DeserializeObject<Series>(row.ResultData);
            Assert.Equal(("Tremor Amplitude", true, -1), (saved.name, saved.show, saved.colorIndex));
            Assert.Equal(Enumerable.Range(0, 26).Select(x => (float)x), saved.data.Select(d => d.x));
            double[] expected = Spectrum();
            for (int hz = 0; hz < 26; hz++)
            {
                Assert.True(Math.Abs(expected[hz] - saved.data[hz].value) < 1e-4, $"{hz} Hz: expected {expected[hz]}, saved {saved.data[hz].value}");
            }
            Assert.Empty(Logs.Errors);
        }

        /// <summary>
        /// The drawn-to-reference distances' spectrum worked out here: |DFT| / sqrt(N) per bin
        /// below 25 Hz, the bins averaged per whole hertz.
        /// </summary>
        private static double[] Spectrum()
        {
            double[] sum = new double[26];
            int[] bins = new int[26];
            for (int i = 0; i < 1096; i++)
            {
                double re = 0, im = 0;
                for (int k = 0; k < Points; k++)
                {
                    re += Offset(k) * Math.Cos(2 * Math.PI * i * k / Points);
                    im -= Offset(k) * Math.Sin(2 * Math.PI * i * k / Points);
                }
                int hz = (int)Math.Round(i * 50.0 / Points);
                sum[hz] += Math.Sqrt(re * re + im * im) / Math.Sqrt(Points);
                bins[hz]++;
            }
            return sum.Select((s, hz) => s / bins[hz]).ToArray();
        }

        /// <summary>
        /// The Tremor scene: the setup panel and the range-of-motion screen, the reference and drawn
        /// spirals with the Start and End marks and the reference cursor, the patient's cursor
        /// (TremorMain, its collider off), the start button with the countdown, and the report card
        /// with the chart's place and the Save and Discard buttons.
        /// </summary>
        private void BuildScene()
        {
            GameObject canvas = new GameObject("Canvas");
            GameObject drawing = new GameObject("Drawing");
            reference = Child(drawing, "Reference Spiral").AddComponent<LineRenderer>();
            reference.positionCount = Points;
            LineRenderer drawn = Child(drawing, "Drawn Spiral").AddComponent<LineRenderer>();
            drawn.positionCount = 0;
            startCollider = Child(drawing, "Start").AddComponent<CircleCollider2D>();
            GameObject end = Child(drawing, "End");
            end.transform.localPosition = new Vector3(Radius, 0f, 0f);
            GameObject cursor = new GameObject("Cursor");
            cursorCollider = cursor.AddComponent<CircleCollider2D>();
            cursorCollider.enabled = false;
            main = cursor.AddComponent<TremorMain>();

            reportCard = Hidden(canvas, "Report Card");
            graphParent = Child(reportCard, "Graph");
            saveButton = Wired(reportCard, "Save", main.FinishAssessment);
            startButton = Wired(canvas, "Start Button", main.StartAssessmnet);
            Wire(main, "referenceSpiral", reference, "drawnSpiral", drawn, "cursor", cursor, "start", startCollider.gameObject, "end", end,
                "referenceCursor", Child(drawing, "Reference Cursor"), "reportCard", reportCard, "graphParent", graphParent.transform,
                "chart", Engine.Prefab("Tremor Chart", c => { c.AddComponent<ChartOptions>(); c.AddComponent<ChartData>(); }),
                "startButton", startButton, "discardButton", Ui<Button>(reportCard, "Discard"),
                "countdownText", Hidden(canvas, "Countdown").AddComponent<TextMeshProUGUI>(), "_audioListener", cursor.AddComponent<AudioListener>());

            rom = Hidden(canvas, "ROM");
            RangeOfMotionSetter romSetter = Wire(rom.AddComponent<RangeOfMotionSetter>(), "_positionRomSetter", Child(rom, "Position"),
                "_rotationSetter", Child(rom, "Rotation"), "_backButton", Ui<Button>(rom, "Back"), "_forwardButton", Ui<Button>(rom, "Forward"));
            GameObject setup = Child(canvas, "Setup");
            DrawReference draw = canvas.AddComponent<DrawReference>();
            continueButton = Wired(setup, "Continue", draw.OpenROM);
            Wire(draw, "_tremorMain", main, "referenceSpiral", reference, "motionSetter", romSetter, "_setupImage", setup, "_romSet", rom);
        }
    }
}
