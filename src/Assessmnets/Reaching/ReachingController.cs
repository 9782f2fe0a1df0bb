/*
 * Runs a four-stage reaching assessment: bimanual pad, unimanual pad, bimanual vertical, then
 * unimanual vertical. NextStage moves _reachingStage forward one enum step and calls that stage's
 * handler, which sets the device mode, applies the default range of motion, loads the trial count
 * and shows the setup panel. Each finished movement reaches CalculateResults, which stores a
 * ReachingEstimation in that stage's list and refreshes the parameters card with either the latest
 * value or the stage average. ReachingFinalResults and the ReachingSetup panels call back through
 * references set in Awake to continue, repeat or stop. Saving serializes the four stage averages
 * to JSON, sends them through the connection handler and then unloads the scene.
 */
using System;
using System.Collections.Generic;
using Control;
using Control.ROM;
using Main;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Localization;


namespace Assessmnets.Reaching
{
    /// <summary>
    /// The fields _getCurrentData, _parametersCard, _finalResult, _startButton,
    /// _remainingTrialNumber, _isCapturingMovement, _maxStayTime and _audioListener are inherited
    /// from AbstractReachingController.
    /// </summary>
    public class ReachingController : AbstractReachingController
    {
        [SerializeField] private UnityEngine.Localization.Components.LocalizeStringEvent _galterioModeDisplay;
        /// <summary>
        /// Trial counts per stage; the stage handlers copy the matching one into
        /// _currentTrialNumber, and SetupSpawner then passes it on as the remaining trial count.
        /// </summary>
        [SerializeField] private int _bimanualPadTrials = 1;
        [SerializeField] private int _unimanualPadTrials = 1;
        [SerializeField] private int _bimanualVerticalTrials = 1;
        [SerializeField] private int _unimanualVerticalTrials = 1;

        /// <summary>
        /// Setup panels, one per stage; the stage handlers and ShowSetup activate them, and
        /// ButtonSetupForward hides all four.
        /// </summary>
        [SerializeField] private GameObject _bimanualPad;
        [SerializeField] private GameObject _unimanualPad;
        [SerializeField] private GameObject _bimanualVertical;
        [SerializeField] private GameObject _unimanualVertical;

        [SerializeField] private GameObject _popup;
        [SerializeField] private Button _popupSaveButton;
        [SerializeField] private Button _popupDiscardButton;
        [SerializeField] private Button _popupCloseButton;
        
        /// <summary>
        /// NextStage turns it on for the bimanual vertical stage and off for the other trial
        /// stages.
        /// </summary>
        [SerializeField] private GameObject _forceMeter;

        /// <summary>
        /// Per-stage estimations in arrival order: AddData appends, ClearData empties one list on
        /// repeat, and GetAverage and GetLastValue read them.
        /// </summary>
        private List<ReachingEstimation> _bimanualPadData = new();
        private List<ReachingEstimation> _unimanualPadData = new();
        private List<ReachingEstimation> _bimanualVerticalData = new();
        private List<ReachingEstimation> _unimanualVerticalData = new();

        /// <summary>
        /// _currentStage is the stage that the card and CalculateResults use, and only SetupSpawner
        /// sets it; _reachingStage is the progression cursor that NextStage increments. The two
        /// match after each NextStage or RepeatStage call.
        /// </summary>
        private ReachingStages _currentStage;
        private ReachingStages _reachingStage;
        /// <summary>
        /// Written by a stage handler just before SetupSpawner reads it.
        /// </summary>
        private int _currentTrialNumber;

