using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Control;
using Control.Games;
using Control.Positioning;
using Games;
using Games.Match3;
using TMPro;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using Match3Cursor = Games.Match3.Cursor;

namespace Tests.Games
{
    /// <summary>
    /// The Match3 scene started as the program starts a single game (ScenarioLoader.SetGame, the
    /// range-of-motion screen's forward button), played through the cursor's dwell presses.
    /// </summary>
    public class Match3Tests : EngineTest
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
        public void RowsAndColumnsOfThreeAreClearedButPairsStay()
        {
            NodePiece[,] pieces = StartWithLayout();
            Press(pieces[1, 2]);
            Press(pieces[2, 2]);
            Assert.True(Engine.RunUntil(() => main.score > 0));

            // The first clearing, before anything falls: six pieces, thrown from their cells.
            Assert.Equal(60, main.score);
            var cleared = new[] { (1, 0), (1, 1), (1, 2), (2, 2), (3, 2), (4, 2) };
            var thrownFrom = killedBoard.GetComponentsInChildren<KilledPiece>()
                .Select(k => CellAt(k.GetComponent<RectTransform>().anchoredPosition));
            Assert.Equal(cleared.OrderBy(c => c), thrownFrom.OrderBy(c => c));
            Assert.Empty(Logs.Errors);
        }

        [Fact]
        public void SwapThatMatchesScoresAndRefills()
        {
            NodePiece[,] pieces = StartWithLayout();
            Press(pieces[1, 2]);
            Press(pieces[2, 2]);
            Assert.True(cursor.moving);
            Assert.True(Engine.RunUntil(() => !cursor.moving));

            // Every cell holds a piece again, standing on it, and no row or column of three is left.
            NodePiece[] refilled = board.GetComponentsInChildren<NodePiece>();
            Assert.Equal(25, refilled.Select(p => (p.index.x, p.index.y)).Distinct().Count());
            Assert.All(refilled, p => Assert.Equal(main.GetPosition(p.index), p.Position));
            Assert.False(HasThreeInALine(refilled));
            Assert.True(main.score >= 60);
            Assert.Equal(main.score, (int)main.GetComponentInChildren<GameUI>().gameOverlay.score);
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
            Engine.Build(() =>
            {
                GameObject controller = new GameObject("Controller");
                controller.AddComponent<DataFromMatlab>();
                controller.AddComponent<DataToMatlab>();
            });
            Engine.Build(() =>
            {
                new GameObject("HandMovement").AddComponent<HandMovementScript>();
                // The main menu's controller; a game uses only its sound and camera switches.
                GameObject menu = new GameObject("Menu");
                menu.SetActive(false);
                MenuController menuController = menu.AddComponent<MenuController>();
                Fields.Set(menuController, "_audioMixer", Media.Mixer("Mixer"));
                Fields.Set(menuController, "mainMenuAudioListener", menu.AddComponent<AudioListener>());
                LocationPointer.menuController = menuController;
                new GameObject("ScenarioLoader").AddComponent<ScenarioLoader>();
            });
            Scenes.Register(SceneNames.Match3, BuildScene);

            LocationPointer.scenarioLoader.SetGame(new GameElement(TherapyScenarios.Match3, 600, Difficulty.Easy, JointType.None, 0));
            Assert.True(Engine.RunUntil(() => main != null && main.GetComponentInChildren<GameUI>() != null));
            RangeOfMotionSetter romSetter = main.GetComponentInChildren<GameUI>().romSetter;
            Fields.Get<Button>(romSetter, "_forwardButton").onClick.Invoke();
            Engine.Step();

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
            board = Child(canvas, "Board").GetComponent<RectTransform>();
            killedBoard = Child(canvas, "KilledBoard").GetComponent<RectTransform>();
            GameObject cursorObject = Child(canvas, "Cursor");
            cursorObject.AddComponent<Image>();
            cursorObject.AddComponent<CircleCollider2D>();
            cursor = cursorObject.AddComponent<Match3Cursor>();

            var layout = new ArrayLayout();
            for (int y = 0; y < layout.rows.Length; y++)
            {
                layout.rows[y].row = new bool[5];
            }
            var sprites = new Sprite[4];
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i] = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
            }

            GameObject game = new GameObject("Match3");
            main = game.AddComponent<Match3Main>();
            Fields.Set(main, "_gameUIPrefab", GameUIPrefab());
            Fields.Set(main, "_audioListener", game.AddComponent<AudioListener>());
            Fields.Set(main, "_boardLayout", layout);
            Fields.Set(main, "_pieces", sprites);
            Fields.Set(main, "_gameBoard", board);
            Fields.Set(main, "_killedBoard", killedBoard);
            Fields.Set(main, "_nodePiece", piecePrefab);
            Fields.Set(main, "_killedPiece", killedPrefab);
            Fields.Set(main, "_cursor", cursor);
        }

        /// <summary>
        /// The in-game UI prefab: the overlay with its time and score texts, and the
        /// range-of-motion screen with its two setters and two buttons.
        /// </summary>
        private static GameObject GameUIPrefab()
        {
            return Engine.Prefab("GameUI", ui =>
            {
                GameUI gameUI = ui.AddComponent<GameUI>();
                GameObject overlayObject = Child(ui, "Overlay");
                gameUI.gameOverlay = overlayObject.AddComponent<GameOverlay>();
                Fields.Set(gameUI.gameOverlay, "_timeTMP", Child(overlayObject, "Time").AddComponent<TextMeshProUGUI>());
                Fields.Set(gameUI.gameOverlay, "_scoreTMP", Child(overlayObject, "Score").AddComponent<TextMeshProUGUI>());

                GameObject romObject = Child(ui, "ROM");
                gameUI.romSetter = romObject.AddComponent<RangeOfMotionSetter>();
                Fields.Set(gameUI.romSetter, "_positionRomSetter", Child(romObject, "Position"));
                Fields.Set(gameUI.romSetter, "_rotationSetter", Child(romObject, "Rotation"));
                Fields.Set(gameUI.romSetter, "_backButton", Child(romObject, "Back").AddComponent<Button>());
                Fields.Set(gameUI.romSetter, "_forwardButton", Child(romObject, "Forward").AddComponent<Button>());
            });
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// A dwell press: the cursor touches the piece (the physics engine's part, which the
        /// stand-in leaves to tests), stays until its fill has run out and starts again, and leaves.
        /// </summary>
        private void Press(NodePiece piece)
        {
            Send("OnCollisionEnter2D", Collisions.With2D(piece.gameObject));
            Image fill = cursor.GetComponent<Image>();
            Engine.Step();
            Assert.True(Engine.RunUntil(() => fill.fillAmount == 1f));
            Send("OnCollisionExit2D");
        }

        private void Send(string message, params object[] arguments)
        {
            typeof(Match3Cursor).GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cursor, arguments);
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
