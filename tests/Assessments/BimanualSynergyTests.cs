using System.Collections.Generic;
using Assessmnets.Reaching;
using Assessmnets.Reaching.BimanualSynergy;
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
    /// Bimanual synergy: one round of eight reaches on the vertical bimanual device; the support
    /// score comes from the device's arm power ratio; Finish saves the average as assessment 8.
    /// </summary>
    public class BimanualSynergyTests : ReachingTest
    {
        /// <summary>An arm power ratio of -0.4 throughout gives support (1 - 0.4) x 10 = 6.</summary>
        [Fact]
        public void SupportFollowsTheArmPowerRatioAndTheAverageIsSaved()
        {
            LocationPointer.dataFromMatlab.armPowerRatio = new Vector3(-0.4f, 0f, 0f);
            StartSingleStage<BimanualSynergyController>(global::Assessments.Bimanual_Synergy, "_bimanualVertical");
            Assert.Equal(DeviceMode.VerticalBimanual, LocationPointer.dataToMatlab.deviceMode);
            StartStage();
            List<Reach> reaches = Round();
            FinishButton.onClick.Invoke();

            ReachingEstimation saved = JsonConvert.DeserializeObject<ReachingEstimation>(Saved(global::Assessments.Bimanual_Synergy).ResultData);
            AssertScores(saved, reaches, stay: 0.1f, support: 6f, measuredSupport: 6f);
            Assert.Equal(Shown(saved.support), Fields.Get<TextMeshProUGUI>(FinalCard, "_supportValue").text);
            Assert.Empty(Logs.Errors);
        }
    }
}
