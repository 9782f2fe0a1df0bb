/*
 * Displays one ReachingEstimation on the live card as eight localized text fields.
 * ReachingController sends either the latest trial or the stage average, and the base class
 * switches the matching label.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace Assessmnets.Reaching
{
    public class ReachingParametersCard : AbstractParametersCard
    {
        [SerializeField] private TextMeshProUGUI _performanceValue;
        [SerializeField] private TextMeshProUGUI _optimalityValue;
        [SerializeField] private TextMeshProUGUI _velocityValue;
        [SerializeField] private TextMeshProUGUI _deviationValue;
        [SerializeField] private TextMeshProUGUI _smoothnessValue;
        [SerializeField] private TextMeshProUGUI _supportValue;
        [SerializeField] private TextMeshProUGUI _movementTimeValue;
        [SerializeField] private TextMeshProUGUI _mqiValue;

        private void Awake()
        {
            // The card stays blank until the controller sends values.
            ClearValues();
        }

        public override void ClearValues()
        {
            _performanceValue.text = "";
            _optimalityValue.text = "";
            _velocityValue.text = "";
            _deviationValue.text = "";
            _smoothnessValue.text = "";
            _supportValue.text = "";
            _movementTimeValue.text = "";
            _mqiValue.text = "";
        }

        public override void SetValues(ReachingEstimation estimation)
        {
            // GetLastValue supplies a new default estimation for an empty stage, so the card still
            // gets an object to read.
            _performanceValue.text = GetCorectFormat(estimation.performance, "Reaching_Value_Generic");
            _optimalityValue.text = GetCorectFormat(estimation.optimality, "Reaching_Value_Generic");
            _velocityValue.text = GetCorectFormat(estimation.velocity, "Reaching_Value_Generic");
            _deviationValue.text = GetCorectFormat(estimation.deviation, "Reaching_Value_Generic");
            _smoothnessValue.text = GetCorectFormat(estimation.smoothness, "Reaching_Value_Generic");
            _supportValue.text = GetCorectFormat(estimation.support, "Reaching_Value_Generic");
            _movementTimeValue.text = GetCorectFormat(estimation.movementTime, "Reaching_Value_Time");
            _mqiValue.text = GetCorectFormat(estimation.MQI, "Reaching_Value_Generic");
        }

        private string GetCorectFormat(float value, string valueType)
        {
            // The key is looked up in GalterioLanguagesTable with the value as its only argument;
            // the time key formats movement time and the generic key the rest.
            return LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", valueType, new List<object> { value });
        }
    }
}
