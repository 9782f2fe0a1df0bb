using System.Collections.Generic;
using System.Linq;
using Control.Games;
using Games.Labyrinth;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;

namespace Tests.Games
{
    /// <summary>
    /// Labyrinth: the hand touches the start point, which builds a maze, then the mid point,
    /// which shows the end point; each path cell after it scores 10 and the end 30, unless a wall
    /// was touched on the way.
    /// </summary>
    public class LabyrinthTests : PlayTest
    {
        /// <summary>The hand cursor's gain: hand position -1..1 to world units.</summary>
        private const float Gain = 19f;

        private LabyrinthMain main;
        private HandCollision hand;
        private GameObject start;

        [Fact]
        public void APathWalkedWithoutTouchingAWallScoresItsCellsAndTheEnd()
        {
            main = StartGame<LabyrinthMain>(TherapyScenarios.Labyrinth, 30, Difficulty.Medium, -1, BuildScene);

            int cells = Walk(false);
            int score = 10 * cells + 30;
            Assert.Equal(score, main.score);
            Assert.Equal(score, (int)main.GetComponentInChildren<GameUI>().gameOverlay.score);
            // The maze is gone and the start point is back for the next one.
            Assert.Empty(Pieces(LabyrinthTypeEnum.Wall));
            Assert.True(start.activeSelf);

            // The next maze, with a wall touched after the mid point: nothing more.
            Walk(true);
            Assert.Equal(score, main.score);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.Labyrinth, (int)Difficulty.Medium, score, 30, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>
        /// Touches the start point, the mid point, (a wall,) each path cell from the mid point on
        /// and the end point; returns the number of path cells.
        /// </summary>
        private int Walk(bool hitWall)
        {
            Touch(start);
            GameObject mid = Pieces(LabyrinthTypeEnum.MidPoint).Single();
            GameObject end = main.GetComponentsInChildren<LabyrinthType>(true).Single(p => p.type == LabyrinthTypeEnum.EndPoint).gameObject;
            Assert.False(end.activeSelf);
            Touch(mid);
            Assert.True(end.activeSelf);
            if (hitWall)
            {
                Touch(Pieces(LabyrinthTypeEnum.Wall).First());
            }

            // The path cells in the order the hand meets them: each next one the nearest.
            List<GameObject> path = Pieces(LabyrinthTypeEnum.ScorablePath);
            int cells = path.Count;
            Vector3 at = mid.transform.position;
            while (path.Count > 0)
            {
                GameObject cell = path.OrderBy(c => Vector3.Distance(c.transform.position, at)).First();
                path.Remove(cell);
                at = cell.transform.position;
                Touch(cell);
            }
            Touch(end);
            return cells;
        }

        /// <summary>The hand moved onto the piece, and the piece's collider touched, as the physics engine would report.</summary>
        private void Touch(GameObject piece)
        {
            CursorTo(hand, piece.transform.position, Gain, frames: 1);
            Send(hand, "OnTriggerEnter", piece.GetComponent<Collider>());
            Engine.Step();
        }

        private List<GameObject> Pieces(LabyrinthTypeEnum type)
        {
            return main.GetComponentsInChildren<LabyrinthType>().Where(p => p.type == type).Select(p => p.gameObject).ToList();
        }

        /// <summary>
        /// The Labyrinth scene: the hand with its start point, and the controller with the maze
        /// generator, its grid holder and the block, mid and end point prefabs.
        /// </summary>
        private void BuildScene()
        {
            start = Point(new GameObject("Start Point"), LabyrinthTypeEnum.StartPoint);
            start.AddComponent<LabyrinthStart>();
            start.transform.position = new Vector3(-15f, 0f, 1f);
            GameObject handObject = new GameObject("Hand");
            handObject.AddComponent<SpriteRenderer>();
            handObject.AddComponent<SphereCollider>().isTrigger = true;
            hand = MenuFixture.Wire(handObject.AddComponent<HandCollision>(), "_startPoint", start,
                "_normalColor", Color.white, "_wallHitColor", Color.red);

            LabyrinthMain game = GameController<LabyrinthMain>("Labyrinth");
            game.gameObject.AddComponent<AudioSource>();
            MenuFixture.Wire(game, "_hand", handObject, "_endReachedSound", Clip("End"),
                "_wallHitSound", Clip("Wall"));
            MenuFixture.Wire(game.gameObject.AddComponent<LabyrinthGenerator>(), "_gridHolder", MenuFixture.Child(game.gameObject, "Grid"),
                "_easyBlock", Block(0.4f), "_mediumBlock", Block(0.3f), "_hardBlock", Block(0.22f),
                "_midPoint", Engine.Prefab("Mid Point", p => Point(p, LabyrinthTypeEnum.MidPoint)),
                "_endPoint", Engine.Prefab("End Point", p => Point(p, LabyrinthTypeEnum.EndPoint)));
        }

        /// <summary>A block prefab: a wall (or, hidden, a path cell) the given size over ten.</summary>
        private static GameObject Block(float scale)
        {
            return Engine.Prefab("Block " + scale, p =>
            {
                p.transform.localScale = new Vector3(scale, 1f, scale);
                p.AddComponent<MeshRenderer>();
                Piece(p, LabyrinthTypeEnum.None);
            });
        }

        private static GameObject Piece(GameObject go, LabyrinthTypeEnum type)
        {
            go.AddComponent<SphereCollider>().isTrigger = true;
            go.AddComponent<LabyrinthType>().type = type;
            return go;
        }

        /// <summary>A start, mid or end point: a piece that pulses.</summary>
        private static GameObject Point(GameObject go, LabyrinthTypeEnum type)
        {
            MenuFixture.Wire(go.AddComponent<LabyrinthScaling>(), "_initScale", 1f, "_deltaScale", 0.1f);
            return Piece(go, type);
        }
    }
}