        private void Awake()
        {
            _forceMeter.SetActive(false);
            // Flips _getCurrentData once, which also sets the card's value-type label to match the
            // flag before any trial runs.
            ButtonChangeDisplayedDataValue();
            LocationPointer.menuController.EnableCamera(false);
            // Pad bimanual for the selected arm to begin with; the stage handlers later overwrite
            // only deviceMode.
            Control.ROM.MovementSettings movementSettings = new Control.ROM.MovementSettings(DeviceMode.PadBimanual, LocationPointer.dataToMatlab.selectedArm, MovementDirection.BothDirections, JointType.None);
            LocationPointer.dataToMatlab.SetMovement(movementSettings);

            LocationPointer.scenarioLoader.SetAssessment();


            // Save runs the same upload as reaching the End stage; Discard unloads the scene
            // without saving.
            _popupSaveButton.onClick.AddListener(ButtonSaveAssessment);
            _popupDiscardButton.onClick.AddListener(ButtonBack);
            if (_popupCloseButton != null)
            {
                _popupCloseButton.onClick.AddListener(ButtonClosePopup);
            }
            else if (_popup != null)
            {
                // Fallback: bind the close button by its known child name.
                Transform closeButtonTransform = _popup.transform.Find("Close Button");
                // If no child has this name, the popup gets no close action.
                if (closeButtonTransform != null)
                {
                    Button closeButton = closeButtonTransform.GetComponent<Button>();
                    if (closeButton == null)
                    {
                        // A plain child object becomes clickable once a Button is added, and
                        // transition None keeps its look unchanged on hover or press.
                        closeButton = closeButtonTransform.gameObject.AddComponent<Button>();
                        closeButton.transition = Selectable.Transition.None;
                    }
                    closeButton.onClick.AddListener(ButtonClosePopup);
                }
            }

            // Back-references are set in Awake so the results and setup panels can call back as
            // soon as any of their buttons is clicked.
            _finalResult.GetComponent<ReachingFinalResults>().reachingController = this;
            _bimanualPad.GetComponent<ReachingSetup>().reachingController = this;
            _unimanualPad.GetComponent<ReachingSetup>().reachingController = this;
            _bimanualVertical.GetComponent<ReachingSetup>().reachingController = this;
            _unimanualVertical.GetComponent<ReachingSetup>().reachingController = this;
        }

        private void Start()
        {
            // Start runs after every Awake in the scene, so the results panel is wired up by then.
            // All columns are blanked, then NextStage steps _reachingStage forward to begin.
            _finalResult.GetComponent<ReachingFinalResults>().ClearValues();
            NextStage();
        }

        private void Update()
        {
            // While the inherited capture flag is set, movement is sampled once per frame.
            if (_isCapturingMovement)
            {
                CaptureMovement();
            }
        }

        private void NextStage()
        {
            // Re-enabled for every stage so that its first trial can be started.
            _startButton.interactable = true;
            // Depends on the declaration order of ReachingStages: each call moves exactly one
            // value forward, so the enum order is the stage order.
            _reachingStage++;
            switch (_reachingStage)
            {
                case ReachingStages.BimanualPad:
                HandleBimanualPad();
                _forceMeter.SetActive(false);
                break;
                case ReachingStages.UnimanualPad:
                HandleUnimanualPad();
                _forceMeter.SetActive(false);
                break;
                case ReachingStages.BimanualVertical:
                HandleBimanualVertical();
                // Only the bimanual vertical stage shows the force meter.
                _forceMeter.SetActive(true);
                break;
                case ReachingStages.UnimanualVertical:
                HandleUnimanualVertical();
                _forceMeter.SetActive(false);
                break;
                case ReachingStages.End:
                // Uploads the results and starts unloading the scene; the stage name and spawner
                // below are still set afterwards.
                HandleEnd();
                break;
                default:
                // Any value past End only logs here; the calls below still run.
                Debug.LogError($"Stage was {_reachingStage}.");
                break;
            }
            SetStageName(_reachingStage);
            // On End no handler has run, so _currentTrialNumber still holds the previous stage's
            // count.
            SetupSpawner(_currentTrialNumber, _reachingStage);
        }

