using System.Linq;
using Games.Algebra;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// Algebra: the hand moves the cursor along x onto an answer, a dwell on it takes the
    /// answer, the hand back at the centre brings the next equation.
    /// </summary>
    public class AlgebraTests : PlayTest
    {
        /// <summary>The game's cursor gain: hand position -1..1 to canvas x.</summary>
        private const float Gain = 670f;

        private AlgebraMain main;
        private AlgebraCursor cursor;
        private AlgebraAnswer[] answers;
        private TextMeshProUGUI number1, operand, number2, result;

        [Fact]
        public void RightAnswersScoreAndTheRoundIsSavedWithTheScore()
        {
            main = StartGame<AlgebraMain>(TherapyScenarios.Algebra, 30, Difficulty.Medium, -1, BuildScene);

            Answer(true);
            Assert.Equal(50, main.score);
            Answer(false);
            Assert.Equal(50, main.score);
            Answer(true);
            Assert.Equal(100, main.score);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.Algebra, (int)Difficulty.Medium, 100, 30, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>
        /// Reads the equation off the screen, moves the hand to the right answer (or a wrong one),
        /// stays until the answer is taken, then goes back to the centre for the next equation.
        /// </summary>
        private void Answer(bool right)
        {
            int a = int.Parse(number1.text), b = int.Parse(number2.text);
            int value = operand.text == "+" ? a + b : operand.text == "-" ? a - b : a * b;
            AlgebraAnswer answer = answers.First(x => (x.Text.text == value.ToString()) == right);
            float x = answer.transform.localPosition.x;
            Hand(x / Gain, 0f);
            Engine.Step(2);
            Assert.Equal(x, cursor.transform.localPosition.x, 0.5f);

            // The cursor's collider now overlaps the answer's: the contact physics would report.
            Send(cursor, "OnTriggerEnter2D", answer.GetComponent<BoxCollider2D>());
            RunUntil(() => result.text != "?", "the answer to be taken", 3f);
            Send(cursor, "OnTriggerExit2D", answer.GetComponent<BoxCollider2D>());
            Hand(0f, 0f);
            RunUntil(() => result.text == "?", "the next equation", 3f);
        }

        /// <summary>
        /// The Algebra scene: on the canvas the equation's texts, the cursor with its progress bar,
        /// the centre mark and the two answer rows (two answers for Easy, four otherwise).
        /// </summary>
        private void BuildScene()
        {
            GameObject canvas = new GameObject("Canvas");
            GameObject cursorObject = Child(canvas, "Cursor");
            cursorObject.AddComponent<Image>();
            cursorObject.AddComponent<BoxCollider2D>();
            cursor = cursorObject.AddComponent<AlgebraCursor>();
            cursor.cursorProgress = Child(cursorObject, "Progress").GetComponent<RectTransform>();
            GameObject easy = Child(canvas, "Easy Answers");
            GameObject four = Child(canvas, "Answers");
            answers = Answers(four, -600f, -200f, 200f, 600f);
            // After the canvas: the cursor's Start (input off) runs before the game's, which turns it on.
            AlgebraMain game = GameController<AlgebraMain>("Algebra");
            game.gameObject.AddComponent<AudioSource>();
            Wire(game, "Cursor", cursorObject.GetComponent<RectTransform>(), "Cursor_Script", cursor, "Center", Hidden(canvas, "Center"),
                "Number1_Text", number1 = Ui<TextMeshProUGUI>(canvas, "Number 1"), "Operand_Text", operand = Ui<TextMeshProUGUI>(canvas, "Operand"),
                "Number2_Text", number2 = Ui<TextMeshProUGUI>(canvas, "Number 2"), "Equals_Text", Ui<TextMeshProUGUI>(canvas, "Equals"),
                "Result_Text", result = Ui<TextMeshProUGUI>(canvas, "Result"),
                "EasyAnswers", easy, "EasyAnswersScripts", Answers(easy, -400f, 400f), "Answers", four, "Answers_Scripts", answers,
                "correctClip", Clip("Correct"), "incorrectClip", Clip("Incorrect"), "newEquationClip", Clip("New Equation"));
        }

        private static AlgebraAnswer[] Answers(GameObject row, params float[] xs)
        {
            return xs.Select(x =>
            {
                GameObject answer = Child(row, "Answer " + x);
                answer.transform.localPosition = new Vector3(x, -300f, 0f);
                answer.AddComponent<TextMeshProUGUI>();
                answer.AddComponent<BoxCollider2D>();
                return answer.AddComponent<AlgebraAnswer>();
            }).ToArray();
        }

    }
}
