/*
 * Writes the figures of a stability estimation into up to six text labels. Each value is formatted
 * through StringFormatter.formatFloat with the "F1" format string.
 */
using Control;
using TMPro;
using UnityEngine;

public class StabilityEstimationUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _timeInZonePercentage;
    [SerializeField] private TextMeshProUGUI _meanRadialError;
    [SerializeField] private TextMeshProUGUI _topLeftQuadrantPercentage;
    [SerializeField] private TextMeshProUGUI _topRightQuadrantPercentage;
    [SerializeField] private TextMeshProUGUI _bottomLeftQuadrantPercentage;
    [SerializeField] private TextMeshProUGUI _bottomRightQuadrantPercentage;

    /// <summary>
    /// Labels left unassigned in the inspector are skipped, so a screen can show any subset of the
    /// figures. Time in zone gets a percent sign and radial error gets a degree sign. The four
    /// quadrant values are written without a unit.
    /// </summary>
    public void DisplayData(Assessmnets.Stability.StabilityEstimation estimationData)
    {
        if (_timeInZonePercentage != null)
        {
            _timeInZonePercentage.text = StringFormatter.formatFloat(estimationData.timeInZonePercentage, "F1") + "%";
        }

        if (_meanRadialError != null)
        {
            _meanRadialError.text = StringFormatter.formatFloat(estimationData.meanRadialError, "F1") + "°";
        }

        if (_topLeftQuadrantPercentage != null)
        {
            _topLeftQuadrantPercentage.text = StringFormatter.formatFloat(estimationData.topLeftQuadrantPercentage, "F1");
        }

        if (_topRightQuadrantPercentage != null)
        {
            _topRightQuadrantPercentage.text = StringFormatter.formatFloat(estimationData.topRightQuadrantPercentage, "F1");
        }

        if (_bottomLeftQuadrantPercentage != null)
        {
            _bottomLeftQuadrantPercentage.text = StringFormatter.formatFloat(estimationData.bottomLeftQuadrantPercentage, "F1");
        }

        if (_bottomRightQuadrantPercentage != null)
        {
            _bottomRightQuadrantPercentage.text = StringFormatter.formatFloat(estimationData.bottomRightQuadrantPercentage, "F1");
        }
    }
}