        public void SetupSpawner(int trialNumber, ReachingStages newStage)
        {
            // Moves the card's reference stage as well, so later refreshes read this stage's list.
            _currentStage = newStage;
            _remainingTrialNumber = trialNumber;
            if (_getCurrentData)
            {
                // For a stage with no trials yet, GetLastValue returns a new empty estimation, so
                // the card shows default values.
                _parametersCard.SetValues(GetLastValue(_currentStage));
            }
            else
            {
                _parametersCard.SetValues(GetAverage(_currentStage));
            }
        }

        /// <summary>
        /// Called while _reachingStage is still on the finished stage; writes that stage's average
        /// into its column of the results panel. End and other values fill nothing.
        /// </summary>
        protected override void FillResultData() 
        {
            switch (_reachingStage)
            {
                case ReachingStages.BimanualPad:
                _finalResult.GetComponent<ReachingFinalResults>().FillBimanualPadValues(GetAverage(ReachingStages.BimanualPad));
                break;
                case ReachingStages.UnimanualPad:
                _finalResult.GetComponent<ReachingFinalResults>().FillUnimanualPadValues(GetAverage(ReachingStages.UnimanualPad));
                break;
                case ReachingStages.BimanualVertical:
                _finalResult.GetComponent<ReachingFinalResults>().FillBimanualVerticalValues(GetAverage(ReachingStages.BimanualVertical));
                break;
                case ReachingStages.UnimanualVertical:
                _finalResult.GetComponent<ReachingFinalResults>().FillUnimanualVerticalValues(GetAverage(ReachingStages.UnimanualVertical));
                break;
            }
        }

        public void ButtonChangeDisplayedDataValue()
        {
            // Each press flips between latest-trial and average display and relabels the card to
            // match.
            _getCurrentData = !_getCurrentData;
            _parametersCard.SetValueType(_getCurrentData);
            if (_getCurrentData)
            {
                _parametersCard.SetValues(GetLastValue(_currentStage));
            }
            else
            {
                _parametersCard.SetValues(GetAverage(_currentStage));
            }
        }

