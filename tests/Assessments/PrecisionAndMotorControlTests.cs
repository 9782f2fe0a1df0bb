using System.Collections.Generic;
using Assessmnets.Reaching;
using Assessmnets.Reaching.PrecisionAndMotorControl;
using Control;
using Newtonsoft.Json;
using TMPro;
using Tests.Support;
using UnityStandIn;
using Xunit;

namespace Tests.Assessments
{
    /// <summary>
    /// Precision and motor control: one round of eight reaches on the unimanual pad, centre and
    /// targets at 75 %, each target held for a second; Finish saves the average as assessment 7.
    /// </summary>
    public class PrecisionAndMotorControlTests : ReachingTest
    {
        [Fact]
        public void ReachesHeldForASecondAreScoredAndSaved()
        {
            StartSingleStage<PrecisionAndMotorControlController>(global::Assessments.Precision_And_Motor_Control, "_unimanualPad");
            Assert.Equal(DeviceMode.PadUnimanual, LocationPointer.dataToMatlab.deviceMode);
            Assert.Equal(0.75f, Centre.transform.localScale.x, 1e-4f);
            StartStage();
            List<Reach> reaches = Round();
            Assert.All(reaches, r => Assert.Equal(0.75f, r.TargetScale, 1e-4f));
            FinishButton.onClick.Invoke();

            ReachingEstimation saved = JsonConvert.DeserializeObject<ReachingEstimation>(Saved(global::Assessments.Precision_And_Motor_Control).ResultData);
            AssertScores(saved, reaches, stay: 1f, support: 10f, measuredSupport: 10f);
            Assert.Equal(Shown(saved.optimality), Fields.Get<TextMeshProUGUI>(FinalCard, "_optimalityValue").text);
            Assert.Empty(Logs.Errors);
        }
    }
}
