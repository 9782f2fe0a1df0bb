using System.Collections.Generic;
using System.Linq;
using Control.Games;
using Games.Match3;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using WebApi;
using Xunit;
using Match3Cursor = Games.Match3.Cursor;

namespace Tests.Games
{
    /// <summary>
    /// The Match3 scene started as the program starts a single game (PlayTest.StartGame), played
    /// through the cursor's dwell presses; the round ends on the overlay's timer.
    /// </summary>
    public class Match3Tests : PlayTest
    {
        /// <summary>
        /// Rows from the top, kinds 1-4 (Easy): no row or column of three yet. Swapping (1,2) and
        /// (2,2) makes the row 1 1 1 at x 2-4 of row 2 and the column 2 2 2 at x 1 of rows 0-2,
        /// while the pairs 3 3 (row 1), 1 1 (column 0), 3 3 (row 4) and 1 1 (column 2) stay pairs.
        /// Swapping (0,0) and (1,0) makes nothing.
        /// </summary>
        private static readonly int[,] Layout =
        {
            { 3, 2, 4, 1, 4 },
            { 4, 2, 3, 3, 1 },
            { 3, 1, 2, 1, 1 },
            { 1, 4, 1, 2, 4 },
            { 1, 3, 4, 3, 3 },
        };

        private Match3Main main;
        private Match3Cursor cursor;
        private RectTransform board;
        private RectTransform killedBoard;