        /// <summary>
        /// Builds a fixed four-slot list in stage order; any stage beyond _reachingStage stays null
        /// and serializes as JSON null.
        /// </summary>
        private void HandleEnd()
        {
            ReachingEstimation bimanualPadAverage = null;
            ReachingEstimation unimanualPadAverage = null;
            ReachingEstimation bimanualVerticalAverage = null;
            ReachingEstimation unimanualVerticalAverage = null;

            // These comparisons rely on the enum order of the stages, as NextStage does.
            if (_reachingStage >= ReachingStages.BimanualPad)
            {
                bimanualPadAverage = GetAverage(ReachingStages.BimanualPad);
            }
            if (_reachingStage >= ReachingStages.UnimanualPad)
            {
                unimanualPadAverage = GetAverage(ReachingStages.UnimanualPad);
            }

            if (_reachingStage >= ReachingStages.BimanualVertical)
            {
                bimanualVerticalAverage = GetAverage(ReachingStages.BimanualVertical);
            }

            // Also counted when reached through End, so the unimanual vertical entry is kept.
            if (_reachingStage >= ReachingStages.UnimanualVertical)
            {
                unimanualVerticalAverage = GetAverage(ReachingStages.UnimanualVertical);
            }

            List<ReachingEstimation> ReachingEstimationList = new()
            {
                bimanualPadAverage,
                unimanualPadAverage,
                bimanualVerticalAverage,
                unimanualVerticalAverage
            };

            // Newtonsoft writes a JSON array of four entries in the order bimanual pad, unimanual
            // pad, bimanual vertical, unimanual vertical.
            string ReachingEstimationData = JsonConvert.SerializeObject(ReachingEstimationList);

            // Local time with a 24-hour clock, to the second.
            string sessionDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Without the handler, a patient or a clinician ID nothing is sent, but the scene
            // still closes through the same result handler.
            if (LocationPointer.connectionTimeoutHandler != null && LocationPointer.currentPatient != null && DBManager.clinicianID != null)
            {
                LocationPointer.connectionTimeoutHandler.CreateAssessmentSession(
                    LocationPointer.currentPatient.id,
                    DBManager.clinicianID,
                    "1",
                    sessionDate,
                    ReachingEstimationData,
                    _parametersCard.transform.parent,
                    ResultHandlerCreateAssessmentSession,
                    () =>
                    {
                        // Discarding in the save dialog also closes the scene, passing null as the
                        // result.
                        Debug.Log("Reaching session creation discarded by user.");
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
        /// <summary>
        /// Shared exit for saved, discarded and unsent sessions: it mutes this scene's audio
        /// listener, restores the menu camera and unloads the Reaching scene.
        /// </summary>
        void ResultHandlerCreateAssessmentSession(string result)
        {
            _audioListener.enabled = false;
            LocationPointer.menuController.EnableCamera(true);
            SceneManager.UnloadSceneAsync(Control.SceneNames.Reaching);
        }

        protected override void CalculateResults(List<Vector2> handPositions, Vector2 startingPosition, Vector2 targetPosition, float targetRadious, float movementTime, List<float> armRatio)
        {
            // The inherited _maxStayTime is passed through to the estimation.
            ReachingEstimation result = new(handPositions, startingPosition, targetPosition, targetRadious, movementTime, armRatio, _maxStayTime);
            if (_currentStage != ReachingStages.BimanualVertical)
            {
                // Every stage except bimanual vertical, the one that shows the force meter, stores
                // a support of 10, overwriting what the constructor set.
                result.support = 10;
            }
            // Stored before the refresh so that the average shown includes this trial.
            AddData(_currentStage, result);
            if (_getCurrentData)
            {
                _parametersCard.SetValues(result);
            }
            else
            {
                _parametersCard.SetValues(GetAverage(_currentStage));
            }
        }

        private void HandleBimanualPad()
        {
            // Steps run in this order: device mode, hand-script refresh, default range of motion,
            // trial count, then panel. The other three handlers repeat it with their own mode,
            // count and panel.
            LocationPointer.dataToMatlab.deviceMode = DeviceMode.PadBimanual;
            if (LocationPointer.handMovementScript != null)
            {
                LocationPointer.handMovementScript.UpdateValues();
            }
            ApplyDefaultROM(4);
            _currentTrialNumber = _bimanualPadTrials;
            _bimanualPad.SetActive(true);
        }
        private void HandleUnimanualPad()
        {
            LocationPointer.dataToMatlab.deviceMode = DeviceMode.PadUnimanual;
            if (LocationPointer.handMovementScript != null)
            {
                LocationPointer.handMovementScript.UpdateValues();
            }
            ApplyDefaultROM(4);
            _currentTrialNumber = _unimanualPadTrials;
            _unimanualPad.SetActive(true);
        }
        private void HandleBimanualVertical()
        {
            LocationPointer.dataToMatlab.deviceMode = DeviceMode.VerticalBimanual;
            if (LocationPointer.handMovementScript != null)
            {
                LocationPointer.handMovementScript.UpdateValues();
            }
            ApplyDefaultROM(4);
            _currentTrialNumber = _bimanualVerticalTrials;
            _bimanualVertical.SetActive(true);
        }
        private void HandleUnimanualVertical()
        {
            LocationPointer.dataToMatlab.deviceMode = DeviceMode.VerticalUnimanual;
            if (LocationPointer.handMovementScript != null)
            {
                LocationPointer.handMovementScript.UpdateValues();
            }
            ApplyDefaultROM(4);
            _currentTrialNumber = _unimanualVerticalTrials;
            _unimanualVertical.SetActive(true);
        }

        /// <summary>
        /// Stages other than the four trial stages are dropped without a log.
        /// </summary>
        public void AddData(ReachingStages currentStage, ReachingEstimation data)
        {
            switch (currentStage)
            {
                case ReachingStages.BimanualPad:
                _bimanualPadData.Add(data);
                break;
                case ReachingStages.UnimanualPad:
                _unimanualPadData.Add(data);
                break;
                case ReachingStages.BimanualVertical:
                _bimanualVerticalData.Add(data);
                break;
                case ReachingStages.UnimanualVertical:
                _unimanualVerticalData.Add(data);
                break;
            }
        }

        /// <summary>
        /// Start averages an empty list and End reuses the unimanual vertical list; the inherited
        /// GetReachingEstimation computes the result.
        /// </summary>
        public ReachingEstimation GetAverage(ReachingStages desiredStage)
        {
            switch (desiredStage)
            {
                case ReachingStages.BimanualPad:
                return GetReachingEstimation(_bimanualPadData);
                case ReachingStages.UnimanualPad:
                return GetReachingEstimation(_unimanualPadData);
                case ReachingStages.BimanualVertical:
                return GetReachingEstimation(_bimanualVerticalData);
                case ReachingStages.UnimanualVertical:
                return GetReachingEstimation(_unimanualVerticalData);
                case ReachingStages.Start:
                return GetReachingEstimation(new List<ReachingEstimation>());
                case ReachingStages.End:
                return GetReachingEstimation(_unimanualVerticalData);
            }
            Debug.LogError($"Desired Stage {desiredStage} is not defined.");
            return null;
        }

        /// <summary>
        /// Returns the stored instance itself, so any change a caller makes to it changes the list
        /// entry.
        /// </summary>
        public ReachingEstimation GetLastValue(ReachingStages desiredStage)
        {
            List<ReachingEstimation> dataList = new List<ReachingEstimation>();
            switch (desiredStage)
            {
                case ReachingStages.BimanualPad:
                dataList = _bimanualPadData;
                break;
                case ReachingStages.UnimanualPad:
                dataList = _unimanualPadData;
                break;
                case ReachingStages.BimanualVertical:
                dataList = _bimanualVerticalData;
                break;
                case ReachingStages.UnimanualVertical:
                dataList = _unimanualVerticalData;
                break;
                case ReachingStages.Start:
                dataList = new List<ReachingEstimation>();
                break;
                case ReachingStages.End:
                dataList = _unimanualVerticalData;
                break;
                default:
                Debug.LogError($"Desired Stage {desiredStage} is not defined.");
                return null;
            }

            // An empty stage yields a new default ReachingEstimation, so the card gets no null for
            // a known stage.
            if (dataList.Count <= 0)
            {
                return new ReachingEstimation();
            }
            return dataList[dataList.Count - 1];
        }

        /// <summary>
        /// Leaves without saving; the scene unloads asynchronously while the menu camera comes back
        /// at once.
        /// </summary>
        public void ButtonBack()
        {
            _audioListener.enabled = false;
            SceneManager.UnloadSceneAsync(Control.SceneNames.Reaching);
            LocationPointer.menuController.EnableCamera(true);
        }

        /// <summary>
        /// Re-runs the current stage without advancing. Its stored trials are dropped first, so the
        /// average counts only the retry.
        /// </summary>
        public void RepeatStage()
        {
            _startButton.interactable = true;
            ClearData(_reachingStage);
            switch (_reachingStage)
            {
                case ReachingStages.BimanualPad:
                HandleBimanualPad();
                break;
                case ReachingStages.UnimanualPad:
                HandleUnimanualPad();
                break;
                case ReachingStages.BimanualVertical:
                HandleBimanualVertical();
                break;
                case ReachingStages.UnimanualVertical:
                HandleUnimanualVertical();
                break;
                default:
                break;
            }
            SetStageName(_reachingStage);
            SetupSpawner(_currentTrialNumber, _reachingStage);
        }

        private void ClearData(ReachingStages stage)
        {
            switch (stage)
            {
                case ReachingStages.BimanualPad:
                _bimanualPadData.Clear();
                break;
                case ReachingStages.UnimanualPad:
                _unimanualPadData.Clear();
                break;
                case ReachingStages.BimanualVertical:
                _bimanualVerticalData.Clear();
                break;
                case ReachingStages.UnimanualVertical:
                _unimanualVerticalData.Clear();
                break;
            }
        }

        /// <summary>
        /// Opens the save / discard / close popup; both Stop and Finish on the results panel lead
        /// here.
        /// </summary>
        public void StopSession()
        {
            _popup.SetActive(true);
        }

        public void ButtonClosePopup()
        {
            _popup.SetActive(false);
        }

        /// <summary>
        /// Hides every setup panel once the operator moves on from setup.
        /// </summary>
        public override void ButtonSetupForward()
        {
            _bimanualPad.SetActive(false);
            _unimanualPad.SetActive(false);
            _bimanualVertical.SetActive(false);
            _unimanualVertical.SetActive(false);
        }

        /// <summary>
        /// Re-shows the current stage's setup panel and resends a full MovementSettings with that
        /// stage's mode, whereas the stage handlers set only deviceMode.
        /// </summary>
        public void ShowSetup()
        {
            SelectedArm selectedArm = LocationPointer.dataToMatlab.selectedArm;
            MovementSettings settings = new MovementSettings(DeviceMode.PadBimanual, selectedArm, MovementDirection.BothDirections, JointType.None);
            switch (_reachingStage)
            {
                case ReachingStages.BimanualPad:
                    settings.deviceModeValue = DeviceMode.PadBimanual;
                    _bimanualPad.SetActive(true);
                    break;
                case ReachingStages.UnimanualPad:
                    settings.deviceModeValue = DeviceMode.PadUnimanual;
                    _unimanualPad.SetActive(true);
                    break;
                case ReachingStages.BimanualVertical:
                    settings.deviceModeValue = DeviceMode.VerticalBimanual;
                    _bimanualVertical.SetActive(true);
                    break;
                case ReachingStages.UnimanualVertical:
                    settings.deviceModeValue = DeviceMode.VerticalUnimanual;
                    _unimanualVertical.SetActive(true);
                    break;
            }
            LocationPointer.dataToMatlab.SetMovement(settings);
            if (LocationPointer.handMovementScript != null)
            {
                LocationPointer.handMovementScript.UpdateValues();
            }
            ApplyDefaultROM(4);
        }

        public void ButtonSaveAssessment()
        {
            HandleEnd();
        }

        public void ContinueAssessment()
        {
            // Results are hidden before NextStage, so the next stage's setup panel is what remains
            // on screen.
            _finalResult.SetActive(false);
            NextStage();
        }

        /// <summary>
        /// Stages without a key get a fallback built from the enum name; for example, End gives
        /// Reaching_Stage_Fallback_End.
        /// </summary>
        private void SetStageName(ReachingStages mode)
        {
            string stringKey = "";
            switch (mode)
            {
                case ReachingStages.BimanualPad:
                    stringKey = "Galterio_Mode_Bimanual_Pad";
                    break;
                case ReachingStages.UnimanualPad:
                    stringKey = "Galterio_Mode_Unimanual_Pad";
                    break;
                case ReachingStages.BimanualVertical:
                    stringKey = "Galterio_Mode_Bimanual_Vertical";
                    break;
                case ReachingStages.UnimanualVertical:
                    stringKey = "Galterio_Mode_Unimanual_Vertical";
                    break;
                default:
                    Debug.LogWarning($"Reaching stage '{mode}' not localized. Using enum name as fallback key.");
                    stringKey = "Reaching_Stage_Fallback_" + mode.ToString();
                    break;
            }
            _galterioModeDisplay.SetEntry(stringKey);
        }

        public override void ButtonSetupReturn()
        {
            // On the first stage, going back leaves the assessment; on later stages it reopens the
            // results panel instead.
            if (_reachingStage == ReachingStages.BimanualPad)
            {
                ButtonBack();
                return;
            }
            _finalResult.SetActive(true);
        }
    }
}
