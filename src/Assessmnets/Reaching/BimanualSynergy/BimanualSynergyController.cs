/*
 * Runs the vertical bimanual reaching assessment scene. Awake gives the setup panel this
 * controller, sets the movement mode for the selected arm and switches the scenario to assessment
 * mode. Update feeds hand capture to the base class while it is capturing. Each finished trial
 * arrives through CalculateResults and is stored, and the final card shows the combined result of
 * all trials. Finishing serializes that combined result and tries to store it as a session.
 * Saving, discarding and skipping all end in ButtonBack, which unloads the scene and hands the
 * camera back to the menu.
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
using Main;

namespace Assessmnets.Reaching.BimanualSynergy
{
    public class BimanualSynergyController : AbstractReachingController
    {
        [SerializeField] private GameObject _bimanualVertical;
        [SerializeField] private BimanualSynergyCard _finalParametersCard;
        [SerializeField] private Button _discardButton;

        private void Awake()
        {
            _bimanualVertical.GetComponent<ReachingSetup>().reachingController = this;
            _bimanualVertical.SetActive(true);
            // Trials left start at the inspector value of _trialNumber, which is already
            // deserialized when Awake runs.
            _remainingTrialNumber = _trialNumber;
            
            if (_discardButton != null) _discardButton.onClick.AddListener(ButtonDiscard);

            // The menu camera stays off while this scene is loaded; ButtonBack turns it on again.
            LocationPointer.menuController.EnableCamera(false);

            MovementSettings settings = new MovementSettings(DeviceMode.VerticalBimanual, LocationPointer.dataToMatlab.selectedArm, MovementDirection.BothDirections, JointType.None);
            LocationPointer.dataToMatlab.SetMovement(settings);

            LocationPointer.scenarioLoader.SetAssessment();
            if (LocationPointer.handMovementScript != null)
            {
                LocationPointer.handMovementScript.UpdateValues();
            }

            ApplyDefaultROM(4);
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
        /// One estimation per completed trial, in completion order: GetLastValue reads the last
        /// entry and the combined view uses every entry.
        /// </summary>
        private List<ReachingEstimation> _data = new List<ReachingEstimation>();
        protected override void CalculateResults(List<Vector2> handPositions, Vector2 startingPosition, Vector2 targetPosition, float targetRadious, float movementTime, List<float> armRatio)
        {
            ReachingEstimation estimation = new ReachingEstimation(handPositions, startingPosition, targetPosition, targetRadious, movementTime, armRatio, _maxStayTime);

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
            // The stored JSON is the combined estimation of all trials, not the last trial alone.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(GetReachingEstimation(_data));
            // Local time on a 24-hour clock, so a quarter past two in the afternoon is written as
            // 14:15:00.
            string currentTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // Saving needs a connection handler, a current patient and a clinician ID; if any is
            // missing, the scene closes without storing anything.
            if (LocationPointer.connectionTimeoutHandler != null && LocationPointer.currentPatient != null && DBManager.clinicianID != null)
            {
                LocationPointer.connectionTimeoutHandler.CreateAssessmentSession(
                    LocationPointer.currentPatient.id,
                    DBManager.clinicianID,
                    8.ToString(),
                    currentTime,
                    json,
                    _finalParametersCard.transform.parent,
                    ResultHandlerCreateAssessmentSession, () => ResultHandlerCreateAssessmentSession(null));
            }
            else
            {
                ResultHandlerCreateAssessmentSession("Skipped");
            }
        }

        /// <summary>
        /// The result is never inspected: success, the discard path (null) and "Skipped" all just
        /// close the scene.
        /// </summary>
        private void ResultHandlerCreateAssessmentSession(string result)
        {
            ButtonBack();
        }
        public void ButtonChangeDisplayedDataValue()
        {
            // Flips between the latest trial and the combined result, telling the card its mode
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
            // With no finished trial there is no last entry to index, so a default estimation is
            // shown instead.
            return new ReachingEstimation();
        }

        public void ButtonBack()
        {
            _audioListener.enabled = false;
            SceneManager.UnloadSceneAsync(SceneNames.BimanualSynergy);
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
            // Only hides the setup panel; the scene and its state stay as they are.
            _bimanualVertical.SetActive(false);
        }
    }
}
