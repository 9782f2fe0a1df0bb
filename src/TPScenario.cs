/*
 * Drives one scenario entry in a therapy program editor. Configure copies a game element's
 * duration, difficulty, joint and second setting into public fields, sets the localized title and
 * icon, and rebuilds a row of pill objects under pillsLayout. The pills call back into this
 * component: time changes come through UpdateTextTime and UpdateSelectedTime, and joint changes
 * come through OnJointChanged, which keep the fields and pill labels in step. ConfigureTime swaps
 * the other pills for a time selector until UpdateSelectedTime restores them. The device mode
 * stored by SetDeviceMode decides whether a joint pill is shown.
 */
using UnityEngine;
using TMPro;
using Main;
using Control;
using UnityEngine.UI;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using static Games.GameElement;

public class TPScenario : MonoBehaviour
{
    public Games.GameElement currentScenario;
    TherapyScenarios scenario;

    public int time;
    public Difficulty difficulty;
    public JointType joint;
    public int secondSetting;

    [SerializeField] TextMeshProUGUI tittle;
    [SerializeField] RawImage tittleIcon;

    [SerializeField] GameObject pillsLayout, timePill, difficultyPill, secondSettingPill, jointPill;
    [SerializeField] GameObject timeSelect;

    GameObject timePillInstance, difficultyPillInstance, secondSettingPillInstance, jointPillInstance, timeSelectInstance;

    bool configureMode = false;

    bool isJointMode = false;
    DeviceMode currentDeviceMode;
    public void SetDeviceMode(DeviceMode mode)
    {
        currentDeviceMode = mode;
        isJointMode = (currentDeviceMode == DeviceMode.JointMode);
    }

    public void Configure(Games.GameElement scenario)
    {
        currentScenario = scenario;
        this.scenario = scenario.scenario;

        // gameid pairs a random number from 0 to 9999 with the scenario's enum value, and
        // ButtonDeleteScenario passes this pair to RemoveGame to identify this entry.
        gameid[0] = Random.Range(0,10000);
        gameid[1] = (int)scenario.scenario;

        time = scenario.duration;
        difficulty = scenario.difficulty;
        joint = scenario.jointType;
        secondSetting = scenario.secondSetting;

        tittle.text = Control.ScenarioInformation.GetLocalizedScenarioName(this.scenario);
        tittleIcon.texture = LocationPointer.scenarioInformation.GetScenarioIcon(this.scenario);

        foreach (Transform transform in pillsLayout.transform)
        {
            Destroy(transform.gameObject);
        }

        // Destroy only takes effect at the end of the frame, so the references are cleared
        // explicitly. A null secondSettingPillInstance makes UpdateSecondSettingPill create a
        // fresh pill instead of reusing one that is being destroyed.
        timePillInstance = null;
        difficultyPillInstance = null;
        secondSettingPillInstance = null;
        jointPillInstance = null;

        timePillInstance = Instantiate(timePill, pillsLayout.transform);
        timePillInstance.GetComponent<PillSettings>().AssingParentScript(this);
        timePillInstance.GetComponent<PillSettings>().ChangePillTime(time);

        difficultyPillInstance = Instantiate(difficultyPill, pillsLayout.transform);
        difficultyPillInstance.GetComponent<DifficultySelect>().parentTPScenario = this;
        difficultyPillInstance.GetComponent<DifficultySelect>().UpdateDifficulty();

        // Set second setting pill
        UpdateSecondSettingPill();

        // Instantiate joint pill only if in joint mode
        SetJointPill(currentDeviceMode);
    }

    /// <summary>
    /// The second setting pill is recalculated because, for GermBuster in joint mode, the forced
    /// pattern depends on the selected joint.
    /// </summary>
    public void OnJointChanged()
    {
        UpdateSecondSettingPill();
    }

    /// <summary>
    /// Creates the second setting pill on first use and keeps the joint pill after it. It then sets
    /// the pill's interactability and label from the scenario's second setting type.
    /// </summary>
    private void UpdateSecondSettingPill()
    {
        // Tworzenie pill jeśli nie istnieje
        if (secondSettingPillInstance == null)
        {
            secondSettingPillInstance = Instantiate(secondSettingPill, pillsLayout.transform);
        }

        // Jeśli joint pill istnieje, przesuń joint pill na koniec
        if (jointPillInstance != null)
        {
            jointPillInstance.transform.SetAsLastSibling();
        }

        Button pillButton = secondSettingPillInstance.GetComponent<Button>();
        TMP_Text pillText = secondSettingPillInstance.GetComponentInChildren<TMP_Text>();

        if (ScenarioInformation.GetCorrectSecondSetting(scenario) != SecondSettingType.None)
        {
            bool shouldBeDisabled = (scenario == TherapyScenarios.GermBuster && isJointMode);
            if (pillButton != null) pillButton.interactable = !shouldBeDisabled;

            // GermBuster in joint mode ties the pattern to the joint. A horizontal joint forces 0
            // and any other joint forces 1, overwriting the value copied from the scenario.
            if (shouldBeDisabled)
            {
                if (Trigonometry.IsJointHorizontal(joint))
                    secondSetting = 0; // pattern line
                else
                    secondSetting = 1; // pattern circle
            }

            if (pillText != null)
            {
                SecondSettingType type = ScenarioInformation.GetCorrectSecondSetting(scenario);
                // The scenario-specific type is mapped to the broader Setting2 category, so the
                // word for secondSetting is looked up in the matching group.
                Setting2 mapped = ConvertToSetting2(type);
                pillText.text = Setting2StringGetter.GetLocalizedWord(secondSetting, mapped);
            }
        }
        else
        {
            if (pillButton != null) pillButton.interactable = false;
            if (pillText != null) pillText.text = deisabledText.GetLocalizedString(); // disabled
        }
    }

