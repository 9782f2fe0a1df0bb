using System.Linq;
using Control.Games;
using Games.ReachAndMatch;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// ReachAndMatch (Medium): a dwell on the centre card turns it, a reach to the outer card
    /// with the same face scores 50 (another face nothing); after eight centre cards the board
    /// scores 100 and is dealt again.
    /// </summary>
    public class ReachAndMatchTests : PlayTest
    {
        /// <summary>The cursor's gain: hand position -1..1 to world units.</summary>
        private const float Gain = 6f;

        private Collider2D cursor;

        [Fact]
        public void MatchesAndTheCompletedBoardScore()
        {
            ReachAndMatchMain game = StartGame<ReachAndMatchMain>(TherapyScenarios.ReachAndMatch, 60, Difficulty.Medium, 1, BuildScene);
            ReachAndMatchCard[] board = Outer(game);
            Assert.Equal(8, board.Length);

            for (int turn = 0; turn < 8; turn++)
            {
                // The centre card, turned by a dwell, shows the face to find.
                ReachAndMatchCard top = game.GetComponentsInChildren<ReachAndMatchCard>().Single(c => c.transform.position == Vector3.zero);
                Hand(0f, 0f);
                Engine.Step();
                Send(top, "OnTriggerEnter2D", cursor);
                RunUntil(() => top.IsShowed(), "the centre card to turn", 3f);
                Send(top, "OnTriggerExit2D", cursor);
                Sprite face = top.GetComponent<SpriteRenderer>().sprite;
                Assert.Contains(face, game.numberSprites);

                // The reach: to the matching card, or on the fourth turn to another open one.
                ReachAndMatchCard pick = turn == 3
                    ? board.First(c => c.GetComponent<SpriteRenderer>().sprite != face && c.GetComponent<Collider2D>().enabled)
                    : board.Single(c => c.GetComponent<SpriteRenderer>().sprite == face);
                Assert.True(pick.GetComponent<Collider2D>().enabled);
                CursorTo(cursor, pick.transform.position, Gain);
                Send(pick, "OnTriggerEnter2D", cursor);
                Engine.Step();
                Send(pick, "OnTriggerExit2D", cursor);
                Assert.Equal(50 * (turn < 3 ? turn + 1 : turn), game.score);
                RunUntil(() => top == null, "the next centre card", 3f);
            }

            // The eighth card completed the board: 100 more and a new deal.
            Assert.Equal(7 * 50 + 100, game.score);
            Assert.Equal(game.score, (int)game.GetComponentInChildren<GameUI>().gameOverlay.score);
            Assert.All(board, c => Assert.True(c == null));
            Assert.Equal(8, Outer(game).Length);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.ReachAndMatch, (int)Difficulty.Medium, 450, 60, 60, 1),
                (session.ScenarioId, session.Difficulty, session.Score, session.SetTime, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>The cards on the circle (the centre card sits where the cursor started).</summary>
        private static ReachAndMatchCard[] Outer(ReachAndMatchMain game)
        {
            return game.GetComponentsInChildren<ReachAndMatchCard>().Where(c => c.transform.position != Vector3.zero).ToArray();
        }

        /// <summary>
        /// The ReachAndMatch scene: the cursor (a trigger) at the centre and the controller with
        /// its sounds, the card prefab (picture, dwell bar, collider) and ten number faces.
        /// </summary>
        private void BuildScene()
        {
            cursor = new GameObject("Cursor").AddComponent<CircleCollider2D>();
            GameObject card = Engine.Prefab("Card", c =>
            {
                c.AddComponent<BoxCollider2D>().isTrigger = true;
                Wire(c.AddComponent<ReachAndMatchCard>(), "image", c.AddComponent<SpriteRenderer>(), "loadingBar", Child(c, "Bar"));
            });

            ReachAndMatchMain game = GameController<ReachAndMatchMain>("ReachAndMatch");
            game.gameObject.AddComponent<AudioSource>();
            game.cursor = cursor.gameObject;
            game.cardPrefab = card;
            game.backSprite = Sprites(1)[0];
            game.numberSprites = Sprites(10);
            Wire(game, "correctClip", Clip("Correct"), "incorrectClip", Clip("Incorrect"), "startClip", Clip("Start"),
                "cardTurnClip", Clip("Turn"), "boardCompleteClip", Clip("Board"));
        }

    }
}
