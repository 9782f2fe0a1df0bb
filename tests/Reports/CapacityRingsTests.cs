/*
 * Seeds two days of assessments and checks that the capacity rings fill from the newest day, with
 * a baseline marker at the average of all days. The component is wired by hand on a bare object
 * and fetches its own data. Because the rings fill over real time, the test waits on a real-time
 * condition rather than a frame count. The expected fill values are worked out in the comment
 * above them.
 */
using System.Collections.Generic;
using System.Linq;
using Assessmnets.Reaching;
using Assessmnets.ROM;
using Assessmnets.Stability;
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
    /// <summary>The home screen's functional capacity rings.</summary>
    public class CapacityRingsTests : ReportTest
    {
        /// <summary>
        /// Four entries sharing one instance, so every mode reports the same values.
        /// </summary>
        private static List<ReachingEstimation> Reaching(float opt, float smooth, float dev, float vel, float perf, float supp, float mqi) =>
            Enumerable.Repeat(new ReachingEstimation { optimality = opt, smoothness = smooth, deviation = dev, velocity = vel, performance = perf, support = supp, MQI = mqi }, 4).ToList();

        [Fact]
        public void RingsFillFromTheNewestDayOfAssessmentsWithTheAverageDayAsBaseline()
        {
            WebApiFixture.Seed(new StoreData
            {
                AssessmentSessions =
                {
                    Assessment(global::Assessments.ROM_Elbow_Flexion_Extension, "2025-03-01 09:30:00", new AssessmentROMData(90f, 5f)),
                    Assessment(global::Assessments.Reaching, "2025-03-01 10:00:00", Reaching(5, 6, 4, 7, 8, 6, 6)),
                    Assessment(global::Assessments.Stability_Unassisted, "2025-03-01 11:00:00", new List<StabilityEstimation> { new StabilityEstimation(50, 2, 25, 25, 25, 25) }),
                    Assessment(global::Assessments.ROM_Elbow_Flexion_Extension, "2025-03-10 09:30:00", new AssessmentROMData(120f, 3f)),
                    Assessment(global::Assessments.Reaching, "2025-03-10 10:00:00", Reaching(6, 7, 5, 8, 9, 7, 7)),
                    Assessment(global::Assessments.Stability_Unassisted, "2025-03-10 11:00:00", new List<StabilityEstimation> { new StabilityEstimation(70, 1, 25, 25, 25, 25) }),
                    Assessment(global::Assessments.Tremor, "2025-03-10 12:00:00", new { data = new[] { new { value = 1f }, new { value = 4f } } })
                }
            });
            GameObject go = null;
            Engine.Build(() =>
            {
                go = new GameObject("CapacityRings");
                // Wire takes field-name and value pairs. The ring images are created in the order
                // Mobility, Stability, Speed; GetComponentsInChildren keeps that order, and the
                // expected array follows it.
                Wire(go.AddComponent<FunctionalCapacityRings>(), "mobilityRangeRing", Ui<Image>(go, "Mobility"), "stabilityControlRing", Ui<Image>(go, "Stability"),
                    "speedSynergyRing", Ui<Image>(go, "Speed"), "loadingIndicator", Hidden(go, "Loading"), "mobilityBaselinePivot", Hidden(go, "MobilityBaseline").transform,
                    "stabilityBaselinePivot", Hidden(go, "StabilityBaseline").transform, "speedBaselinePivot", Hidden(go, "SpeedBaseline").transform);
            });
            Image[] rings = go.GetComponentsInChildren<Image>();
            Engine.Step();
            // After the first frame the loading indicator is up while the data is fetched.
            Assert.True(go.transform.Find("Loading").gameObject.activeSelf);

            // Newest day: ROM 120/150 = 80, optimality 60 -> mobility (2*80 + 60) / 3; stability (2*70 + 70 + 50) / 4 = 65;
            // speed (80 + 90 + 70) / 3 = 80. Baselines (mean of both days): 65, 57.5, 75. The tremor peak of 4
            // takes 2 off each, and the gain over the baseline is amplified by 0.3.
            float[] expected = { 220f / 3 - 2 + (220f / 3 - 2 - 65) * 0.3f, 63 + (63 - 57.5f) * 0.3f, 78 + (78 - 75) * 0.3f };
            // Worked through: mobility is 73.33 minus 2, giving 71.33, plus 0.3 of its 6.33 gain,
            // about 73.23, a fill of 0.7323. Stability is 63 + 1.65 = 64.65 and speed 78 + 0.9 =
            // 78.9. The 1e-5 tolerance on fillAmount absorbs float rounding.
            Assert.True(Engine.RunUntilRealTime(() => rings.Zip(expected, (r, e) => Mathf.Abs(r.fillAmount - e / 100) < 1e-5f).All(near => near), 10),
                "the rings fill to " + string.Join(", ", expected) + "%; they show " + string.Join(", ", rings.Select(r => r.fillAmount)));
            // Once the rings are filled, the loading indicator is hidden and all three baseline
            // pivots are shown.
            Assert.False(go.transform.Find("Loading").gameObject.activeSelf);
            string[] pivots = { "MobilityBaseline", "StabilityBaseline", "SpeedBaseline" };
            Assert.All(pivots, p => Assert.True(go.transform.Find(p).gameObject.activeSelf));
            // Each pivot turns to 360 minus its baseline fraction of a full turn: 65% gives 360 -
            // 234 = 126 degrees.
            Assert.Equal(new[] { 360 - 0.65f * 360, 360 - 0.575f * 360, 360 - 0.75f * 360 },
                pivots.Select(p => go.transform.Find(p).localEulerAngles.z), new Near());
        }

        /// <summary>
        /// Compares floats within 0.01 for sequence asserts on angles.
        /// </summary>
        private class Near : IEqualityComparer<float>
        {
            public bool Equals(float a, float b) => Mathf.Abs(a - b) < 0.01f;

            /// <summary>
            /// Every value hashes alike, so hashing never separates values within the tolerance and
            /// Equals alone decides.
            /// </summary>
            public int GetHashCode(float value) => 0;
        }
    }
}
