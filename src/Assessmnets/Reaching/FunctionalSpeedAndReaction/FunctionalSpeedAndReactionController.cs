/*
 * Runs the vertical unimanual reaching assessment, with the center and every target drawn 20%
 * larger. Each next target appears after a random pause once the center is reached. Awake wires
 * the setup panel, sets the movement mode for the selected arm and switches the scenario to
 * assessment mode. Update feeds hand capture to the base class while capturing. Finished trials
 * are collected and summarized on the final card. On finishing, the combined result is serialized
 * and offered for saving, and every outcome closes the scene through ButtonBack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Control;
using Control.ROM;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;
using Main;


namespace Assessmnets.Reaching.FunctionalSpeedAndReaction
{
    public class FunctionalSpeedAndReactionController : AbstractReachingController
    {
        [SerializeField] private GameObject _unimanualVertical;
        [SerializeField] private GameObject _unimanualVerticalImage;
        [SerializeField] private FunctionalSpeedAndReactionCard _finalParametersCard;
        [SerializeField] private Button _discardButton;

        private void Awake()
        {
            _unimanualVertical.GetComponent<ReachingSetup>().reachingController = this;
            _unimanualVertical.SetActive(true);
            _remainingTrialNumber = _trialNumber;
            
            if (_discardButton != null) _discardButton.onClick.AddListener(ButtonDiscard);

            // Multiplies the current scale, so a center of scale 1 becomes 1.2.
            _centerObject.transform.localScale = _centerObject.transform.localScale * 1.2f;

            // The live parameters card starts hidden; ButtonChangeDisplayedDataValue still fills
            // it with values.
            if (_parametersCard != null)
                _parametersCard.gameObject.SetActive(false);

            LocationPointer.menuController.EnableCamera(false);

            MovementSettings settings = new MovementSettings(DeviceMode.VerticalUnimanual, LocationPointer.dataToMatlab.selectedArm, MovementDirection.BothDirections, JointType.None);
            LocationPointer.dataToMatlab.SetMovement(settings);

            LocationPointer.scenarioLoader.SetAssessment();
            if (LocationPointer.handMovementScript != null)
            {
                LocationPointer.handMovementScript.UpdateValues();
            }

            ApplyDefaultROM(4);
        }

        public override void CenterReached()
        {
            // While targets remain in the sequence, the base step is delayed; with none left, the
            // base method runs at once with no pause.
            if (_currentSeuqence.Count > 0)
            {
                StartCoroutine(SpawnTargetWithDelay());
            }
            else
            {
                base.CenterReached();
            }
        }

        private IEnumerator SpawnTargetWithDelay()
        {
            // Float Range includes both bounds, so each pause lies between 1.0 and 2.5 seconds,
            // such as 1.7, and differs per target.
            float randomDelay = UnityEngine.Random.Range(1.0f, 2.5f);
            yield return new WaitForSeconds(randomDelay);

            base.CenterReached();
        }

        protected override GameObject SpawnTarget(ReachingDirection direction, GameObject targetPrefab)
        {
            // The base class creates the target, and this then enlarges it by the same factor as
            // the center, so a scale of 0.5 becomes 0.6.
            GameObject targetObject = base.SpawnTarget(direction, targetPrefab);
            targetObject.transform.localScale = targetObject.transform.localScale * 1.2f;
            return targetObject;
        }
        private void Start()
        {
            if (_unimanualVerticalImage != null && LocationPointer.dataToMatlab.selectedArm == SelectedArm.Left)
            {
                // Replaces the whole scale, which flips the setup image horizontally for a
                // left-arm session and drops any other scale it had.
                _unimanualVerticalImage.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
            }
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
        /// One estimation per completed trial, in completion order, read by GetLastValue and by the
        /// combined view.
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
            // The saved JSON holds the combined estimation of all trials.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(GetReachingEstimation(_data));
            string currentTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // A missing handler, patient or clinician ID skips saving and closes the scene
            // straight away.
            if (LocationPointer.connectionTimeoutHandler != null && LocationPointer.currentPatient != null && DBManager.clinicianID != null)
            {
                LocationPointer.connectionTimeoutHandler.CreateAssessmentSession(
                    LocationPointer.currentPatient.id,
                    DBManager.clinicianID,
                    9.ToString(),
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
        /// Ignores the result, so a save, a discard (null) and a skip all close the scene the same
        /// way.
        /// </summary>
        private void ResultHandlerCreateAssessmentSession(string result)
        {
            ButtonBack();
        }
        public void ButtonChangeDisplayedDataValue()
        {
            // Flips between the latest trial and the combined result, setting the card's mode
            // before its values.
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
            // Before any trial finishes, a default estimation is shown instead of indexing an
            // empty list.
            return new ReachingEstimation();
        }

        public void ButtonBack()
        {
            // Turns off this scene's audio listener, unloads the scene asynchronously and
            // re-enables the menu camera.
            _audioListener.enabled = false;
            SceneManager.UnloadSceneAsync(SceneNames.FunctionalSpeedAndReaction);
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
            _unimanualVertical.SetActive(false);
        }
    }
}
