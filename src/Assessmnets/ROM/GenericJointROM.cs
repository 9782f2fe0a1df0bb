/*
 * Runs one range-of-motion measurement for a single joint. Start sets shared device data to joint
 * mode, picks the left or right model from the selected arm, and mirrors canvas elements for the
 * right arm. After ButtonStart recenters and enables capture, Update reads the rotation angle
 * every frame, clamps and truncates it for display, then advances a three-phase state machine:
 * wait for a still pose outside the recorded range, hold it for a timed period, then mark the
 * angle set and wait for movement away. Held angles raise the positive or negative maximum. Once
 * the needed maxima exist, the task UI offers saving, the results card shows the values, and
 * finishing stores them as an assessment session before the scene unloads.
 */
using Control;
using Newtonsoft.Json;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assessmnets.ROM
{
    public class GenericJointROM : MonoBehaviour
    {
        /// <summary>
        /// Selects the display clamp, the assessment ID and whether an extension value is reported;
        /// None only logs a warning in Start.
        /// </summary>
        [SerializeField]
        JointType _jointType = JointType.None;

        /// <summary>
        /// Scene unloaded on exit; if empty, exiting only stops capture and logs.
        /// </summary>
        [SerializeField]
        private string _sceneName;
        [SerializeField]
        AssessmentROMModelJointController _leftHandModel;
        [SerializeField]
        AssessmentROMModelJointController _rightHandModel;

        [Header("Tasks UI")]
        [SerializeField]
        TaskContainer _taskCenterAndStart;
        [SerializeField]
        TaskContainer _taskPerformROM;
        [SerializeField]
        TaskContainer _taskRepeatOrSave;
        [SerializeField]
        Button _actionButton;
        [SerializeField]
        TextMeshProUGUI _actionButtonText;

        [Header("Canvas Flipped Elements")]
        [SerializeField]
        RectTransform[] _canvasElementsToFlip;
        [SerializeField]
        GameObject _canvas;

        /// <summary>
        /// Seconds. A hold completes after staying within 3 degrees for _fillDelay +
        /// _handHoldDuration = 3.3 s, and the indicator ring starts filling after 0.8 s;
        /// _beginHoldingTimerValue is how long the angle must stay within 1 degree before holding
        /// begins.
        /// </summary>
        private float _handHoldDuration = 2.5f;
        private float _fillDelay = 0.8f;
        private float _beginHoldingTimerValue = 0.2f;

        [Header("Results")]
        [SerializeField]
        private ROMResultsCard _resultsCard;

        private AssessmentROMModelJointController _model;
        /// <summary>
        /// The positive maximum stays at or above 0 and the negative one at or below 0; together
        /// they bound the range already recorded, and stillness inside it never starts a hold.
        /// </summary>
        private float _maxPositiveAngle = 0f;
        private float _maxNegativeAngle = 0f;

        /// <summary>
        /// Reference angle for the stillness checks; when a hold completes, this value, not the
        /// current frame's angle, is the one recorded.
        /// </summary>
        private float _previousAngle = 0f;
        private float _currentAngle = 0f;

        /// <summary>
        /// _timer measures the hold itself; _beginHoldingTimer measures the stillness that must
        /// come before a hold starts.
        /// </summary>
        float _timer = 0f;
        float _beginHoldingTimer = 0f;

        private AssessmentJointROMPhase _phase = AssessmentJointROMPhase.WaitingForMovement;
        /// <summary>
        /// Update does nothing until ButtonStart sets this; exiting clears it.
        /// </summary>
        private bool _isCapturing = false;

        private void Awake()
        {
            _timer = 0f;
            _beginHoldingTimer = 0f;
        }

        private void Start()
        {
            if (_jointType == JointType.None)
            {
                Debug.LogWarning("GenericJointROM: JointType is not set. Please set it in the inspector.");
            }

            LocationPointer.dataToMatlab.deviceMode = DeviceMode.JointMode;
            LocationPointer.dataToMatlab.jointOfInterest = _jointType;
            LocationPointer.handMovementScript.UpdateValues();

            // Any value other than Left, including None, uses the right model.
            if (LocationPointer.handMovementScript.selectedArmValue == SelectedArm.Left)
            {
                _model = _leftHandModel;
                _rightHandModel.Activate(false);
            }
            else
            {
                _model = _rightHandModel;
                _leftHandModel.Activate(false);

                if (_canvasElementsToFlip != null)
                {
                    foreach (RectTransform element in _canvasElementsToFlip)
                    {
                        if (element != null)
                        {
                            // Only X is negated, so an element at local x 120 moves to -120. This
                            // runs once per Start.
                            Vector3 pos = element.transform.localPosition;
                            pos.x = -pos.x;
                            element.transform.localPosition = pos;
                        }
                    }
                }
            }

            _model?.Activate(true);

            if (_resultsCard != null)
            {
                // Lets the card's discard and finish buttons call back into this controller.
                _resultsCard.controller = this;
            }

            UpdateTasksUI(0);
        }

        /// <summary>
        /// Updates assessment instructions UI.
        /// </summary>
        /// <param name="currentTaskIndex">Index of the current task. Range from 0 to 2.</param>
        private void UpdateTasksUI(int currentTaskIndex)
        {
            if (_taskCenterAndStart != null)
            {
                // Each task gets 2 when the index is past it, 1 when equal and 0 when before it;
                // these integers are cast to TaskState. Index 1 gives 2, 1, 0 for the three tasks.
                _taskCenterAndStart.SetState((TaskState)(currentTaskIndex < 0 ? 0 : (currentTaskIndex == 0 ? 1 : 2)));
            }
            if (_taskPerformROM != null)
            {
                _taskPerformROM.SetState((TaskState)(currentTaskIndex > 1 ? 2 : (currentTaskIndex == 1 ? 1 : 0)));
            }
            if (_taskRepeatOrSave != null)
            {
                _taskRepeatOrSave.SetState((TaskState)(currentTaskIndex > 2 ? 2 : (currentTaskIndex == 2 ? 1 : 0)));
            }

            if (_actionButton != null && _actionButtonText != null)
            {
                // Clearing first leaves at most one handler per call. Index 1 leaves the button
                // disabled with no handler; other indexes only recolour tasks and leave the button
                // without a listener.
                _actionButton.onClick.RemoveAllListeners();

                if (currentTaskIndex == 0) // Start
                {
                    _actionButton.interactable = true;
                    _actionButtonText.text = "Start";
                    _actionButton.onClick.AddListener(ButtonStart);
                }
                else if (currentTaskIndex == 1) // Perform ROM
                {
                    // During capture the button cannot be pressed; restarting the measurement goes
                    // through ButtonRecenter instead.
                    _actionButton.interactable = false;
                    _actionButtonText.text = "Start";
                }
                else if (currentTaskIndex == 2) // Save
                {
                    _actionButton.interactable = true;
                    _actionButtonText.text = "Save";
                    _actionButton.onClick.AddListener(ButtonSaveResults);
                }
            }
        }

        private void Update()
        {
            if (!_isCapturing)
            {
                return;
            }

            float angle = Trigonometry.RadiansToDegrees(LocationPointer.handMovementScript.romAngleRotation);

            // The visual update runs first because it sets _currentAngle, the clamped and
            // truncated value that every phase handler compares.
            UpdateModelVisual(angle);

            switch (_phase)
            {
                case AssessmentJointROMPhase.WaitingForMovement:
                    HandleInitialMovement();
                    break;
                case AssessmentJointROMPhase.Holding:
                    HandleHoldingPhase();
                    break;
                case AssessmentJointROMPhase.AngleSet:
                    HandleAngleSetPhase();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Updates the model to display the angle.
        /// </summary>
        /// <param name="angleDeg">The angle to display. Values outside of range will be clamped to minimum / maximum.</param>
        private void UpdateModelVisual(float angleDeg)
        {
            if (_model == null)
            {
                return;
            }

            switch (_jointType)
            {
                // Above 170 or below -120 shows 170, and between -120 and -50 shows -50. For
                // example, -130 shows 170 and -80 shows -50.
                case JointType.ShoulderFlexionExtension:
                    if (angleDeg > 170f || angleDeg < -120f)
                    {
                        angleDeg = 170f;
                    }
                    else if (angleDeg < -50f)
                    {
                        angleDeg = -50f;
                    }
                    break;
                case JointType.ElbowFlexionExtension:
                    // Above 150 or below -120 shows 150, and any other negative angle shows 0, so
                    // -10 displays as 0 and elbow angles are never negative.
                    if (angleDeg > 150f || angleDeg < -120f)
                    {
                        angleDeg = 150f;
                    }
                    else if (angleDeg < 0f)
                    {
                        angleDeg = 0f;
                    }
                    break;
                default:
                    // Other joint types are drawn unclamped, and this warning repeats every
                    // captured frame.
                    Debug.LogWarning("Joint display handling not set.");
                    break;
            }

            // Truncated toward zero, so 45.9 becomes 45 and -45.9 becomes -45.
            _currentAngle = RoundAngle(angleDeg);
            _model.DrawAngle(_currentAngle);
        }

        public void ButtonSaveResults()
        {
            // Flexion always comes first with the positive maximum. Extension is added as a
            // positive magnitude only for joints other than the elbow, and the card then shows its
            // second row.
            string localizedMaxFlexion = LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "ROM_Flexion");
            List<(string, float)> angles = new()
            {
                (localizedMaxFlexion, _maxPositiveAngle)
            };

            if (_jointType != JointType.ElbowFlexionExtension)
            {
                string localizedMaxExtension = LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "ROM_Extension");
                angles.Add((localizedMaxExtension, -_maxNegativeAngle));
            }

            _resultsCard.DisplayData(angles);
            _resultsCard.gameObject.SetActive(true);
        }

        public void ButtonFinishAssessment()
        {
            if (_jointType == JointType.ElbowFlexionExtension)
            {
                // For the elbow the negative side is forced to zero before saving, so the stored
                // extension is zero.
                _maxNegativeAngle = 0f;
            }
            // Both values are stored as magnitudes: the negative maximum is negated, so -40 is
            // saved as 40.
            var jsonStr = JsonConvert.SerializeObject(new AssessmentROMData(_maxPositiveAngle, -_maxNegativeAngle));
            var dateTimeFormat = "yyyy-MM-dd HH:mm:ss";
            var currentTime = System.DateTime.Now.ToString(dateTimeFormat);

            // Prepare to handle connection timeouts with toast.
            if (LocationPointer.connectionTimeoutHandler != null &&
                LocationPointer.currentPatient != null &&
                Main.DBManager.clinicianID != null)
            {
                // A session is created only when the timeout handler, patient and clinician ID all
                // exist. Both the completion callback and the user's discard end in
                // ResultHandlerCreateAssessmentSession, which exits the assessment.
                LocationPointer.connectionTimeoutHandler.CreateAssessmentSession(
                    LocationPointer.currentPatient.id,
                    Main.DBManager.clinicianID,
                    GetAssessmentID(),
                    currentTime,
                    jsonStr,
                    _canvas.transform,
                    ResultHandlerCreateAssessmentSession,
                    () => {
                        Debug.Log("ROM session creation discarded by user.");
                        ResultHandlerCreateAssessmentSession(null);
                    }
                );
            }
            else
            {
                Debug.LogWarning("Required DB connection objects are null, cannot save assessment.");
                ResultHandlerCreateAssessmentSession(null);
            }
        }

        private string GetAssessmentID()
        {
            switch (_jointType)
            {
                case (JointType.ElbowFlexionExtension):
                    // Both IDs match the Assessments enum, which counts up from Reaching = 1. Any
                    // other joint type is logged and gets "0".
                    return "4"; // ROM_Elbow_Flexion_Extension
                case (JointType.ShoulderFlexionExtension):
                    return "5"; // ROM_Shoulder_Flexion_Extension
            }
            Debug.LogError(string.Format("Joint type {0} is not defined.", _jointType));
            return "0";
        }

        private void ResultHandlerCreateAssessmentSession(string result)
        {
            // The result string is ignored; every outcome leaves the assessment.
            ButtonExitROMAssessment();
        }

        public void ButtonExitROMAssessment()
        {
            // Capture stops before the scene name check, so even with no scene name the
            // measurement halts.
            _isCapturing = false;
            
            if (string.IsNullOrEmpty(_sceneName))
            {
                Debug.LogWarning("GenericJointROM: ExitROM() called, but _sceneName is not set.");
                return;
            }

            SceneManager.UnloadSceneAsync(_sceneName);
            // Called right after the unload is started, without waiting for the unload to finish.
            LocationPointer.menuController.EnableCamera(true);
        }

        public void ButtonRecenter()
        {
            // Recentering also clears every recorded maximum. The task UI returns to step 1 only
            // while capturing, so before Start the Start button stays offered.
            LocationPointer.handMovementScript.SetROMRotationCenter();
            ResetAngles();
            if (_isCapturing)
            {
                UpdateTasksUI(1);
            }
        }

        public void ButtonStart()
        {
            // Same recenter and reset as ButtonRecenter, but it also turns capture on and always
            // moves the UI to step 1.
            LocationPointer.handMovementScript.SetROMRotationCenter();
            ResetAngles();
            _isCapturing = true;
            UpdateTasksUI(1);
        }

        /// <summary>
        /// Rounds the angle towards zero.
        /// </summary>
        /// <param name="angle">The angle to round.</param>
        /// <returns>The rounded angle.</returns>
        private float RoundAngle(float angle)
        {
            // Zero stays 0; positive values are floored and negative ones ceiled, both toward
            // zero, then returned as a whole-number float.
            int roundedAngle = 0;

            if (angle > 0)
            {
                roundedAngle = (int)Mathf.Floor(angle);
            }
            else if (angle < 0)
            {
                roundedAngle = (int)Mathf.Ceil(angle);
            }

            return roundedAngle;
        }

        /// <summary>
        /// Checks if 2 values are similar.
        /// </summary>
        /// <param name="firstValue">The first value.</param>
        /// <param name="secondValue">The second value.</param>
        /// <param name="allowedRange">The allowed range. Checked via Mathf.Abs(a-b).</param>
        /// <returns>true if the values are similar, otherwise - false.</returns>
        private bool ValuesSimilar(float firstValue, float secondValue, float allowedRange)
        {
            // Inclusive: 10 and 12 with a range of 2 count as similar.
            return (Mathf.Abs(firstValue - secondValue) <= allowedRange);
        }

        /// <summary>
        /// Checks if the value is inside a range of given values.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <param name="minValue">The minimum angle.</param>
        /// <param name="maxValue">The maximum angle.</param>
        /// <returns>True if the value is inside the angle range, otherwise - false.</returns>
        private bool IsInsideAngle(float value, float minValue, float maxValue)
        {
            // Inclusive at both ends: with -20 to 90, -20 counts as inside.
            return (value >= minValue && value <= maxValue);
        }

        /// <summary>
        /// Resets the angles to zero.
        /// </summary>
        public void ResetAngles()
        {
            _maxPositiveAngle = 0f;
            _maxNegativeAngle = 0f;
            _previousAngle = 0f;
            _currentAngle = 0f;

            // Also clears the model's circles, ghosts and labels, and returns the state machine to
            // waiting.
            _model.ResetValues();
            _timer = 0;
            _beginHoldingTimer = 0;

            _phase = AssessmentJointROMPhase.WaitingForMovement;
        }

        /// <summary>
        /// Handles movement while the angle is set (after holding).
        /// </summary>
        private void HandleAngleSetPhase()
        {
            // Wait for the joint to move significantly from the set angle.
            if (!ValuesSimilar(_currentAngle, _previousAngle, 2f))
            {
                // Leaving AngleSet needs a move of more than 2 degrees from the recorded angle.
                // The reference is not updated here; the waiting phase replaces it on its next
                // frame.
                _phase = AssessmentJointROMPhase.WaitingForMovement;

                _model?.statusIndicator?.ResetIndicators();
            }
        }

        /// <summary>
        /// Handles the initial movement phase.
        /// </summary>
        private void HandleInitialMovement()
        {
            // Ignore movement inside the ideal range.
            if (IsInsideAngle(_currentAngle, _maxNegativeAngle, _maxPositiveAngle))
            {
                // At first the range is 0 to 0, so only 0 is ignored. After recording 60 and -30,
                // holding at 40 never starts a hold.
                _beginHoldingTimer = 0f;

                _model?.statusIndicator?.ResetIndicators();

                return;
            }

            // Check if the user is holding for a specific duration.
            if (!ValuesSimilar(_currentAngle, _previousAngle, 1f))
            {
                // A move of more than 1 degree restarts the stillness timer and takes a new
                // reference angle.
                _beginHoldingTimer = 0f;
                _previousAngle = _currentAngle;
            }
            else
            {
                // The reference is kept while still, so a slow drift totalling more than 1 degree
                // also restarts the timer.
                _beginHoldingTimer += Time.deltaTime;
            }

            if (_beginHoldingTimer >= _beginHoldingTimerValue)
            {
                _model?.statusIndicator?.StartHolding();
                // _beginHoldingTimer is not cleared here; later movement or ResetAngles clears it.
                _phase = AssessmentJointROMPhase.Holding;
            }
        }

        /// <summary>
        /// Handles the holding phase.
        /// </summary>
        private void HandleHoldingPhase()
        {
            // Holding tolerates 3 degrees from the reference, looser than the 1 degree needed to
            // begin. Moving beyond it drops both timers and restarts waiting from the new angle.
            if (!ValuesSimilar(_currentAngle, _previousAngle, 3f))
            {
                // Movement detected - user stopped holding
                _timer = 0;
                _beginHoldingTimer = 0;
                _phase = AssessmentJointROMPhase.WaitingForMovement;

                _previousAngle = _currentAngle;
                
                _model?.statusIndicator?.ResetIndicators();
                return;
            }

            // Still holding - continue timing
            _timer += Time.deltaTime;

            // Check if we've completed the high angle hold
            if (_timer >= _handHoldDuration + _fillDelay)
            {
                // Update max positive angle
                if (_previousAngle >= 0)
                {
                    // A non-negative reference only raises the positive maximum: with 60 recorded,
                    // a hold at 55 changes nothing, but the set indicator still shows.
                    if (_previousAngle > _maxPositiveAngle)
                    {
                        _maxPositiveAngle = _previousAngle;
                        _model.SetPositiveCircleGhost(_maxPositiveAngle);
                    }
                }
                else if (_previousAngle < _maxNegativeAngle)
                {
                    // A negative reference is recorded only when it goes further than the current
                    // negative maximum; the ghost receives its magnitude.
                    _maxNegativeAngle = _previousAngle;
                    _model.SetNegativeCircleGhost(-_maxNegativeAngle);
                }

                _model?.statusIndicator?.ShowSetIndicator();

                _timer = 0;

                // Transition to waiting for movement to bring arm back
                _phase = AssessmentJointROMPhase.AngleSet;

                // The elbow advances after any completed hold, because its displayed angles are
                // never negative. Other joints need both sides: a shoulder with only 120 flexion
                // stays at step 1.
                if (_jointType == JointType.ElbowFlexionExtension || (_maxPositiveAngle > 0 && _maxNegativeAngle < 0))
                {
                    UpdateTasksUI(2);
                }
            }
            else
            {
                float fill = 0f;
                if (_timer > _fillDelay)
                {
                    // Filling starts after the delay: at 2.05 s the fill is (2.05 - 0.8) / 2.5 =
                    // 0.5. It stays below 1 here because completion is handled in the branch
                    // above.
                    fill = (_timer - _fillDelay) / _handHoldDuration;
                }
                _model?.statusIndicator?.UpdateValue(fill);
            }
        }
    }
}
