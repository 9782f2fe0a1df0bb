using UnityEngine;
using TMPro;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

public class UpdateFooterText : MonoBehaviour
{
    public TextMeshProUGUI footerTextComponent;

    void Start()
    {
        // When the component is not assigned, an error is logged and no text is set.
        if (footerTextComponent != null)
        {
            UpdateText();
        }
        else
        {
            Debug.LogError("Footer TextMeshPro component not assigned to UpdateFooterText script!");
        }
    }

    void UpdateText()
    {
        string currentYear = System.DateTime.Now.Year.ToString();
        string appVersion = Application.version;
        string deviceMacAddress = !string.IsNullOrEmpty(Main.DBManager.DeviceMacAddress) ? Main.DBManager.DeviceMacAddress : "N/A";

        // Every label is read from one named string table, so each entry key used below must exist
        // in it, or GetEntry returns null and the call on it throws.
        StringTable languageTable = LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");

        footerTextComponent.text =
            $"{languageTable.GetEntry("Footer_Version").GetLocalizedString()}{appVersion}\n" +
            $"{languageTable.GetEntry("Footer_MAC_Address").GetLocalizedString()}{deviceMacAddress}\n" +
            $"{languageTable.GetEntry("Footer_Contact_Ellevik").GetLocalizedString()}\n" +
            $"© {currentYear}{languageTable.GetEntry("Footer_Ellevik_All_Rights_Reserved").GetLocalizedString()}";
    }
}
