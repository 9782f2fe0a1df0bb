using System;
using System.Collections.Generic;
using UnityEngine;
using Control;

namespace Main
{
    /// <summary>
    /// Manages patient session checking between different state objects.
    /// </summary>
    public static class PatientSessionManager
    {
        /// <summary>
        /// Stores the last checked therapy session state.
        /// This is set when CheckSessions completes.
        /// </summary>
        public static bool? HasTherapySessions { get; private set; } = null;

        /// <summary>
        /// Stores the last checked assessment session state.
        /// This is set when CheckSessions completes.
        /// </summary>
        public static bool? HasAssessmentSessions { get; private set; } = null;

        /// <summary>
        /// Returns true if either therapy or assessment sessions exist.
        /// </summary>
        public static bool HasAnySessions => HasTherapySessions == true || HasAssessmentSessions == true;

        /// <summary>
        /// Event triggered when session state changes.
        /// </summary>
        public static event Action OnSessionsUpdated;

        /// <summary>
        /// Whether the manager has attempted to check sessions in this scene context.
        /// </summary>
        public static bool HasCheckedSessions { get; private set; } = false;

        // ── Caching ─────────────────────────────────────────────────────────
        // The raw tab-separated session strings downloaded by CheckSessions.

        /// <summary>Raw therapy session result (tab-separated). Null until CheckSessions completes.</summary>
        public static string CachedTherapyResult { get; private set; } = null;

        /// <summary>Raw assessment session result (tab-separated). Null until CheckSessions completes.</summary>
        public static string CachedAssessmentResult { get; private set; } = null;

        /// <summary>The patient ID the cache was fetched for.</summary>
        public static string CachedPatientId { get; private set; } = null;

        /// <summary>True while a CheckSessions request is in flight for the current patient.</summary>
        public static bool IsChecking { get; private set; } = false;

        /// <summary>
        /// Holds callers that asked while a request was in flight. All of them are answered
        /// together when both requests finish.
        /// </summary>
        private static List<Action<bool>> _pendingCallbacks = new List<Action<bool>>();
        // ────────────────────────────────────────────────────────────────────

        /// <summary>
        /// Invalidates the cached session data so HasCheckedSessions returns false.
        /// Should be called when entering a scene to force a fresh check.
        /// </summary>
        public static void InvalidateCache()
        {
            // Every cached field is cleared and pending callers are dropped without being invoked,
            // so they never get an answer.
            HasCheckedSessions = false;
            HasTherapySessions = null;
            HasAssessmentSessions = null;
            CachedTherapyResult = null;
            CachedAssessmentResult = null;
            CachedPatientId = null;
            IsChecking = false;
            _pendingCallbacks.Clear();
            OnSessionsUpdated?.Invoke();
        }

