using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assessmnets.Reaching;
using Control;
using Newtonsoft.Json;
using TMPro;
using Tests.Support;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Assessments
{
    /// <summary>
    /// Reaching: four stages, bimanual pad, unimanual pad, bimanual vertical, unimanual
    /// vertical, one round of eight reaches each; the results table's Continue moves on, Finish
    /// and the popup's Save send the four stage averages as assessment 1.
    /// </summary>
    public class ReachingTests : ReachingTest
    {
        private ReachingFinalResults results;

        /// <summary>
        /// The arm power ratio is -0.4 throughout: only the bimanual vertical stage keeps the
        /// support it gives (6); the others save 10, while their MQI is the estimate's own, made
        /// with the measured support.
        /// </summary>
        [Fact]
        public void FourStagesRunInOrderAndTheirAveragesAreSavedAsOneList()
        {
            LocationPointer.dataFromMatlab.armPowerRatio = new Vector3(-0.4f, 0f, 0f);
            ReachingController reaching = StartAssessment<ReachingController>(global::Assessments.Reaching, BuildScene);
            List<DeviceMode> modes = new List<DeviceMode>();
            List<List<Reach>> rounds = new List<List<Reach>>();
            for (int stage = 0; stage < 4; stage++)
            {
                if (stage > 0)
                {
                    Press(results, "_continueButton");
                }
                modes.Add(LocationPointer.dataToMatlab.deviceMode);
                StartStage();
                rounds.Add(Round());
            }
            Assert.Equal(new[] { DeviceMode.PadBimanual, DeviceMode.PadUnimanual, DeviceMode.VerticalBimanual, DeviceMode.VerticalUnimanual }, modes);
            Assert.False(Fields.Get<Button>(results, "_continueButton").gameObject.activeSelf);
            Press(results, "_finishButton");
            Press(reaching, "_popupSaveButton");

            List<ReachingEstimation> saved = JsonConvert.DeserializeObject<List<ReachingEstimation>>(Saved(global::Assessments.Reaching).ResultData);
            Assert.Equal(4, saved.Count);
            TextMeshProUGUI[] table = Fields.Get<TextMeshProUGUI[]>(results, "_MQIValues");
            for (int stage = 0; stage < 4; stage++)
            {
                AssertScores(saved[stage], rounds[stage], stay: 0.1f, support: stage == 2 ? 6f : 10f, measuredSupport: 6f);
                Assert.Equal(Shown(saved[stage].MQI), table[stage].text);
            }
            Assert.Empty(Logs.Errors);
        }

        /// <summary>
        /// A first round of eight missed targets, then Repeat: the stage starts again without them.
        /// Stop and Save after the first stage send its average and null for the three stages not
        /// reached.
        /// </summary>
        [Fact]
        public void RepeatDropsTheStagesReachesAndStoppingEarlySavesNullForStagesNotReached()
        {
            ReachingController reaching = StartAssessment<ReachingController>(global::Assessments.Reaching, BuildScene);
            StartStage();
            Round(missed: 8);
            Press(results, "_repeatStageButton");
            StartStage();
            List<Reach> reaches = Round();
            Press(results, "_stopSessionButton");
            Press(reaching, "_popupSaveButton");

            List<ReachingEstimation> saved = JsonConvert.DeserializeObject<List<ReachingEstimation>>(Saved(global::Assessments.Reaching).ResultData);
            Assert.Equal(4, saved.Count);
            AssertScores(saved[0], reaches, stay: 0.1f, support: 10f, measuredSupport: 10f);
            Assert.All(saved.Skip(1), Assert.Null);
            Assert.Empty(Logs.Errors);
        }

        /// <summary>
        /// Smoothness reads the step lengths of the whole recorded path: a reach that stops and
        /// goes on scores the same wherever it is made, and in a reach of 300 samples a halt after
        /// the 200th still changes the score.
        /// </summary>
        [Fact]
        public void SmoothnessReadsTheStepLengthsOfTheWholePath()
        {
            static List<Vector2> Path(Vector2 from, int samples, int haltFrom, int haltFrames) => Enumerable.Range(0, samples).Select(i =>
            {
                float t = Mathf.Clamp01(Mathf.Max(Mathf.Min(i, haltFrom), i - haltFrames) / (float)(samples - 1 - haltFrames));
                float s = t * t * t * (10 - 15 * t + 6 * t * t);
                return from + new Vector2(s, 0.2f * Mathf.Sin(Mathf.PI * s));
            }).ToList();
            ReachingEstimation estimation = new ReachingEstimation();

            Assert.Equal(estimation.GetSmoothnes(Path(Vector2.zero, 120, 40, 20), 2f), estimation.GetSmoothnes(Path(new Vector2(-0.5f, 0.5f), 120, 40, 20), 2f), 3);
            Assert.NotEqual(estimation.GetSmoothnes(Path(Vector2.zero, 300, 300, 40), 5f), estimation.GetSmoothnes(Path(Vector2.zero, 300, 220, 40), 5f), 2);
        }

        /// <summary>
        /// Smoothness reads the spectrum up to 20 Hz whatever the frame rate: a 2-second reach with
        /// an 8 Hz sideways tremor scores the same recorded at 60 and at 120 frames a second.
        /// </summary>
        [Fact]
        public void SmoothnessReadsTheSameBandAtAnyFrameRate()
        {
            static List<Vector2> Path(int samples) => Enumerable.Range(0, samples).Select(i =>
            {
                float t = i / (float)(samples - 1);
                return new Vector2(t * t * t * (10 - 15 * t + 6 * t * t), 0.01f * Mathf.Sin(2 * Mathf.PI * 8 * 2 * t));
            }).ToList();
            ReachingEstimation estimation = new ReachingEstimation();

            Assert.Equal(estimation.GetSmoothnes(Path(120), 2f), estimation.GetSmoothnes(Path(240), 2f), 0.1f);
        }

        /// <summary>
        /// The Reaching scene's own objects: the stage label, four setup panels, the live card, the
        /// force meter, the results table (four columns of eight values, Stop, Repeat, Continue,
        /// Finish) and the save popup.
        /// </summary>
        private void BuildScene(ReachingController reaching, GameObject canvas)
        {
            results = FinalResult.AddComponent<ReachingFinalResults>();
            foreach (FieldInfo field in typeof(ReachingFinalResults).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(TextMeshProUGUI[])))
            {
                field.SetValue(results, Enumerable.Range(0, 4).Select(i => Ui<TextMeshProUGUI>(FinalResult, field.Name + i)).ToArray());
            }
            Wire(results, "_stopSessionButton", Ui<Button>(FinalResult, "Stop"), "_repeatStageButton", Ui<Button>(FinalResult, "Repeat"),
                "_continueButton", Ui<Button>(FinalResult, "Continue"), "_finishButton", Ui<Button>(FinalResult, "Finish"));
            LocalizeStringEvent stage = Ui<LocalizeStringEvent>(canvas, "Stage");
            stage.StringReference = Key("Galterio_Mode_Bimanual_Pad");
            GameObject popup = Hidden(canvas, "Save Popup");
            Wire(reaching, "_galterioModeDisplay", stage, "_parametersCard", Card(typeof(ReachingParametersCard), canvas),
                "_bimanualPad", SetupPanel(canvas, "Bimanual Pad"), "_unimanualPad", SetupPanel(canvas, "Unimanual Pad"),
                "_bimanualVertical", SetupPanel(canvas, "Bimanual Vertical"), "_unimanualVertical", SetupPanel(canvas, "Unimanual Vertical"),
                "_popup", popup, "_popupSaveButton", Ui<Button>(popup, "Save"), "_popupDiscardButton", Ui<Button>(popup, "Discard"),
                "_popupCloseButton", Ui<Button>(popup, "Close"), "_forceMeter", Child(canvas, "Force Meter"));
        }
    }
}
