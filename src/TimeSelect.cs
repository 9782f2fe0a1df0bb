/*
 * Links a time slider to a TPScenario. AssingParentScript must run before any slider event, and
 * AssingTime seeds the slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeSelect : MonoBehaviour
{
    [System.NonSerialized] public TPScenario parentTPScenario;
    [SerializeField] private Slider timeSlider;

    public void AssingParentScript(TPScenario parentScript)
    {
        parentTPScenario = parentScript;
    }

    public void AssingTime(int value)
    {
        timeSlider.value = value;
    }

    public void OnTimeChanged()
    {
        // The float slider value is truncated to an int before it is passed on.
        parentTPScenario.UpdateTextTime((int)timeSlider.value);
    }
    
    public void OnTimeSelected()
    {
        parentTPScenario.UpdateSelectedTime();
    }
}
