// The start's part of the engine: the objects of the "MainMenu" scene (managers, menu canvas, device
// status, menu camera) and the menu prefabs, with the serialized fields the start, the device link and the games read.
using System.Collections.Generic;
using Control;
using Main;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityStandIn;

namespace Host
{
    public static class MainMenuScene
    {
        /// <summary>Registers the builder that SceneManager runs at each load of "MainMenu".</summary>
        public static void Register()
        {
            // Only the Build delegate is stored here. Build runs at each load of the scene, and
            // every call makes new objects, so nothing built by an earlier load is reused.
            Scenes.Register(SceneNames.MainMenu, Build);
        }

        /// <summary>
        /// Build makes the managers object, the menu canvas with its MenuController, the menu
        /// camera and the status card in the loaded scene. The prefabs are built during the same
        /// call and handed to the fields that take them, so every one of them exists once Build
        /// returns.
        /// </summary>
        private static void Build()
        {
            GameObject managers = new GameObject("Managers");
            managers.AddComponent<LicenseController>();
            managers.AddComponent<DatabaseConnection>();
            // Fields.Set finds the field by its name string. Each string must therefore match the
            // component's field name exactly, whether the field is private or serialized.
            Fields.Set(managers.AddComponent<ConnectionTimeoutHandler>(), "loadingPopupPrefab", LoadingPopup());
            managers.AddComponent<CurrentPatient>();
            // The game and assessment icons: blank placeholders for the art.
            Fields.Set(managers.AddComponent<ScenarioInformation>(), "_scenarioIcons", BlankIcons(23));
            // Each BlankIcons call builds its own array of new 1x1 textures, so
            // ScenarioInformation and AssessmentInformation share no texture object.
            Fields.Set(managers.AddComponent<AssessmentInformation>(), "_assessmentIcons", BlankIcons(10));
            managers.AddComponent<ResourceLoader>();
            // The movement prefab gets a HandMovementScript and is passed to ScenarioLoader. It is
            // not placed in the scene here.
            GameObject movement = Engine.Prefab("Movement Object", go => go.AddComponent<HandMovementScript>());
            Fields.Set(managers.AddComponent<ScenarioLoader>(), "_movementObjectPrefab", movement);

            GameObject canvas = new GameObject("Menu Canvas");
            MenuController menus = canvas.AddComponent<MenuController>();
            // Each mapping pairs a menu with its prefab and a customBackTarget. Main goes back to
            // Patients, not Starting, and all three initialization screens go back to Main rather
            // than to the screen before them. Starting has None.
            Fields.Set(menus, "menuMappings", new List<MenuMapping>
            {
                Mapping(MenusList.Starting, StartingMenu(), MenusList.None),
                Mapping(MenusList.Main, MainMenu(), MenusList.Patients),
                Mapping(MenusList.InitializationHandPicker, HandPicker(), MenusList.Main),
                Mapping(MenusList.InitializationHand, HandMenu(), MenusList.Main),
                Mapping(MenusList.InitializationMaster, MasterMenu(), MenusList.Main)
            });
            // The logo and the back button are direct children of the canvas. backButton takes the
            // button's GameObject, not the Button component.
            Fields.Set(menus, "logoImage", Child(canvas, "Logo"));
            Fields.Set(menus, "backButton", ButtonChild(canvas, "Back Button").gameObject);
            // The licence popup is a prefab, not a child of the canvas, unlike the logo and the
            // back button.
            Fields.Set(menus, "licensePopUp", LicensePopUp());
            // The menu's camera, listener and mixer: a game turns them off while it plays.
            GameObject camera = new GameObject("Menu Camera");
            camera.AddComponent<Camera>();
            Fields.Set(menus, "menuCamera", camera);
            Fields.Set(menus, "mainMenuAudioListener", camera.AddComponent<AudioListener>());
            // The mixer comes from Media by the name "Master". It is set after the camera and
            // listener, and no other shown field depends on it.
            Fields.Set(menus, "_audioMixer", Media.Mixer("Master"));
            // The status card is added as one more child of the same canvas, after every
            // MenuController field has been set.
            DeviceStatusCard(canvas);
        }

