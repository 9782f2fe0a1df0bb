using System.Linq;
using Control.Games;
using Games.Fog;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// Fog: the hand flies the drone up and down (and, on Medium and Hard, sideways between
    /// the lines) to the highlighted fog strip; each strip blown away (hovered over, not flown
    /// through) scores 25, and the photo taken once the picture is clear 50, after which a new
    /// picture of the chosen theme comes.
    /// </summary>
    public class FogTests : PlayTest
    {
        /// <summary>The drone's gains: hand position -1..1 to world x and y.</summary>
        private const float GainX = 9.2f, GainY = 5f;

        /// <summary>The Nature picture theme.</summary>
        private const int Nature = 3;

        private FogMainScript main;
        private FogPlayer drone;
        private FogPhotoCamera photo;
        private SpriteRenderer background;

        [Fact]
        public void ClearedStripsAndThePhotoScoreAndTheRoundIsSaved()
        {
            main = StartGame<FogMainScript>(TherapyScenarios.Fog, 60, Difficulty.Medium, Nature, BuildScene);
            string picture = background.sprite.name;
            Assert.StartsWith("Nature_0", picture);

            // Held still beside it for over a second, then flown straight through at 10 units a
            // second, a strip does not clear.
            FogSegment first = Highlighted();
            FlyThrough(first);
            Assert.Equal(0, main.score);
            Assert.Same(first, Highlighted(wait: false));

            // Medium: eight strips, one highlighted at a time, each cleared by hovering over it.
            for (int strip = 1; strip <= 8; strip++)
            {
                FogSegment segment = Highlighted();
                Fly(0f, segment.transform.position.y);
                RunUntil(() => { Touch(segment); return main.score > 25 * (strip - 1); }, "the strip to clear", 3f);
                Assert.Equal(25 * strip, main.score);
            }
            RunUntil(() => photo.gameObject.activeInHierarchy, "the photo button", 3f);
            Assert.Null(Highlighted(wait: false));

            // Outside the lines the button does not take the photo; between them it does.
            Fly(3f, photo.transform.position.y);
            Send(photo, "OnTriggerStay2D", drone.droneCollider);
            Assert.Equal(200, main.score);
            Fly(0f, photo.transform.position.y);
            Send(photo, "OnTriggerStay2D", drone.droneCollider);
            Assert.Equal(250, main.score);
            Assert.Equal(250f, main.GetComponentInChildren<GameUI>().gameOverlay.score);

            // The fog comes back over a new picture of the same theme.
            RunUntil(() => background.sprite.name != picture, "the next picture", 20f);
            Assert.StartsWith("Nature_0", background.sprite.name);
            Assert.False(photo.gameObject.activeInHierarchy);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.Fog, (int)Difficulty.Medium, 250, 60, 60, Nature),
                (session.ScenarioId, session.Difficulty, session.Score, session.SetTime, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>The strip whose lens is shown, once the game highlights one.</summary>
        private FogSegment Highlighted(bool wait = true)
        {
            FogSegment Lit() => main.GetComponentsInChildren<FogSegment>().SingleOrDefault(s => s.GetComponent<CircleCollider2D>().enabled);
            if (wait)
            {
                RunUntil(() => Lit() != null, "a highlighted strip", 5f);
            }
            return Lit();
        }

        /// <summary>The engine's OnTriggerStay2D for a frame where the drone overlaps the strip's enabled circle.</summary>
        private bool Touch(FogSegment segment)
        {
            CircleCollider2D circle = segment.GetComponent<CircleCollider2D>();
            bool touching = circle.enabled && Vector2.Distance(drone.transform.position, segment.transform.position) < circle.radius + drone.droneCollider.radius;
            if (touching)
            {
                Send(segment, "OnTriggerStay2D", drone.droneCollider);
            }
            return touching;
        }

        /// <summary>
        /// Holds the drone still at x = -2 in the strip's row until 0.05 s past the second whole
        /// second of game time, then flies it to x = 2 at 10 units a second, the hand's position
        /// changing with each 50 Hz device frame and repeated in the frames between.
        /// </summary>
        private void FlyThrough(FogSegment segment)
        {
            float y = segment.transform.position.y;
            Fly(-2f, y);
            float start = Mathf.Floor(Time.time) + 2.05f;
            RunUntil(() => { Touch(segment); return Time.time >= start; }, "the drone to hover", 3f);
            int touched = 0;
            for (float x = -2f; x < 2f; Engine.Step(), touched += Touch(segment) ? 1 : 0)
            {
                x = -2f + 10f * Mathf.Floor((Time.time - start) * 50f) / 50f;
                Hand(x / GainX, y / GainY);
            }
            Assert.True(touched > 0);
        }

        /// <summary>Moves the hand so the drone hovers at (x, y).</summary>
        private void Fly(float x, float y)
        {
            Hand(x / GainX, y / GainY);
            Engine.Step(2);
            Assert.Equal(x, drone.transform.position.x, 0.01f);
            Assert.Equal(y, drone.transform.position.y, 0.01f);
        }

        /// <summary>
        /// The Fog scene: the controller with its two side lines (children 0 and 1), the photo
        /// under the fog, the fog spawner with the strip prefab and the fog texture, the drone
        /// (avatar, rotor, simple avatar) and the photo button, hidden until the picture is clear.
        /// </summary>
        private void BuildScene()
        {
            GameObject strip = Engine.Prefab("Fog Segment", s =>
            {
                CircleCollider2D circle = s.AddComponent<CircleCollider2D>();
                circle.enabled = false;
                circle.isTrigger = true;
                GameObject field = Child(s, "Force Field");
                Wire(s.AddComponent<FogSegment>(), "lens", Hidden(s, "Lens"), "childRenderer", Child(s, "Fog Image").AddComponent<SpriteRenderer>(),
                    "circleCollider2D", circle, "audioSource", s.AddComponent<AudioSource>(), "simpleAudioSource", s.AddComponent<AudioSource>(),
                    "fogParticleSystem", Child(s, "Fog").AddComponent<ParticleSystem>(), "forceField", field.AddComponent<ParticleSystemForceField>());
            });

            FogMainScript game = GameController<FogMainScript>("Fog");
            Child(game.gameObject, "Left Line");
            Child(game.gameObject, "Right Line");
            background = Child(game.gameObject, "Picture").AddComponent<SpriteRenderer>();

            GameObject droneObject = Child(game.gameObject, "Drone");
            droneObject.transform.position = new Vector3(0f, 0f, -1f);
            droneObject.AddComponent<Rigidbody2D>();
            droneObject.AddComponent<CircleCollider2D>().radius = 0.3f;
            Child(droneObject, "Avatar");
            Child(droneObject, "Rotor");
            Child(droneObject, "Simple Avatar");
            drone = droneObject.AddComponent<FogPlayer>();

            GameObject spawnerObject = Child(game.gameObject, "Fog Spawner");
            FogSpawner spawner = spawnerObject.AddComponent<FogSpawner>();

            GameObject pad = Hidden(game.gameObject, "Photo Button");
            pad.transform.position = new Vector3(0f, -3f, 0f);
            pad.AddComponent<SpriteRenderer>();
            pad.AddComponent<BoxCollider2D>().isTrigger = true;
            photo = pad.AddComponent<FogPhotoCamera>();
            AudioSource shutter = pad.AddComponent<AudioSource>();
            shutter.clip = Clip("Shutter", 1f);
            Wire(photo, "mainScript", game, "playerScript", drone, "audioSource", shutter, "simpleSoundSource", pad.AddComponent<AudioSource>());

            Wire(drone, "hoveringInTheAirSound", Clip("Hovering", 1f), "firstLiftOffSound", Clip("Lift Off", 1f),
                "audioSourceOne", droneObject.AddComponent<AudioSource>(), "audioSourceTwo", droneObject.AddComponent<AudioSource>(),
                "propelerMaterials", new[] { Child(droneObject, "Propeller").AddComponent<MeshRenderer>() },
                "circlesRenderer", new[] { Child(droneObject, "Circle").AddComponent<SpriteRenderer>() }, "fogSpawner", spawner);
            Wire(spawner, "mainScript", game, "segmentPrefab", strip, "pressurePad", pad, "fogTexture", new Texture2D(1920, 1080),
                "playerScript", drone);
            Wire(game, "backgroundImage", background, "fogSpawner", spawner, "photoCamera", photo, "pressurePad", pad, "player", drone);
        }

    }
}
