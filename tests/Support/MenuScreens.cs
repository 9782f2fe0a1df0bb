/*
 * Builds the prefabs for the Home, program editor and single-game screens, plus the optional
 * ScenarioLoader. The constructor's menu list passes MainScreen, EditTherapyProgram (with the
 * shared delete popup) and TherapyScenarios to Map, which hands them to Engine.Prefab as build
 * actions. Small helpers make the shared pieces: localized key lists, the 1 to 40 time slider,
 * one-button-per-value picker popups and game tiles. The depth and order of the Child calls
 * matter, because the screens' code finds objects by their position in the hierarchy.
 * AddScenarioLoader is separate: only tests that start games call it, after the constructor has
 * built and stepped the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Control;
using Lean.Gui;
using Main;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using UnityStandIn;

namespace Tests.Support
{
    /// <summary>
    /// The prefabs of the Main, TherapyEdit and TherapyScenarios screens: the components, pills,
    /// pickers and popups their fields point at, at the depths the code climbs to.
    /// </summary>
    public partial class MenuFixture
    {
        /// <summary>
        /// The MainMenu scene's ScenarioLoader, with the hand movement prefab it makes on Start.
        /// Only the tests that start games add it.
        /// </summary>
        public ScenarioLoader AddScenarioLoader()
        {
            // The prefab is made outside Engine.Build, as the constructor does with its popups,
            // and the loader's _movementObjectPrefab field points at it.
            GameObject hand = Engine.Prefab("HandMovement", p => p.AddComponent<HandMovementScript>());
            ScenarioLoader loader = null;
            // The lambda assigns the captured variable, which is how the loader made inside Build
            // gets back out to be returned.
            Engine.Build(() => loader = Wire(new GameObject("ScenarioLoader").AddComponent<ScenarioLoader>(), "_movementObjectPrefab", hand));
            // As after the constructor's Build, one step lets the new object's start-up run before
            // the test receives the loader.
            Engine.Step();
            return loader;
        }

        /// <summary>
        /// Each entry becomes a LocalizedString of GalterioLanguagesTable, in the given order; each
        /// call builds a new list.
        /// </summary>
        private static List<LocalizedString> Keys(params string[] entries) => entries.Select(Key).ToList();

        /// <summary>
        /// Easy, Medium, Hard, Custom in that order; DifficultySelect and GameSettingsPicker each
        /// get their own list from separate calls.
        /// </summary>
        private static List<LocalizedString> Difficulties() => Keys("Difficulty_Easy", "Difficulty_Medium", "Difficulty_Hard", "Difficulty_Custom");

        /// <summary>Joint names in JointType order (JointSelect indexes them by the enum).</summary>
        private static List<LocalizedString> Joints() => Keys("Joint_Shoulder_Flexion_Extension", "Joint_Shoulder_Abduction_Adduction",
            "Joint_Shoulder_Internal_External_Rotation", "Joint_Elbow_Flexion_Extension", "Joint_Wrist_Pronation_Supination",
            "Joint_Wrist_Ulnar_Radial_Deviation", "Joint_Wrist_Flexion_Extension");

        /// <summary>
        /// One slider per caller, ranging from 1 to 40. It backs the program card's TimeSelect and
        /// the settings popup's timeSelect field.
        /// </summary>
        private static Slider TimeSlider(GameObject parent)
        {
            Slider slider = Ui<Slider>(parent, "Time");
            slider.maxValue = 40;
            slider.minValue = 1;
            return slider;
        }

        /// <summary>One button per value of a popup, each with its picker component.</summary>
        private static GameObject PickerPopup<T>(string name, int count, Action<T, int> set) where T : Component => Engine.Prefab(name, p =>
        {
            // Index i runs from 0 to count - 1 and is passed to set, which casts it to the enum.
            // Example: count 7 with JointType gives JointPopup0 to JointPopup6, wired to JointType
            // values 0 to 6.
            for (int i = 0; i < count; i++)
            {
                GameObject button = Child(p, name + i);
                // Each value's object carries both a Button and the picker component T.
                button.AddComponent<Button>();
                set(button.AddComponent<T>(), i);
            }
        });

        /// <summary>A game tile of the two game lists (the same fields on both).</summary>
        private static GameObject GameTile<T>() where T : Component => Engine.Prefab(typeof(T).Name, p =>
        {
            // The tile root holds a Button beside the tile component; the name, category and image
            // are its children.
            p.AddComponent<Button>();
            Wire(p.AddComponent<T>(), "nameText", Ui<TextMeshProUGUI>(p, "Name"), "categoryText", Ui<TextMeshProUGUI>(p, "Category"),
                "gameImage", Ui<RawImage>(p, "Image"));
        });

        /// <summary>Home: patient information and the settings button, whose card opens above the cards' row.</summary>
        private void MainScreen(GameObject go)
        {
            // Patient information labels are direct children of the screen object.
            Wire(go.AddComponent<PatientInformation>(), "nameSurname", Ui<TextMeshProUGUI>(go, "Name"), "arm", Ui<TextMeshProUGUI>(go, "Arm"),
                "totalTime", Ui<TextMeshProUGUI>(go, "TotalTime"), "mostPlayed", Ui<TextMeshProUGUI>(go, "MostPlayed"));
            // The settings button's object is a grandchild of the screen, under Cards.
            GameObject settings = Child(Child(go, "Cards"), "Settings");
            settings.AddComponent<Button>();
            // One card object holds the sound, language and licence components. MainScreen is an
            // instance method because the volume slider's mixer is this fixture's Mixer, the same
            // instance MenuController's _audioMixer gets.
            Wire(settings.AddComponent<SettingsButton>(), "_settingsCard", Engine.Prefab("SettingsCard", card =>
            {
                Wire(card.AddComponent<SoundController>(), "mainMixer", Mixer, "soundLevelSlider", Ui<Slider>(card, "Volume"));
                Wire(card.AddComponent<LanguageSelector>(), "_dropdown", Ui<TMP_Dropdown>(card, "Language"));
                Wire(card.AddComponent<LicenseText>(), "expirationText", Ui<TextMeshProUGUI>(card, "Expiry"));
            }));
        }

        /// <summary>
        /// The program editor. The cards' layout sits five levels below the screen
        /// (TPScenario.ButtonDeleteScenario climbs to it); the mode label's object carries the name
        /// TPGalterioModePicker finds it by.
        /// </summary>
        private static void EditTherapyProgram(GameObject go, GameObject deletePopup)
        {
            // Games is four levels down (Scroll, Viewport, Content, Games). The cards made into it
            // add one more level, which gives the five levels the summary names.
            GameObject games = Child(Child(Child(Child(go, "Scroll"), "Viewport"), "Content"), "Games");
            LeanToggle pause = Ui<LeanToggle>(go, "Pause");
            // The Pause object carries both LeanToggle and LeanButton.
            pause.gameObject.AddComponent<LeanButton>();
            GameObject modePopup = Engine.Prefab("DeviceModePopup", p =>
            {
                PopUpGalterioModeScript popup = p.AddComponent<PopUpGalterioModeScript>();
                // The loop runs from 0 through DeviceMode.JointMode inclusive, making one button
                // per mode. Each button is named after its mode and points back at the popup's
                // single PopUpGalterioModeScript.
                for (int i = 0; i <= (int)DeviceMode.JointMode; i++)
                {
                    GameObject button = Child(p, ((DeviceMode)i).ToString());
                    button.AddComponent<Button>();
                    Wire(button.AddComponent<TPGalterioModePicker>(), "popUpGalterioModeScript", popup, "mode", (DeviceMode)i, "galterioModeText", ModeNames(6));
                }
            });
            // The scenario picker holds its list on a List child, with tiles made by
            // GameTile<TEScenarioButton>.
            GameObject picker = Engine.Prefab("ScenarioPicker", p =>
            {
                GameObject list = Child(p, "List");
                Wire(list.AddComponent<TEScenarioList>(), "therapyScenario", GameTile<TEScenarioButton>(), "therapyScenarioColumn", Engine.Prefab("Column", null),
                    "verticalTsLayout", Child(list, "Columns"), "searchField", Ui<TMP_InputField>(list, "Search"));
            });
            // The editor's galterioModeText gets seven mode names, including Mixed, while program
            // cards and mode pickers get only the first six.
            Wire(go.AddComponent<EditTherapyProgram>(),
                "GalterioModeImage", Ui<Image>(go, "ModeIcon"), "confirmDeleteTPPopUpPrefab", deletePopup, "popupGalterioMode", modePopup,
                "tittleName", Ui<TMP_InputField>(go, "Name"), "tittleMode", Ui<TextMeshProUGUI>(go, "Galterio Mode Name"),
                "random", Ui<LeanToggle>(go, "Random"), "pause", pause,
                "verticalTeLayout", games, "therapyScenario", Engine.Prefab("TherapyScenario", ProgramCard),
                "scrollEnding", Engine.Prefab("ScrollEnding", null), "galterioIcons", new Sprite[6], "scenarioPicker", picker,
                "StartButton", Ui<Button>(go, "Start"), "SaveButton", Ui<Button>(go, "Save"), "galterioModeText", ModeNames(7));
        }

        /// <summary>A program's game card: its pills are made in the row right under the card.</summary>
        private static void ProgramCard(GameObject card)
        {
            // The card root carries a Button beside TPScenario. Each pill type is its own prefab.
            card.AddComponent<Button>();
            Wire(card.AddComponent<TPScenario>(), "tittle", Ui<TextMeshProUGUI>(card, "Title"), "tittleIcon", Ui<RawImage>(card, "Icon"),
                "pillsLayout", Child(card, "Pills"), "deisabledText", Key("Second_Setting_Disabled"),
                "timePill", Engine.Prefab("TimePill", p => Wire(p.AddComponent<PillSettings>(), "pillText", Ui<TextMeshProUGUI>(p, "Text"))),
                "difficultyPill", Engine.Prefab("DifficultyPill", p => Wire(p.AddComponent<DifficultySelect>(),
                    "difficultyLocales", Difficulties(), "text", Ui<TextMeshProUGUI>(p, "Text"))),
                "secondSettingPill", Engine.Prefab("SecondSettingPill", p =>
                {
                    // Only the second-setting pill gets a Button. Its disabled text uses the same
                    // key as the card's deisabledText.
                    p.AddComponent<Button>();
                    Wire(p.AddComponent<SecondSettingSelect>(), "text", Ui<TextMeshProUGUI>(p, "Text"), "disabledText", Key("Second_Setting_Disabled"));
                }),
                "jointPill", Engine.Prefab("JointPill", p => Wire(p.AddComponent<JointSelect>(), "jointIcons", new List<Sprite>(new Sprite[7]),
                    "jointLocales", Joints(), "text", Ui<TextMeshProUGUI>(p, "Text"), "icon", Ui<Image>(p, "Icon"),
                    "jointSelectionPopupPrefab", PickerPopup<JointModeButton>("JointPopup", 7, (b, i) => Wire(b, "jointType", (JointType)i)))),
                "timeSelect", Engine.Prefab("TimeSelect", p => Wire(p.AddComponent<TimeSelect>(), "timeSlider", TimeSlider(p))));
        }

        /// <summary>
        /// Single games: the list, and the mode buttons three levels below the screen (their
        /// popups open on the screen). The settings popup holds its picker on its third child.
        /// </summary>
        private static void TherapyScenarios(GameObject go)
        {
            // The children are made in this order, and each new child goes last among its
            // siblings, so Settings ends up third.
            GameObject settings = Engine.Prefab("GameSettingsPopup", p =>
            {
                Child(p, "Blocker");
                Child(p, "Frame");
                GameObject panel = Child(p, "Settings");
                Wire(panel.AddComponent<GameSettingsPicker>(), "tittleText", Ui<TextMeshProUGUI>(panel, "Title"), "gameImage", Ui<RawImage>(panel, "Image"),
                    "galterioModeText", Ui<TextMeshProUGUI>(panel, "Mode"), "timeSelect", TimeSlider(panel), "timeText", Ui<TextMeshProUGUI>(panel, "TimeText"),
                    "difficultyText", Ui<TextMeshProUGUI>(panel, "Difficulty"), "_difficultyButton", Ui<Button>(panel, "DifficultyButton"),
                    "difficultyLocales", Difficulties(), "secondText", Ui<TextMeshProUGUI>(panel, "Second"),
                    "_secondSettingButton", Ui<Button>(panel, "SecondButton"), "galterioModeLocales", ModeNames(7));
            });
            // The list is kept so the mode buttons' controller can be wired to it as
            // thScenarioList.
            TherapyScenariosList list = Wire(go.AddComponent<TherapyScenariosList>(), "therapyScenario", GameTile<TherapyScenarioButton>(),
                "therapyScenarioColumn", Engine.Prefab("Column", null), "verticalTsLayout", Child(go, "Columns"),
                "settingsPickerPopUp", settings, "searchField", Ui<TMP_InputField>(go, "Search"));
            // The mode buttons' parent is three levels below the screen (Header, Modes,
            // ModeButtons).
            GameObject modes = Child(Child(Child(go, "Header"), "Modes"), "ModeButtons");
            GameObject deviceButton = Child(modes, "DeviceMode");
            GameObject deviceLabel = Child(deviceButton, "Label");
            // The device button's label has its text and icon as direct children.
            Ui<TextMeshProUGUI>(deviceLabel, "Text");
            Ui<Image>(deviceLabel, "Icon");
            GameObject jointButton = Child(modes, "JointMode");
            GameObject jointLabel = Child(jointButton, "Label");
            Ui<TextMeshProUGUI>(jointLabel, "Text");
            // On the joint button the icon's Image sits one level deeper, on an Image child under
            // Icon.
            Ui<Image>(Child(jointLabel, "Icon"), "Image");
            // The device popup has six pickers (DeviceMode 0 to 5) and the joint popup has seven
            // (JointType 0 to 6). Both icon arrays are seven long.
            Wire(modes.AddComponent<BMButtonController>(), "galterioModeButton", deviceButton, "jointModeButton", jointButton,
                "galterioModeIcons", new Sprite[7], "jointModeIcons", new Sprite[7], "thScenarioList", list,
                "galterioModePopUp", PickerPopup<GalterioModePicker>("DeviceModes", 6, (b, i) => b.mode = (DeviceMode)i),
                "jointModePopUp", PickerPopup<JointModePicker>("JointModes", 7, (b, i) => b.mode = (JointType)i),
                "galterioModeLocalizedStrings", ModeNames(6),
                // BMButtonController's own label order: wrist flexion before pronation.
                "jointModeLocalizedStrings", Keys("Joint_Shoulder_Flexion_Extension", "Joint_Shoulder_Abduction_Adduction",
                    "Joint_Shoulder_Internal_External_Rotation", "Joint_Elbow_Flexion_Extension", "Joint_Wrist_Flexion_Extension",
                    "Joint_Wrist_Ulnar_Radial_Deviation", "Joint_Wrist_Pronation_Supination"));
        }
    }
}
