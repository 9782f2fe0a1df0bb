/*
 * Runs the pad unimanual reaching assessment with a one-second hold and with the center and
 * targets shrunk to three quarters of their scale. Awake sets these values, wires the setup panel,
 * sets the movement mode for the selected arm and switches the scenario to assessment mode. Update
 * feeds hand capture while it is active. Each finished trial is stored with its support replaced
 * by 10, and the final card shows the combined result. On finishing, that result is serialized and
 * the code tries to save it as a session. Every outcome closes the scene through ButtonBack.
 */
using System;
using System.Collections.Generic;
using Control;
using Control.ROM;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assessmnets.Reaching.PrecisionAndMotorControl
{
    public class PrecisionAndMotorControlController : AbstractReachingController
    {
        [SerializeField] private GameObject _unimanualPad;
        [SerializeField] private PrecisionAndMotorControlParametersCard _finalParametersCard;
        [SerializeField] private Button _discardButton;
        private void Awake()
        {
            // Set before any trial runs, so every estimation built in CalculateResults receives
            // this hold time.
            _maxStayTime = 1f; // Desired hold duration for Precision Assessment
            _centerObject.transform.localScale = _centerObject.transform.localScale * 0.75f; // 25% reduction
            _unimanualPad.GetComponent<ReachingSetup>().reachingController = this;
            _unimanualPad.SetActive(true);
            _remainingTrialNumber = _trialNumber;
            
            if (_discardButton != null) _discardButton.onClick.AddListener(ButtonDiscard);

            // The live parameters card starts hidden, but the toggle button still fills it.
            if (_parametersCard != null)
                _parametersCard.gameObject.SetActive(false);

            LocationPointer.menuController.EnableCamera(false);

            MovementSettings settings = new MovementSettings(DeviceMode.PadUnimanual, LocationPointer.dataToMatlab.selectedArm, MovementDirection.BothDirections, JointType.None);
            LocationPointer.dataToMatlab.SetMovement(settings);

            LocationPointer.scenarioLoader.SetAssessment();
            if (LocationPointer.handMovementScript != null)
            {
                LocationPointer.handMovementScript.UpdateValues();
            }

            ApplyDefaultROM(4);
        }

        protected override GameObject SpawnTarget(ReachingDirection direction, GameObject targetPrefab)
        {
            GameObject targetObject = base.SpawnTarget(direction, targetPrefab);
            // Applied after the base class creates the target, so a target of scale 1 ends at
            // 0.75, matching the shrunken center.
            targetObject.transform.localScale = targetObject.transform.localScale * 0.75f; // 25% reduction
            return targetObject;
        }

        private void Update()
        {
            if (_isCapturingMovement)
            {
                CaptureMovement();
            }
        }

        [SerializeField] private int _trialNumber = 1;
         
        /// <summary>
        /// Holds one estimation per completed trial, in completion order.
        /// </summary>
        private List<ReachingEstimation> _data = new List<ReachingEstimation>();
        protected override void CalculateResults(List<Vector2> handPositions, Vector2 startingPosition, Vector2 targetPosition, float targetRadious, float movementTime, List<float> armRatio)
        {
            ReachingEstimation estimation = new ReachingEstimation(handPositions, startingPosition, targetPosition, targetRadious, movementTime, armRatio, _maxStayTime);

            // Replaces the support value computed by the constructor with the constant 10 for
            // every trial of this assessment.
            estimation.support = 10;

            _data.Add(estimation);
        }

        protected override void FillResultData()
        {
            _finalParametersCard.SetValues(GetReachingEstimation(_data));
        }

        public void ButtonFinishAssessment()
        {
            HandleEnd();
        }
        private void HandleEnd()
        {
            // The saved JSON is the combined estimation of all stored trials.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(GetReachingEstimation(_data));
            string currentTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // Saving needs a connection handler, a current patient and a clinician ID; otherwise a
            // warning is logged and the scene closes unsaved.
            if (LocationPointer.connectionTimeoutHandler != null && LocationPointer.currentPatient != null && Main.DBManager.clinicianID != null)
            {
                LocationPointer.connectionTimeoutHandler.CreateAssessmentSession(
                    LocationPointer.currentPatient.id,
                    Main.DBManager.clinicianID,
                    7.ToString(),
                    currentTime,
                    json,
                    _finalParametersCard.transform.parent,
                    ResultHandlerCreateAssessmentSession,
                    () => {
                        // Runs when session creation is discarded; it logs the discard and passes
                        // null, which still leads to closing the scene.
                        Debug.Log("Precision and Motor Control session creation discarded by user.");
                        ResultHandlerCreateAssessmentSession(null);
                    });
            }
            else
            {
                Debug.LogWarning("Cannot save to database: Missing Patient, Clinician, or ConnectionHandler.");
                ResultHandlerCreateAssessmentSession("Skipped");
            }
        }

        /// <summary>
        /// The result is not checked, so success, discard and skip all close the scene.
        /// </summary>
        private void ResultHandlerCreateAssessmentSession(string result)
        {
            ButtonBack();
        }
        public void ButtonChangeDisplayedDataValue()
        {
            // Flips between the latest trial and the combined result, setting the card's mode
            // before filling it.
            _getCurrentData = !_getCurrentData;
            _parametersCard.SetValueType(_getCurrentData);
            if (_getCurrentData)
            {
                _parametersCard.SetValues(GetLastValue());
            }
            else
            {
                _parametersCard.SetValues(GetReachingEstimation(_data));
            }
        }
        private ReachingEstimation GetLastValue()
        {
            if (_data.Count > 0)
            {
                return _data[_data.Count - 1];
            }
            // With no trial stored, a default estimation stands in for the last value.
            return new ReachingEstimation();
        }

        public void ButtonBack()
        {
            // Turns off the audio listener, unloads this scene asynchronously and gives the camera
            // back to the menu.
            _audioListener.enabled = false;
            SceneManager.UnloadSceneAsync(SceneNames.PrecisionAndMotorControl);
            LocationPointer.menuController.EnableCamera(true);
        }

        public void ButtonDiscard()
        {
            ButtonBack();
        }

        public override void ButtonSetupReturn()
        {
            ButtonBack();
        }

        public override void ButtonSetupForward()
        {
            // Only hides the setup panel; nothing is reset.
            _unimanualPad.SetActive(false);
        }
    }
}
