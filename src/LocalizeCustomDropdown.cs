/*
 * Fills a TMP_Dropdown with the localized text of a list of LocalizedString entries, and rebuilds
 * those options when the selected locale changes. ChangedLocale uses the tmpDropdown reference
 * that FillDropdown or DefaultLocaleOfSelected fetch on first use. DefaultLocaleOfSelected reads
 * the chosen entry back in English by indexing into the same list.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class LocalizeCustomDropdown : MonoBehaviour
{
    public List<LocalizedString> dropdownOptions = new List<LocalizedString>();
    private TMP_Dropdown tmpDropdown;

    private Locale currentLocale;

    public void FillList(List<LocalizedString> selectedDropdownOptions)
    {
        dropdownOptions = selectedDropdownOptions;
        FillDropdown();
    }
    private void FillDropdown()
    {
        var optionsList = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < dropdownOptions.Count; i++)
        {
            // Option i comes from entry i, which keeps the dropdown's indices aligned with
            // dropdownOptions for DefaultLocaleOfSelected.
            optionsList.Add(new TMP_Dropdown.OptionData(dropdownOptions[i].GetLocalizedString()));
        }
        if (!tmpDropdown)
        {
            tmpDropdown = GetComponent<TMP_Dropdown>();
        }
        tmpDropdown.options = optionsList;
    }


    private void ChangedLocale(Locale newLocale)
    {
        // Skips the rebuild when the same locale is reported again.
        if (currentLocale == newLocale) return;

        currentLocale = newLocale;

        var optionsList = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < dropdownOptions.Count; i++)
        {
            optionsList.Add(new TMP_Dropdown.OptionData(dropdownOptions[i].GetLocalizedString()));
        }
        tmpDropdown.options = optionsList;
    }

    private void Update()
    {
        // Removing before adding keeps at most one subscription, even though this runs every
        // frame.
        LocalizationSettings.SelectedLocaleChanged -= ChangedLocale;
        LocalizationSettings.SelectedLocaleChanged += ChangedLocale;
    }

    private void OnDestroy()
    {
        LocalizationSettings.SelectedLocaleChanged -= ChangedLocale;
    }

    //Returns selected language string in default locale(english)
    public string DefaultLocaleOfSelected()
    {
        if (!tmpDropdown)
        {
            tmpDropdown = GetComponent<TMP_Dropdown>();
        }
        // The English override is set on the selected entry only for this lookup, then the
        // previous override is put back.
        var selectedOption = dropdownOptions[tmpDropdown.value];
        var previousOverride = selectedOption.LocaleOverride;
        selectedOption.LocaleOverride = LocalizationSettings.AvailableLocales.GetLocale(SystemLanguage.English);
        var result = selectedOption.GetLocalizedString();
        selectedOption.LocaleOverride = previousOverride;
        return result;
    }

}
