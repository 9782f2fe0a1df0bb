/*
 * Shows and cycles the difficulty stored on the grandparent TPScenario: each NextDifficulty call
 * advances Easy to Medium to Hard and back to Easy, then redraws the localized label.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Localization;

public class DifficultySelect : MonoBehaviour
{
    [System.NonSerialized] public TPScenario parentTPScenario;
    [SerializeField] private List<LocalizedString> difficultyLocales;
    [SerializeField] private TMP_Text text;

    public void Start()
    {
        // Goes two levels up the hierarchy; every later method reads parentTPScenario without a
        // null check.
        parentTPScenario =  transform.parent.gameObject.transform.parent.gameObject.GetComponent<TPScenario>();
        UpdateDifficulty();
    }

    public void NextDifficulty()
    {
        switch (parentTPScenario.difficulty)
        {
            case Difficulty.Easy:
                parentTPScenario.difficulty = Difficulty.Medium;
                break;
            case Difficulty.Medium:
                parentTPScenario.difficulty = Difficulty.Hard;
                break;
            case Difficulty.Hard:
                parentTPScenario.difficulty = Difficulty.Easy;
                break;
            // Any value outside the three known cases also restarts at Easy.
            default:
                parentTPScenario.difficulty = Difficulty.Easy;
                break;
        }
        UpdateDifficulty(); 
    }

    public void UpdateDifficulty()
    {
        // The enum's integer value indexes difficultyLocales, so that list must follow the
        // Difficulty enum order.
        text.text = difficultyLocales[(int)parentTPScenario.difficulty].GetLocalizedString();
    }
}
