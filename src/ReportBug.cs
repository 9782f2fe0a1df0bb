/*
 * Collects a bug description in a popup and submits it, with the device's MAC address, through the
 * connection timeout handler. The submit button checks the trimmed text first. The handler's
 * result callback then either hides the form and shows a thank-you popup for three seconds, or
 * shows a localized error message on the form.
 */
using UnityEngine;
using TMPro;
using System;
using UnityEngine.Localization;

public class ReportBug : MonoBehaviour
{
    [SerializeField] private GameObject popUP;
    [SerializeField] private TMP_InputField bugDescriptionInputField;

    [SerializeField] private GameObject thankYouPopUp;
    [SerializeField] private TextMeshProUGUI thankYouMessageText;

    [SerializeField] private TextMeshProUGUI errorMessageText;

    [SerializeField] private LocalizedString bugDescriptionPlaceholder;
    [SerializeField] private LocalizedString thankYouMessage;
    [SerializeField] private LocalizedString errorMessage;

    public void ButtonReportBugPopUp()
    {
        popUP.SetActive(true);
        bugDescriptionInputField.text = "";

        if (errorMessageText != null)
        {
            errorMessageText.gameObject.SetActive(false);
        }
        if (thankYouPopUp != null)
        {
            thankYouPopUp.SetActive(false);
        }
    }

    public void ButtonReportBug()
    {
        // Input made only of whitespace trims to empty and is rejected, with the placeholder text
        // reused as the error message.
        string description = bugDescriptionInputField.text.Trim();

        if (string.IsNullOrEmpty(description))
        {
            if (errorMessageText != null)
            {
                errorMessageText.text = bugDescriptionPlaceholder.GetLocalizedString();
                errorMessageText.gameObject.SetActive(true);
            }
            Debug.LogWarning("Bug description is empty. Not sending report.");
            return;
        }
        else
        {
            if (errorMessageText != null)
            {
                errorMessageText.gameObject.SetActive(false);
            }
        }

        long macAddress = Control.LocationPointer.dataFromMatlab.macAddress;
        // Formats the MAC as 16 uppercase hex digits with leading zeros; for example, 255 becomes
        // 00000000000000FF.
        string hexadecimalMac = macAddress.ToString("X16");

        Control.LocationPointer.connectionTimeoutHandler.CreateBugReport(hexadecimalMac, description, ResultHandlerCreateBugReport);
    }

    private void ResultHandlerCreateBugReport(string result)
    {
        // A result of "0" is the only value treated as success; any other string is logged and
        // shown as a failure.
        if (result == "0")
        {
            popUP.SetActive(false);
            bugDescriptionInputField.text = ""; // Clear input

            if (thankYouPopUp != null)
            {
                if (thankYouMessageText != null)
                {
                    thankYouMessageText.text = thankYouMessage.GetLocalizedString();
                }
                thankYouPopUp.SetActive(true);
                StartCoroutine(HidePopUpAfterDelay(thankYouPopUp, 3.0f));
            }
        }
        else
        {
            Debug.LogError("Failed to report bug: " + result);
            if (errorMessageText != null)
            {
                errorMessageText.text = errorMessage.GetLocalizedString();
                errorMessageText.gameObject.SetActive(true);
            }
        }
    }

    private System.Collections.IEnumerator HidePopUpAfterDelay(GameObject obj, float delay)
    {
        yield return new WaitForSeconds(delay);
        // Skips the hide if the popup was destroyed during the wait.
        if (obj != null)
        {
            obj.SetActive(false);
        }
    }
}
