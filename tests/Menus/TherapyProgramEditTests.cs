/*
 * Builds a therapy program in the editor, saves it to the seeded web store, then reopens it,
 * changes it and saves again, checking both the screen and the stored row at each stage. The
 * helpers press buttons and read private fields directly. Every action is followed by an engine
 * step or a wait for the loading popup, since menus and server calls finish on later frames. The
 * stored program keeps each per-game setting as a comma-separated list with one entry per card, so
 * removing a card shortens every list. Mode and joint popups are searched under App.Menu, not
 * under the editor.
 */
using System.Linq;
using Control;
using Lean.Gui;
using Main;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using WebApi;
using Xunit;

namespace Tests.Menus
{
    /// <summary>A new therapy program built on the editor and saved, then opened again, changed and saved.</summary>
    public class TherapyProgramEditTests : WebTest
    {
        private EditTherapyProgram Editor => App.Screen<EditTherapyProgram>();

        private TPScenario[] Cards() => Editor.GetComponentsInChildren<TPScenario>();

        /// <summary>
        /// Single fails when the editor holds no card, or two, for the scenario, so each game is
        /// added only once in this test.
        /// </summary>
        private TPScenario Card(TherapyScenarios scenario) => Cards().Single(c => c.currentScenario.scenario == scenario);

        /// <summary>
        /// Reads the text of the first TMP_Text under the card's first T, which is that pill's
        /// label.
        /// </summary>
        private static string Pill<T>(TPScenario card) where T : Component => card.GetComponentInChildren<T>().GetComponentInChildren<TMP_Text>().text;

        /// <summary>
        /// Invokes the Button's listeners directly, without pointer events.
        /// </summary>
        private static void Press(Component button) => button.GetComponent<Button>().onClick.Invoke();

        /// <summary>Opens the editor's device mode popup and presses the mode's button.</summary>
        private void PickMode(DeviceMode mode)
        {
            Editor.DeviceModeButton();
            // The popup's pickers keep their mode in a private field named mode, which is read
            // here to find the right button.
            Press(App.Menu.GetComponentsInChildren<TPGalterioModePicker>().Single(p => Fields.Get<DeviceMode>(p, "mode") == mode));
            Engine.Step();
        }

        /// <summary>Opens the game list and presses the game's tile; returns the names of the tiles that could be pressed.</summary>
        private string[] AddGame(TherapyScenarios scenario)
        {
            Editor.ButtonAddScenario();
            Engine.Step();
            TEScenarioButton[] tiles = Editor.GetComponentsInChildren<TEScenarioButton>();
            // Captured before the click, since the click closes the game list.
            string[] enabled = tiles.Where(t => t.GetComponent<Button>().interactable).Select(t => Fields.Get<TextMeshProUGUI>(t, "nameText").text).ToArray();
            tiles.Single(t => Fields.Get<TherapyScenarios>(t, "scenario") == scenario).ClickButton();
            Engine.Step();
            return enabled;
        }

        /// <summary>
        /// The loading popup marks a server call still in flight; the wait ends once it is gone.
        /// </summary>
        private void WaitForServer() => MenuFixture.RunUntil(() => App.Popup<LoadingTextController>() == null, "the server");

