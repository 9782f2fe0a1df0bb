using System.Collections.Generic;
using Assessmnets.Reaching;
using Assessmnets.Reaching.RapidBaseline;
using Control;
using Newtonsoft.Json;
using TMPro;
using Tests.Support;
using UnityStandIn;
using Xunit;

namespace Tests.Assessments
{
    /// <summary>
    /// Rapid baseline: one round of eight reaches on the bimanual pad; Finish saves the round's
    /// average as assessment 6.
    /// </summary>
    public class RapidBaselineTests : ReachingTest
    {
        /// <summary>
        /// Seven targets reached and the last one left at the centre until its 10 s run out: the
        /// miss counts with 10 s and no scores; support is fixed at 10.
        /// </summary>
        [Fact]
        public void ARoundWithAMissedTargetIsAveragedAndSaved()
        {
            StartSingleStage<RapidBaselineController>(global::Assessments.Rapid_Baseline, "_bimanualPad");
            Assert.Equal(DeviceMode.PadBimanual, LocationPointer.dataToMatlab.deviceMode);
            StartStage();
            List<Reach> reaches = Round(missed: 1);
            // The centre holds the hand one second before each target appears.
            Assert.All(reaches, r => Assert.InRange(r.Wait, 1f - 1e-3f, 1f + 2 * Engine.FrameTime));
            FinishButton.onClick.Invoke();

            ReachingEstimation saved = JsonConvert.DeserializeObject<ReachingEstimation>(Saved(global::Assessments.Rapid_Baseline).ResultData);
            AssertScores(saved, reaches, stay: 0.1f, support: 10f, measuredSupport: 10f);
            Assert.Equal(Shown(saved.performance), Fields.Get<TextMeshProUGUI>(FinalCard, "_performanceValue").text);
            Assert.Empty(Logs.Errors);
        }
    }
}
