using Control.Games;
using Games.Sup;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// Sup: the board follows the hand; garbage it reaches is caught and scores 25, garbage
    /// left floating sinks away without points.
    /// </summary>
    public class SupTests : PlayTest
    {
        private GameObject holder;
        private SupPlayer board;

        [Fact]
        public void CaughtGarbageScoresAndMissedGarbageDoesNot()
        {
            SupMain game = StartGame<SupMain>(TherapyScenarios.Sup, 30, Difficulty.Medium, -1, BuildScene);

            // The hand takes the board to the first piece; the contact the physics would report.
            SupObject first = holder.GetComponentInChildren<SupObject>();
            CursorTo(board, first.transform.position, 1f);
            Send(board, "OnTriggerEnter", first.GetComponent<Collider>());
            Assert.Equal(25, game.score);
            Assert.Equal(board.basket.transform, first.transform.parent);

            // The next piece is left alone: it sinks after its 7 s (Medium) and is gone, unpaid.
            Hand(0f, 0f);
            RunUntil(() => holder.transform.childCount > 0, "the next piece", 5f);
            GameObject second = holder.transform.GetChild(0).gameObject;
            RunUntil(() => second == null, "the piece to sink", 10f);
            Assert.Equal(25, game.score);
            Assert.Equal(25, (int)game.GetComponentInChildren<GameUI>().gameOverlay.score);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.Sup, (int)Difficulty.Medium, 25, 30, 30, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.SetTime, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>
        /// The Sup scene: the board with its catching trigger and two baskets, the garbage holder,
        /// and the controller with a garbage prefab (a tagged trigger).
        /// </summary>
        private void BuildScene()
        {
            holder = new GameObject("Garbage");
            GameObject sup = new GameObject("Sup");
            sup.AddComponent<Animator>();
            sup.AddComponent<AudioSource>();
            sup.AddComponent<SphereCollider>().isTrigger = true;
            board = sup.AddComponent<SupPlayer>();
            board.basket = Child(sup, "Basket");
            board.basket2 = Child(sup, "Basket 2");
            board.large_bubble = Clip("Bubble");
            GameObject garbage = Engine.Prefab("Bottle", g =>
            {
                g.tag = "Obstacle";
                g.AddComponent<SphereCollider>().isTrigger = true;
                g.AddComponent<SupObject>();
            });

            SupMain game = GameController<SupMain>("SupMain");
            Fields.Set(board, "mainScript", game);
            Wire(game, "garbageHolder", holder, "gameSounds", new AudioSource[0]);
            game.sup = sup;
            game.sup_animatior = sup.GetComponent<Animator>();
            game.player_script = board;
            game.garbage_prefab = new[] { garbage };
        }
    }
}
