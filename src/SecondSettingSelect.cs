/*
 * Picks the kind of second setting the grandparent TPScenario's scenario supports, along with its
 * inclusive upper bound, and shows the stored value as localized text. Start sets the type and
 * bound, moves negative stored values up to 0, then draws. NextSetting wraps the value and
 * redraws.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Localization;


public class SecondSettingSelect : MonoBehaviour
{
    [System.NonSerialized] public TPScenario parentTPScenario;
    [SerializeField] private TMP_Text text;

    private int _secondSettingMaxValue;
    private Setting2 _setting2Type;

    [SerializeField] private LocalizedString disabledText;

    public void Start()
    {
        // The same grandparent lookup; it must find a TPScenario before currentScenario is read.
        parentTPScenario = transform.parent.gameObject.transform.parent.gameObject.GetComponent<TPScenario>();
        TherapyScenarios currentScenario = parentTPScenario.currentScenario.scenario;

        if (currentScenario == TherapyScenarios.Memory || currentScenario == TherapyScenarios.ReachAndMatch)
        {
            _secondSettingMaxValue = 8;
            _setting2Type = Setting2.CardTheme;
        }
        else if (currentScenario == TherapyScenarios.GermBuster)
        {
            _secondSettingMaxValue = 4;
            _setting2Type = Setting2.Pattern;
        }
        else if ( currentScenario == TherapyScenarios.Lights ||
                  currentScenario == TherapyScenarios.Puzzle ||
                  currentScenario == TherapyScenarios.Fog ||
                  currentScenario == TherapyScenarios.SlidePuzzle )
        {
            _secondSettingMaxValue = 5;
            _setting2Type = Setting2.ImageType;
        }
        else
        {
            // The bound is left at 0 here, and UpdateSetting shows disabledText instead.
            _setting2Type = Setting2.Disabled;
        }

        if (_setting2Type != Setting2.Disabled)
        {
            // A stored -1 becomes 0, so the first option is shown; for Disabled the stored value
            // is kept.
            if (parentTPScenario.secondSetting < 0)
            {
                parentTPScenario.secondSetting = 0;
            }
        }

        UpdateSetting();
    }

    public void NextSetting()
    {
        // Equality with the inclusive bound wraps the value, e.g. with max 4 it cycles
        // 0,1,2,3,4,0.
        if (parentTPScenario.secondSetting == _secondSettingMaxValue)
        {
            parentTPScenario.secondSetting = 0;
        }
        else
        {
            parentTPScenario.secondSetting++;
        }

        UpdateSetting();
    }

    public void UpdateSetting()
    {
        if (_setting2Type == Setting2.Disabled)
        {
            text.text = disabledText.GetLocalizedString();
            return;
        }

        // The raw index and type go to Setting2StringGetter, which picks the word.
        text.text = Control.Setting2StringGetter.GetLocalizedWord(parentTPScenario.secondSetting, _setting2Type);
    }

}
