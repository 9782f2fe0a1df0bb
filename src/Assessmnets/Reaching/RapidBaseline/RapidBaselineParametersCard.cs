/*
 * Shows a reaching estimation's performance and MQI as localized text through the shared generic
 * entry, and can blank them again. Unassigned labels are skipped.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
namespace Assessmnets.Reaching.RapidBaseline
{
    public class RapidBaselineParametersCard : AbstractParametersCard
    {
        [SerializeField] private TextMeshProUGUI _performanceValue;
        [SerializeField] private TextMeshProUGUI _mqiValue;

        public override void ClearValues()
        {
            if (_performanceValue != null) _performanceValue.text = "";
            if (_mqiValue != null) _mqiValue.text = "";
        }

        public override void SetValues(ReachingEstimation estimation)
        {
            if (_performanceValue != null)
            {
                _performanceValue.text = GetCorectFormat(estimation.performance, "Reaching_Value_Generic");
            }
            if (_mqiValue != null)
            {
                _mqiValue.text = GetCorectFormat(estimation.MQI, "Reaching_Value_Generic");
            }
        }

        /// <summary>
        /// Fetches the keyed entry from the localization table with the value as its only format
        /// argument.
        /// </summary>
        private string GetCorectFormat(float value, string valueType)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", valueType, arguments: value);
        }
    }
}