        [Fact]
        public void NewProgramIsBuiltSavedAndThenEdited()
        {
            // The seeded program gives the list an existing entry, so the new one lands after it
            // and an edit can be told from an insert by the row count.
            WebApiFixture.Seed(new StoreData
            {
                Patients = { new PatientRow { Id = 1, InstitutionId = 1, Name = "Ana", Surname = "Novak", DateOfBirth = "1985-03-07", Arm = "Left" } },
                TherapyPrograms = { new ProgramRow { PatientId = 1, Name = "Morning set", Scenarios = "4", Difficulties = "1", Times = "5",
                    SecondSettings = "-1", Joints = "8", GalterioMode = "2" } },
                // Fog played twice: the editor takes the newest difficulty and time for a new Fog card.
                TherapySessions =
                {
                    new TherapySessionRow { PatientId = 1, ScenarioId = (int)TherapyScenarios.Fog, DateTime = "2025-01-10 09:00:00", Difficulty = 0, SetTime = 300 },
                    new TherapySessionRow { PatientId = 1, ScenarioId = (int)TherapyScenarios.Fog, DateTime = "2025-02-10 09:00:00", Difficulty = 2, SetTime = 600 }
                }
            });
            LocationPointer.currentPatient.SelectPatient(new Patient("1", "Ana", "Novak", "1985-03-07", "Female", "168", "Other", "Left", ""));
            App.GoTo<TherapyProgramList>(MenusList.TherapyPrograms);
            WaitForServer();

            // Add: a blank program on the editor.
            App.Screen<NewTherapyPrgoram>().CallAddTp();
            // Adding first switches to the edit screen and then loads from the server, so the test
            // waits for both.
            MenuFixture.RunUntil(() => App.Active == MenusList.TherapyEdit);
            WaitForServer();
            LeanToggle pause = Fields.Get<LeanToggle>(Editor, "pause");
            Assert.Equal(("New Program", "Bimanual Pad", false), (Fields.Get<TMP_InputField>(Editor, "tittleName").text,
                Fields.Get<TextMeshProUGUI>(Editor, "tittleMode").text, pause.On));
            // Saving stays disabled while the program holds no game.
            Assert.False(Fields.Get<Button>(Editor, "SaveButton").interactable);

            // Isolated joint: pause is forced on and locked, and only joint games can be added.
            PickMode(DeviceMode.JointMode);
            // In joint mode pause is on and its button no longer takes presses.
            Assert.Equal(("Isolated Joint", true, false), (Fields.Get<TextMeshProUGUI>(Editor, "tittleMode").text, pause.On,
                pause.GetComponent<LeanButton>().interactable));
            // The names are sorted here so the check doesn't depend on the tiles' order; adding a
            // game closes the list.
            Assert.Equal(new[] { "Algebra", "Block Breaker", "Falling Blocks", "Fog", "Germ Buster", "Racer", "Simon Says", "Tic Toc" },
                AddGame(TherapyScenarios.Fog).OrderBy(n => n));
            Assert.Null(Editor.GetComponentInChildren<TEScenarioList>());
            AddGame(TherapyScenarios.TicToc);
            // One game is enough to enable saving.
            Assert.True(Fields.Get<Button>(Editor, "SaveButton").interactable);

            TPScenario fog = Card(TherapyScenarios.Fog);
            // The newest Fog session's difficulty 2 shows as Hard and its 600 seconds as 10 min.
            Assert.Equal(("10 min", "Hard", "Food"), (Pill<PillSettings>(fog), Pill<DifficultySelect>(fog), Pill<SecondSettingSelect>(fog)));
            // Time: the time pill opens the slider; 24 steps are 14 minutes; confirming brings the pills back.
            fog.GetComponentInChildren<PillSettings>().TimePillPress();
            Engine.Step();
            // While the slider is open the card shows it in place of the pills.
            Assert.Null(fog.GetComponentInChildren<DifficultySelect>());
            TimeSelect time = fog.GetComponentInChildren<TimeSelect>();
            Fields.Get<Slider>(time, "timeSlider").value = 24;
            // OnTimeChanged takes the slider value and OnTimeSelected confirms it. The step lets
            // the pills come back before the next presses.
            time.OnTimeChanged();
            time.OnTimeSelected();
            Engine.Step();
            // Difficulty wraps from Hard to Easy, and the second setting moves from Food to
            // Places.
            fog.GetComponentInChildren<DifficultySelect>().NextDifficulty();
            fog.GetComponentInChildren<SecondSettingSelect>().NextSetting();
            Assert.Equal(("14 min", "Easy", "Places"), (Pill<PillSettings>(fog), Pill<DifficultySelect>(fog), Pill<SecondSettingSelect>(fog)));
            TPScenario ticToc = Card(TherapyScenarios.TicToc);
            ticToc.GetComponentInChildren<JointSelect>().OpenJointPopup();
            // The joint popup's buttons keep their joint in a private jointType field. TicToc's
            // second setting reads Disabled.
            Press(App.Menu.GetComponentsInChildren<JointModeButton>().Single(b => Fields.Get<JointType>(b, "jointType") == JointType.ElbowFlexionExtension));
            Assert.Equal(("Elbow Flexion/Extension", "Disabled"), (Pill<JointSelect>(ticToc), Pill<SecondSettingSelect>(ticToc)));
            Fields.Get<TMP_InputField>(Editor, "tittleName").text = "Joint set";
            Fields.Get<LeanToggle>(Editor, "random").On = true;

            // ButtonTpEdit saves and returns to the program list on a later frame, hence the wait.
            Editor.ButtonTpEdit();
            MenuFixture.RunUntil(() => App.Active == MenusList.TherapyPrograms);
            ProgramRow saved = Data.TherapyPrograms.Last();
            // The saved row's id is also set as the current program.
            Assert.Equal(saved.Id.ToString(), LocationPointer.currentTherapyProgram.id);
            // Each list holds Fog's value first and TicToc's second, in the order the cards were
            // added. Fog's Easy is 0 and its 14 minutes 14; TicToc's time is 5 and its disabled
            // setting -1. Mode, random and pause are single values, with the toggles stored as 1.
            Assert.Equal(("Joint set", "9,34", "0,1", "14,5", "1,-1", "0,3", "5", "1", "1"), (saved.Name, saved.Scenarios, saved.Difficulties,
                saved.Times, saved.SecondSettings, saved.Joints, saved.GalterioMode, saved.Random, saved.Pause));

            // Edit: the saved program comes back as it was; one game goes, the mode changes, pause and random go off.
            WaitForServer();
            // Selecting the last button, the newest program, before opening the editor makes it
            // the one edited.
            App.Screen<TherapyProgramList>().GetComponentsInChildren<TherapyProgramButton>().Last().SelectTherapyProgram();
            App.GoTo<EditTherapyProgram>(MenusList.TherapyEdit);
            WaitForServer();
            // The reopened editor shows the saved values, not fresh defaults drawn from the
            // sessions.
            Assert.Equal(("14 min", "Easy", "Places"), (Pill<PillSettings>(Card(TherapyScenarios.Fog)), Pill<DifficultySelect>(Card(TherapyScenarios.Fog)),
                Pill<SecondSettingSelect>(Card(TherapyScenarios.Fog))));
            Assert.Equal("Elbow Flexion/Extension", Pill<JointSelect>(Card(TherapyScenarios.TicToc)));
            Card(TherapyScenarios.TicToc).ButtonDeleteScenario();
            // Leaving joint mode unlocks the pause toggle and removes the Fog card's joint pill.
            PickMode(DeviceMode.VerticalUnimanual);
            // The pause field is read again after the mode change rather than reused.
            pause = Fields.Get<LeanToggle>(Editor, "pause");
            Assert.True(pause.GetComponent<LeanButton>().interactable);
            pause.On = false;
            Fields.Get<LeanToggle>(Editor, "random").On = false;
            Assert.Equal(new[] { TherapyScenarios.Fog }, Cards().Select(c => c.currentScenario.scenario));
            Assert.Null(Card(TherapyScenarios.Fog).GetComponentInChildren<JointSelect>());

            Editor.ButtonTpEdit();
            MenuFixture.RunUntil(() => App.Active == MenusList.TherapyPrograms);
            // There are still two rows, with the same id: saving an opened program updates it in
            // place.
            Assert.Equal(2, Data.TherapyPrograms.Count);
            ProgramRow edited = Data.TherapyPrograms.Last();
            // With TicToc gone, every list holds only Fog's entry. Fog's joint is still stored as
            // 0 although its joint pill is gone, and both toggles are stored as 0.
            Assert.Equal((saved.Id, "Joint set", "9", "0", "14", "1", "0", "3", "0", "0"), (edited.Id, edited.Name, edited.Scenarios, edited.Difficulties,
                edited.Times, edited.SecondSettings, edited.Joints, edited.GalterioMode, edited.Random, edited.Pause));
            // No error was logged during either save.
            Assert.Empty(Logs.Errors);
        }
    }
}
