/*
 * Fills a settings panel for one therapy scenario and turns the player's choices into a game
 * start. Initialize first sets defaults and sets up the difficulty and second-setting buttons for
 * the scenario. It then lets the last session's values override those defaults before every label
 * is refreshed. The button handlers cycle the slider, difficulty and second-setting fields, and
 * ButtonStartGame packs them into a GameElement for the scenario loader. Time is kept as a slider
 * position and converted to seconds through ValueToTime and TimeToValue.
 */
using System.Collections.Generic;
using Control;
using Games;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using UnityEngine.Localization;

namespace Main
{

public class GameSettingsPicker : MonoBehaviour
{
    // HOW IT WORKS:
    // First, the game is chosen. Using information from ScenarioInformation.cs, we load the image and game name.
    // The time, difficulty, and second's setting (s2) are all hardcoded values.
    // The time has a default value (we check with the time of the last game played) and then we update the text box with the time.
    // The difficulty has a default value, and we update the text in the same way as time.
    
    [SerializeField] private TextMeshProUGUI tittleText;
    [SerializeField] private RawImage gameImage;
    [SerializeField] private TextMeshProUGUI galterioModeText;
    /// <summary>
    /// The slider position encodes time: below 20 each step is half a minute, and from 20 up each
    /// step is a full minute (see ValueToTime).
    /// </summary>
    [SerializeField] private Slider timeSelect;
    [SerializeField] private TextMeshProUGUI timeText;
    [SerializeField] private TMP_Text difficultyText;
    [SerializeField] private Button _difficultyButton;
    [SerializeField] private List<LocalizedString> difficultyLocales;
    [SerializeField] private TMP_Text secondText;
    [SerializeField] private Button _secondSettingButton;
    [SerializeField] private List<LocalizedString> galterioModeLocales;
    
    private TherapyScenarios currentScenario;
    private Difficulty difficulty;
    private int _secondSettingValue;
    /// <summary>
    /// Highest selectable second-setting index, inclusive; it is 0 when the scenario has no second
    /// setting.
    /// </summary>
    private int _secondSettingMaxValue;
    /// <summary>
    /// Chooses which word list Setting2StringGetter uses for the second-setting label.
    /// </summary>
    private Setting2 _setting2Type;

    public void Initialize(TherapyScenarios scenario, SessionResult lastSession)
    {
        currentScenario = scenario;
        tittleText.text = ScenarioInformation.GetLocalizedScenarioName(scenario);
        if (gameImage != null)
        {
            gameImage.texture = LocationPointer.scenarioInformation.GetScenarioIcon(scenario);
        }
        difficulty = Difficulty.Medium;
        _secondSettingValue = 0;
        // Slider position 6 is three minutes (6 / 2 * 60 = 180 s).
        timeSelect.value = 6;

        // Setup runs before ApplyLastSettings so the last session can override the defaults, and
        // UpdateAllVisuals runs after both so the labels show the final values.
        SetupDifficulty(scenario);
        SetupSecondSetting(scenario);
        ApplyLastSettings(lastSession);
        UpdateAllVisuals();
        UpdateGalterioModeText();
    }

    private void UpdateGalterioModeText()
    {
        if (galterioModeText == null) return;
        // The device mode enum is turned into the text of its integer so GalterioModeName can
        // match it against "0" to "5".
        var deviceMode = ((int)LocationPointer.dataToMatlab.deviceMode).ToString();
        galterioModeText.text = GalterioModeName(deviceMode);
    }

    private void ApplyLastSettings(SessionResult lastSession)
    {
        if (lastSession == null) return;
        
        // The stored integer is cast straight to the enum, so it must use the enum's numbering.
        difficulty = (Difficulty)lastSession.difficulty; // store for sending later
        // A negative stored value keeps the default of 0, and a non-positive stored time keeps the
        // default slider position.
        if (lastSession.second_setting >= 0)
        {
            _secondSettingValue = lastSession.second_setting;
        }
        if (lastSession.setTime > 0)
        {
            timeSelect.value = TimeToValue(lastSession.setTime);
        }
    }

    private void SetupDifficulty(TherapyScenarios scenario)
    {
        // With the fade at zero, the interactable change below shows at once instead of fading;
        // the original colors are put back afterwards.
        ColorBlock storeColorBlock = _difficultyButton.colors;
        ColorBlock colorBlock = _difficultyButton.colors;
        colorBlock.fadeDuration = 0;
        
        _difficultyButton.colors = colorBlock;
        _difficultyButton.interactable = scenario != TherapyScenarios.Garden;
        _difficultyButton.colors = storeColorBlock;

    }

