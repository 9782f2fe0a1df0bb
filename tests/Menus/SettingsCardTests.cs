/*
 * Opens the settings card on Main in offline mode. A licence expiry is set, and the language
 * tables are copied into a temporary folder along with a second language. The test checks the
 * expiry text, the volume slider and the language dropdown, plus what they write to the mixer,
 * PlayerPrefs and the localization settings. A reopened card must show the chosen values.
 */
using System;
using System.IO;
using System.Linq;
using Control;
using Main;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Tests.Menus
{
    /// <summary>The settings card, opened from Main in offline mode.</summary>
    public class SettingsCardTests : WebTest
    {
        /// <summary>
        /// The folder is created when the test instance is constructed and is removed recursively
        /// in Dispose, after base.Dispose.
        /// </summary>
        private readonly string tables = Directory.CreateTempSubdirectory("rehab-tests-locales").FullName;

        public override void Dispose()
        {
            base.Dispose();
            Directory.Delete(tables, true);
        }

        /// <summary>Presses Settings on Main and returns the card once it has started.</summary>
        private GameObject OpenCard()
        {
            SettingsButton button = App.Screen<PatientInformation>().GetComponentInChildren<SettingsButton>();
            // The button is pressed only after it becomes interactable.
            MenuFixture.RunUntil(() => button.GetComponent<Button>().interactable, "the settings button");
            button.OpenSettingsCard();
            Engine.Step();
            // The last SoundController is taken, so the newly opened card is returned even when an
            // earlier card is still among the children.
            return App.Screen<PatientInformation>().GetComponentsInChildren<SoundController>().Last().gameObject;
        }

        [Fact]
        public void VolumeLanguageAndLicenceExpiryAreSetAndShown()
        {
            // A second language, as the app ships tables for it.
            foreach (string file in Directory.GetFiles(LocalizationTables.Folder))
            {
                File.Copy(file, Path.Combine(tables, Path.GetFileName(file)));
            }
            // The German table holds a single entry, which the last localization assertion reads.
            File.WriteAllText(Path.Combine(tables, "GalterioLanguagesTable.de.json"), "{ \"Minute_String\": \"Min.\" }");
            LocalizationTables.Folder = tables;
            // What a valid licence reply gives the licence controller.
            LicenseController license = null;
            Engine.Build(() => license = new GameObject("LicenseController").AddComponent<LicenseController>());
            license.expirationDate = new DateTime(2027, 3, 31);
            DBManager.IsOfflineModeActive = true;
            App.GoTo<PatientInformation>(MenusList.Main);

            GameObject card = OpenCard();
            Slider volume = card.GetComponentInChildren<Slider>();
            TMP_Dropdown language = card.GetComponentInChildren<TMP_Dropdown>();
            // The expiry is shown as day, month and year separated by dots.
            Assert.Equal("31.03.2027", card.GetComponentsInChildren<TextMeshProUGUI>().Single(t => t.name == "Expiry").text);
            Assert.Equal(1f, volume.value);
            Assert.Equal(new[] { "German (de)", "English (en)" }, language.options.Select(o => o.text));
            // German is listed first, so English, the current locale, is at index 1.
            Assert.Equal(1, language.value);

            volume.value = 0.1f;
            Assert.True(App.Mixer.GetFloat("MasterVolume", out float decibels));
            // A slider value of 0.1 sets the mixer's MasterVolume to −20 dB and stores 0.1 under
            // SoundLevel.
            Assert.Equal(-20f, decibels, 3);
            Assert.Equal(0.1f, PlayerPrefs.GetFloat("SoundLevel"));

            language.value = 0;
            // Setting the value alone does not switch the locale here. ChangeLocale is called, and
            // one frame runs before the checks.
            card.GetComponent<LanguageSelector>().ChangeLocale();
            Engine.Step();
            Assert.Equal("de", LocalizationSettings.SelectedLocale.Identifier.Code);
            Assert.Equal("de", PlayerPrefs.GetString("SelectedLocale"));
            Assert.Equal("Min.", LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Minute_String"));

            // The next card shows what was chosen.
            GameObject again = OpenCard();
            Assert.NotSame(card, again);
            // The reopened card is a new object, yet it shows the stored volume and language.
            Assert.Equal((0.1f, 0), (again.GetComponentInChildren<Slider>().value, again.GetComponentInChildren<TMP_Dropdown>().value));
            Assert.Empty(Logs.Errors);
        }
    }
}