        /// <summary>
        /// Checks sessions for both therapy and assessment types.
        /// </summary>
        /// <param name="patientId">The patient ID to check sessions for.</param>
        /// <param name="onComplete">Callback with true if either therapy or assessment sessions exist.</param>
        public static void CheckSessions(string patientId, Action<bool> onComplete = null)
        {
            // An empty id clears any earlier patient's state and reports false at once.
            if (string.IsNullOrEmpty(patientId))
            {
                InvalidateCache();
                onComplete?.Invoke(false);
                return;
            }

            // The cache only counts for the same patient, so switching patients always starts a
            // new check.
            if (HasCheckedSessions && CachedPatientId == patientId)
            {
                // Already cached — return immediately, no HTTP.
                onComplete?.Invoke(HasAnySessions);
                return;
            }

            if (onComplete != null)
            {
                // The callback is queued before the in-flight check so that a duplicate request
                // still gets an answer.
                _pendingCallbacks.Add(onComplete);
            }

            if (IsChecking && CachedPatientId == patientId)
            {
                // A check is already in flight. Pending callback was added above.
                return;
            }

            // With no connection the check still completes, caching false results so callers are
            // not left waiting.
            if (LocationPointer.databaseConnection == null)
            {
                Debug.LogWarning("PatientSessionManager: LocationPointer.databaseConnection is null. Cannot check sessions.");
                CompleteCheck(patientId, false, false, null, null);
                return;
            }

            IsChecking = true;
            // The id is recorded before the requests start so that a second call for the same
            // patient joins this check.
            CachedPatientId = patientId;

            bool therapyDone = false;
            bool assessmentDone = false;
            bool hasTherapy = false;
            bool hasAssessment = false;
            string therapyResult = null;
            string assessmentResult = null;

            // The two requests may finish in either order. The check completes only after both set
            // their done flag.
            void TryComplete()
            {
                if (therapyDone && assessmentDone && IsChecking && CachedPatientId == patientId)
                {
                    CompleteCheck(patientId, hasTherapy, hasAssessment, therapyResult, assessmentResult);
                }
            }

            LocationPointer.databaseConnection.StartCoroutine(
                LocationPointer.databaseConnection.ListTherapySessionsCoroutine(
                    patientId,
                    (result) =>
                    {
                        therapyResult = result;
                        hasTherapy = EvaluateTherapySessions(result);
                        therapyDone = true;
                        TryComplete();
                    },
                    () =>
                    {
                        Debug.LogWarning("PatientSessionManager: ListTherapySessions timed out.");
                        // A timeout counts as finished with no sessions, so the other request
                        // alone decides the result.
                        therapyDone = true;
                        TryComplete();
                    },
                    null
                )
            );

            LocationPointer.databaseConnection.StartCoroutine(
                LocationPointer.databaseConnection.ListAssessmentSessionsCoroutine(
                    patientId,
                    (result) =>
                    {
                        assessmentResult = result;
                        hasAssessment = EvaluateAssessmentSessions(result);
                        assessmentDone = true;
                        TryComplete();
                    },
                    () =>
                    {
                        Debug.LogWarning("PatientSessionManager: ListAssessmentSessions timed out.");
                        assessmentDone = true;
                        TryComplete();
                    },
                    null
                )
            );
        }

        private static void CompleteCheck(string patientId, bool hasTherapy, bool hasAssessment, string therapyResult, string assessmentResult)
        {
            IsChecking = false;

            // Ensure cache is set whether we received data or fallback failure
            CachedPatientId = patientId;
            HasTherapySessions = hasTherapy;
            HasAssessmentSessions = hasAssessment;
            CachedTherapyResult = therapyResult;
            CachedAssessmentResult = assessmentResult;
            HasCheckedSessions = true;

            // The list is copied and cleared before callbacks run, so a callback that calls
            // CheckSessions again adds to a new list.
            var callbacks = new List<Action<bool>>(_pendingCallbacks);
            _pendingCallbacks.Clear();

            // Listeners are notified after the cache is updated, so they read the new values.
            OnSessionsUpdated?.Invoke();

            foreach (var cb in callbacks)
            {
                cb?.Invoke(HasAnySessions);
            }
        }

        /// <summary>
        /// Determines if therapy sessions actually exist in a raw server result string.
        /// </summary>
        public static bool EvaluateTherapySessions(string result)
        {
            if (string.IsNullOrWhiteSpace(result) || result.StartsWith("Error"))
                return false;

            string[] sessions = result.Split('\t');
            // A trailing tab leaves an empty last element, which is removed before the rows are
            // counted.
            if (sessions.Length > 0 && string.IsNullOrEmpty(sessions[sessions.Length - 1]))
                Array.Resize(ref sessions, sessions.Length - 1);

            if (sessions == null || sessions.Length == 0)
                return false;

            foreach (var dataRow in sessions)
            {
                if (string.IsNullOrWhiteSpace(dataRow)) continue;
                string[] fields = dataRow.Split('|');
                // A row counts only when its first pipe-separated field is an integer from 0 to
                // 49.
                if (fields.Length >= 1 && int.TryParse(fields[0], out int therapyType))
                {
                    if (therapyType >= 0 && therapyType < 50)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines if assessment sessions actually exist in a raw server result string.
        /// </summary>
        public static bool EvaluateAssessmentSessions(string webResult)
        {
            if (string.IsNullOrWhiteSpace(webResult) || webResult.StartsWith("Error"))
                return false;

            // Any parse failure in the grouping is logged and treated as no assessment sessions.
            try
            {
                var groupedSessions = AssessmentReportBuilder.GroupSessionsByType(webResult);
                return groupedSessions != null && groupedSessions.Count > 0;
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"PatientSessionManager: Error evaluating assessment sessions: {ex.Message}");
                return false;
            }
        }
    }
}
