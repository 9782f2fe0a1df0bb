using System.Linq;
using Control.Games;
using Games.Dots;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// Dots: the hand moves the cursor over numbered dots; touching them in order scores 5 each,
    /// a finished set 10 per dot, and the next set has one dot more.
    /// </summary>
    public class DotsTests : PlayTest
    {
        /// <summary>The game's cursor gain: hand position -1..1 to world units.</summary>
        private const float Gain = 1.3f;

        private DotsMain main;
        private DotsCursor cursor => main.cursor.GetComponent<DotsCursor>();

        [Fact]
        public void DotsTouchedInOrderScoreAndTheRoundIsSaved()
        {
            main = StartGame<DotsMain>(TherapyScenarios.Dots, 30, Difficulty.Easy, -1, BuildScene);

            // Easy starts with two dots: 5 + 5, then 2 x 10 for the set.
            DotsPoint[] dots = Dots(2);
            Touch(dots[1]);
            Assert.Equal(0, main.score);
            Touch(dots[0]);
            Touch(dots[1]);
            Assert.Equal(30, main.score);

            // A second later three dots; one touched out of order turns red and scores nothing.
            RunUntil(() => main.GetComponentsInChildren<DotsPoint>().Length == 3, "the next set of dots", 3f);
            dots = Dots(3);
            Touch(dots[0]);
            Touch(dots[2]);
            Color blink = dots[2].GetComponent<SpriteRenderer>().color;
            Assert.True(blink.r > 0.95f && blink.g < 0.05f, "the dot touched out of order blinks red");
            Assert.Equal(35, main.score);
            Touch(dots[1]);
            Touch(dots[2]);
            Assert.Equal(75, main.score);
            Engine.Step();
            Assert.Empty(main.GetComponentsInChildren<DotsPoint>());
            Assert.Equal(75f, main.GetComponentInChildren<GameUI>().gameOverlay.score);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.Dots, (int)Difficulty.Easy, 75, 30, 30, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.SetTime, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>The dots on the board, by their number.</summary>
        private DotsPoint[] Dots(int count)
        {
            DotsPoint[] dots = main.GetComponentsInChildren<DotsPoint>().OrderBy(d => d.GetNumber()).ToArray();
            Assert.Equal(Enumerable.Range(0, count), dots.Select(d => d.GetNumber()));
            return dots;
        }

        /// <summary>Moves the hand so the cursor is on the dot, and reports the contact as physics would.</summary>
        private void Touch(DotsPoint dot)
        {
            CursorTo(cursor, dot.transform.position, Gain, within: 0.01f);
            Send(cursor, "OnTriggerEnter2D", dot.GetComponent<Collider2D>());
            Engine.Step();
        }

        /// <summary>
        /// The Dots scene: the controller with the dot prefab (a numbered sprite, a trigger collider,
        /// tag "Point") and the cursor with its trail, sound and collider. The therapy program test
        /// builds it too.
        /// </summary>
        internal static void BuildScene()
        {
            GameObject dot = Engine.Prefab("Point", p =>
            {
                p.tag = "Point";
                p.AddComponent<SpriteRenderer>();
                p.AddComponent<CircleCollider2D>().isTrigger = true;
                p.AddComponent<DotsPoint>().pointSprites = Sprites(24);
            });
            GameObject cursorObject = new GameObject("Cursor");
            cursorObject.AddComponent<TrailRenderer>();
            cursorObject.AddComponent<AudioSource>();
            cursorObject.AddComponent<CircleCollider2D>();
            DotsCursor cursor = cursorObject.AddComponent<DotsCursor>();
            cursor.correctClip = Clip("Correct");
            cursor.incorrectClip = Clip("Incorrect");

            DotsMain game = GameController<DotsMain>("Dots");
            game.cursor = cursorObject;
            game.pointPrefab = dot;
            Wire(cursor, "_dotsMain", game);
        }
    }
}
