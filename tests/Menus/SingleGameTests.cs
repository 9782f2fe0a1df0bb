/*
 * Drives the single-game menu end to end against seeded web data. The device mode and joint
 * pickers narrow which game tiles can be pressed, and the choice survives leaving and reopening
 * the screen. The Memory tile then opens settings prefilled from the newest matching session, and
 * the game is started from there. Each screen change is followed by an engine step or a wait,
 * because the menu code reacts on later frames. Device settings are read from the shared
 * LocationPointer.dataToMatlab object rather than from the screen.
 */
using System.Linq;
using Control;
using Games;
using Main;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using WebApi;
using Xunit;

namespace Tests.Menus
{
    /// <summary>A single game: mode pickers, the game list, the settings with the last session's values, start.</summary>
    public class SingleGameTests : WebTest
    {
        /// <summary>
        /// Builds a Memory session row for patient 1 on the left arm. Time played equals the set
        /// time and the theme goes in the second setting, so one row gives the settings screen its
        /// duration, difficulty and theme.
        /// </summary>
        private static TherapySessionRow Memory(string date, DeviceMode mode, int difficulty, int seconds, int theme) => new TherapySessionRow
        {
            PatientId = 1, ScenarioId = (int)TherapyScenarios.Memory, DateTime = date, DeviceMode = (int)mode, Arm = (int)SelectedArm.Left,
            Difficulty = difficulty, SetTime = seconds, TimePlayed = seconds, SecondSetting = theme
        };

        private TherapyScenariosList List => App.Screen<TherapyScenariosList>();

        /// <summary>Opens a mode popup with its button's handler and presses the picker for the value.</summary>
        private void Pick<T>(System.Action open, System.Func<T, bool> which) where T : Component
        {
            open();
            Engine.Step();
            // Single fails the test when no picker, or more than one, matches the value. Only one
            // of the two casts below is non-null, so the same helper serves both picker types.
            T picker = List.GetComponentsInChildren<T>().Single(which);
            (picker as GalterioModePicker)?.ButtonAction();
            (picker as JointModePicker)?.ButtonAction();
            Engine.Step();
        }

        /// <summary>
        /// Names of the tiles whose Button is interactable, in the list's order; tiles disabled for
        /// the current mode drop out.
        /// </summary>
        private string[] Enabled() => List.GetComponentsInChildren<TherapyScenarioButton>().Where(b => b.GetComponent<Button>().interactable)
            .Select(b => Text(b, "nameText")).ToArray();

