using System.Linq;
using Control.Games;
using Games.FallingBlocks;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;
using Blocks = Games.FallingBlocks.GameController;

namespace Tests.Games
{
    /// <summary>
    /// FallingBlocks: the hand steers the falling piece from lane to lane; full rows are
    /// cleared (one 170, two at once 425), and a stack that reaches the top wipes the board.
    /// </summary>
    public class FallingBlocksTests : PlayTest
    {
        private Blocks main;
        private GameObject board;
        private GameObject indicator;

        [Fact]
        public void SteeredPiecesClearRowsAndTheRoundIsSaved()
        {
            main = StartGame<Blocks>(TherapyScenarios.FallingBlocks, 60, Difficulty.Hard, -1, BuildScene);

            // Seven upright pieces two cells high, one in each lane, fill the two bottom rows: 425.
            GameObject piece = null;
            for (int lane = -3; lane <= 3; lane++)
            {
                piece = NextPiece(piece);
                Assert.Equal(0, main.score);
                Hand(lane / 3f, 0f);
                RunUntil(() => piece.transform.position.x == lane, "the piece to reach lane " + lane, 2f);
                Assert.Equal(lane, indicator.transform.position.x, 0.01f);
            }
            piece = NextPiece(piece);
            Assert.Equal(425, main.score);
            Assert.Equal(425, (int)main.GetComponentInChildren<GameUI>().gameOverlay.score);
            Engine.Step();
            Assert.Equal(0, board.transform.childCount);

            // Pieces stacked in one lane reach the top: the board is wiped and, 1.7 s later, play
            // starts again with the score kept.
            Hand(0f, 0f);
            // The fifth piece fills the lane to the top; the sixth, with no room, ends the game.
            RunUntil(() => board.transform.childCount == 8, "four pieces in the lane", 20f);
            RunUntil(() => board.transform.childCount == 0, "the board wiped", 5f);
            piece = NextPiece(piece);
            Assert.Equal(0, piece.transform.position.x);
            Assert.Equal(425, main.score);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.FallingBlocks, (int)Difficulty.Hard, 425, 60, 60, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.SetTime, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>The piece that comes after the given one (its predecessor settled or wiped).</summary>
        private GameObject NextPiece(GameObject previous)
        {
            RunUntil(() => main.blockInPlay != null && main.blockInPlay != previous, "the next piece", 10f);
            return main.blockInPlay;
        }

        /// <summary>
        /// The FallingBlocks scene: the controller with seven piece prefabs (here all an upright
        /// bar of two cells, dimension 1 x 2), the board the settled cells move to, the holder of
        /// the falling piece, the lane indicator and the sounds.
        /// </summary>
        private void BuildScene()
        {
            GameObject[] pieces = Enumerable.Range(0, 7).Select(i => Engine.Prefab("Piece " + i, p =>
            {
                p.AddComponent<BlockObject>().dimension = new Vector2(1f, 2f);
                for (int y = 0; y < 2; y++)
                {
                    Child(p, "Cell " + y).AddComponent<SpriteRenderer>().transform.localPosition = new Vector3(0f, y, 0f);
                }
            })).ToArray();
            board = new GameObject("Board");
            GameObject holder = new GameObject("Block Holder");
            indicator = new GameObject("Position Indicator");
            indicator.AddComponent<SpriteRenderer>();

            Blocks game = GameController<Blocks>("FallingBlocks");
            game.blocks = pieces;
            game.board = board;
            Wire(game, "blockHolder", holder, "_positionIndicator", indicator, "_audioSource", game.gameObject.AddComponent<AudioSource>(),
                "_settle", Clip("Settle"), "_line", Clip("Line"), "_gameover", Clip("Game Over"), "_moveDown", Clip("Move"));
        }

    }
}
