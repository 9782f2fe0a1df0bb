using System;
using System.Collections.Generic;
using System.Reflection;
using Control;
using Control.Games;
using Control.Positioning;
using Games;
using Main;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandIn;
using WebApi;
using Xunit;
using Object = UnityEngine.Object;
using static Tests.Support.MenuFixture;

namespace Tests.Support
{
    /// <summary>
    /// Base of the game (and assessment) tests: the program as it runs a game online. The web API
    /// replacement seeded with a clinician and a patient, the host's boot and MainMenu scenes, the
    /// licence check answered, then what a login and a patient selection leave (DBManager's
    /// clinician and institution, CurrentPatient) and a vertical unimanual device for the right
    /// arm. Device frames are the test's: Hand, Turn and Squeeze set what MatlabCommunication would
    /// store. Games start as GameSettingsPicker starts them and end on the overlay's timer.
    /// </summary>
    public abstract class PlayTest : HostTest
    {
        public const int PatientId = 1;
        public const int ClinicianId = 1;

        protected PlayTest()
        {
            WebApiFixture.Seed(new StoreData
            {
                Clinicians = { new ClinicianRow { Id = ClinicianId, Username = "mnovak", Password = "Secret123", Name = "Maja", Surname = "Novak", Title = "Dr.", InstitutionId = 1 } },
                Patients = { new PatientRow { Id = PatientId, InstitutionId = 1, Name = "Ana", Surname = "Kranjc", DateOfBirth = "1985-03-07", Gender = "Female", Height = "168", Injury = "Other", Arm = "Right" } }
            });
            // The test gives the device frames' values, so the device link is taken out before it opens
            // its UDP port: a device on the loopback port (another run's) would overwrite them.
            Object.DestroyImmediate(Boot().GetComponent<MatlabCommunication>());
            RunUntil(() => Menus != null && LocationPointer.handMovementScript != null, "the MainMenu scene");
            // The MAC of a device frame lets the licence check ask; the replacement refuses every device.
            LocationPointer.dataFromMatlab.macAddress = 0x00A1B2C3D4E5;
            RunUntil(() => DBManager.CurrentLicenseStatus == DBManager.AppLicenseStatus.Error_DeviceNotFound, "the licence check");

            // What a valid licence, LogIn and PatientButton leave.
            DBManager.CurrentLicenseStatus = DBManager.AppLicenseStatus.Valid;
            DBManager.institutionID = InstitutionId;
            DBManager.institution = InstitutionName;
            DBManager.username = "mnovak";
            DBManager.clinicianID = ClinicianId.ToString();
            DBManager.name = "Maja";
            DBManager.surname = "Novak";
            LocationPointer.currentPatient.SelectPatient(new Patient(PatientId.ToString(), "Ana", "Kranjc", "1985-03-07", "Female", "168", "Other", "Right", ""));
            // What the device mode and arm pickers leave.
            LocationPointer.dataToMatlab.deviceMode = DeviceMode.VerticalUnimanual;
            LocationPointer.dataToMatlab.selectedArm = SelectedArm.Right;
            // The game list a single game returns to.
            AddMenu(MenusList.TherapyScenarios, null);
        }

        /// <summary>The therapy sessions the server has stored, oldest first.</summary>
        protected List<TherapySessionRow> Sessions
        {
            get
            {
                lock (Server.Store.Sync)
                {
                    return new List<TherapySessionRow>(Server.Store.Data.TherapySessions);
                }
            }
        }

        /// <summary>
        /// Runs frames until the condition holds; fails after the given seconds of frame time. While
        /// a request is in flight a frame takes at least 1 ms, so 300 s outlast its 12 s timeout.
        /// </summary>
        protected static void RunUntil(Func<bool> condition, string what, float seconds = 300f)
        {
            Assert.True(Engine.RunUntil(condition, seconds), "Timed out waiting for " + what);
        }

        /// <summary>Adds a screen to the MainMenu's menu mappings: one the host's scene leaves out.</summary>
        protected static void AddMenu(MenusList menu, Action<GameObject> build)
        {
            Fields.Get<List<MenuMapping>>(Menus, "menuMappings").Add(Map(menu, MenusList.Main, build));
        }

        /// <summary>
        /// Starts a single game as GameSettingsPicker.ButtonStartGame does, its scene built by
        /// buildScene, and presses the range-of-motion screen's forward button: the round runs.
        /// </summary>
        protected static T StartGame<T>(TherapyScenarios scenario, int seconds, Difficulty difficulty, int secondSetting, Action buildScene)
            where T : AbstractGameController
        {
            Scenes.Register(ScenarioInformation.GetSceneName(scenario), buildScene);
            GameElement game = new GameElement(scenario, seconds, difficulty, LocationPointer.dataToMatlab.jointOfInterest, secondSetting);
            LocationPointer.scenarioLoader.menuLoadedOnExit = MenusList.TherapyScenarios;
            LocationPointer.scenarioLoader.SetGame(game);
            T controller = LoadedGame<T>();
            StartRound(controller);
            return controller;
        }

        /// <summary>The game the loader runs, once it has set up its GameUI (in its Start or Awake).</summary>
        protected static T LoadedGame<T>() where T : AbstractGameController
        {
            RunUntil(() => LocationPointer.scenarioLoader.gameControler != null && LocationPointer.scenarioLoader.gameControler is T, "the game " + typeof(T).Name);
            return (T)LocationPointer.scenarioLoader.gameControler;
        }

        /// <summary>The range-of-motion screen's forward button, pressed: the round starts.</summary>
        protected static void StartRound(AbstractGameController game)
        {
            Fields.Get<Button>(game.GetComponentInChildren<GameUI>().romSetter, "_forwardButton").onClick.Invoke();
            Engine.Step();
        }

