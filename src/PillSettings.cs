using UnityEngine;
using TMPro;

public class PillSettings : MonoBehaviour
{
    [SerializeField] public TextMeshProUGUI pillText;
    [System.NonSerialized] public TPScenario parentTPScenario;
    
    private void Awake()
    {
        // Universal answer for Pill : Pill Text is in the Child (Pill Icon) and Pill Script should be so in the PillCard
        // But Pill from Therapy Program Window need it Text in Uniwue ID and own Pill Card
        if (pillText == null)
        {
            // If unassigned, the first text found in the children is used.
            pillText = GetComponentInChildren<TextMeshProUGUI>();
        }
    }

    private void Start()
    {
        // It's best practice to add a null check here too for safety
        if (parentTPScenario != null)
        {
            // Needs parentTPScenario set before Start, through AssingParentScript.
            ChangePillTime(parentTPScenario.time);
        }
        else
        {
            // This helpful warning will appear in the console if the reference is missing.
            Debug.LogError("PillSettings: parentTPScenario reference is not set!", gameObject);
        }
    }

    public void AssingParentScript(TPScenario parentScript)
    {
        parentTPScenario = parentScript;
    }

    public void ChangePillTime(int timeInSeconds)
    {
        if (pillText == null) return;

        //Localisation
        var stringTable = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");

        int minutes; string timeText;
        
        // If there is not remainder of 60
        if (timeInSeconds % 60 == 0)   
        {
            minutes = timeInSeconds / 60;
            //Localisation
            timeText = minutes.ToString() + " " + stringTable.GetEntry("Minute_String").GetLocalizedString();
        }
        // Else there is remainder
        else
        {
            // Integer division drops the remainder, for example 150 / 60 = 2.
            minutes = timeInSeconds / 60;
            //Localisation
            timeText = minutes.ToString() + ":30 " + stringTable.GetEntry("Minute_String").GetLocalizedString();
        }
        //Assign Pill Text
        pillText.text = timeText;
    }

    public void TimePillPress()
    {
        parentTPScenario.ConfigureTime();
    }
}
