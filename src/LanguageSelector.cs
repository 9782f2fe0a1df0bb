/*
 * Lists every available locale in a dropdown and, on request, makes the chosen one active and
 * stores its code in PlayerPrefs under SelectedLocale. OnEnable rebuilds the list each time the
 * object is enabled and selects the current locale's index. ChangeLocale starts a coroutine that
 * waits for localization to initialise before switching, and the _active flag drops further
 * requests while one is still running.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization;

public class LanguageSelector : MonoBehaviour
{
    [SerializeField] private TMP_Dropdown _dropdown;
    private bool _active = false;
    
    private const string SelectedLocaleKey = "SelectedLocale";
    
    private void OnEnable()
    {
        _dropdown.ClearOptions();

        List<string> options = new List<string>();
        
        int selected = 0;
        for (int i = 0; i < LocalizationSettings.AvailableLocales.Locales.Count; i++)
        {
            Locale locale = LocalizationSettings.AvailableLocales.Locales[i];
            options.Add(locale.LocaleName);
                
            if (LocalizationSettings.SelectedLocale == locale)
            {
                // This stays 0 if no locale matches the current one, so the first entry is shown.
                selected = i;
            }
        }
        
        _dropdown.AddOptions(options);
        _dropdown.value = selected;
        _dropdown.RefreshShownValue();
    }

    public void ChangeLocale()
    {
        if(_active)
            return;
        StartCoroutine(SetLocale(_dropdown.value));
    }

    private IEnumerator SetLocale(int index)
    {
        _active = true;
        
        yield return LocalizationSettings.InitializationOperation;
        
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[index];
        
        PlayerPrefs.SetString(SelectedLocaleKey, LocalizationSettings.SelectedLocale.Identifier.Code);
        PlayerPrefs.Save();
        
        _active = false;
    }
}
