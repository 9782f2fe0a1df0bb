using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

/// <summary>
/// This script manages the state and logic of the "Request Technical Service" button in Home Scene.
/// It updates the button's appearance, handles the request logic, and shows confirmation prompt.
/// </summary>

public class RequestService : MonoBehaviour
{
    [SerializeField] private GameObject popUP;
    [SerializeField] private GameObject confirmationPrompt;
    [SerializeField] private Button requestButton;
    [SerializeField] private TextMeshProUGUI buttonText;
    [SerializeField] private TextMeshProUGUI confirmationPromptMessage;
    [SerializeField] private LocalizedString buttonRequestedServiceText;
    [SerializeField] private LocalizedString buttonNotRequestedText;
    [SerializeField] private LocalizedString serviceRequestPendingText;


    /// <summary>
    /// The prompt is hidden after the button state is set so the scene opens with no dialog
    /// showing.
    /// </summary>
    void Start()
    {
        CheckServiceStatus();
        if (confirmationPrompt != null)
        {
            confirmationPrompt.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds the button from the stored flag; it is used to restore the state after a cancel or
    /// a failure as well.
    /// </summary>
    void CheckServiceStatus()
    {
        if (Main.DBManager.isServiceRequested)
        {
            if (requestButton != null)
            {
                requestButton.interactable = false;
            }
            if (buttonText != null)
            {
                buttonText.text = buttonRequestedServiceText.GetLocalizedString();
            }
        }
        else
        {
            if (requestButton != null)
            {
                requestButton.interactable = true;
            }
            if (buttonText != null)
            {
                buttonText.text = buttonNotRequestedText.GetLocalizedString();
            }
        }
    }

    // Called by the button's OnClick event - shows confirmation prompt
    public void OnClickRequestService()
    {
        // Once a request is stored the click does nothing, so one is not sent twice.
        if (Main.DBManager.isServiceRequested) return;

        if (confirmationPrompt != null)
        {
            if (confirmationPromptMessage != null)
            {
                confirmationPromptMessage.text = serviceRequestPendingText.GetLocalizedString();
            }
            confirmationPrompt.SetActive(true);
        }
        else
        {
            // With no prompt assigned the request is sent right away, without confirmation.
            ProceedWithServiceRequest();
        }
    }

    // Called by the confirmation prompt's Yes button
    public void ProceedWithServiceRequest()
    {
        // Checked again because this can be called straight from the Yes button.
        if (Main.DBManager.isServiceRequested) return;

        // Hide the confirmation prompt
        if (confirmationPrompt != null)
        {
            confirmationPrompt.SetActive(false);
        }

        if (requestButton != null)
        {
            requestButton.interactable = false;
        }

        if (buttonText != null)
        {
            // Placeholder text while the request is under way; CheckServiceStatus replaces it with
            // a result.
            buttonText.text = "...";
        }
        string macAddress = Main.DBManager.DeviceMacAddress; // Get the MAC address from DBManager
        if (string.IsNullOrEmpty(macAddress))
        {
            Debug.LogError("Cannot request service: MAC Address not found. The device may not have been activated properly.");
            CheckServiceStatus();
            return;
        }

        // The cancel handler is passed as the second callback, so it restores the button state
        // when that callback runs.
        Control.LocationPointer.connectionTimeoutHandler.UpdateDeviceServiceFlag(macAddress, true, ResultHandlerUpdateDeviceServiceFlag, CancelServiceRequest);

    }

    // Called by the confirmation prompt's Cancel button
    public void CancelServiceRequest()
    {
        // Hide the confirmation prompt without making any changes
        if (confirmationPrompt != null)
        {
            confirmationPrompt.SetActive(false);
        }

        // Restore the original button state
        CheckServiceStatus();
    }

    // The callback method that receives the result from the helper.
    private void ResultHandlerUpdateDeviceServiceFlag(string result)
    {
        // Only the string "0" counts as success; any other result clears the flag.
        if (result == "0")
        {
            if (popUP != null)
            {
                popUP.SetActive(true);
                // The coroutine runs on this component, so it stops if this object is disabled
                // before the delay ends.
                StartCoroutine(HidePopUpAfterDelay(popUP, 3f));
            }
            Main.DBManager.isServiceRequested = true;
            CheckServiceStatus();
        }
        else
        {
            Debug.LogError("Failed to flag device for service: " + result);
            Main.DBManager.isServiceRequested = false;
            CheckServiceStatus();
        }
    }

    private IEnumerator HidePopUpAfterDelay(GameObject obj, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (obj != null)
        {
            obj.SetActive(false);
        }
    }
}
