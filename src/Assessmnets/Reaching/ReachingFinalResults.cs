/*
 * Shows a results table with one column per reaching stage. Each metric array holds text cells
 * indexed 0 bimanual pad, 1 unimanual pad, 2 bimanual vertical and 3 unimanual vertical.
 * ReachingController fills one column after each stage and sets the reachingController reference,
 * and the panel's buttons call back into it to continue, repeat or stop. Filling the last column
 * swaps Stop and Continue for Finish.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace Assessmnets.Reaching
{
    public class ReachingFinalResults : MonoBehaviour
    {
        /// <summary>
        /// FillValues indexes up to 3, so each array is read at four positions.
        /// </summary>
        [SerializeField] private TextMeshProUGUI[] _performanceValues;
        [SerializeField] private TextMeshProUGUI[] _optimalityValues;
        [SerializeField] private TextMeshProUGUI[] _velocityValues;
        [SerializeField] private TextMeshProUGUI[] _deviationValues;
        [SerializeField] private TextMeshProUGUI[] _smoothnessValues;
        [SerializeField] private TextMeshProUGUI[] _supportValues;
        [SerializeField] private TextMeshProUGUI[] _movementTimeValues;
        [SerializeField] private TextMeshProUGUI[] _MQIValues;

        [SerializeField] private Button _stopSessionButton;
        [SerializeField] private Button _repeatStageButton;
        [SerializeField] private Button _continueButton;
        [SerializeField] private Button _finishButton;

        /// <summary>
        /// Set in ReachingController.Awake; NonSerialized keeps it out of the inspector and the
        /// saved scene.
        /// </summary>
        [System.NonSerialized] public ReachingController reachingController;

        private void Awake()
        {
            _stopSessionButton.onClick.AddListener(ButtonStopSession);
            _repeatStageButton.onClick.AddListener(ButtonRepeatStage);
            _continueButton.onClick.AddListener(ButtonContinueAssessment);
            _finishButton.onClick.AddListener(ButtonFinishAssessment);
        }

        /// <summary>
        /// Blanks every cell of every column; the controller calls this once in Start.
        /// </summary>
        public void ClearValues()
        {
            foreach (TextMeshProUGUI text in _performanceValues)
            {
                text.text = "";
            }
            foreach (TextMeshProUGUI text in _optimalityValues)
            {
                text.text = "";
            }
            foreach (TextMeshProUGUI text in _velocityValues)
            {
                text.text = "";
            }
            foreach (TextMeshProUGUI text in _deviationValues)
            {
                text.text = "";
            }
            foreach (TextMeshProUGUI text in _smoothnessValues)
            {
                text.text = "";
            }
            foreach (TextMeshProUGUI text in _supportValues)
            {
                text.text = "";
            }
            foreach (TextMeshProUGUI text in _movementTimeValues)
            {
                text.text = "";
            }
            foreach (TextMeshProUGUI text in _MQIValues)
            {
                text.text = "";
            }
        }

        public void FillBimanualPadValues(ReachingEstimation data)
        {
            FillValues(data, 0);
            SetStageButtonsVisible(false);
        }
        public void FillUnimanualPadValues(ReachingEstimation data)
        {
            FillValues(data, 1);
            SetStageButtonsVisible(false);
        }
        public void FillBimanualVerticalValues(ReachingEstimation data)
        {
            FillValues(data, 2);
            SetStageButtonsVisible(false);
        }
        public void FillUnimanualVerticalValues(ReachingEstimation data)
        {
            FillValues(data, 3);
            SetStageButtonsVisible(true);
        }

        /// <summary>
        /// On the final stage only Finish and Repeat show; on other stages Stop, Continue and
        /// Repeat show.
        /// </summary>
        private void SetStageButtonsVisible(bool isFinalStage)
        {
            _stopSessionButton.gameObject.SetActive(!isFinalStage);
            _continueButton.gameObject.SetActive(!isFinalStage);
            _finishButton.gameObject.SetActive(isFinalStage);
            _repeatStageButton.gameObject.SetActive(true);
        }
        
        /// <summary>
        /// Same metric order and keys as the parameters card: movement time uses the time key and
        /// every other metric the generic key.
        /// </summary>
        private void FillValues(ReachingEstimation data, int index)
        {
            _performanceValues[index].text = GetCorectFormat(data.performance, "Reaching_Value_Generic");
            _optimalityValues[index].text = GetCorectFormat(data.optimality, "Reaching_Value_Generic");
            _velocityValues[index].text = GetCorectFormat(data.velocity, "Reaching_Value_Generic");
            _deviationValues[index].text = GetCorectFormat(data.deviation, "Reaching_Value_Generic");
            _smoothnessValues[index].text = GetCorectFormat(data.smoothness, "Reaching_Value_Generic");
            _supportValues[index].text = GetCorectFormat(data.support, "Reaching_Value_Generic");
            _movementTimeValues[index].text = GetCorectFormat(data.movementTime, "Reaching_Value_Time");
            _MQIValues[index].text = GetCorectFormat(data.MQI, "Reaching_Value_Generic");
        }

        private string GetCorectFormat(float value, string valueType)
        {
            // Looks up the key in GalterioLanguagesTable and passes the value as its only
            // argument, so the number format comes from the table entry.
            return LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", valueType, new List<object> { value });
        }

        public void ButtonContinueAssessment()
        {
            // Hides itself first, then the controller advances to the next stage.
            gameObject.SetActive(false);
            reachingController.ContinueAssessment();
        }

        public void ButtonRepeatStage()
        {
            // Clears and re-runs the stage whose results were just shown.
            gameObject.SetActive(false);
            reachingController.RepeatStage();
        }

        public void ButtonStopSession()
        {
            reachingController.StopSession();
        }

        public void ButtonFinishAssessment()
        {
            // Finish goes through the same popup as Stop, so saving or discarding happens there.
            reachingController.StopSession();
        }
    }
}
