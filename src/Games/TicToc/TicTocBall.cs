/*
 * Runs one ball of the TicToc paddle game from its spawn to a score. ActivateBall sizes the ball
 * by difficulty and starts StartBall, which fades the ball in, plays the start clip and then
 * launches it up or down with a random sideways speed. While ballMoving is set, Update watches for
 * the ball leaving the field, and LateUpdate re-applies the launch vertical speed in the direction
 * given by goingToPlayer, which paddle collisions flip. Leaving the field runs DestroyBall, which
 * plays effects, asks TicTocLocationPointer.MainScript for a new ball and destroys this one.
 */
using Control;
using System;
using System.Collections;
using UnityEngine;

namespace Games.TicToc
{
    public class TicTocBall : MonoBehaviour
    {
        /// <summary>
        /// Read by TicTocEnemy to decide when to chase; true makes KeepSpeed drive the ball toward
        /// negative y.
        /// </summary>
        public bool goingToPlayer = true;

        [SerializeField]
        private AudioClip[] ballPopSound;

        [SerializeField]
        private AudioClip startClip;

        [SerializeField]
        private AudioClip winClip;

        [SerializeField]
        private AudioClip loseClip;

        [SerializeField]
        private AudioSource soundPlayer;

        [SerializeField]
        private AudioSource explosionPlayer;

        [SerializeField]
        private ParticleSystem destroyPartcileSystem;

        [SerializeField]
        private ParticleSystem createPartcileSystem;

        /// <summary>
        /// World y limit: above +1.5 counts as a player score, below -1.5 as an enemy score.
        /// </summary>
        private float outsideValue = 1.5f;

        private Rigidbody2D ballRigidbody;

        private bool ballMoving = false;

        private SpriteRenderer ballRenderer;

        /// <summary>
        /// Velocity saved at the end of each frame; a wall hit rebuilds the velocity from this
        /// rather than from the velocity after contact.
        /// </summary>
        private Vector2 previousSpeed;

        /// <summary>
        /// Absolute vertical speed chosen at launch, which KeepSpeed re-applies every frame so that
        /// bounces never change it.
        /// </summary>
        private float constantSpeed;

        private GameObject player;
        private GameObject enemy;

        private CircleCollider2D ballCollider;

        /// <summary>
        /// Values passed to DestroyBall: true means the ball left over the top.
        /// </summary>
        private const bool ENEMY_SCORED = false, PLAYER_SCORED = true;

        private void Awake()
        {
            ballCollider = GetComponent<CircleCollider2D>();
            ballRenderer = GetComponent<SpriteRenderer>();
            ballRigidbody = GetComponent<Rigidbody2D>();
        }

        /// <summary>
        /// Caches both paddles and scales the ball, which is smaller on harder settings (0.14,
        /// 0.11, 0.08); an unknown difficulty logs an error and uses the medium size.
        /// </summary>
        public void ActivateBall(bool towardsEnemy)
        {
            player = TicTocLocationPointer.MainScript.Player;
            enemy = TicTocLocationPointer.MainScript.Enemy;

            switch (TicTocLocationPointer.MainScript.difficulty)
            {
                case Difficulty.Easy:
                    SetBallParameters(0.14f);
                    break;

                case Difficulty.Medium:
                    SetBallParameters(0.11f);
                    break;

                case Difficulty.Hard:
                    SetBallParameters(0.08f);
                    break;

                default:
                    Debug.LogError($"Difficulty {TicTocLocationPointer.MainScript.difficulty} is not defined.");
                    SetBallParameters(0.11f);
                    break;
            }


            // ballMoving stays false until SetSpeed runs at the end of this coroutine, so the
            // bounds and speed checks skip the intro.
            StartCoroutine(StartBall(towardsEnemy));
        }

        private void Update()
        {
            if (ballMoving)
            {
                HandleOutOfBounds();
            }
        }

        /// <summary>
        /// DestroyBall clears ballMoving before its first yield, so this starts it only once per
        /// ball.
        /// </summary>
        private void HandleOutOfBounds()
        {
            if (transform.position.y > outsideValue)
            {
                StartCoroutine(DestroyBall(PLAYER_SCORED));
            }
            else if (transform.position.y < -outsideValue)
            {
                StartCoroutine(DestroyBall(ENEMY_SCORED));
            }
        }

        private void SetBallParameters(float ballSize)
        {
            transform.localScale = new Vector3(ballSize, ballSize, 1);
        }

        /// <summary>
        /// In advanced mode alpha rises by deltaTime / burningTime and reaches about 1 as the
        /// creation particles end; with a 1 s duration and 0.5 s max lifetime, burningTime is 1.5
        /// and alpha climbs about 0.67 per second. Without advanced mode the ball shows at once but
        /// waits the same time.
        /// </summary>
        private IEnumerator StartBall(bool towardsEnemy)
        {
            if (TicTocLocationPointer.MainScript.AdvancedGraphics)
            {
                ballRenderer.color = new Color(1, 1, 1, 0);
                createPartcileSystem.Play();
            }
            else
            {
                ballRenderer.color = new Color(1, 1, 1, 1);
            }

            var burningTime = createPartcileSystem.main.duration + createPartcileSystem.main.startLifetime.constantMax;
            var endtTime = burningTime + Time.time;
            var alphaIncrease = 1f / burningTime;

            while (Time.time < endtTime)
            {
                if (TicTocLocationPointer.MainScript.AdvancedGraphics)
                {
                    ballRenderer.color = new Color(1, 1, 1, ballRenderer.color.a + Time.deltaTime * alphaIncrease);
                }
                yield return new WaitForFixedUpdate();
            }

            soundPlayer.clip = startClip;
            soundPlayer.Play();

            yield return new WaitForSeconds(startClip.length / 2);

            ballRenderer.color = Color.white;

            yield return new WaitForFixedUpdate();

            SetSpeed(towardsEnemy);
        }

