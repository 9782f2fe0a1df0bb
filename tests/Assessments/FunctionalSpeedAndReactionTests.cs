using System.Collections.Generic;
using Assessmnets.Reaching;
using Assessmnets.Reaching.FunctionalSpeedAndReaction;
using Control;
using Newtonsoft.Json;
using TMPro;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Tests.Assessments
{
    /// <summary>
    /// Functional speed and reaction: one round of eight reaches on the vertical unimanual
    /// device, centre and targets at 120 %, each target after a random 1-2.5 s delay at the centre;
    /// movement time counts from the target's appearance; Finish saves the average as assessment 9.
    /// </summary>
    public class FunctionalSpeedAndReactionTests : ReachingTest
    {
        [Fact]
        public void TargetsComeAfterARandomDelayAndTheAverageIsSaved()
        {
            LocationPointer.dataFromMatlab.armPowerRatio = new Vector3(-0.4f, 0f, 0f);
            StartSingleStage<FunctionalSpeedAndReactionController>(global::Assessments.Functional_Speed_And_Reaction, "_unimanualVertical");
            Assert.Equal(DeviceMode.VerticalUnimanual, LocationPointer.dataToMatlab.deviceMode);
            Assert.Equal(1.2f, Centre.transform.localScale.x, 1e-4f);
            StartStage();
            List<Reach> reaches = Round();
            // The centre's second, then the random delay.
            Assert.All(reaches, r => Assert.InRange(r.Wait, 2f - 1e-3f, 3.5f + 3 * Engine.FrameTime));
            Assert.All(reaches, r => Assert.Equal(1.2f, r.TargetScale, 1e-4f));
            FinishButton.onClick.Invoke();

            ReachingEstimation saved = JsonConvert.DeserializeObject<ReachingEstimation>(Saved(global::Assessments.Functional_Speed_And_Reaction).ResultData);
            AssertScores(saved, reaches, stay: 0.1f, support: 6f, measuredSupport: 6f);
            Assert.Equal(Shown(saved.movementTime) + " s", Fields.Get<TextMeshProUGUI>(FinalCard, "_movementTimeValue").text);
            Assert.Empty(Logs.Errors);
        }
    }
}