        private static MenuMapping Mapping(MenusList type, GameObject prefab, MenusList back)
        {
            // The prefab passed in is already built when the list is created, so the five menu
            // prefabs are all made in the order they appear in the list.
            return new MenuMapping { menuType = type, menuPrefab = prefab, customBackTarget = back };
        }

        private static GameObject StartingMenu()
        {
            // The three buttons and the status text are public fields, so they are assigned
            // directly rather than through Fields.Set. statusText gets a legacy UI Text, not
            // TextMeshPro.
            return Engine.Prefab("Starting Menu", go =>
            {
                StartingMenuUIManager starting = go.AddComponent<StartingMenuUIManager>();
                starting.loginButton = ButtonChild(go, "Login Button");
                starting.registerButton = ButtonChild(go, "Register Button");
                starting.offlineModeButton = ButtonChild(go, "Offline Button");
                starting.statusText = Child(go, "Status Text").AddComponent<Text>();
            });
        }

        private static GameObject MainMenu()
        {
            // Assessments, Therapy and Reports are MenuButtons that each carry a ButtonController
            // with its next menu. Patient Info is a plain button with no ButtonController. The
            // initialization button leads straight to InitializationHand and also carries an
            // InitializationButton.
            return Engine.Prefab("Main Menu", go =>
            {
                MainCards cards = go.AddComponent<MainCards>();
                Fields.Set(cards, "_assessmentTriggerButton", MenuButton(go, "Assessments Card", MenusList.Assessments));
                Fields.Set(cards, "_therapyButton", MenuButton(go, "Therapy Card", MenusList.TherapyPrograms));
                Fields.Set(cards, "_patientInfoTriggerButton", ButtonChild(go, "Patient Info Card"));
                Fields.Set(cards, "_reportsTriggerButton", MenuButton(go, "Reports Card", MenusList.Report));
                MenuButton(go, "Initialization Button", MenusList.InitializationHand).gameObject.AddComponent<InitializationButton>();
            });
        }

        private static GameObject HandPicker()
        {
            return Engine.Prefab("Initialization Hand Picker", go =>
            {
                // Both hand buttons lead to the same InitializationHand menu and carry the same
                // selector component. Here they differ only in their object names.
                MenuButton(go, "Left Hand Button", MenusList.InitializationHand).gameObject.AddComponent<InitializationButtonSelector>();
                MenuButton(go, "Right Hand Button", MenusList.InitializationHand).gameObject.AddComponent<InitializationButtonSelector>();
            });
        }

        private static GameObject HandMenu()
        {
            return Engine.Prefab("Initialization Hand", go =>
            {
                InitializationHand hand = go.AddComponent<InitializationHand>();
                // Both clips are fetched from Media by name. The player and the toggle are
                // components on children named Video and Don't Show Again Toggle.
                Fields.Set(hand, "leftArm", Media.VideoClip("Left Arm Initialization"));
                Fields.Set(hand, "rightArm", Media.VideoClip("Right Arm Initialization"));
                Fields.Set(hand, "videoPlayer", Child(go, "Video").AddComponent<VideoPlayer>());
                Fields.Set(hand, "dontShowToggle", Child(go, "Don't Show Again Toggle").AddComponent<Toggle>());
                // Next is the only way forward from this screen, and it leads to
                // InitializationMaster.
                MenuButton(go, "Next Button", MenusList.InitializationMaster);
            });
        }

        private static GameObject MasterMenu()
        {
            return Engine.Prefab("Initialization Master", go =>
            {
                InitializationMaster master = go.AddComponent<InitializationMaster>();
                Fields.Set(master, "initializationButton", ButtonChild(go, "Initialize Button"));
            });
        }

        private static GameObject LicensePopUp()
        {
            return Engine.Prefab("License PopUp", go =>
            {
                LicensePopUp popup = go.AddComponent<LicensePopUp>();
                // The licence text uses TextMeshPro, and Close and Download are plain buttons
                // without a ButtonController.
                Fields.Set(popup, "licenseText", Child(go, "License Text").AddComponent<TextMeshProUGUI>());
                Fields.Set(popup, "closeButton", ButtonChild(go, "Close Button"));
                Fields.Set(popup, "downloadButton", ButtonChild(go, "Download Button"));
            });
        }

