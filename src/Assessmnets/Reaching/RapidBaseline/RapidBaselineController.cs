/*
 * Runs the pad bimanual reaching assessment at the prefab's own center and target sizes. Awake
 * wires the setup panel, sets the movement mode for the selected arm, switches the scenario to
 * assessment mode and hides the live card. Update feeds hand capture while it is active. Each
 * finished trial is stored with its support forced to 10, and the final card shows the combined
 * result. Finishing serializes that result and tries to save it as a session; every outcome closes
 * the scene through ButtonBack.
 */
using System;
using System.Collections.Generic;
using Control;
using Control.ROM;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assessmnets.Reaching.RapidBaseline
{
    public class RapidBaselineController : AbstractReachingController
    {
        [SerializeField] private GameObject _bimanualPad;
        [SerializeField] private RapidBaselineParametersCard _finalParametersCard;
        [SerializeField] private Button _discardButton;
        private void Awake()
        {
            _bimanualPad.GetComponent<ReachingSetup>().reachingController = this;
            _bimanualPad.SetActive(true);
            // Trials left start at the inspector value of _trialNumber.
            _remainingTrialNumber = _trialNumber;
            
            if (_discardButton != null) _discardButton.onClick.AddListener(ButtonDiscard);

            if (_parametersCard != null)
                _parametersCard.gameObject.SetActive(false);

            // The menu camera is off while this scene runs; ButtonBack re-enables it.
            LocationPointer.menuController.EnableCamera(false);

            MovementSettings settings = new MovementSettings(DeviceMode.PadBimanual, LocationPointer.dataToMatlab.selectedArm, MovementDirection.BothDirections, JointType.None);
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
        /// Holds one estimation per completed trial, in completion order.
        /// </summary>
        private List<ReachingEstimation> _data = new List<ReachingEstimation>();
        protected override void CalculateResults(List<Vector2> handPositions, Vector2 startingPosition, Vector2 targetPosition, float targetRadious, float movementTime, List<float> armRatio)
        {
            ReachingEstimation estimation = new ReachingEstimation(handPositions, startingPosition, targetPosition, targetRadious, movementTime, armRatio, _maxStayTime);

            // Overrides the support value computed by the constructor with the constant 10 for
            // every trial.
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
            // The saved JSON holds the combined estimation of all trials.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(GetReachingEstimation(_data));
            string currentTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // Saving needs a handler, a patient and a clinician ID; if any is missing, a warning
            // is logged and the scene closes without saving.
            if (LocationPointer.connectionTimeoutHandler != null && LocationPointer.currentPatient != null && Main.DBManager.clinicianID != null)
            {
                LocationPointer.connectionTimeoutHandler.CreateAssessmentSession(
                    LocationPointer.currentPatient.id,
                    Main.DBManager.clinicianID,
                    6.ToString(),
                    currentTime,
                    json,
                    _finalParametersCard.transform.parent,
                    ResultHandlerCreateAssessmentSession,
                    () => {
                        // Discard path: it logs the discard, then passes null, which closes the
                        // scene like any other result.
                        Debug.Log("Rapid Baseline session creation discarded by user.");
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
        /// The result is ignored; every outcome just leaves the scene.
        /// </summary>
        private void ResultHandlerCreateAssessmentSession(string result)
        {
            ButtonBack();
        }
        public void ButtonChangeDisplayedDataValue()
        {
            // Flips between the latest trial and the combined result, updating the card's mode
            // first.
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
            // With no finished trial, a default estimation avoids indexing an empty list.
            return new ReachingEstimation();
        }

        public void ButtonBack()
        {
            _audioListener.enabled = false;
            SceneManager.UnloadSceneAsync(SceneNames.RapidBaseline);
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
            _bimanualPad.SetActive(false);
        }
    }
}
