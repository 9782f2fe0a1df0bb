/*
 * Shows a reaching estimation's performance, velocity and movement time as localized text, and can
 * blank them again; labels not assigned in the inspector are skipped. Movement time uses the time
 * entry, while the other two share the generic entry, so its text can be formatted differently.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
namespace Assessmnets.Reaching.FunctionalSpeedAndReaction
{
    public class FunctionalSpeedAndReactionCard : AbstractParametersCard
    {
        [SerializeField] private TextMeshProUGUI _performanceValue;
        [SerializeField] private TextMeshProUGUI _velocityValue;
        [SerializeField] private TextMeshProUGUI _movementTimeValue;
        public override void ClearValues()
        {
            if (_performanceValue != null) _performanceValue.text = "";
            if (_velocityValue != null) _velocityValue.text = "";
            if (_movementTimeValue != null) _movementTimeValue.text = "";
        }

        public override void SetValues(ReachingEstimation estimation)
        {
            if (_performanceValue != null)
            {
                _performanceValue.text = GetCorectFormat(estimation.performance, "Reaching_Value_Generic");
            }
            if (_velocityValue != null)
            {
                _velocityValue.text = GetCorectFormat(estimation.velocity, "Reaching_Value_Generic");
            }
            if (_movementTimeValue != null)
            {
                _movementTimeValue.text = GetCorectFormat(estimation.movementTime, "Reaching_Value_Time");
            }
        }

        /// <summary>
        /// Fetches the entry by key from the localization table, with the value as its only format
        /// argument.
        /// </summary>
        private string GetCorectFormat(float value, string valueType)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", valueType, arguments: value);
        }
    }
}