        /// <summary>The popup ConnectionTimeoutHandler shows while a request loads or saves.</summary>
        private static GameObject LoadingPopup()
        {
            return Engine.Prefab("Loading Popup", go =>
            {
                LoadingTextController loading = go.AddComponent<LoadingTextController>();
                Fields.Set(loading, "visibleContentParent", Child(go, "Content"));
                Fields.Set(loading, "overlayText", Child(go, "Text").AddComponent<TextMeshProUGUI>());
                // Field and entry names are built from the phase number. Phase 2, for example,
                // sets "loadPhase2Key" to the entry "Loading_Phase_2" and "savePhase2Key" to
                // "Saving_Phase_2". All six fields must exist under these exact names.
                for (int phase = 1; phase <= 3; phase++)
                {
                    Fields.Set(loading, "loadPhase" + phase + "Key", new LocalizedString("GalterioLanguagesTable", "Loading_Phase_" + phase));
                    Fields.Set(loading, "savePhase" + phase + "Key", new LocalizedString("GalterioLanguagesTable", "Saving_Phase_" + phase));
                }
            });
        }

        /// <summary>The status card: battery and signal icons for master, upper arm, forearm and pad.</summary>
        private static void DeviceStatusCard(GameObject canvas)
        {
            GameObject card = Child(canvas, "Device Status");
            var batteryIcons = new List<Image>();
            var signalIcons = new List<Image>();
            // The sensors are added in a fixed order, so index 0 of both icon lists is Master and
            // index 3 is Pad. The battery and signal lists stay parallel.
            foreach (string sensor in new[] { "Master", "Upper Arm", "Forearm", "Pad" })
            {
                batteryIcons.Add(Child(card, sensor + " Battery").AddComponent<Image>());
                signalIcons.Add(Child(card, sensor + " Signal").AddComponent<Image>());
            }
            var batterySprites = new List<Sprite>();
            // The sprite at index i is named "Battery i", giving Battery 0 to Battery 7 for the
            // eight entries. The signal list below holds Signal 0 to Signal 3.
            for (int i = 0; i < 8; i++)
            {
                batterySprites.Add(Icon("Battery " + i));
            }
            var signalSprites = new List<Sprite>();
            for (int i = 0; i < 4; i++)
            {
                signalSprites.Add(Icon("Signal " + i));
            }
            DeviceStatus status = card.AddComponent<DeviceStatus>();
            Fields.Set(status, "BatteryIcons", batteryIcons);
            Fields.Set(status, "SignalIcons", signalIcons);
            Fields.Set(status, "battery", batterySprites);
            Fields.Set(status, "signal", signalSprites);
            Fields.Set(status, "noSignal", Icon("No Signal"));
            Fields.Set(status, "loadingSignal", Icon("Loading Signal"));
            Fields.Set(status, "emptyBattery", Icon("Empty Battery"));
        }

        private static Sprite Icon(string name)
        {
            // Every call makes a new 1x1 texture and a sprite pivoted at its bottom-left corner.
            // The name is the only thing that tells two icons apart.
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        private static Texture[] BlankIcons(int count)
        {
            // A count of zero gives an empty array. A negative count makes the array creation
            // throw an OverflowException before the loop runs.
            Texture[] icons = new Texture[count];
            for (int i = 0; i < count; i++)
            {
                icons[i] = new Texture2D(1, 1);
            }
            return icons;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            // With worldPositionStays false, the child keeps its default local transform and so
            // starts at its parent's origin.
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        private static Button ButtonChild(GameObject parent, string name)
        {
            // Callers that need the object rather than the Button go through .gameObject.
            return Child(parent, name).AddComponent<Button>();
        }

        /// <summary>A button whose ButtonController goes to the given menu.</summary>
        private static Button MenuButton(GameObject parent, string name, MenusList next)
        {
            Button button = ButtonChild(parent, name);
            // nextMenu is set right after AddComponent, so the controller already has its target
            // when the prefab is finished.
            button.gameObject.AddComponent<ButtonController>().nextMenu = next;
            return button;
        }
    }
}