    /// <summary>
    /// Hardcoded config.
    /// </summary>
    /// <param name="scenario"></param>
    private void SetupSecondSetting(TherapyScenarios scenario)
    {
        ColorBlock storeColorBlock = _secondSettingButton.colors;
        ColorBlock colorBlock = _secondSettingButton.colors;
        colorBlock.fadeDuration = 0;
        
        _secondSettingButton.colors = colorBlock;

        // Germ Buster has a pattern setting only outside joint mode; the maxima give 5, 9 and 6
        // choices because NextSetting counts from 0 up to the max inclusive.
        if (scenario == TherapyScenarios.GermBuster && LocationPointer.dataToMatlab.deviceMode != DeviceMode.JointMode)
        {
            _secondSettingMaxValue = 4;
            _setting2Type = Setting2.Pattern;
        }
        else if (scenario == TherapyScenarios.Memory || scenario == TherapyScenarios.ReachAndMatch)
        {
            _secondSettingMaxValue = 8;
            _setting2Type = Setting2.CardTheme;
        }
        else if (scenario == TherapyScenarios.Fog || scenario == TherapyScenarios.Lights || scenario == TherapyScenarios.Puzzle)
        {
            _secondSettingMaxValue = 5;
            _setting2Type = Setting2.ImageType;
        }
        else
        {
            _secondSettingButton.interactable = false;
            _secondSettingMaxValue = 0;
            _setting2Type = Setting2.Disabled;
        }

        // The label is drawn here with value 0, then redrawn in UpdateAllVisuals once the
        // last-session values are applied.
        UpdateSetting();
        _secondSettingButton.colors = storeColorBlock;
    }
    
    private void UpdateAllVisuals()
    {
        UpdateTimeText();
        UpdateDifficulty();
        UpdateSetting();
    }


    // Converts the selected time to display text
    public void UpdateTimeText()
    {
        TimeSpan currentTime = TimeSpan.FromSeconds(ValueToTime());
        // Whole minutes show only the number, e.g. 180 s gives "3"; otherwise minutes and seconds
        // are shown, e.g. 210 s gives "3:30".
        if (currentTime.Seconds == 0)
        {
            timeText.text = $"{(int)currentTime.TotalMinutes}";
        }
        else
        {
            timeText.text = currentTime.ToString(@"m\:ss");
        }
    }
    
    public void ButtonStartGame()
    {
        // Time is passed in seconds, and the joint comes from the shared device data, not from
        // this panel.
        var currentGame = new GameElement(currentScenario, ValueToTime(), difficulty,
            LocationPointer.dataToMatlab.jointOfInterest, _secondSettingValue);
        // Sets which menu the loader returns to when the game is left, then hands over the game
        // and closes this panel.
        LocationPointer.scenarioLoader.menuLoadedOnExit =  MenusList.TherapyScenarios;
        LocationPointer.scenarioLoader.SetGame(currentGame);
        ButtonCloseTimePicker();
    }
    
    
    private int ValueToTime()
    {
        // From position 20 up, each step is one minute starting at ten: 20 gives 600 s and 25
        // gives 900 s. Below 20 the position is halved into minutes: 7 gives 3.5 min, which is 210
        // s.
        if (timeSelect.value >= 20) { return ((int)timeSelect.value - 10) * 60; } 
        return (int)((timeSelect.value / 2) * 60);
    }
    private float TimeToValue(int timeInSeconds)
    {
        // Inverse of ValueToTime: 900 s gives 25 and 210 s gives 7 (420 / 60), while 600 s lands
        // on 20, where the two ranges join.
        if (timeInSeconds >= 600)
        {
            return timeInSeconds / 60f + 10;
        }
        return timeInSeconds * 2 / 60f;
    }

    public void NextDifficulty()
    {
        // Cycles Easy, Medium, Hard and back; any other value restarts at Easy.
        switch (difficulty)
        {
            case Difficulty.Easy:
                difficulty = Difficulty.Medium;
                break;
            case Difficulty.Medium:
                difficulty = Difficulty.Hard;
                break;
            case Difficulty.Hard:
                difficulty = Difficulty.Easy;
                break;
            default:
                difficulty = Difficulty.Easy;
                break;
        }
        UpdateDifficulty();
    }
    
    public void UpdateDifficulty()
    {
        // The locale list is indexed by the enum's integer value, so its order must follow the
        // enum numbering.
        difficultyText.text = difficultyLocales[(int)difficulty].GetLocalizedString();
    }
    
    public void NextSetting()
    {
        _secondSettingValue++;
        // Wraps past the inclusive max back to 0: with max 4 the values run 0 to 4, and with max 0
        // the value stays at 0.
        if (_secondSettingValue > _secondSettingMaxValue)
        {
            _secondSettingValue = 0;
        }
        UpdateSetting();
    }
    
    public void UpdateSetting()
    {
        secondText.text = Setting2StringGetter.GetLocalizedWord(_secondSettingValue, _setting2Type);
    }

    public void ButtonCloseTimePicker()
    {
        // Destroys the parent object, so the whole panel goes away, this component included.
        Destroy(transform.parent.gameObject);
    }

    // -----------------------------------------------------------------------------------
    // Definition of Galterio Mode Names
    // -----------------------------------------------------------------------------------

    private string GalterioModeName(string nameId)
    {
        // A null or empty list gives a fixed fallback text. Ids 0 to 5 map to the entry at that
        // index, and any other id uses entry 6 when it exists, else the fixed "Unknown Mode".
        return galterioModeLocales == null || galterioModeLocales.Count == 0
            ? "Modes N/A"
            : nameId switch
            {
                "0" => galterioModeLocales[0].GetLocalizedString(),
                "1" => galterioModeLocales[1].GetLocalizedString(),
                "2" => galterioModeLocales[2].GetLocalizedString(),
                "3" => galterioModeLocales[3].GetLocalizedString(),
                "4" => galterioModeLocales[4].GetLocalizedString(),
                "5" => galterioModeLocales[5].GetLocalizedString(),
                _ => galterioModeLocales.Count > 6 ? galterioModeLocales[6].GetLocalizedString() : "Unknown Mode"
            };
    }

}
}
