using System.Collections.Generic;
using System.Linq;
using Control.Games;
using Games.SimonSays;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;
using SimonCursor = Games.SimonSays.Cursor;

namespace Tests.Games
{
    /// <summary>
    /// SimonSays: a dwell on the start button plays a sequence on the four pads, dwells on
    /// the pads repeat it; a whole sequence scores 40, a wrong pad ends the game without points.
    /// </summary>
    public class SimonSaysTests : PlayTest
    {
        /// <summary>The cursor's gain: hand position -1..1 to canvas units.</summary>
        private const float Gain = 1080f;

        private static readonly string[] PadNames = { "Green", "Red", "Yellow", "Blue" };

        private SimonCursor cursor;

        [Fact]
        public void RepeatedSequencesScoreAndAWrongPadStartsOver()
        {
            SimonSaysController game = StartGame<SimonSaysController>(TherapyScenarios.SimonSays, 60, Difficulty.Medium, -1, BuildScene);
            GameObject start = GameObject.Find("Start(Clone)");
            Transform group = GameObject.Find("Buttons(Clone)").transform;
            GameObject[] pads = PadNames.Select(name => group.Find(name).gameObject).ToArray();

            // Round one shows one colour, round two the same colour and one more.
            Press(start);
            List<int> first = WatchSequence(pads);
            Assert.Single(first);
            first.ForEach(id => Press(pads[id]));
            Assert.Equal(40, game.score);
            RunUntil(() => start.GetComponent<CircleCollider2D>().enabled, "the start button back");

            Press(start);
            List<int> second = WatchSequence(pads);
            Assert.Equal(2, second.Count);
            Assert.Equal(first[0], second[0]);
            second.ForEach(id => Press(pads[id]));
            Assert.Equal(80, game.score);
            Assert.Equal(80, (int)game.GetComponentInChildren<GameUI>().gameOverlay.score);
            RunUntil(() => start.GetComponent<CircleCollider2D>().enabled, "the start button back");

            // Round three: the first pad pressed is not the sequence's, which ends the game: no
            // points, and the next start plays a sequence of one.
            Press(start);
            List<int> third = WatchSequence(pads);
            Assert.Equal(3, third.Count);
            Assert.Equal(second, third.Take(2));
            Press(pads[(third[0] + 1) % 4]);
            Assert.All(pads, p => Assert.False(p.GetComponent<PolygonCollider2D>().enabled));
            RunUntil(() => start.GetComponent<CircleCollider2D>().enabled, "the start button back");
            Assert.Equal(80, game.score);
            Press(start);
            Assert.Single(WatchSequence(pads));

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.SimonSays, (int)Difficulty.Medium, 80, 60, 60, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.SetTime, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>
        /// Watches the pads while the sequence plays: the order in which they light up, until
        /// their colliders open for the player's presses.
        /// </summary>
        private static List<int> WatchSequence(GameObject[] pads)
        {
            var seen = new List<int>();
            int lit = -1;
            RunUntil(() =>
            {
                int now = System.Array.FindIndex(pads, p => p.GetComponent<Image>().color.a == 1f);
                if (now >= 0 && now != lit)
                {
                    seen.Add(now);
                }
                lit = now;
                return pads[0].GetComponent<PolygonCollider2D>().enabled;
            }, "the sequence to be shown", 30f);
            return seen;
        }

        /// <summary>
        /// A dwell press: the hand takes the cursor onto the button, the contact the physics would
        /// report, a stay until the cursor's fill has run out, and the hand back to the centre.
        /// </summary>
        private void Press(GameObject button)
        {
            Vector3 at = button.transform.localPosition;
            Hand(at.x / Gain, at.y / Gain);
            Engine.Step(2);
            Assert.Equal(at.x, cursor.transform.localPosition.x, 0.5f);
            Image fill = cursor.GetComponent<Image>();
            Send(cursor, "OnCollisionEnter2D", Collisions.With2D(button));
            RunUntil(() => fill.fillAmount < 1f, "the dwell to start", 3f);
            RunUntil(() => fill.fillAmount == 1f, "the press", 3f);
            Send(cursor, "OnCollisionExit2D");
            Hand(0f, 0f);
            Engine.Step();
        }

        /// <summary>
        /// The SimonSays scene: the canvas with the cursor, the controller (named as the cursor
        /// finds it) with the circle layout's pads and start button, the feedback sprites and
        /// sounds, and the history panel a failed game fills.
        /// </summary>
        private void BuildScene()
        {
            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            GameObject cursorObject = Child(canvas, "Cursor");
            cursorObject.AddComponent<CircleCollider2D>();
            cursor = cursorObject.AddComponent<SimonCursor>();

            GameObject pads = Engine.Prefab("Buttons", group =>
            {
                Vector2[] at = { new(0f, 400f), new(400f, 0f), new(0f, -400f), new(-400f, 0f) };
                for (int i = 0; i < 4; i++)
                {
                    GameObject pad = Child(group, PadNames[i]);
                    pad.transform.localPosition = at[i];
                    pad.AddComponent<Image>();
                    pad.AddComponent<AudioSource>();
                    pad.AddComponent<PolygonCollider2D>();
                    // The cursor turns off the pressed object's circle collider (Cursor.Press),
                    // pads' included: a pad without one throws on every press.
                    pad.AddComponent<CircleCollider2D>().enabled = false;
                }
            });
            GameObject startButton = Engine.Prefab("Start", button =>
            {
                button.AddComponent<Image>();
                button.AddComponent<CircleCollider2D>();
                Ui<TextMeshProUGUI>(button, "Counter");
            });
            GameObject history = Engine.Prefab("History", panel =>
            {
                Child(panel, "Title");
                Child(Child(panel, "Scroll"), "Content");
            });
            Sprite[] sprites = Sprites(5);

            SimonSaysController game = GameController<SimonSaysController>("Controller");
            Wire(game, "cursor", cursorObject.AddComponent<Image>(), "canvas", canvas.GetComponent<Canvas>(),
                "buttonsCircle", pads, "startButtonCircle", startButton, "_cursorScript", cursor,
                "tickSprite", sprites[0], "crossSprite", sprites[1], "circleSprite", sprites[2], "pointerSprite", sprites[3], "watchSprite", sprites[4],
                "correctAudio", Ui<AudioSource>(canvas, "Correct"), "incorrectAudio", Ui<AudioSource>(canvas, "Incorrect"),
                "memoryDisplay", history, "scoreText", Engine.Prefab("Spacer", t => t.AddComponent<TextMeshProUGUI>()),
                "scorePrefab", Engine.Prefab("Row", r => { }), "sequenceColor", Engine.Prefab("Colour", c => c.AddComponent<Image>()));
        }
    }
}
