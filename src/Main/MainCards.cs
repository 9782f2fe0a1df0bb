/*
 * Enables or disables the four main-menu card buttons from device readiness, system
 * initialization, offline mode and whether the current patient has sessions. ApplyElementStates
 * runs on enable, every tenth frame from Update, when PatientSessionManager raises
 * OnSessionsUpdated, and when a session check started here completes. CheckSessionsIfNeeded starts
 * a check only online, with a selected patient, and when PatientSessionManager reports no finished
 * or running check. The event subscription is added in OnEnable and removed in OnDisable, so a
 * disabled object receives no updates.
 */
using Control;
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
    public class MainCards : MonoBehaviour
    {
        [Header("Button References - Assign in Inspector")]
        [Tooltip("The main button for the Assessments section. ComponentDisabler can be attached to its GameObject.")]
        [SerializeField] private Button _assessmentTriggerButton;

        [Tooltip("The main button for the Therapy section.")]
        [SerializeField] private Button _therapyButton;

        [Tooltip("A primary Button on the Patient Info card. ComponentDisabler should be on this Button's GameObject.")]
        [SerializeField] private Button _patientInfoTriggerButton;

        [Tooltip("A primary Button on the Reports card. ComponentDisabler should be on this Button's GameObject.")]
        [SerializeField] private Button _reportsTriggerButton;

        /// <summary>
        /// Frames since the last periodic refresh; reset in OnEnable, so the first Update-driven
        /// refresh comes 10 frames after enabling.
        /// </summary>
        private int _delayCounter;

        void OnEnable()
        {
            _delayCounter = 0;
            PatientSessionManager.OnSessionsUpdated += ApplyElementStates;
            CheckSessionsIfNeeded();
            ApplyElementStates();
        }

        void OnDisable()
        {
            PatientSessionManager.OnSessionsUpdated -= ApplyElementStates;
        }

        void Update()
        {
            // At 10 the counter returns to 0 and a refresh runs, so one refresh happens every 10th
            // frame, about six per second at 60 fps.
            _delayCounter += 1;
            if (_delayCounter == 10)
            {
                _delayCounter = 0;
                CheckSessionsIfNeeded();
                ApplyElementStates();
            }
        }

        private void CheckSessionsIfNeeded()
        {
            if (DBManager.IsOfflineModeActive) return;
            if (LocationPointer.currentPatient == null || string.IsNullOrEmpty(LocationPointer.currentPatient.id)) return;
            // These PatientSessionManager flags keep the 10-frame polling from starting repeated
            // or overlapping session checks.
            if (PatientSessionManager.HasCheckedSessions || PatientSessionManager.IsChecking) return;

            // The callback ignores its argument and only reapplies the button states.
            PatientSessionManager.CheckSessions(LocationPointer.currentPatient.id, _ =>
            {
                ApplyElementStates();
            });
        }

        private void ApplyElementStates()
        {
            // Without dataToMatlab every button is disabled and an error is logged on each call,
            // which repeats every 10 frames while it stays null.
            if (LocationPointer.dataToMatlab == null)
            {
                Debug.LogError("MainCards: LocationPointer.dataToMatlab is null. Cannot determine UI states.");
                SetButtonInteractable(_assessmentTriggerButton, false);
                SetButtonInteractable(_therapyButton, false);
                SetButtonInteractable(_patientInfoTriggerButton, false);
                SetButtonInteractable(_reportsTriggerButton, false);
                return;
            }

            bool deviceIsGenerallyReady = CheckDeviceStatus();
            bool systemIsFullyInitialized = (LocationPointer.dataToMatlab.initializationStatus == 2.0f);

            SetElementsBasedOnMode(deviceIsGenerallyReady, systemIsFullyInitialized);
        }

        private bool CheckDeviceStatus()
        {
            // Only the listed sensorError codes count as ready; any other value, including 0,
            // keeps the assessment and therapy buttons disabled.
            switch (LocationPointer.dataFromMatlab.sensorError)
            {
                case 16:
                case 19:
                case 20:
                case 23:
                case 24:
                case 27:
                case 28:
                    return true;
                default:
                    return false;
            }
        }

        private void SetElementsBasedOnMode(bool deviceIsGenerallyReady, bool systemIsFullyInitialized)
        {
            // Offline, patient info and reports are always disabled; online, patient info is
            // always enabled and reports need at least one session. Assessment and therapy follow
            // the same readiness and full-initialization rule in both modes.
            if (DBManager.IsOfflineModeActive)
            {
                // --- Offline Mode ---
                SetButtonInteractable(_patientInfoTriggerButton, false);
                SetButtonInteractable(_reportsTriggerButton, false);
                SetButtonInteractable(_assessmentTriggerButton, deviceIsGenerallyReady && systemIsFullyInitialized);
                SetButtonInteractable(_therapyButton, deviceIsGenerallyReady && systemIsFullyInitialized);
            }
            else
            {
                // --- Online Mode ---
                SetButtonInteractable(_patientInfoTriggerButton, true);
                SetButtonInteractable(_reportsTriggerButton, PatientSessionManager.HasAnySessions);
                SetButtonInteractable(_assessmentTriggerButton, deviceIsGenerallyReady && systemIsFullyInitialized);
                SetButtonInteractable(_therapyButton, deviceIsGenerallyReady && systemIsFullyInitialized);
            }
        }

        private void SetButtonInteractable(Button button, bool interactable)
        {
            // Buttons left unassigned in the Inspector are skipped without any error.
            if (button != null)
            {
                button.interactable = interactable;
            }
        }
    }
}
