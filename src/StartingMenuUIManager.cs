/*
 * Gates the starting menu's buttons on a license and version check. All three buttons start
 * disabled, and the check's completion callback enables login and register only when the device
 * has internet and the license is Valid or Valid_NearingExpiry. Offline mode is enabled in either
 * outcome. Choosing offline sets the global offline flag that the menu controller reads when
 * redirecting back navigation, clears the current patient and moves to the main menu, while
 * clicking login clears that flag.
 */
using UnityEngine;
using UnityEngine.UI;
using Control;
using Main;

public class StartingMenuUIManager : MonoBehaviour
{
    [Header("UI References")]
    [Tooltip("Button for logging in.")]
    public Button loginButton;
    [Tooltip("Button for registering.")]
    public Button registerButton;
    [Tooltip("Button to enter offline mode. Name should be 'Offline Button'.")]
    public Button offlineModeButton;

    [Header("Optional UI Feedback")]
    [Tooltip("(Optional) Text element to show status messages.")]
    public Text statusText;

    void Start()
    {
        // The buttons stay disabled until the check reports back, so nothing can be pressed before
        // the status is known.
        SetButtonInteractable(loginButton, false);
        SetButtonInteractable(registerButton, false);
        SetButtonInteractable(offlineModeButton, false);

        if (statusText != null)
        {
            statusText.text = "Checking status...";
        }

        if (LocationPointer.licenseController != null)
        {
            LocationPointer.licenseController.StartLicenseAndVersionCheck(HandleStatusCheckComplete);
        }
        else
        {
            Debug.LogError("StartingMenuUIManager: LicenseController not found in LocationPointer! Cannot check license.");
            // Without a license controller, the check is treated as failed for both license and
            // version, which leaves only offline mode enabled.
            HandleStatusCheckComplete(DBManager.AppLicenseStatus.Error_LicenseCheckFailed, DBManager.AppVersionStatus.Error_VersionCheckFailed);
        }

        if (loginButton != null)
        {
            loginButton.onClick.AddListener(SetOnlineMode);
        }

        if (offlineModeButton != null)
        {
            // Clears listeners added from script before wiring the offline handler.
            offlineModeButton.onClick.RemoveAllListeners();
            offlineModeButton.onClick.AddListener(OnOfflineModeButtonClicked);
        }
        else
        {
            Debug.LogError("StartingMenuUIManager: 'Offline Button' not assigned in the inspector!");
        }
    }

    private void SetOnlineMode()
    {
        Main.DBManager.IsOfflineModeActive = false;
    }

    private void HandleStatusCheckComplete(DBManager.AppLicenseStatus licenseStatus, DBManager.AppVersionStatus versionStatus)
    {
        // Internet present with Valid_NearingExpiry gives true; internet present with
        // Invalid_Expired gives false, and so does no internet with Valid.
        bool canGoOnline = DBManager.HasInternetConnection &&
                           (licenseStatus == DBManager.AppLicenseStatus.Valid || licenseStatus == DBManager.AppLicenseStatus.Valid_NearingExpiry);

        if (canGoOnline)
        {
            // Device has internet AND license is good for online use
            SetButtonInteractable(loginButton, true);
            SetButtonInteractable(registerButton, true);
            SetButtonInteractable(offlineModeButton, true); // Offline button is always available
            if (statusText != null) statusText.text = "Online features available.";
        }
        else
        {
            // Force user to offline option
            SetButtonInteractable(loginButton, false);
            SetButtonInteractable(registerButton, false);
            SetButtonInteractable(offlineModeButton, true); // Offline is the main option
            if (statusText != null)
            {
                // A missing internet connection takes precedence in the message; license-specific
                // text is shown only when a connection exists.
                if (!DBManager.HasInternetConnection)
                {
                    statusText.text = "No internet. Offline mode available.";
                }
                else
                {
                    if (licenseStatus == DBManager.AppLicenseStatus.Invalid_Expired ||
                        licenseStatus == DBManager.AppLicenseStatus.Invalid_FullyExpired)
                    {
                        statusText.text = "License expired. Offline mode available.";
                    }
                    else if (licenseStatus == DBManager.AppLicenseStatus.Error_LicenseCheckFailed)
                    {
                        statusText.text = "License check failed. Offline mode available.";
                    }
                    else
                    {
                        statusText.text = "Offline mode available.";
                    }
                }
            }
            Debug.LogWarning($"Application cannot go online. Internet: {DBManager.HasInternetConnection}, License Status: {licenseStatus}. Offline mode is the primary option.");
        }
    }

    private void OnOfflineModeButtonClicked()
    {
        Debug.Log("Offline Mode button clicked by user.");
        Main.DBManager.IsOfflineModeActive = true; // Set global offline mode
        // Clears the current patient before entering the main menu in offline mode.
        LocationPointer.currentPatient.ClearPatient();

        if (LocationPointer.menuController != null)
        {
            LocationPointer.menuController.ButtonNextMenu(MenusList.Main);
        }
        else
        {
            Debug.LogError("MenuController not found in LocationPointer!");
        }
    }

    private void SetButtonInteractable(Button button, bool interactable)
    {
        if (button != null)
        {
            button.interactable = interactable;
        }
    }

    public void RecheckStatus()
    {
        Debug.Log("StartingMenuUIManager: Rechecking status...");
        // Runs the full start sequence again: the buttons are disabled, the status text is reset,
        // a new check is started and the button listeners are wired again.
        Start();
    }
}
