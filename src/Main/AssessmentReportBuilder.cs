/*
 * Turns a server reply of tab-separated session records into per-assessment reports for charts and
 * result panels. GroupSessionsByType splits the reply into records of the form type id, date and
 * payload, drops records that fail to parse, and buckets the rest by assessment type. BuildReport
 * then decrypts each payload and hands it to a deserializer chosen by type. It pairs each
 * resulting score list (or, for tremor, chart series) with its date, in chronological order.
 * BuildReachingModeResults and ExtractRelevantSessionResults take one session's flat score list
 * from such a report and turn it into localized labelled values or a smaller Measurement. Parsing,
 * decryption and deserialization failures are logged and become skipped items or null results
 * instead of exceptions.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

using Assessmnets.Reaching;
using Assessmnets.ROM;
using Assessmnets.Stability;

using System.Linq;
using Control;

using UnityEngine;
using UnityEngine.Localization; // For LocalizedString
using UnityEngine.Localization.Settings; // For LocalizationSettings


namespace Main
{
    public static class AssessmentReportBuilder
    {
        /// <summary>
        /// Expression-bodied, so the table is looked up through LocalizationSettings on every
        /// access rather than stored; BuildReachingModeResults reads it once per label it resolves.
        /// </summary>
        private static UnityEngine.Localization.Tables.StringTable _stringTable => LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");

        /// <summary>
        /// Expects records separated by tabs, each with at least three pipe-separated fields: an
        /// integer Assessments value, a date string accepted by DateTime.TryParse under the current
        /// culture, and the still-encrypted payload. Fields past the third are ignored. A type
        /// appears as a key only if at least one valid record has it, and each list keeps input
        /// order; sorting by date happens later, in the report builders.
        /// </summary>
        public static Dictionary<Assessments, List<TimestampedRawSession>> GroupSessionsByType(string webResult)
        {
            Dictionary<Assessments, List<TimestampedRawSession>> groupedData = new Dictionary<Assessments, List<TimestampedRawSession>>();

            string[] results = webResult.Split('\t');
            // An empty or whitespace-only reply splits into a single blank element, caught here so
            // the caller gets an empty dictionary plus a warning.
            if (results.Length == 0 || (results.Length == 1 && string.IsNullOrWhiteSpace(results[0])))
            {
                Debug.LogWarning("AssessmentReportBuilder: No assessment session data returned.");
                return groupedData;
            }

            foreach (var result_item in results)
            {
                // Blank records, such as the one produced by a trailing tab, are skipped without a
                // warning, unlike the malformed records below.
                if (string.IsNullOrWhiteSpace(result_item)) continue;
                string[] parts = result_item.Split('|');
                if (parts.Length < 3)
                {
                    Debug.LogWarning("AssessmentReportBuilder: Skipping malformed session entry (fields < 3): " + result_item);
                    continue;
                }

                // The date is only parsed once the type id has parsed; either failure skips the
                // record.
                if (!int.TryParse(parts[0], out int typeId) || !DateTime.TryParse(parts[1], out DateTime sessionDate))
                {
                    Debug.LogWarning("AssessmentReportBuilder: Could not parse Type ID or Date from entry: " + result_item);
                    continue;
                }

                // Rejects ids that parse as integers but match no Assessments member, so the cast
                // below only ever yields a defined value.
                if (!Enum.IsDefined(typeof(Assessments), typeId))
                {
                    Debug.LogWarning($"AssessmentReportBuilder: Unknown assessment type ID {typeId}, skipping entry.");
                    continue;
                }

                Assessments assessmentType = (Assessments)typeId;

                // Creates the list the first time a type is seen and stores it in the dictionary,
                // so later records of that type append to the same list.
                if (!groupedData.TryGetValue(assessmentType, out var sessionList))
                {
                    sessionList = new List<TimestampedRawSession>();
                    groupedData[assessmentType] = sessionList;
                }

                // The payload is kept encrypted here and decrypted only when a report is built
                // from it.
                sessionList.Add(new TimestampedRawSession(typeId, sessionDate, parts[2]));
            }
            return groupedData;
        }

        // Builds an AssessmentReport from a list of timestamped raw sessions
        public static AssessmentReport BuildReport(Assessments assessmentType, List<TimestampedRawSession> sessions)
        {
            // Tremor sessions hold a whole chart series rather than scalar scores, so they take a
            // separate builder. Every other type goes through the score path, which yields null
            // for types it has no deserializer for.
            if (assessmentType == Assessments.Tremor)
            {
                return BuildTremorReport(sessions);
            }
            else
            {
                return BuildScoreReport(assessmentType, sessions);
            }
        }

        private static AssessmentReport BuildScoreReport(Assessments assessmentType, List<TimestampedRawSession> sessions)
        {
            var timestampedScores = new List<(DateTime date, List<float> scores)>();

            foreach (var session in sessions)
            {
                string decryptedSessionJson = DecryptSession(session.encryptedData);
                // Sessions that fail to decrypt are dropped, so a report can hold fewer entries
                // than the input list.
                if (decryptedSessionJson == null) continue;

                List<float> individualSessionScores = null;
                // The score list layout depends on the type. Reaching gives 32 values (8 metrics
                // for each of 4 modes), joint ROM gives 2 (positive then negative angle),
                // single-mode reaching gives 8, and stability gives 6.
                // ExtractRelevantSessionResults and BuildReachingModeResults read fixed positions
                // in these lists, so changing an order here changes what they show.
                switch (assessmentType)
                {
                    case Assessments.Reaching:
                        individualSessionScores = DeserializeReachingSessionJson(decryptedSessionJson);
                        break;
                    case Assessments.ROM_Elbow_Flexion_Extension:
                    case Assessments.ROM_Shoulder_Flexion_Extension:
                        individualSessionScores = DeserializeJointRomJson(decryptedSessionJson);
                        break;
                    case Assessments.Rapid_Baseline:
                    case Assessments.Precision_And_Motor_Control:
                    case Assessments.Bimanual_Synergy:
                    case Assessments.Functional_Speed_And_Reaction:
                        individualSessionScores = DeserializeSingleModeReachingJson(decryptedSessionJson);
                        break;
                    case Assessments.Stability_Assisted:
                    case Assessments.Stability_Unassisted:
                        individualSessionScores = DeserializeStabilityJson(decryptedSessionJson);
                        break;
                    default:
                        individualSessionScores = null;
                        break;
                }

                if (individualSessionScores != null)
                {
                    timestampedScores.Add((session.date, individualSessionScores));
                }
            }

            // Returns null rather than an empty report when no session survived, which includes
            // every type that reaches the default case; callers must check for null.
            if (timestampedScores.Count == 0) return null;

            // OrderBy is a stable sort, so sessions with equal timestamps keep input order. Dates
            // and score lists are both taken from this one sorted list, so entry k of each stays
            // paired.
            var sortedSessions = timestampedScores.OrderBy(s => s.date).ToList();
            return new AssessmentReport(
                (int)assessmentType,
                assessmentType.ToString(),
                sortedSessions.Select(s => s.date.ToString("yyyy-MM-dd HH:mm:ss")).ToList(),
                sortedSessions.Select(s => s.scores).ToList()
            );
        }

        /// <summary>
        /// Same decrypt, deserialize and sort flow as BuildScoreReport, but each entry is a chart
        /// series, and the report receives a list of series in place of score lists.
        /// </summary>
        private static AssessmentReport BuildTremorReport(List<TimestampedRawSession> sessions)
        {
            var timestampedTremorSeries = new List<(DateTime date, ChartUtil.Series series)>();

            foreach (var session in sessions)
            {
                string decryptedSessionJson = DecryptSession(session.encryptedData);
                if (decryptedSessionJson == null) continue;

                ChartUtil.Series individualSeries = DeserializeTremorSessionJson(decryptedSessionJson);

                if (individualSeries != null)
                {
                    timestampedTremorSeries.Add((session.date, individualSeries));
                }
            }

            if (timestampedTremorSeries.Count == 0) return null;

            var sortedTimestampedSeries = timestampedTremorSeries.OrderBy(s => s.date).ToList();
            return new AssessmentReport(
                (int)Assessments.Tremor,
                Assessments.Tremor.ToString(),
                sortedTimestampedSeries.Select(s => s.date.ToString("yyyy-MM-dd HH:mm:ss")).ToList(),
                sortedTimestampedSeries.Select(s => s.series).ToList()
            );
        }

        /// <summary>
        /// Any exception from Encryption.Decrypt is caught and turned into null, which both report
        /// builders treat as a signal to skip that session.
        /// </summary>
        private static string DecryptSession(string encryptedJson)
        {
            try { return Encryption.Decrypt(encryptedJson, "YOUR_ENCRYPTION_KEY"); }
            catch (Exception ex)
            {
                Debug.LogError($"AssessmentReportBuilder: Failed to decrypt assessment result: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Expects a JSON array of exactly four ReachingEstimation objects, one per mode, and
        /// flattens them mode by mode into 32 floats. Indices 0 to 7 are the first mode's eight
        /// metrics, 8 to 15 the second mode's, and so on. Within each block, the metric order
        /// matches ReachingMetricAbbreviations.
        /// </summary>
        private static List<float> DeserializeReachingSessionJson(string jsonData)
        {
            try
            {
                List<ReachingEstimation> deserializedResults = JsonConvert.DeserializeObject<List<ReachingEstimation>>(jsonData);
                if (deserializedResults == null)
                {
                    // Only the first 200 characters of the JSON are logged, which keeps log lines
                    // bounded for large payloads.
                    Debug.LogWarning($"DeserializeReachingSessionJson: Deserialization returned null. JSON: {jsonData.Substring(0, Mathf.Min(jsonData.Length, 200))}");
                    return null;
                }
                List<float> scoresForReachingAssessment = new List<float>();
                // Any count other than four rejects the whole session, and it returns null below.
                if (deserializedResults.Count == 4) // Expecting 4 modes
                {
                    foreach (ReachingEstimation e in deserializedResults)
                    {
                        if (e != null)
                        {
                            scoresForReachingAssessment.Add(e.performance);
                            scoresForReachingAssessment.Add(e.optimality);
                            scoresForReachingAssessment.Add(e.velocity);
                            scoresForReachingAssessment.Add(e.deviation);
                            scoresForReachingAssessment.Add(e.smoothness);
                            scoresForReachingAssessment.Add(e.support);
                            scoresForReachingAssessment.Add(e.movementTime);
                            scoresForReachingAssessment.Add(e.MQI);
                        }
                        else
                        {
                            // A null entry becomes eight zeros so later modes keep their
                            // positions. For example, a null second entry makes indices 8 to 15
                            // zero, while 16 to 31 still hold the third and fourth modes.
                            for (int i = 0; i < 8; i++) scoresForReachingAssessment.Add(0f);
                        }
                    }
                    if (scoresForReachingAssessment.Count == 32) return scoresForReachingAssessment;
                }
                else
                {
                    Debug.LogWarning($"DeserializeReachingSessionJson: Expected 4 modes in ReachingEstimation list, but got {deserializedResults.Count}.");
                }
            }
            catch (Exception ex) { Debug.LogError($"DeserializeReachingSessionJson: Error during processing. Ex: {ex.Message}. JSON: {jsonData.Substring(0, Mathf.Min(jsonData.Length, 200))}"); }
            return null;
        }

        /// <summary>
        /// Both ROM assessment types share this two-value layout: index 0 is positiveAngle and
        /// index 1 is negativeAngle.
        /// </summary>
        private static List<float> DeserializeJointRomJson(string jsonData)
        {
            try
            {
                AssessmentROMData sessionData = JsonConvert.DeserializeObject<AssessmentROMData>(jsonData);
                if (sessionData != null)
                {
                    var scores = new List<float>();
                    scores.Add(sessionData.positiveAngle);
                    scores.Add(sessionData.negativeAngle);
                    return scores;
                }
                Debug.LogWarning($"DeserializeShoulderRomJson: Deserialization returned null. JSON: {jsonData.Substring(0, Mathf.Min(jsonData.Length, 200))}");
            }
            catch (Exception ex) { Debug.LogError($"DeserializeShoulderRomJson: Error during processing. Ex: {ex.Message}. JSON: {jsonData.Substring(0, Mathf.Min(jsonData.Length, 200))}"); }
            return null;
        }

        private static List<float> DeserializeStabilityJson(string jsonData)
        {
            try
            {
                List<StabilityEstimation> deserializedResults = JsonConvert.DeserializeObject<List<StabilityEstimation>>(jsonData);
                // Only the first element of the array is used and any further elements are
                // ignored; an empty array is treated the same as a null result.
                StabilityEstimation sessionData = (deserializedResults != null && deserializedResults.Count > 0) ? deserializedResults[0] : null;
                if (sessionData != null)
                {
                    var scores = new List<float>();
                    scores.Add(sessionData.timeInZonePercentage);
                    scores.Add(sessionData.meanRadialError);
                    scores.Add(sessionData.topLeftQuadrantPercentage);
                    scores.Add(sessionData.topRightQuadrantPercentage);
                    scores.Add(sessionData.bottomLeftQuadrantPercentage);
                    scores.Add(sessionData.bottomRightQuadrantPercentage);
                    return scores;
                }
                Debug.LogWarning($"DeserializeStabilityJson: Deserialization returned null or empty. JSON: {jsonData.Substring(0, Mathf.Min(jsonData.Length, 200))}");
            }
            catch (Exception ex) { Debug.LogError($"DeserializeStabilityJson: Error during processing. Ex: {ex.Message}. JSON: {jsonData.Substring(0, Mathf.Min(jsonData.Length, 200))}"); }
            return null;
        }

        /// <summary>
        /// The payload is a single ReachingEstimation object rather than an array. The output uses
        /// the same eight-metric order as one block of the four-mode layout, which is the order
        /// ExtractRelevantSessionResults indexes into.
        /// </summary>
        private static List<float> DeserializeSingleModeReachingJson(string jsonData)
        {
            try
            {
                ReachingEstimation sessionData = JsonConvert.DeserializeObject<ReachingEstimation>(jsonData);
                if (sessionData != null)
                {
                    var scores = new List<float>();
                    scores.Add(sessionData.performance);
                    scores.Add(sessionData.optimality);
                    scores.Add(sessionData.velocity);
                    scores.Add(sessionData.deviation);
                    scores.Add(sessionData.smoothness);
                    scores.Add(sessionData.support);
                    scores.Add(sessionData.movementTime);
                    scores.Add(sessionData.MQI);
                    return scores;
                }
                Debug.LogWarning($"DeserializeSingleModeReachingJson: Deserialization returned null. JSON: {jsonData.Substring(0, Mathf.Min(jsonData.Length, 200))}");
            }
            catch (Exception ex) { Debug.LogError($"DeserializeSingleModeReachingJson: Error during processing. Ex: {ex.Message}. JSON: {jsonData.Substring(0, Mathf.Min(jsonData.Length, 200))}"); }
            return null;
        }

        private static ChartUtil.Series DeserializeTremorSessionJson(string jsonData)
        {
            try
            {
                var deserializedSeries = JsonConvert.DeserializeObject<ChartUtil.Series>(jsonData);
                // A series whose data is null is rejected, so every series in a tremor report has
                // non-null data.
                if (deserializedSeries != null && deserializedSeries.data != null)
                {
                    return deserializedSeries;
                }
                Debug.LogWarning($"DeserializeTremorSessionJson: JsonConvert.DeserializeObject<Series> returned null or series.data is null. JSON: {jsonData.Substring(0, Mathf.Min(jsonData.Length, 200))}");
            }
            catch (Exception ex) { Debug.LogError($"DeserializeTremorSessionJson: Error deserializing. Ex: {ex.Message}. JSON: {jsonData.Substring(0, Mathf.Min(jsonData.Length, 200))}"); }
            return null;
        }

        /// <summary>
        /// Each pair holds two localization keys: Key is the short label that
        /// BuildReachingModeResults displays, and Value is the full metric name. An entry's
        /// position is the metric's offset within each eight-value mode block, and the array length
        /// sets the block size. Reordering entries therefore changes which score each label sits
        /// next to.
        /// </summary>
        public static readonly (string Key, string Value)[] ReachingMetricAbbreviations = new (string, string)[]
        {
            ("Reaching_Performance_Abbreviation", "Reaching_Performance"),
            ("Reaching_Optimality_Abbreviation", "Reaching_Optimality"),
            ("Reaching_Velocity_Abbreviation", "Reaching_Velocity"),
            ("Reaching_Deviation_Abbreviation", "Reaching_Deviation"),
            ("Reaching_Smoothness_Abbreviation", "Reaching_Smoothness"),
            ("Reaching_Support_Abbreviation", "Reaching_Support"),
            ("Reaching_Movement_Time_Abbreviation", "Reaching_Movement_Time"),
            ("Reaching_MQI_Abbreviation", "Reaching_MQI")
        };

        /// <summary>
        /// Splits a 32-value Reaching score list into four labelled modes. Each value is read at
        /// mode index times metric count plus metric index; for example, the third mode's movement
        /// time is at 2*8+6 = 22. A null or short list does not fail: missing values display as
        /// "-", so the result always has four modes with eight entries each.
        /// </summary>
        public static List<ReachingModeResult> BuildReachingModeResults(List<float> sessionScores)
        {
            // This order must match the order of the four estimations in the Reaching payload,
            // since mode i reads block i of the score list.
            List<string> ModeKeys = new List<string>
            {
                "Galterio_Mode_Bimanual_Pad",
                "Galterio_Mode_Unimanual_Pad",
                "Galterio_Mode_Bimanual_Vertical",
                "Galterio_Mode_Unimanual_Vertical"
            };

            // Looked up once, outside both loops, and reused for every movement-time value.
            string movementTimeSuffix = _stringTable.GetEntry("Result_Value_Seconds").GetLocalizedString();

            List<ReachingModeResult> newResults = new List<ReachingModeResult>();

            for (int i = 0; i < ModeKeys.Count; i++)
            {
                string localizedModeName = _stringTable.GetEntry(ModeKeys[i]).GetLocalizedString();
                List<KeyValuePair<string, string>> metrics = new List<KeyValuePair<string, string>>();

                for (int j = 0; j < ReachingMetricAbbreviations.Length; j++)
                {
                    int scoreIndex = i * ReachingMetricAbbreviations.Length + j;
                    string metricValueString = "-";
                    if (sessionScores != null && scoreIndex < sessionScores.Count)
                    {
                        // Formatted to one decimal place. The seconds suffix below is only
                        // appended to real values, never to the "-" placeholder.
                        metricValueString = Control.StringFormatter.formatFloat(sessionScores[scoreIndex], "F1");
                        // Metric 6 is movementTime in the eight-metric layout, and it is the only
                        // metric shown with a unit.
                        if (j == 6)
                        {
                            metricValueString += " " + movementTimeSuffix;
                        }
                    }

                    string localizedMetricName = _stringTable.GetEntry(ReachingMetricAbbreviations[j].Key).GetLocalizedString();
                    metrics.Add(new KeyValuePair<string, string>(localizedMetricName, metricValueString));
                }

                newResults.Add(new ReachingModeResult
                {
                    ModeName = localizedModeName,
                    Results = metrics
                });
            }

            return newResults;
        }

        /// <summary>
        /// Picks a type-specific subset of one session's scores, in a type-specific order, and
        /// wraps it in a Measurement with the caller's date string. Returns null for a null list,
        /// for a type with no mapping (Reaching and Tremor fall to the default case), or for a list
        /// shorter than the chosen indices need.
        /// </summary>
        public static Measurement ExtractRelevantSessionResults(Assessments assessmentType, string date, List<float> sessionScores)
        {
            if (sessionScores == null) return null;

            List<float> relevantScores;
            switch (assessmentType)
            {
                case Assessments.ROM_Elbow_Flexion_Extension:
                    // The elbow case keeps only the positive angle at index 0, while the shoulder
                    // case keeps both angles.
                    relevantScores = sessionScores.Count >= 1 ? new List<float> { sessionScores[0] } : null;
                    break;
                case Assessments.ROM_Shoulder_Flexion_Extension:
                    relevantScores = sessionScores.Count >= 2 ? new List<float> { sessionScores[0], sessionScores[1] } : null;
                    break;
                case Assessments.Rapid_Baseline:
                    // Indices refer to the single-mode layout: 0 performance, 1 optimality, 2
                    // velocity, 3 deviation, 4 smoothness, 5 support, 6 movementTime, 7 MQI.
                    // Rapid_Baseline therefore yields performance and MQI.
                    relevantScores = sessionScores.Count >= 8 ? new List<float> { sessionScores[0], sessionScores[7] } : null;
                    break;
                case Assessments.Precision_And_Motor_Control:
                    // Yields smoothness, deviation and optimality, in that order rather than in
                    // index order.
                    relevantScores = sessionScores.Count >= 8 ? new List<float> { sessionScores[4], sessionScores[3], sessionScores[1] } : null;
                    break;
                case Assessments.Bimanual_Synergy:
                    // Yields smoothness, support and MQI.
                    relevantScores = sessionScores.Count >= 8 ? new List<float> { sessionScores[4], sessionScores[5], sessionScores[7] } : null;
                    break;
                case Assessments.Functional_Speed_And_Reaction:
                    // Yields performance, velocity and movement time.
                    relevantScores = sessionScores.Count >= 8 ? new List<float> { sessionScores[0], sessionScores[2], sessionScores[6] } : null;
                    break;
                case Assessments.Stability_Assisted:
                case Assessments.Stability_Unassisted:
                    // Keeps all six stability values in their stored order: time in zone, mean
                    // radial error, then the four quadrant percentages.
                    relevantScores = sessionScores.Count >= 6 ? new List<float> { sessionScores[0], sessionScores[1], sessionScores[2], sessionScores[3], sessionScores[4], sessionScores[5] } : null;
                    break;
                default:
                    Debug.LogWarning($"ExtractRelevantSessionResults: No extraction defined for {assessmentType}.");
                    return null;
            }

            // Reached when the list is shorter than the indices the case needs, for example a
            // seven-value list for any reaching-based type.
            if (relevantScores == null) return null;
            return new Measurement(assessmentType, date, relevantScores.ToArray());
        }
    }
}
