/*
 * Reduces a list of dated sessions, each a list of floats, to at most targetPoints chart columns.
 * Short inputs pass through unchanged, with dates reformatted to day.month. Longer inputs are
 * sorted by date and grouped into equal-width time buckets. Each bucket is collapsed to a
 * per-index median, empty buckets are filled from their neighbours, and each column is labelled
 * with its bucket's date range. Both outputs are always new lists, and they stay empty when the
 * inputs are null, empty or of unequal length.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace Main.Reporting
{
    public static class DataSmoother
    {
        public static void DownsampleSessions(
            List<string> dateStrings,
            List<List<float>> sessions,
            int targetPoints,
            out List<string> outDates,
            out List<List<float>> outSessions)
        {
            outDates = new List<string>();
            outSessions = new List<List<float>>();

            if (dateStrings == null || sessions == null || dateStrings.Count == 0 || sessions.Count == 0 || dateStrings.Count != sessions.Count)
                return;

            // Pass-through case: input order is kept (no sorting), unparseable date strings are
            // copied verbatim, and the same session list references are added to the output.
            if (dateStrings.Count <= targetPoints)
            {
                foreach (var d in dateStrings)
                {
                    DateTime parsed;
                    if (DateTime.TryParse(d, out parsed))
                    {
                        outDates.Add(parsed.ToString("dd.MM"));
                    }
                    else
                    {
                        outDates.Add(d);
                    }
                }
                outSessions.AddRange(sessions);
                return;
            }

            // Unparseable dates are paired with DateTime.Now, so those sessions sort at the
            // current time.
            var paired = new List<(DateTime date, List<float> session)>();
            for (int i = 0; i < dateStrings.Count; i++)
            {
                DateTime parsed;
                if (DateTime.TryParse(dateStrings[i], out parsed))
                    paired.Add((parsed, sessions[i]));
                else
                    paired.Add((DateTime.Now, sessions[i]));
            }

            paired = paired.OrderBy(x => x.date).ToList();

            DateTime minDate = paired.First().date;
            DateTime maxDate = paired.Last().date;

            // When every date is the same there is no span to bucket, so each session becomes its
            // own column with the same label, and the output can exceed targetPoints.
            if (minDate == maxDate)
            {
                outDates.AddRange(paired.Select(x => x.date.ToString("dd.MM")));
                outSessions.AddRange(paired.Select(x => x.session));
                return;
            }

            // Dividing by targetPoints - 1 puts the latest date at the last index. For example, a
            // 10-day span with targetPoints 6 gives 2-day buckets, and day 10 maps to index 5.
            // Integer tick division rounds the bucket size down, which can push the index past the
            // end; the clamp below catches that.
            long duration = (maxDate - minDate).Ticks;
            long bucketSize = duration / (targetPoints - 1);

            var buckets = new List<List<float>>[targetPoints];
            for (int i = 0; i < targetPoints; i++) buckets[i] = new List<List<float>>();

            foreach (var p in paired)
            {
                long elapsed = (p.date - minDate).Ticks;
                int index = (int)(elapsed / bucketSize);
                
                if (index >= targetPoints) index = targetPoints - 1;
                if (index < 0) index = 0;

                buckets[index].Add(p.session);
            }

            // Every median list is sized to the longest session; null sessions count as length 0.
            int maxLists = paired.Max(x => x.session?.Count ?? 0);
            var medianSessions = new List<float>[targetPoints];
            var isEmptyBucket = new bool[targetPoints];

            for (int b = 0; b < targetPoints; b++)
            {
                if (buckets[b].Count > 0)
                {
                    isEmptyBucket[b] = false;
                    var mediansList = new List<float>(new float[maxLists]);

                    for (int index = 0; index < maxLists; index++)
                    {
                        var valuesAtIndex = new List<float>();

                        foreach (var session in buckets[b])
                        {
                            if (session != null && index < session.Count)
                            {
                                // Sessions of 8 or more values are read in groups of 8, and a
                                // value counts only if element 6 of its group is positive. For
                                // example, index 13 belongs to the group starting at 8, so
                                // session[14] decides. Shorter sessions contribute every value.
                                if (session.Count >= 8)
                                {
                                    int epochStart = (index / 8) * 8;
                                    float includedFlag = session.Count > (epochStart + 6) ? session[epochStart + 6] : 0f;
                                    if (includedFlag > 0f)
                                    {
                                        valuesAtIndex.Add(session[index]);
                                    }
                                }
                                else
                                {
                                    valuesAtIndex.Add(session[index]);
                                }
                            }
                        }

                        // Median of the sorted values: an odd count takes the middle value, and an
                        // even count averages the two middle ones. For example, [1,3,4,9] gives
                        // mid 2 and (3+4)/2 = 3.5.
                        if (valuesAtIndex.Count > 0)
                        {
                            valuesAtIndex.Sort();
                            int mid = valuesAtIndex.Count / 2;
                            float median = valuesAtIndex.Count % 2 != 0
                                ? valuesAtIndex[mid]
                                : (valuesAtIndex[mid - 1] + valuesAtIndex[mid]) / 2f;

                            mediansList[index] = median;
                        }
                        else
                        {
                            // An index where no session supplied an included value becomes 0.
                            mediansList[index] = 0f;
                        }
                    }

                    medianSessions[b] = mediansList;
                }
                else
                {
                    isEmptyBucket[b] = true;
                    medianSessions[b] = new List<float>(new float[maxLists]);
                }
            }

            // Gap filling only reads non-empty buckets as neighbours, so buckets already filled in
            // this loop never feed later ones. Leading gaps copy the first filled bucket to the
            // right, trailing gaps copy the last one to the left, and interior gaps interpolate.
            // For example, left 1, right 4 and b 2 give alpha 1/3.
            for (int b = 0; b < targetPoints; b++)
            {
                if (isEmptyBucket[b])
                {
                    int leftIndex = b - 1;
                    while (leftIndex >= 0 && isEmptyBucket[leftIndex]) leftIndex--;

                    int rightIndex = b + 1;
                    while (rightIndex < targetPoints && isEmptyBucket[rightIndex]) rightIndex++;

                    if (leftIndex < 0 && rightIndex < targetPoints)
                    {
                        for (int k = 0; k < maxLists; k++) medianSessions[b][k] = medianSessions[rightIndex][k];
                    }
                    else if (rightIndex >= targetPoints && leftIndex >= 0)
                    {
                        for (int k = 0; k < maxLists; k++) medianSessions[b][k] = medianSessions[leftIndex][k];
                    }
                    else if (leftIndex >= 0 && rightIndex < targetPoints)
                    {
                        float alpha = (float)(b - leftIndex) / (float)(rightIndex - leftIndex);
                        for (int k = 0; k < maxLists; k++)
                        {
                            medianSessions[b][k] = Mathf.Lerp(medianSessions[leftIndex][k], medianSessions[rightIndex][k], alpha);
                        }
                    }
                }
            }

            for (int b = 0; b < targetPoints; b++)
            {
                // Each bucket's end is one tick before the next bucket's start, so adjacent labels
                // can show the same day.
                DateTime bucketStart = minDate.AddTicks(bucketSize * b);
                DateTime bucketEnd = minDate.AddTicks(bucketSize * (b + 1) - 1);

                string rangeLabel = $"{bucketStart:dd.MM} - {bucketEnd:dd.MM}";

                outDates.Add(rangeLabel);
                outSessions.Add(medianSessions[b]);
            }
        }
    }
}
