using System.Linq;
using Control.Games;
using Games.GermBuster;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;

namespace Tests.Games
{
    /// <summary>
    /// GermBuster: the hand keeps the cursor on the germ as it moves along the chosen shape;
    /// once a second the distance between them scores 10, 5, 1 or nothing.
    /// </summary>
    public class GermBusterTests : PlayTest
    {
        /// <summary>The cursor's gain: hand position -1..1 to world units.</summary>
        private const float Gain = 1.3f;

        private GermBusterMain main;

        [Fact]
        public void TheCursorOnTheGermScoresEverySecondByDistance()
        {
            main = StartGame<GermBusterMain>(TherapyScenarios.GermBuster, 30, Difficulty.Medium, 2, BuildScene);

            // On the germ: 10 a second, each with a burst of particles.
            RunUntil(() => Follow(0f) && main.score >= 30, "three scored seconds", 5f);
            Assert.Equal(30, main.score);
            Assert.Equal(3, main.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith(main.VirusParticlePrefab.name)));
            // Set off the germ (outwards from the circle's centre): 5, then 1, then nothing.
            Assert.Equal(5, NextPoints(0.22f));
            Assert.Equal(1, NextPoints(0.3f));
            int score = main.score;
            Engine.RunFor(3f);
            Assert.Equal(score, main.score);
            Assert.Equal(score, (int)main.GetComponentInChildren<GameUI>().gameOverlay.score);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.GermBuster, (int)Difficulty.Medium, score, 30, 2),
                (session.ScenarioId, session.Difficulty, session.Score, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>The hand set where the cursor is the given distance outside the germ, one frame run; true.</summary>
        private bool Follow(float offset)
        {
            Vector3 germ = main.target.transform.position;
            Vector3 at = germ + germ.normalized * offset;
            Hand(at.x / Gain, at.y / Gain);
            Engine.Step();
            return true;
        }

        /// <summary>The points of the next scored second with the cursor the given distance off the germ.</summary>
        private int NextPoints(float offset)
        {
            Follow(offset);
            Follow(offset);
            int score = main.score;
            RunUntil(() => Follow(offset) && main.score != score, "a scored second", 2f);
            return main.score - score;
        }

        /// <summary>
        /// The GermBuster scene: the germ, the cursor and the pattern's background with their
        /// sprites, the four background germs and the particle prefabs. The therapy program test
        /// builds it too.
        /// </summary>
        internal static void BuildScene()
        {
            GermBusterMain game = GameController<GermBusterMain>("GermBuster");
            game.target = Sprited("Germ");
            game.cursor = Sprited("Cursor");
            game.backsphere = Sprited("Pattern");
            game.target_sprites = Sprites(2);
            game.cursor_sprites = Sprites(2);
            game.backsphere_sprites = Sprites(5);
            game.backViruses = new GameObject("Background Germs");
            game.backVirus = Enumerable.Range(0, 4).Select(i =>
            {
                GameObject germ = MenuFixture.Child(game.backViruses, "Germ " + i);
                GermBusterBackVirus pulse = germ.AddComponent<GermBusterBackVirus>();
                pulse.x_amp = pulse.y_amp = 0.1f;
                pulse.x_speed = pulse.y_speed = 2f;
                pulse.z_rotation = 30f;
                return germ;
            }).ToArray();
            game.VirusParticlePrefab = Engine.Prefab("Virus Particles", p => p.AddComponent<ParticleSystem>());
            game.VirusParticleFinalPrefab = Engine.Prefab("Final Particles", p => p.AddComponent<ParticleSystem>());
            game.mainMixerGroup = MixerGroup();
            game.laser_short = Clip("Laser");
        }

        private static GameObject Sprited(string name)
        {
            GameObject go = new GameObject(name);
            MenuFixture.Child(go, "Sprite").AddComponent<SpriteRenderer>();
            return go;
        }
    }
}
