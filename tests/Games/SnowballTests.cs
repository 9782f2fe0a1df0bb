using Control.Games;
using Games.Snowball;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// Snowball (Easy, no force: a throw every 1.2 s): the hand aims the cursor, the snowball
    /// flies where it points; a hat knocked off scores 25, a hit snowman 10, a hit fox 30, each only once.
    /// </summary>
    public class SnowballTests : PlayTest
    {
        /// <summary>The cursor's gain: hand position -1..1 to cursor units (x ±940 spans the screen, y ±500).</summary>
        private const float Gain = 940f;

        private static readonly Vector3 CameraAt = new(0f, 1f, -10f);

        private GameObject spawners;

        public override void Dispose()
        {
            base.Dispose();
            SnowballLocationPointer.mainScript = null;
            SnowballLocationPointer.playerScript = null;
        }

        [Fact]
        public void AimedSnowballsScoreByWhatTheyHit()
        {
            SnowballMain game = StartGame<SnowballMain>(TherapyScenarios.Snowball, 30, Difficulty.Easy, -1, BuildScene);
            EnemyScript enemy = null;
            RunUntil(() => (enemy = spawners.GetComponentInChildren<EnemyScript>()) != null
                && enemy.GetComponent<Rigidbody>().constraints == RigidbodyConstraints.FreezeAll, "a snowman at his place", 15f);
            Collider hat = enemy.transform.Find("Hat").GetComponent<Collider>();
            Collider body = enemy.transform.Find("Body").GetComponent<Collider>();

            Throw(hat);
            Assert.Equal(25, game.score);
            Assert.False(enemy.getHatOff());
            Throw(body);
            Assert.Equal(35, game.score);
            Assert.True(enemy.getDead());
            Throw(body);
            Assert.Equal(35, game.score);

            // A fox, standing where the snowman stood, scores 30 once, though two snowballs hit it.
            AnimalScript fox = null;
            RunUntil(() => (fox = spawners.GetComponentInChildren<AnimalScript>()) != null, "a fox", 15f);
            fox.transform.position = enemy.transform.position;
            Throw(fox.GetComponent<Collider>());
            Throw(fox.GetComponent<Collider>());
            Assert.Equal(65, game.score);
            Assert.Equal(65, (int)game.GetComponentInChildren<GameUI>().gameOverlay.score);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.Snowball, (int)Difficulty.Easy, 65, 30, 30, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.SetTime, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>
        /// Points the hand at the target as the camera sees it, waits for the next throw, flies the
        /// snowball by its velocity to the target's depth (the physics engine's part) and reports
        /// the contact there.
        /// </summary>
        private static void Throw(Collider target)
        {
            // Snowballs already in the air are set apart by name, so the next throw is found.
            while (GameObject.Find("Snowball(Clone)") is GameObject old)
            {
                old.name = "Snowball (earlier)";
            }
            // The target's place in the camera's view (60 degrees high, the screen's aspect), as cursor units.
            Vector3 d = target.transform.position - CameraAt;
            float tan = Mathf.Tan(30f * Mathf.Deg2Rad);
            Hand(d.x / (d.z * tan * Screen.width / Screen.height), d.y / (d.z * tan) * 500f / Gain);

            GameObject ball = null;
            RunUntil(() => (ball = GameObject.Find("Snowball(Clone)")) != null, "the next throw", 3f);
            Vector3 velocity = ball.GetComponent<Rigidbody>().linearVelocity;
            RunUntil(() => (ball.transform.position += velocity * Time.deltaTime).z >= target.transform.position.z, "the flight", 3f);
            // Where the flight crossed the target's depth: within the target's half a unit (it passes 0.4 above the aim).
            Vector3 crossed = ball.transform.position - velocity * ((ball.transform.position.z - target.transform.position.z) / velocity.z);
            Assert.True(Vector3.Distance(crossed, target.transform.position) < 0.5f);
            Send(ball.GetComponent<SnowballScript>(), "OnTriggerEnter", target);
        }

        /// <summary>
        /// The Snowball scene: the camera, the player with the aiming cursor and the snowball
        /// prefab, the spawners with six snowman spawn points (left and right of three rows), the
        /// animals and the items, and the controller.
        /// </summary>
        private void BuildScene()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.transform.position = CameraAt;

            GameObject canvas = new GameObject("Canvas");
            GameObject cursor = Child(canvas, "Cursor");
            Wire(cursor.AddComponent<CursorScript>(), "_leftArrowsObject", Arrows(cursor, "Left"), "_rightArrowsObject", Arrows(cursor, "Right"));
            GameObject player = new GameObject("Player");
            player.transform.position = CameraAt;
            PlayerScript thrower = player.AddComponent<PlayerScript>();
            Fields.Set(thrower, "_cursor", cursor);
            thrower.snowball = Engine.Prefab("Snowball", s =>
            {
                s.AddComponent<Rigidbody>();
                s.AddComponent<SphereCollider>().isTrigger = true;
                s.AddComponent<SnowballScript>().snowball_hit_prefab = Engine.Prefab("Splash", null);
            });
            thrower.snowballHitParticle = Engine.Prefab("Hit", null);

            spawners = new GameObject("Spawners");
            spawners.AddComponent<LevelController>();
            SpawnEnemyScript enemies = spawners.AddComponent<SpawnEnemyScript>();
            enemies.spawnPoints = new GameObject[6];
            for (int i = 0; i < 6; i++)
            {
                enemies.spawnPoints[i] = new GameObject("Spawn " + i);
                enemies.spawnPoints[i].transform.position = new Vector3(i < 3 ? -20f : 20f, 0f, new[] { 20f, 10f, 5f }[i % 3]);
            }
            enemies.enemies = new[] { Engine.Prefab("Snowman", Snowman) };
            SpawnAnimalsScript animals = spawners.AddComponent<SpawnAnimalsScript>();
            animals.floorSpawners = animals.airSpawners = enemies.spawnPoints;
            animals.floorAnimals = new[] { Engine.Prefab("Fox", a => { a.tag = "Animal"; a.AddComponent<Animator>(); a.AddComponent<AnimalScript>(); a.AddComponent<SphereCollider>().isTrigger = true; }) };
            animals.airAnimals = new[] { Engine.Prefab("Owl", a => a.AddComponent<AirAnimalScript>()) };
            SpawnItemsScript items = spawners.AddComponent<SpawnItemsScript>();
            items.spawnPoints = enemies.spawnPoints;
            items.items = new[] { Engine.Prefab("Booster", b => b.AddComponent<ItemsScript>()) };

            GameController<SnowballMain>("Snowball");
        }

        /// <summary>A snowman: walking body with animator, a body and a hat to hit, the throwing hand.</summary>
        private static void Snowman(GameObject snowman)
        {
            snowman.AddComponent<Animator>();
            snowman.AddComponent<Rigidbody>();
            EnemyScript enemy = snowman.AddComponent<EnemyScript>();
            enemy.speed = 20f;
            enemy.snowball = Engine.Prefab("Enemy Snowball", s => { s.AddComponent<Rigidbody>(); s.AddComponent<EnemySnowball>(); });
            enemy.shootingHandPos = Child(snowman, "Hand");
            Part(snowman, "Body", "Enemy", 1f);
            Part(snowman, "Hat", "HatEnemy", 2.2f);
        }

        private static void Part(GameObject snowman, string name, string tag, float height)
        {
            GameObject part = Child(snowman, name);
            part.tag = tag;
            part.transform.localPosition = new Vector3(0f, height, 0f);
            part.AddComponent<SphereCollider>().isTrigger = true;
        }

        private static GameObject Arrows(GameObject cursor, string name)
        {
            GameObject arrows = Hidden(cursor, name);
            arrows.AddComponent<Image>();
            return arrows;
        }
    }
}
