using System.Linq;
using Control.Games;
using Games.SlidePuzzle;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// SlidePuzzle (Easy, 2 x 2): a stay of a second on a tile next to the gap slides it in;
    /// a tile first reaching its own slot scores 20, the solved puzzle 100.
    /// </summary>
    public class SlidePuzzleTests : PlayTest
    {
        /// <summary>The cursor's gain: hand position -1..1 to world units.</summary>
        private const float Gain = 1.2f;

        /// <summary>Slot centres, row by row from the top left; a tile (960 / 2 x 720 / 2 pixels) has its corner half a tile below and left.</summary>
        private static readonly Vector2[] Slots = { new(-0.5f, 0.375f), new(0.5f, 0.375f), new(-0.5f, -0.375f), new(0.5f, -0.375f) };

        /// <summary>The slot the gap moves to next when it goes round clockwise.</summary>
        private static readonly int[] Clockwise = { 1, 3, 0, 2 };

        private static readonly int[] Solved = { 0, 1, 2, 3 };

        private SlidePuzzlePlayer player;

        public override void Dispose()
        {
            base.Dispose();
            SlidePuzzleLocationPointer.player = null;
        }

        [Fact]
        public void TilesSlidIntoTheirSlotsScoreAndTheSolvedPuzzleScores()
        {
            SlidePuzzleGenerator game = StartGame<SlidePuzzleGenerator>(TherapyScenarios.SlidePuzzle, 60, Difficulty.Easy, 2, BuildScene);
            RunUntil(() => game.puzzles.Length == 4 && game.puzzles.Any(t => t != null && t.GetComponent<Puzzle>().isEnabled()), "the shuffled puzzle");

            // Slots already holding their tile after the shuffle pay nothing; then the gap goes
            // round clockwise, which passes the solved order within 11 slides.
            int[] layout = Layout(game);
            bool[] paid = layout.Select((tile, slot) => tile == slot).ToArray();
            int expected = 0;
            for (int slide = 0; slide < 11 && !layout.SequenceEqual(Solved); slide++)
            {
                int from = Clockwise[System.Array.IndexOf(layout, 0)];
                Puzzle tile = game.puzzles[layout[from]].GetComponent<Puzzle>();
                Assert.True(tile.isEnabled());
                CursorTo(player, Slots[from], Gain);
                Send(tile, "OnTriggerStay2D", player.GetComponent<Collider2D>());
                RunUntil(() => Layout(game)[from] == 0, "the tile to slide", 3f);
                Engine.Step();

                layout = Layout(game);
                if (layout.SequenceEqual(Solved))
                {
                    expected += 100;
                }
                else
                {
                    for (int slot = 0; slot < 4; slot++)
                    {
                        if (layout[slot] == slot && !paid[slot])
                        {
                            paid[slot] = true;
                            expected += 20;
                        }
                    }
                }
                Assert.Equal(expected, game.score);
            }
            Assert.Equal(Solved, layout);
            Assert.Equal(game.score, (int)game.GetComponentInChildren<GameUI>().gameOverlay.score);

            // The solved picture shows, then a new puzzle is dealt.
            RunUntil(() => game.puzzles.Any(t => t != null && t.GetComponent<Puzzle>().isEnabled()), "the next puzzle", 10f);
            int score = game.score;
            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.SlidePuzzle, (int)Difficulty.Easy, score, 60, 60, 2),
                (session.ScenarioId, session.Difficulty, session.Score, session.SetTime, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>
        /// What the board shows: the tile number in each slot, read off the tiles' positions; 0
        /// for the gap (the blank tile is kept off the board).
        /// </summary>
        private static int[] Layout(SlidePuzzleGenerator game)
        {
            var layout = new int[4];
            for (int tile = 1; tile < 4; tile++)
            {
                Vector3 corner = game.puzzles[tile].transform.position;
                layout[System.Array.FindIndex(Slots, s => Vector2.Distance(s, new Vector2(corner.x + 0.5f, corner.y + 0.375f)) < 0.01f)] = tile;
            }
            return layout;
        }

        /// <summary>
        /// The SlidePuzzle scene: the picture and its card back, the cursor, the controller with
        /// 34 pictures of 960 x 720 per list and the tile prefab (numbered trigger).
        /// </summary>
        private void BuildScene()
        {
            GameObject picture = new GameObject("Picture");
            picture.AddComponent<SpriteRenderer>();
            picture.transform.localScale = Vector3.one * 0.208f;
            GameObject cursor = new GameObject("Cursor");
            cursor.AddComponent<CircleCollider2D>();
            player = cursor.AddComponent<SlidePuzzlePlayer>();

            var texture = new Texture2D(960, 720);
            Sprite[] pictures = Enumerable.Range(0, 34).Select(_ => Sprite.Create(texture, new Rect(0, 0, 960, 720), Vector2.zero)).ToArray();
            GameObject tilePrefab = Engine.Prefab("Tile", tile =>
            {
                tile.AddComponent<BoxCollider2D>().isTrigger = true;
                Wire(tile.AddComponent<Puzzle>(), "_numberText", Ui<TextMeshProUGUI>(tile, "Number"));
            });

            SlidePuzzleGenerator game = GameController<SlidePuzzleGenerator>("SlidePuzzle");
            game.easySprites = pictures;
            game.hardSprites = pictures;
            game.qImage = picture;
            game.backSprite = Sprites(1)[0];
            game.puzzle2prefab = game.puzzle3prefab = game.puzzle4prefab = tilePrefab;
            game.correctClip = Clip("Correct");
            game.moveClip = Clip("Move");
        }
    }
}
