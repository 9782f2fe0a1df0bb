using System.Linq;
using Control.Games;
using Games.Puzzle;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// Puzzle: a photo of the chosen theme with a blank patch and four cut-outs (Medium); the
    /// hand rests the cursor on a cut-out to choose it. The right one scores, each answer lights the
    /// photo's backlight (the right or the wrong picture), and either brings the next photo.
    /// </summary>
    public class PuzzleTests : PlayTest
    {
        /// <summary>The game's cursor gain: hand position -1..1 to world units.</summary>
        private const float Gain = 1.1f;

        private PuzzleMain main;
        private GameObject cursor;

        [Fact]
        public void TheRightCutOutScoresAWrongOneTurnsRedAndTheRoundIsSaved()
        {
            main = StartGame<PuzzleMain>(TherapyScenarios.Puzzle, 40, Difficulty.Medium, 2, BuildScene);
            Assert.StartsWith("Machines_0", main.qImage.GetComponent<SpriteRenderer>().sprite.name);

            Choose(Answers().Single(a => a.getIndex() == 1));
            Assert.Equal(65, main.score);
            Assert.Same(main.backlightSprites[0], Backlight());
            RunUntil(() => main.canScore, "the next photo", 4f);

            Choose(Answers().First(a => a.getIndex() != 1));
            Assert.Equal(65, main.score);
            Assert.Same(main.backlightSprites[1], Backlight());
            RunUntil(() => main.canScore, "the next photo", 5f);

            Choose(Answers().Single(a => a.getIndex() == 1));
            Assert.Equal(130, main.score);
            Assert.Equal(130, (int)main.GetComponentInChildren<GameUI>().gameOverlay.score);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.Puzzle, (int)Difficulty.Medium, 130, 40, 40, 2),
                (session.ScenarioId, session.Difficulty, session.Score, session.TimePlayed, session.SetTime, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>The photo's backlight picture after an answer; null while it is hidden.</summary>
        private Sprite Backlight() => main.qImageBacklight.activeSelf ? main.qImageBacklight.GetComponent<SpriteRenderer>().sprite : null;

        /// <summary>The cut-outs on show: Medium uses the third to sixth of the normal set.</summary>
        private PuzzleAnswer[] Answers()
        {
            PuzzleAnswer[] shown = main.answerNormalObjects.Where(a => a.activeSelf).Select(a => a.GetComponent<PuzzleAnswer>()).ToArray();
            Assert.Equal(4, shown.Length);
            return shown;
        }

        /// <summary>
        /// Moves the hand so the cursor covers the cut-out, rests there (the contact the physics
        /// engine would report) until the game takes the answer, and leaves.
        /// </summary>
        private void Choose(PuzzleAnswer answer)
        {
            CursorTo(cursor.transform, answer.transform.position, Gain);
            Collider2D touch = cursor.GetComponent<Collider2D>();
            Send(answer, "OnTriggerEnter2D", touch);
            RunUntil(() => !main.canScore, "the answer to be taken", 2f);
            Send(answer, "OnTriggerExit2D", touch);
        }

        /// <summary>
        /// The Puzzle scene: the cursor, the photo and its backlight, the holder of the blank patch,
        /// and two sets of cut-outs (two for Easy, six for Hard, the middle four for Medium), each
        /// with its picture and background.
        /// </summary>
        private void BuildScene()
        {
            cursor = new GameObject("Cursor");
            cursor.AddComponent<SpriteRenderer>();
            cursor.AddComponent<CircleCollider2D>();
            GameObject photo = new GameObject("Photo");
            photo.AddComponent<SpriteRenderer>();
            GameObject backlight = Hidden(photo, "Backlight");
            backlight.AddComponent<SpriteRenderer>();

            PuzzleMain game = GameController<PuzzleMain>("Puzzle");
            game.gameObject.AddComponent<AudioSource>();
            game.cursor = cursor;
            game.qImage = photo;
            game.qImageBacklight = backlight;
            game.backlightSprites = Sprites(2);
            game.blankSprites = Sprites(2);
            game.mainMixerGroup = MixerGroup();
            Fields.Set(game, "_guessHolder", Child(photo, "Guess Holder"));
            (game.answerEasyObjects, game.answerEasySprites) = CutOuts(game, -0.5f, 0.5f);
            (game.answerNormalObjects, game.answerNormalSprites) = CutOuts(game, -0.75f, -0.45f, -0.15f, 0.15f, 0.45f, 0.75f);
        }

        private static (GameObject[], GameObject[]) CutOuts(PuzzleMain game, params float[] xs)
        {
            GameObject[] answers = xs.Select(x =>
            {
                GameObject answer = new GameObject("Answer " + x);
                answer.transform.position = new Vector3(x, -0.45f, 0f);
                answer.AddComponent<BoxCollider2D>();
                Wire(answer.AddComponent<PuzzleAnswer>(), "mainScript", game, "background", Ui<SpriteRenderer>(answer, "Background"));
                Ui<SpriteRenderer>(answer, "Picture");
                return answer;
            }).ToArray();
            return (answers, answers.Select(a => a.transform.Find("Picture").gameObject).ToArray());
        }
    }
}
