/*
 * Shows a reaching estimation's smoothness, deviation and optimality as localized text through one
 * shared generic entry, and can blank them again. Any label not assigned in the inspector is
 * skipped, so both methods work with partial layouts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
namespace Assessmnets.Reaching.PrecisionAndMotorControl
{
    public class PrecisionAndMotorControlParametersCard : AbstractParametersCard
    {
        [SerializeField] private TextMeshProUGUI _smoothnessValue;
        [SerializeField] private TextMeshProUGUI _deviationValue;
        [SerializeField] private TextMeshProUGUI _optimalityValue;


        public override void ClearValues()
        {
            if (_smoothnessValue != null) _smoothnessValue.text = "";
            if (_deviationValue != null) _deviationValue.text = "";
            if (_optimalityValue != null) _optimalityValue.text = "";

        }

        public override void SetValues(ReachingEstimation estimation)
        {
            if (_smoothnessValue != null)
            {
                _smoothnessValue.text = GetCorectFormat(estimation.smoothness, "Reaching_Value_Generic");
            }
            if (_deviationValue != null)
            {
                _deviationValue.text = GetCorectFormat(estimation.deviation, "Reaching_Value_Generic");
            }
            if (_optimalityValue != null)
            {
                _optimalityValue.text = GetCorectFormat(estimation.optimality, "Reaching_Value_Generic");
            }
        }

        /// <summary>
        /// Fetches the keyed entry from the localization table with the value as its only format
        /// argument, so the locale's string sets the number format.
        /// </summary>
        private string GetCorectFormat(float value, string valueType)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", valueType, arguments: value);
        }
    }
}