    /// <summary>
    /// Both card theme variants share CardTheme, while None and any unlisted value fall back to
    /// Disabled.
    /// </summary>
    private Setting2 ConvertToSetting2(SecondSettingType type)
    {
        switch (type)
        {
            case SecondSettingType.MemoryTheme:
            case SecondSettingType.ReachAndMatchTheme:
                return Setting2.CardTheme;

            case SecondSettingType.PictureTheme:
                return Setting2.ImageType;

            case SecondSettingType.MovementShape:
                return Setting2.Pattern;

            case SecondSettingType.None:
            default:
                return Setting2.Disabled;
        }
    }

    /// <summary>
    /// Any existing joint pill is destroyed and, only in joint mode, replaced by a new one that is
    /// placed last in the layout.
    /// </summary>
    public void SetJointPill(DeviceMode deviceMode)
    {
        isJointMode = (deviceMode == DeviceMode.JointMode);

        if (jointPillInstance != null) Destroy(jointPillInstance);

        if (isJointMode)
        {
            jointPillInstance = Instantiate(jointPill, pillsLayout.transform);
            jointPillInstance.GetComponent<JointSelect>().parentTPScenario = this;
            jointPillInstance.transform.SetAsLastSibling(); // na koniec listy
        }
    }

    public void ConfigureTime()
    {
        // Check if already configuring
        if (configureMode)
        {
            // The guard prevents a second time selector from being created while one is open. The
            // time pill is kept, so UpdateTextTime can still update it.
            return;
        }

        // Set configure mode flag
        configureMode = true;

        // Destroy other pills
        if (difficultyPillInstance != null) Destroy(difficultyPillInstance);
        if (secondSettingPillInstance != null) Destroy(secondSettingPillInstance);
        if (jointPillInstance != null) Destroy(jointPillInstance);

        // Create time select input field
        timeSelectInstance = Instantiate(timeSelect, pillsLayout.transform);
        timeSelectInstance.GetComponent<TimeSelect>().AssingParentScript(this);
        timeSelectInstance.GetComponent<TimeSelect>().AssingTime(SecondsToValue(time));
    }

    /// <summary>
    /// Ends the editing started by ConfigureTime and rebuilds the difficulty, second setting and
    /// joint pills after the removed time selector.
    /// </summary>
    public void UpdateSelectedTime()
    {
        // Restore time pill layout
        if (timeSelectInstance != null) Destroy(timeSelectInstance);

        difficultyPillInstance = Instantiate(difficultyPill, pillsLayout.transform);

        UpdateSecondSettingPill();
        SetJointPill(currentDeviceMode);

        // Clear configure mode
        configureMode = false;
    }

    public void UpdateTextTime(int value)
    {
        // value uses the selector scale described at ValueToTime and is stored as seconds.
        time = ValueToTime(value);
        timePillInstance.GetComponent<PillSettings>().ChangePillTime(time);
    }

    public void ButtonDeleteScenario()
    {
        // Walks five levels up the hierarchy to the EditTherapyProgram component and removes this
        // entry by its gameid.
        this.transform.parent.parent.parent.parent.parent.gameObject.GetComponent<EditTherapyProgram>().RemoveGame(gameid);
    }

    public void UpdatePillsLayout()
    {
        UpdateSecondSettingPill();
        SetJointPill(currentDeviceMode);
    }

    /// <summary>
    /// Converts seconds to a selector value. Below ten minutes each half minute is one step, and
    /// from ten minutes on each minute is one step offset by 10. For example, 300 s is 5 min and
    /// gives 10, while 900 s is 15 min and gives 25.
    /// </summary>
    int SecondsToValue(float duration)
    {
        int value;

        if (duration / 60 >= 10)
        {
            value = (int)(duration / 60 + 10);
        }
        else
        {
            value = (int)(duration / 60 * 2);
        }
        
        return value;
    }

    /// <summary>
    /// Inverse of SecondsToValue. Values under 20 count half minutes, so 19 gives 570 s, while
    /// values of 20 and up are minutes plus 10, so 25 gives 900 s. The value 20 and 600 s map to
    /// each other in both directions.
    /// </summary>
    int ValueToTime(int value)
    {
        int time;

        if (value >= 20)
        {
            time = (value - 10) * 60;
        }
        else
        {
            time = (int)(value/2f * 60);
        }
        
        return time;
    }

    public int[] gameid = new int[2];

    /// <summary>
    /// Does nothing if this object has no Button. In joint mode the scenario must be a
    /// joint-compatible 1D game, and in other modes every scenario except Coloring is clickable,
    /// with Coloring only allowed in VerticalBimanual.
    /// </summary>
    public void SetClickable(DeviceMode deviceMode)
    {
        Button button = GetComponent<Button>();
        if (button == null) return;

        bool shouldBeInteractable;
        if (deviceMode == DeviceMode.JointMode)
        {
            shouldBeInteractable = Control.ScenarioInformation.Is1DGameCompatibleWithJointMode(scenario);
        }
        else
        {
            shouldBeInteractable = (scenario != TherapyScenarios.Coloring || deviceMode == DeviceMode.VerticalBimanual);
        }

        button.interactable = shouldBeInteractable;
    }

    /// <summary>
    /// Label shown on the second setting pill when the scenario has no second setting.
    /// </summary>
    [SerializeField] private LocalizedString deisabledText;
}
