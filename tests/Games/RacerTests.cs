using Control.Games;
using Games.Racer;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// Racer: the hand steers the car across the road; a platform passed without hitting an
    /// obstacle, a coin and a ramp jump score; an obstacle slows the car and costs the platform's
    /// points.
    /// </summary>
    public class RacerTests : PlayTest
    {
        /// <summary>The car's steering gain: hand position -1..1 to road x.</summary>
        private const float Gain = 13.5f;

        private RacerMain main;
        private RacerPlayerMovement car;
        private RacerSpawnObjects spawner;
        private GameObject ground, track;

        [Fact]
        public void CoinsRampsAndCleanPlatformsScoreObstaclesSlowAndTheRoundIsSaved()
        {
            main = StartGame<RacerMain>(TherapyScenarios.Racer, 60, Difficulty.Medium, -1, BuildScene);
            Send(car, "OnCollisionEnter", Collisions.With(ground));
            Assert.Equal(1, track.transform.childCount);
            Transform first = track.transform.GetChild(0);

            // The first platform's end reaches the spawner: 5 for a clean platform, and the next one.
            Send(spawner, "OnTriggerEnter", first.Find("End").GetComponent<Collider>());
            Assert.Equal(5, main.score);
            Assert.Equal(2, track.transform.childCount);

            // Steered onto the coin, and over the ramp: 50 and 100, and the car jumps.
            Steer(first.Find("Coin").position.x);
            Send(car, "OnCollisionEnter", Collisions.With(first.Find("Coin").gameObject));
            Assert.Equal(55, main.score);
            Steer(first.Find("Ramp").position.x);
            Send(car, "OnTriggerEnter", first.Find("Ramp").GetComponent<Collider>());
            Assert.Equal(155, main.score);
            Assert.True(car.GetComponent<Rigidbody>().linearVelocity.y > 0f);
            Send(car, "OnCollisionEnter", Collisions.With(ground));

            // Steered into an obstacle: the road slows down, and the platform pays nothing.
            Steer(first.Find("Obstacle").position.x);
            Send(car, "OnCollisionEnter", Collisions.With(first.Find("Obstacle").gameObject));
            Assert.True(spawner.platformSpeed < 2f);
            Send(spawner, "OnTriggerEnter", track.transform.GetChild(1).Find("End").GetComponent<Collider>());
            Assert.Equal(155, main.score);
            Assert.Equal(155, (int)main.GetComponentInChildren<GameUI>().gameOverlay.score);
            RunUntil(() => spawner.platformSpeed == 5f, "the speed to recover", 5f);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.Racer, (int)Difficulty.Medium, 155, 60, 60, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.TimePlayed, session.SetTime, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>Moves the hand until the car has driven to road position x.</summary>
        private void Steer(float x)
        {
            Hand(x / Gain, 0f);
            RunUntil(() => Mathf.Abs(car.transform.position.x - x) < 0.01f, "the car to reach x " + x, 3f);
        }

        /// <summary>
        /// The Racer scene: the lighting and sky the levels change, the ground, the spawner with the
        /// road platforms (a coin, a ramp, an obstacle and the end mark on each) and the finish,
        /// the car with its wheels, and the chase camera.
        /// </summary>
        private void BuildScene()
        {
            GameObject platform = Engine.Prefab("Platform", p =>
            {
                Piece(p, "Coin", "Coin", 6f).AddComponent<RacerCoinRotate>();
                GameObject ramp = Piece(p, "Ramp", "Ramp", 0f);
                Fields.Set(ramp.AddComponent<RacerRamp>(), "stonesCollider", Piece(ramp, "Stones", "Untagged", 0f).GetComponent<Collider>());
                Piece(p, "Obstacle", "Obstacle", -6f);
                Piece(p, "End", "PlatformEnd", 0f);
            });
            GameObject finish = Engine.Prefab("Finish", p => Piece(p, "End", "PlatformEnd", 0f));
            GameObject boom = Engine.Prefab("Boom Cloud", p => p.AddComponent<ParticleSystem>());

            ground = new GameObject("Ground") { tag = "Ground" };
            ground.AddComponent<SphereCollider>();
            RacerGroundMovement road = ground.AddComponent<RacerGroundMovement>();
            road.first = true;
            road.Trees = Hidden(ground, "Trees");
            track = new GameObject("Track");
            GameObject spawn = new GameObject("Spawner");
            spawn.transform.position = new Vector3(0f, 0f, 60f);
            spawn.AddComponent<SphereCollider>().isTrigger = true;
            spawner = spawn.AddComponent<RacerSpawnObjects>();
            spawner.obj = new[] { platform };
            spawner.finishObj = finish;
            Fields.Set(spawner, "objectParent", track);

            GameObject camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            Skybox sky = camera.AddComponent<Skybox>();
            RacerCameraMovement chase = camera.AddComponent<RacerCameraMovement>();
            chase.distance = 10f;
            chase.height = 8f;

            RacerMain game = GameController<RacerMain>("Racer");
            GameObject sun = Child(game.gameObject, "Sun");
            sun.AddComponent<Light>();
            GameObject lights = Hidden(game.gameObject, "Car Lights");
            lights.AddComponent<AudioSource>();
            game.Sun = sun;
            game.Carlights = lights;
            game.Rain = Hidden(game.gameObject, "Rain");
            game.Smoke = Child(game.gameObject, "Smoke");
            game.SkyboxObj = sky;
            game.SkyboxMat = new Material(Shader.Find("Skybox/Procedural"));
            game.Road = new Material(Shader.Find("Standard"));
            game.roadAdvTexture = new Texture2D(4, 4);
            game.roadSimpleTexture = new Texture2D(4, 4);
            game.spawn_script = spawner;

            GameObject body = new GameObject("Car");
            body.transform.position = new Vector3(0f, 1.6f, 0f);
            body.AddComponent<Rigidbody>();
            body.AddComponent<AudioSource>();
            body.AddComponent<Animator>();
            car = body.AddComponent<RacerPlayerMovement>();
            GameObject front = Child(body, "Front Wheels"), back = Child(body, "Back Wheels");
            front.AddComponent<RacerWheelSpinning>().spawn_script = spawner;
            back.AddComponent<RacerWheelSpinning>().spawn_script = spawner;
            car.spawn_script = spawner;
            car.mainCamera = camera;
            car.boomClouds = new[] { boom };
            car.MainScript = game.gameObject;
            Wire(car, "anim", body.GetComponent<Animator>(), "frontWheels", front, "backWheels", back,
                "crash_sound", Clip("Crash"), "coin_sound", Clip("Coin"), "jumpSound", Clip("Jump"));
            chase.target = body.transform;
        }


        /// <summary>A tagged piece of a platform with its collider, at road position x.</summary>
        private static GameObject Piece(GameObject parent, string name, string tag, float x)
        {
            GameObject piece = Child(parent, name);
            piece.tag = tag;
            piece.transform.localPosition = new Vector3(x, 0f, 0f);
            piece.AddComponent<SphereCollider>();
            return piece;
        }
    }
}
