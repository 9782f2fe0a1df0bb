/*
 * Fills a popup with a localized message about an available update or the license state, wires its
 * buttons, and lets the user copy the device MAC address from a clickable link in the text.
 * Initialize must run first because it loads the string table that every message lookup reads. An
 * available update takes priority, and no license message is shown in that case. A Valid license
 * status destroys the popup instead of showing anything.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using Main;
using Control;

public class LicensePopUp : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private TMP_Text licenseText;
    [SerializeField] private Button closeButton;
    [SerializeField] private Button downloadButton;

    private StringTable _stringTable;
    
    public void Initialize(DBManager.AppLicenseStatus status, DBManager.AppVersionStatus versionStatus)
    {
        // Both message builders read _stringTable, so they depend on this assignment.
        _stringTable = LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");
        
        if (versionStatus == DBManager.AppVersionStatus.UpdateAvailable)
        {
            ShowUpdatePopup();
            return;
        }
        
        ShowLicenseStatusPopup(status);
    }
    
    private void ShowUpdatePopup()
    {
        string updateMsg1 = _stringTable.GetEntry("Update_Popup_Message_1").GetLocalizedString();
        string updateMsg2 = _stringTable.GetEntry("Update_Popup_Message_2").GetLocalizedString();
        // The latest online version sits in parentheses between the two localized halves.
        string message = $"{updateMsg1} ({DBManager.LatestVersionOnline}) {updateMsg2}";
        
        licenseText.text = message;
        licenseText.richText = true;
        
        // The download button is optional in the Inspector; if it is missing, this is logged and
        // the popup still works with only the close action.
        if (downloadButton != null)
        {
            downloadButton.gameObject.SetActive(true);
            // Listeners are cleared before adding so that repeated calls do not stack duplicate
            // handlers.
            downloadButton.onClick.RemoveAllListeners();
            downloadButton.onClick.AddListener(OnDownloadClicked);
        }
        else
        {
            Debug.LogError("Download Button is not assigned in LicensePopUp Inspector!");
        }

        // Set Close Button Action
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(OnCloseClicked);
    }
    
    private void ShowLicenseStatusPopup(DBManager.AppLicenseStatus statusToDisplay)
    {
        // Ensure Download button is hidden for license messages
        if (downloadButton != null)
        {
            downloadButton.gameObject.SetActive(false);
        }
        
        // Without a license controller the date is DateTime.MinValue, which only appears in the
        // expired and nearing-expiry texts.
        DateTime expDate = Control.LocationPointer.licenseController != null ? 
            Control.LocationPointer.licenseController.expirationDate : default;
        
        string occupiedText = _stringTable.GetEntry("Licence_Popup_Status_Default").GetLocalizedString(); 
        // This rich-text fragment shows the MAC address in bold, followed by a copy icon wrapped
        // in a link with ID copy_mac, which OnPointerClick matches.
        string macAddressLink = $"<b>{DBManager.MacAddressForPopup}</b> <link=\"copy_mac\"><sprite name=\"Copy\" tint=1></link>";

        switch (statusToDisplay)
        {
            case DBManager.AppLicenseStatus.Error_DeviceNotFound:
                string error1 = _stringTable.GetEntry("Licence_Popup_Error_Device_Not_Found_1").GetLocalizedString();    
                string error2 = _stringTable.GetEntry("Licence_Popup_Error_Device_Not_Found_2").GetLocalizedString();    
                // The address is bold here but has no copy link, so clicking this message copies
                // nothing.
                occupiedText = $"{error1} <b>{DBManager.MacAddressForPopup}</b> {error2}";
                licenseText.richText = true;
                break;
            case DBManager.AppLicenseStatus.Error_NoConnection:
                occupiedText = _stringTable.GetEntry("Licence_Popup_Error_No_Connection").GetLocalizedString();
                break;
            case DBManager.AppLicenseStatus.Error_LicenseCheckFailed:
                string verifyError1 = _stringTable.GetEntry("Licence_Popup_Error_Could_Not_Verify_1").GetLocalizedString();
                string verifyError2 = _stringTable.GetEntry("Licence_Popup_Error_Could_Not_Verify_2").GetLocalizedString();
                occupiedText = $"{verifyError1} {macAddressLink} {verifyError2}";
                licenseText.richText = true;
                break;
            case DBManager.AppLicenseStatus.Invalid_Expired:
                string expiredError1 = _stringTable.GetEntry("Licence_Popup_Error_Expired_1").GetLocalizedString(); 
                string expiredError2 = _stringTable.GetEntry("Licence_Popup_Error_Expired_2").GetLocalizedString();
                // The date uses a two-digit day, the full month name and a four-digit year,
                // inserted with no added spaces, so the localized halves must carry their own
                // spacing.
                occupiedText = $"{expiredError1}{expDate.ToString("dd MMMM yyyy")}{expiredError2}";
                break;
            case DBManager.AppLicenseStatus.Valid_NearingExpiry:
                string nearingError1 = _stringTable.GetEntry("Licence_Popup_Nearing_Expiry_1").GetLocalizedString();
                string nearingError2 = _stringTable.GetEntry("Licence_Popup_Nearing_Expiry_2").GetLocalizedString();
                occupiedText = $"{nearingError1}{expDate.ToString("dd MMMM yyyy")}{nearingError2}";
                break;
            case DBManager.AppLicenseStatus.Invalid_FullyExpired:
                occupiedText = _stringTable.GetEntry("Licence_Popup_Error_Fully_Expired").GetLocalizedString();
                break;
            // Valid and any unlisted status leave the text and close button untouched and remove
            // the popup immediately.
            case DBManager.AppLicenseStatus.Valid:
            default: 
                Destroy(gameObject);
                return;
        }
        
        licenseText.text = occupiedText;
        
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(OnCloseClicked);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // This returns -1 when the click hits no link; the press camera maps the screen point for
        // camera-space canvases.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(licenseText, eventData.position, eventData.pressEventCamera);

        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = licenseText.textInfo.linkInfo[linkIndex];
            
            // Only the copy_mac link triggers an action; any other link ID is ignored.
            if (linkInfo.GetLinkID() == "copy_mac")
            {
                GUIUtility.systemCopyBuffer = DBManager.MacAddressForPopup;

                Debug.Log("MAC Address copied to clipboard: " + DBManager.MacAddressForPopup);
            }
        }
    }

    public void OnCloseClicked()
    {
        Destroy(gameObject);
    }
    
    public void OnDownloadClicked()
    {
        // An empty or missing link skips opening the URL, but the popup closes either way.
        if (!string.IsNullOrEmpty(DBManager.DownloadLink))
        {
            Application.OpenURL(DBManager.DownloadLink); 
        }

        Destroy(gameObject);
    }
}