        [Fact]
        public void PickedModesFilterTheListAndTheGameStartsWithTheLastSessionsSettings()
        {
            WebApiFixture.Seed(new StoreData
            {
                Patients = { new PatientRow { Id = 1, InstitutionId = 1, Name = "Ana", Surname = "Novak", DateOfBirth = "1985-03-07", Arm = "Left" } },
                TherapySessions =
                {
                    Memory("2025-01-10 09:00:00", DeviceMode.VerticalUnimanual, 0, 300, 2),
                    Memory("2025-02-10 09:00:00", DeviceMode.VerticalUnimanual, 2, 600, 4),
                    Memory("2025-03-10 09:00:00", DeviceMode.PadBimanual, 1, 120, 7)
                }
            });
            LocationPointer.currentPatient.SelectPatient(new Patient("1", "Ana", "Novak", "1985-03-07", "Female", "168", "Other", "Left", ""));
            // The arm the initialization chose.
            LocationPointer.dataToMatlab.selectedArm = SelectedArm.Left;
            ScenarioLoader loader = App.AddScenarioLoader();
            // An empty scene builder is enough for the Memory scene to count as loaded once the
            // game starts.
            Scenes.Register(SceneNames.Memory, () => { });
            App.GoTo<TherapyScenariosList>(MenusList.TherapyScenarios);
            BMButtonController modes = List.GetComponentInChildren<BMButtonController>();
            // Held as a reference to the shared device settings, so later asserts see every change
            // the pickers make.
            DataToMatlab device = LocationPointer.dataToMatlab;

            // Read before any pick, so later checks can confirm that leaving joint mode re-enables
            // exactly this set of 23 tiles.
            string[] names = List.GetComponentsInChildren<TherapyScenarioButton>().Select(b => Text(b, "nameText")).ToArray();
            Assert.Equal(23, names.Length);
            Assert.Equal(names.OrderBy(n => n, System.StringComparer.OrdinalIgnoreCase), names);
            Assert.Equal(names, Enabled());
            Assert.Equal((DeviceMode.PadBimanual, JointType.ElbowFlexionExtension), (device.deviceMode, device.jointOfInterest));

            Pick<GalterioModePicker>(modes.ShowChangeGalterioMode, p => p.mode == DeviceMode.JointMode);
            Pick<JointModePicker>(modes.ShowChangeJointMode, p => p.mode == JointType.WristUlnarRadialDeviation);
            Assert.Equal((DeviceMode.JointMode, JointType.WristUlnarRadialDeviation), (device.deviceMode, device.jointOfInterest));
            // Only eight games stay pressable in joint mode, and the joint popup has closed after
            // the pick.
            Assert.Equal(new[] { "Algebra", "Block Breaker", "Falling Blocks", "Fog", "Germ Buster", "Racer", "Simon Says", "Tic Toc" }, Enabled());
            Assert.Equal("Wrist Ulnar/Radial Deviation", modes.GetComponentsInChildren<TextMeshProUGUI>().Last().text);
            Assert.Null(List.GetComponentInChildren<JointModePicker>());

            // Out to the main menu and in again: the screen opens in the mode and joint picked.
            App.GoTo<Transform>(MenusList.Main);
            modes = App.GoTo<TherapyScenariosList>(MenusList.TherapyScenarios).GetComponentInChildren<BMButtonController>();
            // The menu keeps the last mode and joint, and the reopened mode button shows the
            // joint's label again.
            Assert.Equal((DeviceMode.JointMode, JointType.WristUlnarRadialDeviation), (App.Menu.previousSelectedDeviceMode, App.Menu.previousSelectedJointType));
            Assert.Equal("Wrist Ulnar/Radial Deviation", modes.GetComponentsInChildren<TextMeshProUGUI>().Last().text);
            // The list's own start sends elbow flexion/extension; the joint is picked again.
            Pick<JointModePicker>(modes.ShowChangeJointMode, p => p.mode == JointType.WristUlnarRadialDeviation);

            Pick<GalterioModePicker>(modes.ShowChangeGalterioMode, p => p.mode == DeviceMode.VerticalUnimanual);
            Assert.Equal(DeviceMode.VerticalUnimanual, device.deviceMode);
            // Back in a non-joint mode every tile is pressable again, and the mode and joint are
            // also written to PlayerPrefs as enum integers.
            Assert.Equal(names, Enabled());
            Assert.Equal(((int)DeviceMode.VerticalUnimanual, (int)JointType.WristUlnarRadialDeviation),
                (PlayerPrefs.GetInt("LastUsedDeviceMode"), PlayerPrefs.GetInt("LastUsedJointType")));

            // The Memory tile: the settings open with the newest Memory session in this mode and arm.
            List.GetComponentsInChildren<TherapyScenarioButton>().Single(b => Text(b, "nameText") == "Memory").ClickButton();
            // The settings open on a later frame, so the test waits for the picker rather than
            // stepping a fixed number of times.
            MenuFixture.RunUntil(() => List.GetComponentInChildren<GameSettingsPicker>() != null, "the game settings");
            GameSettingsPicker settings = List.GetComponentInChildren<GameSettingsPicker>();
            // Of the two vertical unimanual rows the newer one wins: 600 s shows as "10",
            // difficulty 2 as "Hard" and theme 4 as "Music". The pad bimanual row is newer still
            // but is skipped because its mode differs.
            Assert.Equal(("Memory", "Unimanual Vertical", "10", "Hard", "Music"), (Text(settings, "tittleText"), Text(settings, "galterioModeText"),
                Text(settings, "timeText"), Text(settings, "difficultyText"), Text(settings, "secondText")));
            // Next difficulty wraps from Hard to Easy, and next setting moves from Music to
            // Shapes.
            settings.NextDifficulty();
            settings.NextSetting();
            // UpdateTimeText turns the slider value into the label. Value 5 shows as 2:30, the 150
            // seconds that the started game gets as its duration.
            Fields.Get<Slider>(settings, "timeSelect").value = 5;
            settings.UpdateTimeText();
            Assert.Equal(("2:30", "Easy", "Shapes"), (Text(settings, "timeText"), Text(settings, "difficultyText"), Text(settings, "secondText")));

            // Starting loads the Memory scene registered above; the loader's private _currentGame
            // is then read for the duration and joint.
            settings.ButtonStartGame();
            MenuFixture.RunUntil(() => SceneManager.GetSceneByName(SceneNames.Memory).isLoaded, "the game's scene");
            GameElement game = Fields.Get<GameElement>(loader, "_currentGame");
            // Setting 5 is the theme after 4 once NextSetting has run. The joint comes from the
            // picks, since the seeded rows set none.
            Assert.Equal((TherapyScenarios.Memory, 150, Difficulty.Easy, JointType.WristUlnarRadialDeviation, 5),
                (loader.GetCurrentGame(), game.duration, loader.GetCurrentDifficulty(), game.jointType, loader.GetCurrentSetting2()));
            // On exit the loader returns to the scenario list, and the game counts as a single
            // game rather than part of a program.
            Assert.Equal((MenusList.TherapyScenarios, false), (loader.menuLoadedOnExit, loader.isInTherapyProgram));
            Assert.Equal((DeviceMode.VerticalUnimanual, SelectedArm.Left), (device.deviceMode, device.selectedArm));
            Assert.Null(List.GetComponentInChildren<GameSettingsPicker>());
            // The menu root is hidden while the game runs, and no error was logged along the way.
            Assert.False(App.Menu.gameObject.activeSelf);
            Assert.Empty(Logs.Errors);
        }
    }
}
