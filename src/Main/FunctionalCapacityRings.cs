/*
 * Turns a patient's stored assessment history into three ring fills (mobility, stability, speed)
 * plus optional baseline markers, and animates the rings toward those values.
 * FetchLatestReachingData requests the session list, and the callback hands the raw text to a
 * background task. There, ComputeRingScores groups records by calendar day and weights per-day
 * metric averages into 0–100 scores, which are then divided down to 0–1 fills. The background task
 * stores the results in private fields and raises _dataReady, which Update picks up on the main
 * thread to place the baseline pivots and ease the fills. ConfigureForCapture runs the same
 * computation synchronously and applies it at once.
 */
using Control;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
    public class FunctionalCapacityRings : MonoBehaviour
    {
        [Header("Capture Mode")]
        [Tooltip("Disable on instances used only for headless capture")]
        [SerializeField]
        private bool fetchDataOnStart = true;

        [Header("Ring Images")]
        [Tooltip("Maps to Mobility & Range (Optimality)")]
        [SerializeField]
        private Image mobilityRangeRing;

        [Tooltip("Maps to Stability & Control (Smoothness, Deviation)")]
        [SerializeField]
        private Image stabilityControlRing;

        [Tooltip("Maps to Speed & Synergy (Velocity, Performance, Support)")]
        [SerializeField]
        private Image speedSynergyRing;

        [Header("UI State")]
        [Tooltip("Active while data is calculating on background thread")]
        [SerializeField]
        private GameObject loadingIndicator;

        [Header("Baseline Line UI (Optional)")]
        [Tooltip("Optional Images/RectTransforms to rotate to show the previous baseline")]
        [SerializeField]
        private RectTransform mobilityBaselinePivot;

        [SerializeField]
        private RectTransform stabilityBaselinePivot;

        [SerializeField]
        private RectTransform speedBaselinePivot;

        [Header("Weights - Mobility")]
        [SerializeField]
        private float weightROM = 2f;
        [SerializeField]
        private float weightOptimality = 1f;

        [Header("Weights - Stability")]
        [SerializeField]
        private float weightStabilityTIZ = 2f;
        [SerializeField]
        private float weightSmoothness = 1f;
        [SerializeField]
        private float weightDeviation = 1f;

        [Header("Weights - Speed & Synergy")]
        [SerializeField]
        private float weightVelocity = 1f;
        [SerializeField]
        private float weightPerformance = 1f;
        [SerializeField]
        private float weightSupport = 1f;

        /// <summary>
        /// These flags hand results from the background task to Update; the background side only
        /// ever sets _dataReady and _processingError to true, and Update clears them.
        /// </summary>
        private bool _animating = false;
        private bool _dataReady = false;
        private bool _processingError = false;
        private bool _hasBaselineHistory = false;

        /// <summary>
        /// Ring fill targets in the range 0–1, written by the background task or
        /// ConfigureForCapture and eased toward in Update.
        /// </summary>
        private float _targetMobility = 0f;
        private float _targetStability = 0f;
        private float _targetSpeed = 0f;

        /// <summary>
        /// Baseline fractions in 0–1, each capped at its matching target so the marker never sits
        /// past the filled arc.
        /// </summary>
        private float _baseMobility = 0f;
        private float _baseStability = 0f;
        private float _baseSpeed = 0f;

        private void Start()
        {
            // Headless capture instances skip the reset and the network fetch entirely.
            if (!fetchDataOnStart)
                return;

            // Rings start empty so the first animation grows from zero while the loading indicator
            // is visible.
            if (mobilityRangeRing != null) mobilityRangeRing.fillAmount = 0f;
            if (stabilityControlRing != null) stabilityControlRing.fillAmount = 0f;
            if (speedSynergyRing != null) speedSynergyRing.fillAmount = 0f;
            if (loadingIndicator != null) loadingIndicator.SetActive(true);

            FetchLatestReachingData();
        }

        private void Update()
        {
            // An error only hides the loading indicator; the rings keep whatever fill they already
            // had.
            if (_processingError)
            {
                _processingError = false;
                if (loadingIndicator != null) loadingIndicator.SetActive(false);
            }

            // Runs once per result: the flag is cleared here and the baseline pivots are placed
            // before the fill animation starts.
            if (_dataReady)
            {
                _dataReady = false;
                _animating = true;

                if (loadingIndicator != null) loadingIndicator.SetActive(false);

                if (mobilityBaselinePivot != null)
                {
                    mobilityBaselinePivot.gameObject.SetActive(_hasBaselineHistory);
                    // A baseline of 0.25 yields a Z rotation of -90 degrees, a quarter turn.
                    mobilityBaselinePivot.localEulerAngles = new Vector3(0, 0, _baseMobility * -360);
                }
                if (stabilityBaselinePivot != null)
                {
                    stabilityBaselinePivot.gameObject.SetActive(_hasBaselineHistory);
                    stabilityBaselinePivot.localEulerAngles = new Vector3(0, 0, _baseStability * -360);
                }
                if (speedBaselinePivot != null)
                {
                    speedBaselinePivot.gameObject.SetActive(_hasBaselineHistory);
                    speedBaselinePivot.localEulerAngles = new Vector3(0, 0, _baseSpeed * -360);
                }
            }

            if (_animating)
            {
                bool stillAnimating = false;

                if (mobilityRangeRing != null)
                {
                    // Each frame closes a share of the remaining gap equal to deltaTime × 5 (about
                    // 8% at 60 fps), so the motion slows as it nears the target and never reaches
                    // it exactly.
                    mobilityRangeRing.fillAmount = Mathf.Lerp(mobilityRangeRing.fillAmount, _targetMobility, Time.deltaTime * 5f);
                    // Animation continues while any assigned ring is more than 0.01 from its
                    // target.
                    if (Mathf.Abs(mobilityRangeRing.fillAmount - _targetMobility) > 0.01f)
                        stillAnimating = true;
                }
                if (stabilityControlRing != null)
                {
                    stabilityControlRing.fillAmount = Mathf.Lerp(stabilityControlRing.fillAmount, _targetStability, Time.deltaTime * 5f);
                    if (Mathf.Abs(stabilityControlRing.fillAmount - _targetStability) > 0.01f)
                        stillAnimating = true;
                }
                if (speedSynergyRing != null)
                {
                    speedSynergyRing.fillAmount = Mathf.Lerp(speedSynergyRing.fillAmount, _targetSpeed, Time.deltaTime * 5f);
                    if (Mathf.Abs(speedSynergyRing.fillAmount - _targetSpeed) > 0.01f)
                        stillAnimating = true;
                }

                // Once all rings are within tolerance, fills are snapped to the exact targets so
                // the eased approach leaves no residual gap.
                if (!stillAnimating)
                {
                    _animating = false;
                    if (mobilityRangeRing != null) mobilityRangeRing.fillAmount = _targetMobility;
                    if (stabilityControlRing != null) stabilityControlRing.fillAmount = _targetStability;
                    if (speedSynergyRing != null) speedSynergyRing.fillAmount = _targetSpeed;
                }
            }
        }

        public void FetchLatestReachingData()
        {
            // Without a selected patient with a non-empty id, no request is made and only the
            // error path runs, hiding the loading indicator on the next Update.
            if (LocationPointer.currentPatient != null && !string.IsNullOrEmpty(LocationPointer.currentPatient.id))
            {
                // The handler receives the raw response text; parsing happens there, not here.
                LocationPointer.connectionTimeoutHandler.ListAssessmentSessions(LocationPointer.currentPatient.id, ResultHandlerListAssessmentSessions);
            }
            else
            {
                Debug.LogWarning("FunctionalCapacityRings: No current patient selected.");
                _processingError = true;
            }
        }

        private void ResultHandlerListAssessmentSessions(string webResult)
        {
            // An empty response or one starting with "Error" clears the rings and baseline pivots
            // instead of starting background work.
            if (string.IsNullOrWhiteSpace(webResult) || webResult.StartsWith("Error"))
            {
                Debug.LogWarning("FunctionalCapacityRings: No assessments to parse. Response: " + webResult);
                _processingError = true;
                DisplayNoData();
                return;
            }

            // Offload parsing and math to background thread
            Task.Run(() => ProcessDataOffThread(webResult));
        }

        /// <summary>
        /// Collects every parsed record for one calendar day; per-day averages are computed from
        /// these lists later.
        /// </summary>
        private class DayData
        {
            public DateTime Date;
            public List<Assessmnets.Reaching.ReachingEstimation> Reaching = new List<Assessmnets.Reaching.ReachingEstimation>();
            public List<Assessmnets.ROM.AssessmentROMData> ROMElbow = new List<Assessmnets.ROM.AssessmentROMData>();
            public List<Assessmnets.ROM.AssessmentROMData> ROMShoulder = new List<Assessmnets.ROM.AssessmentROMData>();
            public List<Assessmnets.Stability.StabilityEstimation> Stability = new List<Assessmnets.Stability.StabilityEstimation>();
            public List<float> TremorPeaks = new List<float>();
        }

        /// <summary>
        /// Carries the outcome of ComputeRingScores; the default value has Success false and all
        /// scores zero, which callers treat as no data.
        /// </summary>
        private struct RingScores
        {
            public bool Success;
            public bool HasBaselineHistory;
            public float TargetMobility;
            public float TargetStability;
            public float TargetSpeed;
            public float BaseMobility;
            public float BaseStability;
            public float BaseSpeed;
        }

        /// <summary>
        /// Parses the tab-separated records, buckets them by day, takes the most recent day with a
        /// positive value for each metric as "latest" and the mean across days as "baseline", then
        /// weights, penalises, boosts and clamps. Any exception outside the per-record handler
        /// yields a failed result.
        /// </summary>
        private RingScores ComputeRingScores(string webResult)
        {
            RingScores scores = new RingScores();
            try
            {
                Dictionary<DateTime, DayData> historyMap = new Dictionary<DateTime, DayData>();
                // Records are separated by tabs; each record is expected as
                // "id|timestamp|payload".
                string[] lines = webResult.Split('\t');
                foreach (string line in lines)
                {
                    if (string.IsNullOrWhiteSpace(line)) continue;
                    string[] parts = line.Split('|');
                    // Records with fewer than three fields, a non-integer id or an unparsable
                    // timestamp are skipped without creating a day.
                    if (parts.Length >= 3 && int.TryParse(parts[0], out int assessId))
                    {
                        if (DateTime.TryParse(parts[1], out DateTime time))
                        {
                            // Time of day is dropped, so several sessions on the same date share
                            // one DayData.
                            DateTime d = time.Date;
                            if (!historyMap.ContainsKey(d))
                            {
                                historyMap[d] = new DayData { Date = d };
                            }

                            try
                            {
                                // Each payload is decrypted before its JSON is read; a failure
                                // here or in parsing discards only this record, and the day entry
                                // created above remains.
                                string dec = Encryption.Decrypt(parts[2], "YOUR_ENCRYPTION_KEY");
                                // The ids that are handled are 1 reaching, 3 tremor, 4 elbow ROM,
                                // 5 shoulder ROM, and 10/11 stability. Any other id adds an empty
                                // day.
                                switch (assessId)
                                {
                                    // Reaching payloads are JSON arrays, so one record may add
                                    // several estimations to the day.
                                    case 1:
                                        var reachings = JsonConvert.DeserializeObject<List<Assessmnets.Reaching.ReachingEstimation>>(dec);
                                        if (reachings != null)
                                        {
                                            historyMap[d].Reaching.AddRange(reachings);
                                        }
                                        break;

                                    // Elbow and shoulder ROM payloads are single objects and go to
                                    // separate lists because they are normalised against different
                                    // ranges.
                                    case 4:
                                        var romElb = JsonConvert.DeserializeObject<Assessmnets.ROM.AssessmentROMData>(dec);
                                        if (romElb != null)
                                        {
                                            historyMap[d].ROMElbow.Add(romElb);
                                        }
                                        break;

                                    case 5:
                                        var romShd = JsonConvert.DeserializeObject<Assessmnets.ROM.AssessmentROMData>(dec);
                                        if (romShd != null)
                                        {
                                            historyMap[d].ROMShoulder.Add(romShd);
                                        }
                                        break;


                                    // Both stability ids feed the same list and are averaged
                                    // together.
                                    case 10:
                                    case 11:
                                        var stabs = JsonConvert.DeserializeObject<List<Assessmnets.Stability.StabilityEstimation>>(dec);
                                        if (stabs != null)
                                        {
                                            historyMap[d].Stability.AddRange(stabs);
                                        }
                                        break;


                                    // Only the largest "value" in the payload's "data" array is
                                    // kept, one peak per tremor record; a payload without a "data"
                                    // array adds nothing.
                                    case 3:
                                        JObject tremObj = JObject.Parse(dec);
                                        if (tremObj["data"] is JArray dataArr)
                                        {
                                            float maxTremorPeak = 0;
                                            foreach (var pt in dataArr)
                                            {
                                                // Points lacking a "value" count as 0, so they never
                                                // raise the peak.
                                                float val = pt["value"] != null ? pt["value"].Value<float>() : 0f;
                                                if (val > maxTremorPeak) maxTremorPeak = val;
                                            }
                                            historyMap[d].TremorPeaks.Add(maxTremorPeak);
                                        }
                                        break;
                                }
                            }
                            catch (Exception)
                            {
                                // Ignore malformed JSON for individual records
                            }
                        }
                    }
                }

                // No valid record at all leaves Success false.
                if (historyMap.Count == 0)
                {
                    return scores; // Returns default struct with Success = false
                }

                // Sort all days, latest first
                var sortedDays = historyMap.Values.OrderByDescending(d => d.Date).ToList();
                // The baseline is shown when at least two distinct days were found, including days
                // that ended up with no usable metrics.
                bool hasBaseline = sortedDays.Count > 1;

                // Initialize running aggregators
                // We will track the Latest day in the loop, and average all days for the baseline
                float latMobRom = 0, latMobOpt = 0, latStabTiz = 0, latStabSmooth = 0, latStabDev = 0;
                float latSpdVel = 0, latSpdPerf = 0, latSpdSupp = 0, latMqi = 0, latTrem = 0;

                float basMobRom = 0, basMobOpt = 0, basStabTiz = 0, basStabSmooth = 0, basStabDev = 0;
                float basSpdVel = 0, basSpdPerf = 0, basSpdSupp = 0, basMqi = 0;

                // Separate counts because each metric group only averages over days that actually
                // had data for it.
                int countMobilityBas = 0, countStabilityBas = 0, countSpeedBas = 0;

                foreach (var dayData in sortedDays)
                {
                    // Calculate atomic metric averages for this day
                    float dayRomAvg = CalculateROMAverage(dayData.ROMElbow, dayData.ROMShoulder);

                    // Days without ROM records average to 0 and are left out of both the latest
                    // value and the baseline mean.
                    if (dayRomAvg > 0)
                    {
                        if (latMobRom == 0) latMobRom = dayRomAvg;
                        basMobRom += dayRomAvg;
                        countMobilityBas++;
                    }

                    // Reaching metrics are multiplied by 10; a day averaging 7 for optimality
                    // gives 70.
                    float dayOpt = AverageReachingMetric(dayData.Reaching, r => r.optimality * 10f);

                    float daySmooth = AverageReachingMetric(dayData.Reaching, r => r.smoothness * 10f);
                    float dayDev = AverageReachingMetric(dayData.Reaching, r => r.deviation * 10f);
                    float dayVel = AverageReachingMetric(dayData.Reaching, r => r.velocity * 10f);
                    float dayPerf = AverageReachingMetric(dayData.Reaching, r => r.performance * 10f);
                    float daySupp = AverageReachingMetric(dayData.Reaching, r => r.support * 10f);
                    float dayMqi = AverageReachingMetric(dayData.Reaching, r => r.MQI * 10f);

                    // Optimality gates the whole reaching group: the latest smoothness, deviation,
                    // velocity, performance, support and MQI all come from the newest day with
                    // positive optimality, even if some of them are 0 there.
                    if (dayOpt > 0)
                    {
                        if (latMobOpt == 0)
                        {
                            latMobOpt = dayOpt;
                            latStabSmooth = daySmooth;
                            latStabDev = dayDev;
                            latSpdVel = dayVel;
                            latSpdPerf = dayPerf;
                            latSpdSupp = daySupp;
                            latMqi = dayMqi;
                        }
                        basMobOpt += dayOpt;
                        basStabSmooth += daySmooth;
                        basStabDev += dayDev;
                        basSpdVel += dayVel;
                        basSpdPerf += dayPerf;
                        basSpdSupp += daySupp;
                        basMqi += dayMqi;
                        countSpeedBas++;
                    }

                    // Time-in-zone is averaged across the day's stability estimations and used as
                    // is, without the ×10 scaling.
                    float dayTiz = dayData.Stability.Count > 0 ? dayData.Stability.Average(s => s.timeInZonePercentage) : 0;

                    if (dayTiz > 0)
                    {
                        if (latStabTiz == 0) latStabTiz = dayTiz;
                        basStabTiz += dayTiz;
                        countStabilityBas++;
                    }

                    // Only the newest day with a positive tremor peak matters; tremor has no
                    // baseline.
                    float dayPeak = dayData.TremorPeaks.Count > 0 ? dayData.TremorPeaks.Max() : 0;

                    if (dayPeak > 0 && latTrem == 0) latTrem = dayPeak;
                }

                // Finalize averages for the baseline
                if (countMobilityBas > 0)
                {
                    // Baseline means include the latest day itself; with ROM of 60 today and 40
                    // the day before, the baseline is 50.
                    basMobRom /= countMobilityBas;
                }
                if (countSpeedBas > 0)
                {
                    // All reaching baselines share one count, matching how they were summed under
                    // the optimality gate.
                    basMobOpt /= countSpeedBas; basStabSmooth /= countSpeedBas; basStabDev /= countSpeedBas;
                    basSpdVel /= countSpeedBas; basSpdPerf /= countSpeedBas; basSpdSupp /= countSpeedBas; basMqi /= countSpeedBas;
                }
                if (countStabilityBas > 0)
                {
                    basStabTiz /= countStabilityBas;
                }
                // Compute raw component scores
                float targetMobility = GetMobilityScore(latMobRom, latMobOpt, latMqi);
                // A score whose components are all zero falls back to the matching MQI value.
                float targetStability = GetStabilityScore(latStabTiz, latStabSmooth, latStabDev, latMqi);
                float targetSpeed = GetSpeedScore(latSpdVel, latSpdPerf, latSpdSupp, latMqi);

                // Baseline scores use the same weighting but are not reduced by the tremor penalty
                // below.
                float baseMobility = GetMobilityScore(basMobRom, basMobOpt, basMqi);
                float baseStability = GetStabilityScore(basStabTiz, basStabSmooth, basStabDev, basMqi);
                float baseSpeed = GetSpeedScore(basSpdVel, basSpdPerf, basSpdSupp, basMqi);

                // Penalise based on the latest tremor peak
                float tremorPenalty = Mathf.Min(10f, latTrem * 0.5f);
                // The penalty is half the latest tremor peak, capped at 10: a peak of 4 removes 2
                // points, a peak of 30 removes 10.
                targetMobility -= tremorPenalty;
                targetStability -= tremorPenalty;
                targetSpeed -= tremorPenalty;

                // The boost adds 30% of any gain over a positive baseline: today 60 against
                // baseline 50 becomes 63 before clamping.
                if (hasBaseline)
                {
                    // Positive Reinforcement Multiplier: Amplifies (Today - Baseline)
                    if (targetMobility > baseMobility && baseMobility > 0) targetMobility += (targetMobility - baseMobility) * 0.3f;
                    if (targetStability > baseStability && baseStability > 0) targetStability += (targetStability - baseStability) * 0.3f;
                    if (targetSpeed > baseSpeed && baseSpeed > 0) targetSpeed += (targetSpeed - baseSpeed) * 0.3f;
                }

                // Clamp values
                targetMobility = Mathf.Clamp(targetMobility, 0, 100f);
                // Scores are held in 0–100 before being turned into fill fractions.
                targetStability = Mathf.Clamp(targetStability, 0, 100f);
                targetSpeed = Mathf.Clamp(targetSpeed, 0, 100f);

                scores.Success = true;
                scores.HasBaselineHistory = hasBaseline;
                // 63 becomes a fill of 0.63.
                scores.TargetMobility = Mathf.Clamp01(targetMobility / 100f);
                scores.TargetStability = Mathf.Clamp01(targetStability / 100f);
                scores.TargetSpeed = Mathf.Clamp01(targetSpeed / 100f);

                // Capping the baseline at the target keeps the marker inside the filled arc:
                // baseline 0.7 with target 0.63 is drawn at 0.63.
                scores.BaseMobility = Mathf.Min(Mathf.Clamp01(baseMobility / 100f), scores.TargetMobility);
                scores.BaseStability = Mathf.Min(Mathf.Clamp01(baseStability / 100f), scores.TargetStability);
                scores.BaseSpeed = Mathf.Min(Mathf.Clamp01(baseSpeed / 100f), scores.TargetSpeed);

                return scores;
            }
            catch (Exception)
            {
                // Any unexpected exception during aggregation is reported as a plain failure with
                // default scores.
                return new RingScores { Success = false };
            }
        }

        /// <summary>
        /// Runs on a thread-pool task, so it only writes fields; Update applies them to the UI on
        /// the main thread.
        /// </summary>
        private void ProcessDataOffThread(string webResult)
        {
            RingScores s = ComputeRingScores(webResult);
            if (!s.Success)
            {
                _processingError = true;
                return;
            }

            // All result fields are written before _dataReady is raised, and Update reads them
            // only after seeing that flag.
            _hasBaselineHistory = s.HasBaselineHistory;
            _targetMobility = s.TargetMobility;
            _targetStability = s.TargetStability;
            _targetSpeed = s.TargetSpeed;

            _baseMobility = s.BaseMobility;
            _baseStability = s.BaseStability;
            _baseSpeed = s.BaseSpeed;

            // Update consumes this on its next frame, hiding the loading indicator and starting
            // the fill animation.
            _dataReady = true;
        }

        /// <summary>
        /// Empties the rings and hides the baseline pivots; the loading indicator is left as is.
        /// </summary>
        private void DisplayNoData()
        {
            if (mobilityRangeRing != null) mobilityRangeRing.fillAmount = 0f;
            if (stabilityControlRing != null) stabilityControlRing.fillAmount = 0f;
            if (speedSynergyRing != null) speedSynergyRing.fillAmount = 0f;

            if (mobilityBaselinePivot != null) mobilityBaselinePivot.gameObject.SetActive(false);
            if (stabilityBaselinePivot != null) stabilityBaselinePivot.gameObject.SetActive(false);
            if (speedBaselinePivot != null) speedBaselinePivot.gameObject.SetActive(false);
        }

        /// <summary>
        /// Synchronously computes ring scores from the given webResult and applies the
        /// visuals immediately (no fill animation, no loading state). Intended for batch
        /// capture flows where the data is already in hand and we want deterministic output.
        /// </summary>
        public void ConfigureForCapture(string webResult)
        {
            // Clearing the flags stops any pending result or running animation from overwriting
            // the values applied below.
            _dataReady = false;
            _animating = false;
            _processingError = false;

            if (loadingIndicator != null) loadingIndicator.SetActive(false);

            // A blank input skips computation and goes straight to the no-data display.
            RingScores s = string.IsNullOrWhiteSpace(webResult) ? new RingScores { Success = false } : ComputeRingScores(webResult);
            if (!s.Success)
            {
                Debug.LogWarning("FunctionalCapacityRings: No data available to display for capture.");
                DisplayNoData();
                return;
            }

            _hasBaselineHistory = s.HasBaselineHistory;
            _targetMobility = s.TargetMobility;
            _targetStability = s.TargetStability;
            _targetSpeed = s.TargetSpeed;

            _baseMobility = s.BaseMobility;
            _baseStability = s.BaseStability;
            _baseSpeed = s.BaseSpeed;

            // Fills are set directly with no easing, so the rings show final values in the same
            // frame.
            if (mobilityRangeRing != null) mobilityRangeRing.fillAmount = _targetMobility;
            if (stabilityControlRing != null) stabilityControlRing.fillAmount = _targetStability;
            if (speedSynergyRing != null) speedSynergyRing.fillAmount = _targetSpeed;

            if (mobilityBaselinePivot != null)
            {
                mobilityBaselinePivot.gameObject.SetActive(_hasBaselineHistory);
                // Same placement as in Update: a fraction times -360 degrees about Z, visible only
                // with multi-day history.
                mobilityBaselinePivot.localEulerAngles = new Vector3(0, 0, _baseMobility * -360f);
            }
            if (stabilityBaselinePivot != null)
            {
                stabilityBaselinePivot.gameObject.SetActive(_hasBaselineHistory);
                stabilityBaselinePivot.localEulerAngles = new Vector3(0, 0, _baseStability * -360f);
            }
            if (speedBaselinePivot != null)
            {
                speedBaselinePivot.gameObject.SetActive(_hasBaselineHistory);
                speedBaselinePivot.localEulerAngles = new Vector3(0, 0, _baseSpeed * -360f);
            }
        }

        /// <summary>
        /// Averages the selected value over non-null entries; an empty list, or one with only
        /// nulls, gives 0, which callers read as "no data for this day".
        /// </summary>
        private float AverageReachingMetric(List<Assessmnets.Reaching.ReachingEstimation> list, Func<Assessmnets.Reaching.ReachingEstimation, float> selector)
        {
            if (list == null || list.Count == 0) return 0f;
            // Nulls from deserialised arrays are filtered out so the selector never receives null.
            var valid = list.Where(s => s != null).ToList();
            if (valid.Count == 0) return 0f;
            return valid.Average(selector);
        }

        /// <summary>
        /// Converts each ROM record to a 0–100 percentage and averages all of them, elbow and
        /// shoulder together.
        /// </summary>
        private float CalculateROMAverage(List<Assessmnets.ROM.AssessmentROMData> elbows, List<Assessmnets.ROM.AssessmentROMData> shoulders)
        {
            List<float> items = new List<float>();
            foreach (var r in elbows)
            {
                // Elbow uses only the positive angle over 150: 75 gives 50%, and values above 150
                // clamp to 100.
                float pct = ((r.positiveAngle) / 150f) * 100f;
                items.Add(Mathf.Clamp(pct, 0, 100f));
            }
            foreach (var r in shoulders)
            {
                // Shoulder sums both angles over 220: 110 + 55 = 165 gives 75%.
                float pct = ((r.positiveAngle + r.negativeAngle) / 220f) * 100f;
                items.Add(Mathf.Clamp(pct, 0, 100f));
            }
            // No records of either kind gives 0, which excludes the day from ROM aggregation.
            if (items.Count == 0) return 0f;
            return items.Average();
        }

        /// <summary>
        /// Only positive components join the weighted mean: ROM 60 with weight 2 and optimality 30
        /// with weight 1 give (120 + 30) / 3 = 50.
        /// </summary>
        private float GetMobilityScore(float rom, float opt, float mqiFallback)
        {
            float weightedSum = 0, weightTotal = 0;
            if (rom > 0) { weightedSum += rom * weightROM; weightTotal += weightROM; }
            if (opt > 0) { weightedSum += opt * weightOptimality; weightTotal += weightOptimality; }
            // With neither component positive, the MQI value passed in becomes the score.
            return weightTotal > 0 ? (weightedSum / weightTotal) : mqiFallback;
        }

        /// <summary>
        /// Same weighted-mean rule over time-in-zone, smoothness and deviation, each dropped when
        /// not positive.
        /// </summary>
        private float GetStabilityScore(float tiz, float smooth, float dev, float mqiFallback)
        {
            float weightedSum = 0, weightTotal = 0;
            if (tiz > 0) { weightedSum += tiz * weightStabilityTIZ; weightTotal += weightStabilityTIZ; }
            if (smooth > 0) { weightedSum += smooth * weightSmoothness; weightTotal += weightSmoothness; }
            if (dev > 0) { weightedSum += dev * weightDeviation; weightTotal += weightDeviation; }
            // Falls back to MQI when no stability component is positive.
            return weightTotal > 0 ? (weightedSum / weightTotal) : mqiFallback;
        }

        /// <summary>
        /// Weighted mean of velocity, performance and support over the positive components only,
        /// with MQI as the fallback.
        /// </summary>
        private float GetSpeedScore(float vel, float perf, float supp, float mqiFallback)
        {
            float weightedSum = 0, weightTotal = 0;
            if (vel > 0) { weightedSum += vel * weightVelocity; weightTotal += weightVelocity; }
            if (perf > 0) { weightedSum += perf * weightPerformance; weightTotal += weightPerformance; }
            if (supp > 0) { weightedSum += supp * weightSupport; weightTotal += weightSupport; }
            return weightTotal > 0 ? (weightedSum / weightTotal) : mqiFallback;
        }
    }
}