        [Fact]
        public void RowsAndColumnsOfThreeAreClearedButPairsStayThenTheBoardRefillsAndTheRoundIsSaved()
        {
            NodePiece[,] pieces = StartWithLayout();
            Press(pieces[1, 2]);
            Press(pieces[2, 2]);
            Assert.True(cursor.moving);
            Assert.True(Engine.RunUntil(() => main.score > 0));

            // The first clearing, before anything falls: six pieces, thrown from their cells.
            Assert.Equal(60, main.score);
            var cleared = new[] { (1, 0), (1, 1), (1, 2), (2, 2), (3, 2), (4, 2) };
            var thrownFrom = killedBoard.GetComponentsInChildren<KilledPiece>()
                .Select(k => CellAt(k.GetComponent<RectTransform>().anchoredPosition));
            Assert.Equal(cleared.OrderBy(c => c), thrownFrom.OrderBy(c => c));
            Assert.True(Engine.RunUntil(() => !cursor.moving));

            // Every cell holds a piece again, standing on it, and no row or column of three is left.
            NodePiece[] refilled = board.GetComponentsInChildren<NodePiece>();
            Assert.Equal(25, refilled.Select(p => (p.index.x, p.index.y)).Distinct().Count());
            Assert.All(refilled, p => Assert.Equal(main.GetPosition(p.index), p.Position));
            Assert.False(HasThreeInALine(refilled));
            Assert.True(main.score >= 60);
            Assert.Equal(main.score, (int)main.GetComponentInChildren<GameUI>().gameOverlay.score);

            // The overlay's timer ends the round; the session is saved with that score.
            int score = main.score;
            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.Match3, score, 30, 30, PatientId, ClinicianId),
                (session.ScenarioId, session.Score, session.SetTime, session.TimePlayed, session.PatientId, session.ClinicianId));
            Assert.Empty(Logs.Errors);
        }

        [Fact]
        public void SwapWithoutMatchFlipsBack()
        {
            NodePiece[,] pieces = StartWithLayout();
            NodePiece one = pieces[0, 0];
            NodePiece two = pieces[1, 0];
            Press(one);
            Press(two);
            Assert.Equal((1, 0), (one.index.x, one.index.y));
            Assert.True(Engine.RunUntil(() => !cursor.moving));

            Assert.Equal((0, 0), (one.index.x, one.index.y));
            Assert.Equal((1, 0), (two.index.x, two.index.y));
            Assert.Equal(main.GetPosition(one.index), one.Position);
            Assert.Equal(0, main.score);
            Assert.Empty(Logs.Errors);
        }

        /// <summary>
        /// Starts the game and gives the board the known layout; returns the pieces by cell.
        /// </summary>
        private NodePiece[,] StartWithLayout()
        {
            main = StartGame<Match3Main>(TherapyScenarios.Match3, 30, Difficulty.Easy, 0, BuildScene);

            // The known layout, given through the board's own nodes.
            Node[,] nodes = Fields.Get<Node[,]>(main, "_board");
            var pieces = new NodePiece[5, 5];
            for (int y = 0; y < 5; y++)
            {
                for (int x = 0; x < 5; x++)
                {
                    NodePiece piece = nodes[x, y].GetPiece();
                    piece.Initialize(main, Layout[y, x]);
                    nodes[x, y].SetPiece(piece);
                    pieces[x, y] = piece;
                }
            }
            return pieces;
        }

        /// <summary>
        /// What the Match3 scene holds: the board, the debris layer and the cursor on the canvas,
        /// and the controller with its prefabs, sprites and a 5 x 5 layout without holes.
        /// </summary>
        private void BuildScene()
        {
            GameObject piecePrefab = Engine.Prefab("NodePiece", p =>
            {
                p.AddComponent<Image>();
                p.AddComponent<BoxCollider2D>();
                p.AddComponent<NodePiece>();
            });
            GameObject killedPrefab = Engine.Prefab("KilledPiece", p =>
            {
                p.AddComponent<Image>();
                p.AddComponent<KilledPiece>();
            });

            GameObject canvas = new GameObject("Canvas");
            board = MenuFixture.Child(canvas, "Board").GetComponent<RectTransform>();
            killedBoard = MenuFixture.Child(canvas, "KilledBoard").GetComponent<RectTransform>();
            GameObject cursorObject = MenuFixture.Child(canvas, "Cursor");
            cursorObject.AddComponent<Image>();
            cursorObject.AddComponent<CircleCollider2D>();
            cursor = cursorObject.AddComponent<Match3Cursor>();

            var layout = new ArrayLayout();
            for (int y = 0; y < layout.rows.Length; y++)
            {
                layout.rows[y].row = new bool[5];
            }

            Match3Main game = GameController<Match3Main>("Match3");
            MenuFixture.Wire(game, "_boardLayout", layout, "_pieces", Sprites(4), "_gameBoard", board, "_killedBoard", killedBoard,
                "_nodePiece", piecePrefab, "_killedPiece", killedPrefab, "_cursor", cursor);
        }

        /// <summary>
        /// A dwell press: the cursor touches the piece (the physics engine's part, which the
        /// stand-in leaves to tests), stays until its fill has run out and starts again, and leaves.
        /// </summary>
        private void Press(NodePiece piece)
        {
            Send(cursor, "OnCollisionEnter2D", Collisions.With2D(piece.gameObject));
            Image fill = cursor.GetComponent<Image>();
            Engine.Step();
            Assert.True(Engine.RunUntil(() => fill.fillAmount == 1f));
            Send(cursor, "OnCollisionExit2D");
        }

        private (int, int) CellAt(Vector2 position)
        {
            for (int y = 0; y < 5; y++)
            {
                for (int x = 0; x < 5; x++)
                {
                    if (main.GetPosition(new Point(x, y)) == position)
                    {
                        return (x, y);
                    }
                }
            }
            return (-1, -1);
        }

        private static bool HasThreeInALine(IEnumerable<NodePiece> pieces)
        {
            var values = new int[5, 5];
            foreach (NodePiece piece in pieces)
            {
                values[piece.index.x, piece.index.y] = piece.value;
            }
            for (int a = 0; a < 5; a++)
            {
                for (int b = 0; b + 2 < 5; b++)
                {
                    if (values[b, a] == values[b + 1, a] && values[b, a] == values[b + 2, a]) return true;
                    if (values[a, b] == values[a, b + 1] && values[a, b] == values[a, b + 2]) return true;
                }
            }
            return false;
        }
    }
}
