using System.Linq;
using Control.Games;
using Games.BlockBreaker;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// BlockBreaker: the hand moves the paddle along x; the ball bounced up off the paddle
    /// scores 45, each broken block 10 and a cleared wall 150, after which a new wall comes.
    /// </summary>
    public class BlockBreakerTests : PlayTest
    {
        private BlockBreakerMain main;
        private ThBlockBreaker_Player paddle;
        private BoxCollider2D pad;
        private ThBlockBreaker_BlockSpawner spawner;

        [Fact]
        public void PaddleHitsAndBrokenBlocksScoreAndTheRoundIsSaved()
        {
            main = StartGame<BlockBreakerMain>(TherapyScenarios.BlockBreaker, 40, Difficulty.Medium, -1, BuildScene);
            RunUntil(() => Ball() != null && Ball().GetComponent<Rigidbody2D>().linearVelocity.y < 0f, "the first ball to start falling", 5f);
            int blocks = Blocks().Length;
            Assert.True(blocks > 0);

            // The paddle follows the hand; the ball falling onto it goes back up.
            float limit = 9.6f - (3f / 2f + 0.25f);
            Hand(0.5f, 0f);
            Engine.Step(2);
            Assert.Equal(0.5f * limit, paddle.transform.position.x, 0.01f);
            Bounce(Ball(), pad, below: false);
            Assert.True(Ball().GetComponent<Rigidbody2D>().linearVelocity.y > 0f);
            Assert.Equal(45, main.score);

            // Every block the ball hits breaks (armoured ones after more hits, explosive ones take
            // their neighbours): 10 each, and 150 once the wall is gone.
            for (int hits = 0; Blocks().Any(Standing); hits++)
            {
                Assert.True(hits < 3 * blocks, "the wall breaks");
                ThBlockBreaker_BlockObject block = Blocks().First(Standing);
                Bounce(Ball(), block.GetComponentInChildren<Collider2D>(), below: true);
                Send(block.GetComponentInChildren<ThBlockBreaker_BlockCollision>(), "OnTriggerEnter2D", Ball().GetComponent<Collider2D>());
                Engine.RunFor(0.1f);
            }
            RunUntil(() => main.score == 45 + 10 * blocks + 150, "the cleared wall's score", 5f);
            RunUntil(() => Blocks().Length > 0 && Blocks().All(Standing), "the next wall", 5f);
            Assert.Equal(45 + 10 * blocks + 150, (int)main.GetComponentInChildren<GameUI>().gameOverlay.score);

            // A ball that falls past the paddle is lost and a new one comes.
            RunUntil(() => main.ballCount == 1 && Ball().GetComponent<Collider2D>().enabled, "the new wall's ball", 5f);
            GameObject lost = Ball();
            lost.transform.position = new Vector3(0f, -5f, 0f);
            RunUntil(() => lost == null && Ball() != null, "a new ball", 5f);

            int score = 45 + 10 * blocks + 150;
            Assert.Equal(score, main.score);
            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.BlockBreaker, (int)Difficulty.Medium, score, 40, 40, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.SetTime, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        private GameObject Ball() => main.ballHolder.GetComponentsInChildren<ThBlockBreaker_Ball>().Select(b => b.gameObject).FirstOrDefault();

        private ThBlockBreaker_BlockObject[] Blocks() => spawner.GetComponentsInChildren<ThBlockBreaker_BlockObject>();

        private static bool Standing(ThBlockBreaker_BlockObject block) => block.transform.GetChild(0).gameObject.activeSelf;

        /// <summary>
        /// Puts the ball just below (or above) the collider and reports the contact as physics
        /// would to the ball, which bounces itself off it.
        /// </summary>
        private static void Bounce(GameObject ball, Collider2D other, bool below)
        {
            Vector3 at = other.transform.position;
            ball.transform.position = new Vector3(at.x, at.y + (below ? -0.4f : 0.4f), 0f);
            Send(ball.GetComponent<ThBlockBreaker_Ball>(), "OnTriggerEnter2D", other);
        }

        /// <summary>
        /// The BlockBreaker scene: the controller with the ball prefab and its holder, the paddle
        /// with one pad per difficulty (tag "Player"), the block spawner with a block prefab per
        /// difficulty, and the sounds. Particle effects are short, as the scene's are.
        /// </summary>
        private void BuildScene()
        {
            GameObject ball = Engine.Prefab("Ball", b =>
            {
                b.tag = "Ball";
                b.transform.position = new Vector3(0f, -1f, 0f);
                b.AddComponent<Rigidbody2D>();
                Wire(b.AddComponent<ThBlockBreaker_Ball>(), "objectHitSound", new[] { Clip("Hit") }, "ballPopSound", new[] { Clip("Pop") },
                    "startClip", Clip("Start"), "soundPlayer", b.AddComponent<AudioSource>(), "ballRenderer", b.AddComponent<SpriteRenderer>(),
                    "ballCollider", b.AddComponent<CircleCollider2D>(), "destroyPartcileSystem", Particles(b, "Pop Effect"),
                    "createPartcileSystem", Particles(b, "Start Effect"));
            });
            GameObject[] blockPrefabs = Enumerable.Range(0, 3).Select(i => Engine.Prefab("Block " + i, b => Block(b, ball))).ToArray();

            GameObject holder = new GameObject("Balls");
            GameObject spawnerObject = new GameObject("Block Spawner");
            spawnerObject.transform.position = new Vector3(-3f, 4f, 0f);
            spawner = spawnerObject.AddComponent<ThBlockBreaker_BlockSpawner>();
            Wire(spawner, "blockPrefabs", blockPrefabs);

            GameObject player = new GameObject("Player");
            player.transform.position = new Vector3(0f, -3.5f, 0f);
            player.AddComponent<Rigidbody2D>();
            GameObject[] pads = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                pads[i] = Hidden(player, "Pad " + i);
                pads[i].tag = "Player";
                BoxCollider2D box = pads[i].AddComponent<BoxCollider2D>();
                box.size = new Vector2(3f, 0.4f);
                box.isTrigger = true;
                Child(pads[i], "Sprite").AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(300, 40), new Rect(0, 0, 300, 40), new Vector2(0.5f, 0.5f));
            }
            pad = pads[(int)Difficulty.Medium].GetComponent<BoxCollider2D>();
            paddle = player.AddComponent<ThBlockBreaker_Player>();
            Wire(paddle, "playerPads", pads);

            BlockBreakerMain game = GameController<BlockBreakerMain>("BlockBreaker");
            game.ballHolder = holder;
            Wire(game, "ballPrefab", ball, "blockSpawner", spawner, "listener", game.GetComponent<AudioListener>(),
                "winAudio", game.gameObject.AddComponent<AudioSource>(), "loseAudio", game.gameObject.AddComponent<AudioSource>());
        }

        /// <summary>A block 1 x 0.5: its visible part (child 0) holds the frame, icons and the trigger that reports ball hits.</summary>
        private static void Block(GameObject block, GameObject ball)
        {
            ThBlockBreaker_BlockObject script = block.AddComponent<ThBlockBreaker_BlockObject>();
            GameObject visible = Child(block, "Block");
            SpriteRenderer size = visible.AddComponent<SpriteRenderer>();
            size.sprite = Sprite.Create(new Texture2D(100, 50), new Rect(0, 0, 100, 50), new Vector2(0.5f, 0.5f));
            GameObject trigger = Child(visible, "Collision");
            BoxCollider2D box = trigger.AddComponent<BoxCollider2D>();
            box.size = new Vector2(1f, 0.5f);
            box.isTrigger = true;
            Wire(trigger.AddComponent<ThBlockBreaker_BlockCollision>(), "parentScript", script);
            Wire(script, "borderRenderer", new[] { Child(visible, "Border").AddComponent<SpriteRenderer>() },
                "backgroundRenderer", Child(visible, "Background").AddComponent<SpriteRenderer>(), "blockSize", size,
                "ballIcon", Hidden(visible, "Ball Icon"), "explosionIcon", Hidden(visible, "Explosion Icon"),
                "armorIcon", Hidden(visible, "Armor Icon"), "brokenArmorIcon", Hidden(visible, "Broken Armor Icon"),
                "ballPrefab", ball, "blockHolder", visible, "destructionEffect", Particles(block, "Destruction Effect"),
                "soundPlayer", block.AddComponent<AudioSource>(), "normalBreakSound", Clip("Break"), "explosionSound", Clip("Explosion"));
        }

        private static ParticleSystem Particles(GameObject parent, string name)
        {
            ParticleSystem particles = Child(parent, name).AddComponent<ParticleSystem>();
            ParticleSystem.MainModule main = particles.main;
            main.duration = 0.5f;
            main.startLifetime = 0.3f;
            return particles;
        }

    }
}
