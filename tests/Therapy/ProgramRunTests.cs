/*
 * Plays two seeded therapy programs from the program list. Each card loads its games one after
 * another, and every ended round is saved as a session row. The menu then returns with only one
 * scene loaded. The first program keeps its game order; the second is shuffled, so its sessions
 * are sorted before they are checked.
 */
using System.Linq;
using Control;
using Control.Games;
using Games;
using Games.Dots;
using Games.GermBuster;
using Main;
using Tests.Games;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Therapy
{
    /// <summary>A therapy program started from the program list runs its games and returns to the list.</summary>
    public class ProgramRunTests : PlayTest
    {
        /// <summary>Dots (Easy) then GermBuster (Hard, circle pattern), 30 s each, in the device mode with the games' joints.</summary>
        private static ProgramRow Program(string name, string random, string mode, string joints) => new ProgramRow
        {
            PatientId = PatientId, Name = name, Scenarios = "7,12", Difficulties = "0,2", Times = "0.,0.", SecondSettings = "-1,2", Joints = joints,
            GalterioMode = mode, Random = random, Pause = "0"
        };

        [Fact]
        public void ProgramRunsItsGamesInOrderSavesEachResultAndReturnsToTheList()
        {
            // Each comma list holds one entry per game, matched by position: the first program
            // saves Difficulty 0 and SecondSetting -1 for its first game, and 2 and 2 for its
            // second.
            WebApiFixture.Seed(new StoreData { TherapyPrograms = { Program("In order", "0", "3", "8,8"), Program("Shuffled joints", "1", "5", "3,6") } });
            Scenes.Register(SceneNames.Dots, DotsTests.BuildScene);
            Scenes.Register(SceneNames.GermBuster, GermBusterTests.BuildScene);
            AddMenu(MenusList.TherapyPrograms, MenuFixture.TherapyProgramList);
            Menus.ButtonNextMenu(MenusList.TherapyPrograms);
            TherapyProgramButton[] cards = null;
            // Captures the cards inside the condition so they can be pressed once both program
            // rows are shown.
            RunUntil(() => (cards = Menus.GetComponentsInChildren<TherapyProgramButton>()).Length == 2, "the program list");

            cards[0].StartTrainingProgram();
            DotsMain dots = LoadedGame<DotsMain>();
            Assert.False(Menus.gameObject.activeSelf);
            StartRound(dots);
            RunUntil(() => Fields.Get<GameObject>(Overlay(dots), "_gameOverScreenBlocker").activeSelf, "the end window");
            // After the first of the two games, the end window's exit button reads Continue.
            Assert.Equal("Continue", Fields.Get<TextMeshProUGUI>(Overlay(dots), "_exitButtonText").text);
            TherapySessionRow first = EndRound();
            // The program does not pause between games: the next one plays without the ROM screen.
            GermBusterMain germs = LoadedGame<GermBusterMain>();
            Assert.False(germs.GetComponentInChildren<GameUI>(true).romSetter.gameObject.activeSelf);
            // No StartRound here: the second game begins on its own, without the ROM screen.
            TherapySessionRow second = EndRound();

            Assert.Equal(new[] { ((int)TherapyScenarios.Dots, 0, -1), ((int)TherapyScenarios.GermBuster, 2, 2) },
                new[] { first, second }.Select(s => (s.ScenarioId, s.Difficulty, s.SecondSetting)));
            // Both rounds are saved with time played equal to the set time, and the first
            // program's mode value 3 is saved as VerticalUnimanual.
            Assert.All(new[] { first, second }, s => Assert.Equal((PatientId, ClinicianId, 30, 30, 0, (int)DeviceMode.VerticalUnimanual),
                (s.PatientId, s.ClinicianId, s.SetTime, s.TimePlayed, s.Score, s.DeviceMode)));
            // Waits for the menu to be active with no action in progress before the second card is
            // pressed.
            RunUntil(() => Menus.gameObject.activeSelf && !Fields.Get<bool>(Menus, "actionInProgress"), "the menu");
            Assert.Equal(MenusList.TherapyPrograms, Active);
            // Only one scene remains, so both game scenes were unloaded.
            Assert.Equal(1, SceneManager.sceneCount);

            // Shuffled, isolated joints: the same two games, each played once, each saved with its own joint.
            cards[1].StartTrainingProgram();
            // The shuffled order is not fixed, so the first game is fetched by its base type.
            StartRound(LoadedGame<AbstractGameController>());
            EndRound();
            LoadedGame<AbstractGameController>();
            EndRound();
            // Skip(2) drops the first program's sessions, and sorting by scenario undoes the
            // shuffle. Joints 3 and 6 still pair with the games they were listed with.
            Assert.Equal(new[] { ((int)TherapyScenarios.Dots, 3), ((int)TherapyScenarios.GermBuster, 6) },
                Sessions.Skip(2).Select(s => (s.ScenarioId, s.JointMode)).OrderBy(s => s.ScenarioId));
            RunUntil(() => Menus.gameObject.activeSelf, "the menu");
            // No error may be logged across both programs.
            Assert.Empty(Logs.Errors);
        }

        private static GameOverlay Overlay(AbstractGameController game) => game.GetComponentInChildren<GameUI>().gameOverlay;
    }
}
