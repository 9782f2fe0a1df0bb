/*
 * Shows a reaching estimation's smoothness, support and MQI values as localized text, all through
 * the same generic entry, and can blank them again. Any label not assigned in the inspector is
 * skipped, so a layout may show only some of the three.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
namespace Assessmnets.Reaching.BimanualSynergy
{
    public class BimanualSynergyCard : AbstractParametersCard
    {
        [SerializeField] private TextMeshProUGUI _smoothnessValue;
        [SerializeField] private TextMeshProUGUI _supportValue;
        [SerializeField] private TextMeshProUGUI _mqiValue;


        public override void ClearValues()
        {
            if (_smoothnessValue != null) _smoothnessValue.text = "";
            if (_supportValue != null) _supportValue.text = "";
            if (_mqiValue != null) _mqiValue.text = "";
        }

        public override void SetValues(ReachingEstimation estimation)
        {
            if (_smoothnessValue != null)
            {
                _smoothnessValue.text = GetCorectFormat(estimation.smoothness, "Reaching_Value_Generic");
            }
            if (_supportValue != null)
            {
                _supportValue.text = GetCorectFormat(estimation.support, "Reaching_Value_Generic");
            }
            if (_mqiValue != null)
            {
                _mqiValue.text = GetCorectFormat(estimation.MQI, "Reaching_Value_Generic");
            }
        }

        /// <summary>
        /// Looks up the given key in the localization table and passes the value as its format
        /// argument, so the active locale's string decides how the number is written.
        /// </summary>
        private string GetCorectFormat(float value, string valueType)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", valueType, arguments: value);
        }
    }
}
