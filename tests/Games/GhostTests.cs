using System.Linq;
using Control.Games;
using Games.Ghost;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// Ghost: the hand moves the crosshair, the ghost floats after it, and each dog the ghost
    /// reaches is scared away for 30.
    /// </summary>
    public class GhostTests : PlayTest
    {
        /// <summary>The crosshair's gain: hand position -1..1 to world units.</summary>
        private const float Gain = 2.5f;

        private GhostMain main;
        private GameObject ghost;

        [Fact]
        public void DogsTheGhostReachesAreScaredAwayForThirtyEach()
        {
            main = StartGame<GhostMain>(TherapyScenarios.Ghost, 60, Difficulty.Medium, -1, BuildScene);

            GhostBeagleMove first = Scare();
            Assert.Equal(30, main.score);
            Scare();
            Assert.Equal(60, main.score);
            // The scared dog runs off the screen and is gone.
            RunUntil(() => first == null, "the dog to run away", 5f);

            // A third of the round on (30 s at least), the next level: the dogs on the screen run
            // off to the right, where the ghost scares none of them, and the scene scrolls along.
            RunUntil(() => main.Background.transform.position.x > -5.4f, "the next level", 30f);
            GhostBeagleMove running = Dogs().Where(d => d.GetComponent<BoxCollider2D>().enabled).OrderBy(d => d.Skate.activeSelf).First();
            Vector3 from = running.transform.position;
            Engine.Step();
            Assert.True(running.transform.position.x > from.x);
            Send(running, "OnTriggerEnter2D", ghost.GetComponent<Collider2D>());
            Assert.Equal(60, main.score);
            Assert.Equal(60, (int)main.GetComponentInChildren<GameUI>().gameOverlay.score);
            RunUntil(() => main.Background.transform.position.x == 0f, "the scene to scroll", 5f);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.Ghost, (int)Difficulty.Medium, 60, 60, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>
        /// Waits for a dog coming in (a scared one has its collider off), points the hand at it
        /// until the ghost is on it, and lets the ghost's collider touch it, as the physics
        /// engine would report.
        /// </summary>
        private GhostBeagleMove Scare()
        {
            GhostBeagleMove dog = null;
            RunUntil(() => (dog = Dogs().FirstOrDefault(d => d.GetComponent<BoxCollider2D>().enabled)) != null, "a dog", 5f);
            RunUntil(() =>
            {
                Vector3 at = dog.transform.position;
                Hand(at.x / Gain, at.y / Gain);
                Engine.Step();
                return Vector2.Distance(ghost.transform.position, dog.transform.position) < 0.3f;
            }, "the ghost to reach the dog", 10f);
            Send(dog, "OnTriggerEnter2D", ghost.GetComponent<Collider2D>());
            return dog;
        }

        private GhostBeagleMove[] Dogs() => main.GetComponentsInChildren<GhostBeagleMove>();

        /// <summary>
        /// The Ghost scene: the camera, the background, the crosshair, the ghost, the cat and the
        /// controller (named MainScript, as the dogs find it) with the dog prefab.
        /// </summary>
        private void BuildScene()
        {
            GameObject view = new GameObject("Main Camera") { tag = "MainCamera" };
            view.transform.position = new Vector3(0f, 0f, -10f);
            Camera camera = view.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 1.5f;
            GameObject crosshair = new GameObject("Crosshair");
            Child(crosshair, "Sprite").AddComponent<SpriteRenderer>().sprite = Sprites(1)[0];
            ghost = new GameObject("Ghost") { tag = "Ghost" };
            ghost.AddComponent<CircleCollider2D>().isTrigger = true;
            Animator ghostAnimator = ghost.AddComponent<Animator>();
            GameObject cat = new GameObject("Cat");
            cat.transform.position = new Vector3(3f, -0.8f, 0f);
            GhostCatMove catMove = cat.AddComponent<GhostCatMove>();
            catMove.animCat = cat.AddComponent<Animator>();
            catMove.Mouth1 = Child(cat, "Mouth 1");
            catMove.Mouth2 = Child(cat, "Mouth 2");

            GhostMain game = GameController<GhostMain>("MainScript");
            game.Background = new GameObject("Background");
            game.Background.transform.position = new Vector3(-5.4f, 0f, 0f);
            game.Crosshair = crosshair;
            game.Ghost = ghost;
            game.animGhost = ghostAnimator;
            game.animCat = catMove.animCat;
            game.cat_script = catMove;
            game.Beagle = Engine.Prefab("Beagle", p =>
            {
                p.AddComponent<BoxCollider2D>().isTrigger = true;
                p.AddComponent<AudioSource>();
                GhostBeagleMove dog = Wire(p.AddComponent<GhostBeagleMove>(), "Eyes1", Child(p, "Eyes 1"), "Eyes2", Child(p, "Eyes 2"),
                    "Howl", Child(p, "Howl"), "Cap", Child(p, "Cap"), "Glasses", Child(p, "Glasses"), "Skate", Child(p, "Skate"),
                    "Leaves", Child(p, "Leaves"), "Leaves2", Child(p, "Leaves 2"), "Bush", Child(p, "Bush"));
                dog.animBeagle = p.AddComponent<Animator>();
                dog.mainMixerGroup = MixerGroup();
                dog.barkClip = Clip("Bark");
                dog.howlClip = Clip("Howl");
                dog.meowClip = Clip("Meow");
            });
        }
    }
}