        /// <summary>
        /// Vertical speed is 0.5, 1 or 1.5 by difficulty, made negative toward the player, and x is
        /// random in [-1, 1]; Hard toward the player gives (x, -1.5) with constantSpeed 1.5.
        /// ballMoving is set last so the per-frame checks only see a launched ball.
        /// </summary>
        private void SetSpeed(bool towardsEnemy)
        {
            goingToPlayer = !towardsEnemy;

            float speed;

            switch (TicTocLocationPointer.MainScript.difficulty)
            {
                case Difficulty.Easy:
                    speed = 0.5f;
                    break;

                case Difficulty.Medium:
                    speed = 1f;
                    break;

                case Difficulty.Hard:
                    speed = 1.5f;
                    break;

                default:
                    speed = 1f;
                    break;
            }


            if (goingToPlayer)
            {
                speed *= -1;
            }

            float randomXDirection = UnityEngine.Random.Range(-1f, 1f);

            ballRigidbody.linearVelocity = new Vector2(randomXDirection, speed);

            constantSpeed = Mathf.Abs(speed);

            previousSpeed = ballRigidbody.linearVelocity;

            ballMoving = true;
        }

        private void LateUpdate()
        {
            if (ballMoving)
            {
                KeepSpeed();
                previousSpeed = ballRigidbody.linearVelocity;
            }
        }

        /// <summary>
        /// A wall mirrors x and keeps y. Paddle hits count only from the field side (below the
        /// enemy, above the player), so a touch from behind flips nothing. Only a player hit adds
        /// to the score. The startClip argument is unused because isRandom picks a pop sound.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.tag == "Wall")
            {
                ballRigidbody.linearVelocity = new Vector2(-previousSpeed.x, previousSpeed.y);
            }
            else if (collision.gameObject.tag == "Opponent" && transform.position.y < enemy.transform.position.y)
            {
                PlaySound(startClip, isRandom: true);

                goingToPlayer = true;
            }
            else if (collision.gameObject.tag == "Player" && transform.position.y > player.transform.position.y)
            {
                PlaySound(startClip, isRandom: true);

                TicTocLocationPointer.MainScript.UpdateScoreHit();

                goingToPlayer = false;
            }
        }

        /// <summary>
        /// y is always ±constantSpeed. A non-zero x smaller than 0.05 is raised to ±0.05 (for
        /// example -0.02 becomes -0.05) so the ball keeps drifting sideways; an x of exactly 0 is
        /// kept.
        /// </summary>
        private void KeepSpeed()
        {
            float newYSpeed;

            if (goingToPlayer)
            {
                newYSpeed = -constantSpeed;
            }
            else
            {
                newYSpeed = constantSpeed;
            }

            float newXSpeed = ballRigidbody.linearVelocity.x;

            if (newXSpeed < 0 && Mathf.Abs(newXSpeed) < 0.05)
            {
                newXSpeed = -0.05f;
            }
            else if (newXSpeed > 0 && newXSpeed < 0.05)
            {
                newXSpeed = 0.05f;
            }

            ballRigidbody.linearVelocity = new Vector2(newXSpeed, newYSpeed);
        }

        /// <summary>
        /// Hides the ball and disables its collider at once, waits for the creation particle timing
        /// while the explosion plays, then requests a new ball and destroys itself.
        /// </summary>
        public IEnumerator DestroyBall(bool playerScored)
        {

            explosionPlayer.Play();

            if (playerScored)
            {
                PlaySound(winClip, isRandom: false);
            }
            else
            {
                PlaySound(loseClip, isRandom: false);
            }

            ballMoving = false;

            float waitTime = createPartcileSystem.main.duration + createPartcileSystem.main.startLifetime.constantMax;
            float endTime = waitTime + Time.time;

            ballRenderer.enabled = false;
            ballCollider.enabled = false;

            if (playerScored)
            {
                TicTocLocationPointer.MainScript.PlayerScored();
            }

            destroyPartcileSystem.Play();

            while (Time.time < endTime)
            {
                yield return new WaitForFixedUpdate();
            }

            TicTocLocationPointer.MainScript.InstantiateNewBall(playerScored);

            Destroy(this.gameObject);
        }

        /// <summary>
        /// A random pick ignores audioClip; either way a new clip replaces whatever soundPlayer was
        /// playing.
        /// </summary>
        private void PlaySound(AudioClip audioClip, bool isRandom)
        {
            if (isRandom)
            {
                int index = UnityEngine.Random.Range(0, ballPopSound.Length);

                soundPlayer.clip = ballPopSound[index];
                soundPlayer.Play();
            }
            else
            {
                soundPlayer.clip = audioClip;
                soundPlayer.Play();
            }
        }
    }
}