        /// <summary>
        /// Runs frames until the overlay's timer has ended the round, EndScenario has saved the
        /// session and the game's scene is unloaded; returns the session the server stored.
        /// </summary>
        protected TherapySessionRow EndRound()
        {
            AbstractGameController game = LocationPointer.scenarioLoader.gameControler;
            int saved = Sessions.Count;
            RunUntil(() => Sessions.Count > saved && game == null, "the end of the round and its saved session", game.setTime + 300f);
            return Sessions[saved];
        }

        /// <summary>
        /// The game controller as its scene holds it, with the GameUI prefab and an audio listener;
        /// call inside a scene builder.
        /// </summary>
        protected static T GameController<T>(string name) where T : AbstractGameController
        {
            GameObject go = new GameObject(name);
            T game = go.AddComponent<T>();
            Fields.Set(game, "_gameUIPrefab", GameUIPrefab());
            Fields.Set(game, "_audioListener", go.AddComponent<AudioListener>());
            return game;
        }

        /// <summary>
        /// The in-game UI prefab: the overlay (time, score, pause and end windows) and the
        /// range-of-motion screen with its two setters and two buttons.
        /// </summary>
        private static GameObject GameUIPrefab()
        {
            return Engine.Prefab("GameUI", ui =>
            {
                GameUI gameUI = ui.AddComponent<GameUI>();
                GameObject overlay = Child(ui, "Overlay");
                GameObject end = Hidden(overlay, "End Window");
                gameUI.gameOverlay = Wire(overlay.AddComponent<GameOverlay>(),
                    "_timeTMP", Ui<TextMeshProUGUI>(overlay, "Time"), "_scoreTMP", Ui<TextMeshProUGUI>(overlay, "Score"),
                    "_pauseScreenBlocker", Hidden(overlay, "Pause Window"), "_gameOverScreenBlocker", end,
                    "_endWindowTimeTMP", Ui<TextMeshProUGUI>(end, "Time"), "_endWindowScoreTMP", Ui<TextMeshProUGUI>(end, "Score"),
                    "_endProgramButton", Ui<Button>(end, "End Program"), "_exitButtonText", Ui<TextMeshProUGUI>(end, "Exit"),
                    "exitButtonTextLocalized", Key("Game_Exit"), "continueButtonTextLocalized", Key("Game_Continue"));
                GameObject rom = Child(ui, "ROM");
                gameUI.romSetter = Wire(rom.AddComponent<RangeOfMotionSetter>(), "_positionRomSetter", Child(rom, "Position"),
                    "_rotationSetter", Child(rom, "Rotation"), "_backButton", Ui<Button>(rom, "Back"), "_forwardButton", Ui<Button>(rom, "Forward"));
            });
        }

        /// <summary>
        /// Device frames with the hand at (x, y) of the set range of motion, -1..1 each way: what
        /// HandMovementScript's normalized and filtered position read next frame (vertical modes
        /// move the hand in x and y, pad modes in x and z).
        /// </summary>
        protected static void Hand(float x, float y)
        {
            HandMovementScript hand = LocationPointer.handMovementScript;
            float range = hand.maxPositionDistance;
            bool pad = hand.deviceModeValue is DeviceMode.PadBimanual or DeviceMode.PadUnimanual;
            LocationPointer.dataFromMatlab.handPosition = Menus.ROM2DOffset + (pad ? new Vector3(x * range, 0f, y * range) : new Vector3(x * range, y * range, 0f));
        }

        /// <summary>
        /// Device frames with the hand where a cursor that moves gain world units per unit of hand
        /// position is on the point (x and y); runs the frames and checks the cursor is there.
        /// </summary>
        protected static void CursorTo(Component cursor, Vector3 point, float gain, int frames = 2, float within = 0.001f)
        {
            Hand(point.x / gain, point.y / gain);
            Engine.Step(frames);
            Assert.Equal(point.x, cursor.transform.position.x, within);
            Assert.Equal(point.y, cursor.transform.position.y, within);
        }

        /// <summary>
        /// Device frames with the hand turned about the device's z axis, the vertical modes'
        /// rotation: normalizedRotation reads -degrees / 45 with the default half angle.
        /// </summary>
        protected static void Turn(float degrees)
        {
            LocationPointer.dataFromMatlab.handRotation = Quaternion.Euler(0f, 0f, degrees);
        }

        /// <summary>Device frames with the grip squeezed past the force threshold (isForcePressed), or let go.</summary>
        protected static void Squeeze(bool pressed = true)
        {
            float threshold = LocationPointer.handMovementScript.forceTreshold;
            LocationPointer.dataFromMatlab.localForce = pressed ? new Vector3(0f, -threshold - 1f, 0f) : Vector3.zero;
        }

        /// <summary>
        /// Delivers a physics message (OnTriggerEnter2D, OnCollisionExit2D...) as the engine does
        /// on contact: the stand-in leaves contacts to tests.
        /// </summary>
        protected static void Send(Component receiver, string message, params object[] arguments)
        {
            receiver.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(receiver, arguments);
        }

        /// <summary>The game mixer group a scene's audio sources are routed to.</summary>
        protected static AudioMixerGroup MixerGroup() => Media.MixerGroup(Media.Mixer("MainMixer"), "Game");

        /// <summary>A silent clip of that length (some games wait out a clip's length).</summary>
        protected static AudioClip Clip(string name, float seconds = 0.1f) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

        /// <summary>Plain sprites for a scene's sprite arrays.</summary>
        protected static Sprite[] Sprites(int count)
        {
            Sprite[] sprites = new Sprite[count];
            for (int i = 0; i < count; i++)
            {
                sprites[i] = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
            }
            return sprites;
        }
    }
}
