using System;
using Control.Games;
using Games.TicToc;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// TicToc: the paddle follows the hand along x; a ball sent back scores 10, a ball past
    /// the opponent 150, a ball past the player nothing.
    /// </summary>
    public class TicTocTests : PlayTest
    {
        /// <summary>The paddle's gain: hand position -1..1 to world x.</summary>
        private const float Gain = 0.9f;

        /// <summary>Half a paddle (scale 0.3) plus half a ball (Medium: 0.11): the reach of a contact.</summary>
        private const float Reach = 0.15f + 0.055f;

        private GameObject paddle, opponent, leftWall, rightWall;

        public override void Dispose()
        {
            base.Dispose();
            TicTocLocationPointer.MainScript = null;
        }

        [Fact]
        public void ReturnsAndWonPointsScoreAndLostPointsDoNot()
        {
            TicTocMain game = StartGame<TicTocMain>(TherapyScenarios.TicToc, 90, Difficulty.Medium, -1, BuildScene);

            // The first ball is let through: the opponent's point, and the next ball comes to the player.
            TicTocBall ball = Served(game);
            Fly(ball, false, () => ball.transform.position.y < -1.5f);
            Assert.Equal(0, game.score);

            // Then rallies: the hand keeps the paddle under the ball, until the opponent misses.
            int returns = 0;
            ball = Served(game);
            Assert.True(ball.goingToPlayer);
            while (true)
            {
                Fly(ball, true, () => ball.transform.position.y <= paddle.transform.position.y + 0.05f);
                Assert.Equal(ball.transform.position.x, paddle.transform.position.x, 0.01f);
                Contact(ball, paddle);
                returns++;
                Assert.Equal(10 * returns, game.score);
                Assert.False(ball.goingToPlayer);
                Fly(ball, true, () => ball.transform.position.y >= opponent.transform.position.y - 0.05f);
                if (Mathf.Abs(ball.transform.position.x - opponent.transform.position.x) >= Reach)
                {
                    break;
                }
                Contact(ball, opponent);
                Send(opponent.GetComponent<TicTocEnemy>(), "OnCollisionEnter2D", Collisions.With2D(ball.gameObject));
            }
            Fly(ball, true, () => game.score > 10 * returns);
            Assert.Equal(10 * returns + 150, game.score);
            Assert.Equal(game.score, (int)game.GetComponentInChildren<GameUI>().gameOverlay.score);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.TicToc, (int)Difficulty.Medium, 10 * returns + 150, 90, 90, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.SetTime, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>The next ball, once it has faded in and is under way.</summary>
        private static TicTocBall Served(TicTocMain game)
        {
            TicTocBall ball = null;
            RunUntil(() => (ball = game.GetComponentInChildren<TicTocBall>()) != null && ball.GetComponent<CircleCollider2D>().enabled
                && ball.GetComponent<Rigidbody2D>().linearVelocity != Vector2.zero, "a ball under way", 10f);
            return ball;
        }

        /// <summary>
        /// The physics engine's part, which the stand-in leaves to tests: runs frames moving the
        /// ball by its velocity and bouncing it off the side walls, with the hand keeping the
        /// paddle under the ball or well away from it.
        /// </summary>
        private void Fly(TicTocBall ball, bool follow, Func<bool> until)
        {
            RunUntil(() =>
            {
                if (until())
                {
                    return true;
                }
                Rigidbody2D body = ball.GetComponent<Rigidbody2D>();
                ball.transform.position += (Vector3)(body.linearVelocity * Time.deltaTime);
                float x = ball.transform.position.x;
                if ((x < -0.9f && body.linearVelocity.x < 0f) || (x > 0.9f && body.linearVelocity.x > 0f))
                {
                    Contact(ball, x < 0f ? leftWall : rightWall);
                }
                Hand((follow ? x : x > 0f ? x - 0.6f : x + 0.6f) / Gain, 0f);
                return false;
            }, "the ball's flight", 20f);
        }

        private static void Contact(TicTocBall ball, GameObject other)
        {
            Send(ball, "OnCollisionEnter2D", Collisions.With2D(other));
            Engine.Step();
        }

        /// <summary>
        /// The TicToc scene: the player's paddle below, the opponent above, the side walls, the
        /// camera, and the controller with the ball prefab (body, collider, sounds, particles).
        /// </summary>
        private void BuildScene()
        {
            paddle = Paddle("Player", -1f);
            paddle.AddComponent<TicTocPlayer>();
            opponent = Paddle("Opponent", 1f);
            leftWall = Wall(-1f);
            rightWall = Wall(1f);
            Wire(opponent.AddComponent<TicTocEnemy>(), "_leftWall", leftWall, "_rightWall", rightWall);

            GameObject ball = Engine.Prefab("Ball", b =>
            {
                b.tag = "Ball";
                b.AddComponent<SpriteRenderer>();
                b.AddComponent<CircleCollider2D>();
                b.AddComponent<Rigidbody2D>();
                AudioClip[] clips = { Clip("Pop", 0.5f), Clip("Start", 0.5f), Clip("Win", 0.5f), Clip("Lose", 0.5f) };
                Wire(b.AddComponent<TicTocBall>(), "ballPopSound", new[] { clips[0] }, "startClip", clips[1], "winClip", clips[2], "loseClip", clips[3],
                    "soundPlayer", b.AddComponent<AudioSource>(), "explosionPlayer", Ui<AudioSource>(b, "Explosion"),
                    "destroyPartcileSystem", Particles(b, "Destroy"), "createPartcileSystem", Particles(b, "Create"));
            });

            TicTocMain game = GameController<TicTocMain>("TicToc");
            game.Player = paddle;
            game.Enemy = opponent;
            Wire(game, "ballPrefab", ball, "gameCamera", new GameObject("Main Camera"));
        }

        private static GameObject Paddle(string tag, float y)
        {
            GameObject paddle = new GameObject(tag);
            paddle.tag = tag;
            paddle.transform.position = new Vector3(0f, y, 0f);
            paddle.transform.localScale = new Vector3(0.3f, 0.05f, 1f);
            paddle.AddComponent<BoxCollider2D>();
            return paddle;
        }

        private static GameObject Wall(float x)
        {
            GameObject wall = new GameObject("Wall");
            wall.tag = "Wall";
            wall.transform.position = new Vector3(x, 0f, 0f);
            wall.transform.localScale = new Vector3(0.2f, 3f, 1f);
            wall.AddComponent<BoxCollider2D>();
            return wall;
        }

        /// <summary>A particle system lasting 1 s with 0.5 s particles: the ball fades in and out over 1.5 s.</summary>
        private static ParticleSystem Particles(GameObject ball, string name)
        {
            ParticleSystem particles = Ui<ParticleSystem>(ball, name);
            ParticleSystem.MainModule main = particles.main;
            main.duration = 1f;
            main.startLifetime = 0.5f;
            return particles;
        }

    }
}
