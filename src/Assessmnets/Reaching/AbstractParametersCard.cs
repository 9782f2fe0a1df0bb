/*
 * Shared base for the reaching result cards. Subclasses show or clear a ReachingEstimation, and
 * the base class only switches a localized label between the current-value and average-value keys.
 */
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Tables;

namespace Assessmnets.Reaching
{
    public abstract class AbstractParametersCard : MonoBehaviour
    {
        [SerializeField] private LocalizeStringEvent _valueType;

        private const string VALUE_TYPE_CURRENT_KEY = "Reaching_Values_Current";
        private const string VALUE_TYPE_AVERAGE_KEY = "Reaching_Values_Average";

        public abstract void SetValues(ReachingEstimation estimation);

        public abstract void ClearValues();

        public void SetValueType(bool isCurrentValues)
        {
            // True picks the current-value key and false the average key; SetEntry changes only
            // the entry, so the inspector's table stays in use.
            string desiredKey = isCurrentValues ? VALUE_TYPE_CURRENT_KEY : VALUE_TYPE_AVERAGE_KEY;
            _valueType.SetEntry(desiredKey);
        }
    }
}
