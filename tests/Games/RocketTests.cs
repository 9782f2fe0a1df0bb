using System.Linq;
using Control;
using Control.Games;
using Games;
using Games.Rocket;
using TMPro;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;
using RocketPlayer = Games.Rocket.PlayerController;

namespace Tests.Games
{
    /// <summary>
    /// RocketDelivery: the hand flies the rocket to the package, which it takes on contact
    /// (or, with force input, while the grip is squeezed), and on to the marked planet; the
    /// delivery scores and new planets come.
    /// </summary>
    public class RocketTests : PlayTest
    {
        /// <summary>The rocket's position per unit of hand position: RocketMain's gain times PlayerController's scale.</summary>
        private static readonly Vector2 Gain = new Vector2(1.5f * 6f, 1.5f * 3.2f);

        private RocketMain main;
        private Transform spawners;

        [Fact]
        public void PackagesTakenToTheMarkedPlanetScoreAndTheRoundIsSaved()
        {
            main = StartGame<RocketMain>(TherapyScenarios.RocketDelivery, 60, Difficulty.Medium, -1, BuildScene);
            Deliver(() => { });
            Assert.Equal(15, main.score);

            // With force input (as the force setter leaves it) the package stays only while the
            // grip is squeezed: let go, it is dropped.
            LocationPointer.handMovementScript.forceEnabled = true;
            PackageController package = Package();
            Fly(package.transform.position);
            Squeeze();
            Engine.Step(2);
            Send(package, "OnTriggerStay", Rocket().GetComponent<Collider>());
            Squeeze(false);
            Engine.Step(2);
            Fly(new Vector3(0f, -2f, 0f));
            Engine.Step(30);
            Assert.True(Vector3.Distance(package.transform.position, Rocket().transform.position) > 1f);
            Deliver(() => Squeeze());
            Assert.Equal(30, main.score);

            // A package handed over in the round's last moments would finish shrinking during the
            // end window: it is not scored, and the round saves what the end window shows.
            GameOverlay overlay = main.GetComponentInChildren<GameUI>().gameOverlay;
            (PackageController last, PlanetController planet) = Carry(() => Squeeze());
            RunUntil(() => overlay.seconds > 59.8f, "the round's last moments");
            Send(planet, "OnTriggerStay", last.GetComponent<Collider>());
            RunUntil(() => Fields.Get<GameObject>(overlay, "_gameOverScreenBlocker").activeSelf, "the end window");
            Engine.Step(60);
            Assert.Equal("30", Fields.Get<TextMeshProUGUI>(overlay, "_endWindowScoreTMP").text);
            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.RocketDelivery, (int)Difficulty.Medium, 30, 60, 60, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.TimePlayed, session.SetTime, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>Carries a package to the marked planet, hands it over, and waits for the delivery and new planets.</summary>
        private void Deliver(System.Action grasp)
        {
            (PackageController package, PlanetController planet) = Carry(grasp);
            Send(planet, "OnTriggerStay", package.GetComponent<Collider>());
            int score = main.score;
            RunUntil(() => main.score > score, "the delivery", 3f);
            Assert.DoesNotContain(planet, Planets());
            Squeeze(false);
            RunUntil(() => Package() != null && Package() != package, "the next package", 3f);
        }

        /// <summary>
        /// Flies to the package, touches it (grasp() first: the squeeze with force input), and flies
        /// to the marked planet with the package in tow.
        /// </summary>
        private (PackageController, PlanetController) Carry(System.Action grasp)
        {
            PackageController package = Package();
            Fly(package.transform.position);
            grasp();
            Engine.Step(2);
            Send(package, "OnTriggerStay", Rocket().GetComponent<Collider>());
            PlanetController planet = Planets().Single(p => p.theChosenOne);
            Transform mark = GameObject.FindGameObjectWithTag("Selector").transform;
            RunUntil(() => Vector3.Distance(planet.transform.position, mark.position) < 0.01f, "the planet at its mark", 3f);
            Fly(planet.transform.position);
            RunUntil(() => Vector3.Distance(package.transform.position, Rocket().transform.position) < 0.05f, "the package to follow", 3f);
            return (package, planet);
        }

        /// <summary>Moves the hand until the rocket is at the point.</summary>
        private void Fly(Vector3 point)
        {
            Hand(point.x / Gain.x, point.y / Gain.y);
            Engine.Step(2);
            Assert.True(Vector2.Distance(point, Rocket().transform.position) < 0.01f);
        }

        private static GameObject Rocket() => GameObject.FindGameObjectWithTag("Player");

        private static PackageController Package() => GameObject.FindGameObjectWithTag("Package")?.GetComponent<PackageController>();

        private PlanetController[] Planets() => spawners.GetComponentsInChildren<PlanetController>().Where(p => p != null).ToArray();

        /// <summary>
        /// The Rocket scene: the controller on "ScriptHolder"; "SpawnControler" with the rocket,
        /// package, planet, comet and alien spawners and their prefabs; the home planet, the hidden
        /// platform, the package's spawn point, the ten planet slots and where planets fly to, the
        /// ten comet points and the alien's eleven exits.
        /// </summary>
        private void BuildScene()
        {
            GameObject explosion = Engine.Prefab("Explosion", p => p.AddComponent<ParticleSystem>());
            GameObject rocket = Engine.Prefab("RocketPrefab", p =>
            {
                p.tag = "Player";
                p.AddComponent<SphereCollider>().isTrigger = true;
                p.AddComponent<Animator>();
                p.AddComponent<RocketPlayer>().explosion = explosion;
            });
            GameObject package = Engine.Prefab("PackagePrefab", p =>
            {
                p.tag = "Package";
                p.AddComponent<SphereCollider>();
                p.AddComponent<PackageController>();
            });
            GameObject[] planets = Enumerable.Range(1, 3).Select(i => Engine.Prefab("Planet " + i, p =>
            {
                p.tag = "Planets";
                p.AddComponent<SphereCollider>().isTrigger = true;
                p.AddComponent<PlanetController>();
            })).ToArray();
            GameObject selection = Engine.Prefab("Selection", p =>
            {
                p.tag = "Selector";
                p.AddComponent<MeshRenderer>();
                p.AddComponent<SelectionController>();
            });
            GameObject comet = Engine.Prefab("Comet", p =>
            {
                p.tag = "Comet";
                p.AddComponent<SphereCollider>().isTrigger = true;
                p.AddComponent<CometController>();
            });
            GameObject alien = Engine.Prefab("Alien", p =>
            {
                p.tag = "Enemy";
                p.AddComponent<Animator>();
                p.AddComponent<EnemyController>();
            });

            GameObject home = new GameObject("Earth") { tag = "Planet" };
            home.transform.position = new Vector3(0f, -9f, 0f);
            home.AddComponent<SphereCollider>();
            GameObject platform = new GameObject("Platform") { tag = "Platform" };
            platform.AddComponent<MeshRenderer>();
            platform.AddComponent<SphereCollider>();
            Point("PacketSpawner", -4.5f, 2.4f);
            GameObject[] starts = new GameObject[10], ends = new GameObject[10], comets = new GameObject[10];
            for (int i = 0; i < 10; i++)
            {
                float x = -8.1f + 1.8f * i;
                starts[i] = Point("PlanetSpawner" + (i + 1), x * 1.3f, -7f);
                ends[i] = Point("PlanetPoint" + (i + 1), x, -3f);
                comets[i] = Point("CometSpawner" + i, 12f * Mathf.Cos(0.2f * Mathf.PI * i), 12f * Mathf.Sin(0.2f * Mathf.PI * i));
            }
            for (int i = 1; i <= 11; i++)
            {
                Point("EnemyExit" + i, -12f + 2.4f * (i - 1), 7f);
            }

            GameObject spawn = new GameObject("SpawnControler");
            spawners = spawn.transform;
            spawn.AddComponent<PlayerSpawner>().obj = rocket;
            spawn.AddComponent<PackageSpawner>().obj = new[] { package };
            PlanetsSpawner planetsSpawner = spawn.AddComponent<PlanetsSpawner>();
            planetsSpawner.spawnStartingPoints = starts;
            planetsSpawner.moveToPoint = ends;
            planetsSpawner.obj = planets;
            planetsSpawner.selection = selection;
            CometSpawner cometSpawner = spawn.AddComponent<CometSpawner>();
            cometSpawner.obj = new[] { comet };
            cometSpawner.spawnPoints = comets;
            EnemySpawner enemySpawner = spawn.AddComponent<EnemySpawner>();
            enemySpawner.obj = new[] { alien };
            enemySpawner.spawnPoints = new[] { comets[0], comets[9] };

            RocketMain game = GameController<RocketMain>("ScriptHolder");
            game.gameObject.AddComponent<AudioSource>();
            game.rockets = new[] { rocket };
        }

        private static GameObject Point(string name, float x, float y)
        {
            GameObject point = new GameObject(name);
            point.transform.position = new Vector3(x, y, 0f);
            return point;
        }
    }
}
