using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Localization; // Required to create localized strings

// This script manages the UI element for selecting a joint type.
// It requires a number of icons and localized string names that must match
// the number of joint options available.
public class JointSelect : MonoBehaviour
{
    // --- SETUP NOTES ---
    // 1. Create a Prefab for the JointSelectionPopup.
    // 2. Assign that Prefab to the 'jointSelectionPopupPrefab' field in the Inspector.
    // 3. Ensure the 'jointIcons' and 'jointLocales' lists have the exact same number of
    //    elements as the number of options in the popup, and are in the correct order.

    [System.NonSerialized] public TPScenario parentTPScenario;
    // WARNING: The number of elements in the 'jointIcons' and 'jointLocales' lists must
    // exactly match the number of options in the JointType enum.
    [SerializeField] private List<Sprite> jointIcons;
    [SerializeField] private List<LocalizedString> jointLocales;
    [SerializeField] private TMP_Text text;
    [SerializeField] private Image icon;

    // The prefab we will create a pop-up window from.
    [Tooltip("Assign the JointSelectionPopup prefab here.")]
    [SerializeField] private GameObject jointSelectionPopupPrefab;

    // A reference to the pop-up we create, to manage its state.
    private GameObject currentPopupInstance;

    // --- Unity Methods ---

    private void Start()
    {
        // Set the initial joint display based on the parent script's value.
        UpdateJoint();
    }

    // --- Public Methods ---

    /// <summary>
    /// This method is called by the "Select Joint" button in the Inspector.
    /// It creates or shows the joint selection pop-up.
    /// </summary>
    public void OpenJointPopup()
    {
        // Guard against missing prefab assignment
        if (jointSelectionPopupPrefab == null)
        {
            Debug.LogError("JointSelectionPopup prefab is not assigned in the Inspector!", gameObject);
            return;
        }

        // The popup is made once and hidden or shown after that, so its buttons are wired only
        // once.
        if (currentPopupInstance == null)
        {
            // Create the pop-up only if it doesn't already exist.
            currentPopupInstance = Instantiate(jointSelectionPopupPrefab, transform.root);
            SetupPopupButtons();
        }
        else
        {
            // If it already exists, just reactivate it.
            currentPopupInstance.SetActive(true);
        }
    }

    /// <summary>
    /// Sets the new joint type, updates the display, and closes the popup.
    /// </summary>
    /// <param name="newJoint">The new JointType to set.</param>
    public void SetJoint(JointType newJoint)
    {
        // Guard against missing parent reference
        if (parentTPScenario == null)
        {
            return;
        }

        // Update the state in the parent script
        parentTPScenario.joint = newJoint;

        // Update this element's visual state
        UpdateJoint();

        // Notify the parent script that a change has occurred
        // This ensures correct therapy type can be selected based the new joint type.
        parentTPScenario.OnJointChanged();

        // Hide the popup after a selection is made
        if (currentPopupInstance != null)
        {
            currentPopupInstance.SetActive(false);
        }
    }

    // --- Internal Methods ---

    /// <summary>
    /// Finds the buttons within the popup and gives them a reference to this script.
    /// This is the most reliable way to handle the communication.
    /// </summary>
    private void SetupPopupButtons()
    {
        if (currentPopupInstance == null) return;

        // Use GetComponentsInChildren to safely find ALL scripts on ALL children
        JointModeButton[] allButtons = currentPopupInstance.GetComponentsInChildren<JointModeButton>();

        // Loop through the found scripts and assign their parent.
        foreach (JointModeButton buttonScript in allButtons)
        {
            // Buttons are wired only when the popup is created; buttons added to it later get no
            // selector.
            buttonScript.Setup(this);
        }
    }

    /// <summary>
    /// Updates the icon and text of this UI element to match the currently selected joint type.
    /// </summary>
    public void UpdateJoint()
    {
// Guard against missing references
        if (parentTPScenario == null || text == null || icon == null)
        {
            return;
        }

        // The display index is the joint's numeric value, so both lists must follow the JointType
        // order.
        int jointIndex = (int)parentTPScenario.joint;

        // If the number of sprites or locales is less than 7, it displays an error.

        // Guard against missing icon/locale lists configuration
        if (jointIcons == null || jointLocales == null || jointIcons.Count < 7 || jointLocales.Count < 7)
        {
            Debug.LogError("JointSelect Error: Please assign all 7 sprites and localized strings.", gameObject);
            text.text = "CONFIG ERROR";
            return;
        }

        // Guard against index out of range
        if (jointIndex >= 0 && jointIndex < jointIcons.Count)
        {
            icon.sprite = jointIcons[jointIndex];
            text.text = jointLocales[jointIndex].GetLocalizedString();
        }
        else
        {
            // If the index is invalid, show a default state.
            Debug.LogWarning($"JointSelect: Invalid JointType index '{jointIndex}'.", gameObject);
            // An index out of range falls back to the first entry instead of throwing.
            icon.sprite = jointIcons[0]; // Default to the first option
            text.text = jointLocales[0].GetLocalizedString();
        }
    }
}
