/*
 * Drives one block-breaker ball. Start scales the ball by difficulty and registers it with the
 * main script through ThBlockBreaker_Pointer. When it is the only ball, it fades in with particles
 * and a start sound before launching. Each trigger contact plays a throttled hit sound and
 * reflects the velocity away from the collider's closest point. Paddle contacts also bend the
 * horizontal speed according to where the ball lands. Falling below the floor or leaving the play
 * area runs DestroyBall, which reports misses, plays pop effects, then unregisters and destroys
 * the ball.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Games.BlockBreaker
{
    public class ThBlockBreaker_Ball : MonoBehaviour
    {
        [SerializeField]
        private AudioClip[] objectHitSound;
        [SerializeField]
        private AudioClip[] ballPopSound;
        [SerializeField]
        private AudioClip startClip;
        [SerializeField]
        private AudioSource soundPlayer;
        [SerializeField]
        private SpriteRenderer ballRenderer;
        [SerializeField]
        private Collider2D ballCollider;

        [SerializeField]
        private ParticleSystem destroyPartcileSystem;
        [SerializeField]
        private ParticleSystem createPartcileSystem;

        private bool ballDestroyed = false;

        private Rigidbody2D ballRigidbody;

        private bool canPlaySound = true;

        /// <summary>
        /// Below y -4.5 counts as a missed ball. Above y 8 or beyond x ±12 the ball is removed
        /// without counting a miss.
        /// </summary>
        private const float yOutOfRangeLimit = -4.5f;
        private const float yTopBounds = 8f;
        private const float xBounds = 12f;

        private float hitCooldownTimer = 0;

        /// <summary>
        /// Holds objects touched within the last 0.05 seconds, so that one contact that fires the
        /// trigger again is ignored.
        /// </summary>
        private List<GameObject> collisionTracker; 

        private void Awake()
        {
            collisionTracker = new List<GameObject>();
            ballRigidbody = GetComponent<Rigidbody2D>();
        }


        private void Start()
        {
            // The ball's scale is 0.25 on Easy, 0.2 on Medium and 0.18 on Hard. Unknown values use
            // 0.25.
            switch(ThBlockBreaker_Pointer.mainScript.difficulty)
            {
                case Difficulty.Easy:
                    SetBallParameters(0.25f);
                    break;
                case Difficulty.Medium:
                    SetBallParameters(0.2f);
                    break;
                case Difficulty.Hard:
                    SetBallParameters(0.18f);
                    break;
                default:
                    SetBallParameters(0.25f);
                    break;
            }

            // Registration happens before StartBall reads ballCount to decide between the fade-in
            // and an immediate launch.
            ThBlockBreaker_Pointer.mainScript.AddBall(this.gameObject);
            StartCoroutine(StartBall());
        }


        private void SetBallParameters(float ballSize)
        {
            transform.localScale = new Vector3(ballSize, ballSize, 1);
        }


        private IEnumerator StartBall()
        {
            float xVel, yVel;

            if(ThBlockBreaker_Pointer.mainScript.ballCount <= 1)
            {
                ballRenderer.color = new Color(1, 1, 1, 0);

                createPartcileSystem.Play();

                // The fade lasts the particle duration plus the maximum start lifetime. With
                // values of 1 and 0.5 it lasts 1.5 seconds, and alpha rises by about 0.67 per
                // second.
                float seconds = createPartcileSystem.main.duration + createPartcileSystem.main.startLifetime.constantMax;
                float endtTime = seconds + Time.time;

                float alphaIncrease = 1.0f / seconds;

                while (Time.time < endtTime)
                {
                    ballRenderer.color = new Color(1, 1, 1, ballRenderer.color.a + Time.deltaTime * alphaIncrease);
                    yield return new WaitForFixedUpdate();
                }

                soundPlayer.clip = startClip;
                soundPlayer.Play();
                // The launch waits for half of the start clip. The color is then forced fully
                // opaque, because the accumulated alpha may stop short of 1.
                yield return new WaitForSeconds(startClip.length / 2.0f);
            
                ballRenderer.color = Color.white;
            }
            else
            {
                ballRenderer.color = Color.white;
            }

            // Wait a bit for GameObject to destroy from difficulty level up
            yield return new WaitForFixedUpdate();

            // The initial vertical speed is -1 on Easy, -2 on Medium and -3 on Hard.
            switch (ThBlockBreaker_Pointer.mainScript.difficulty)
            {
                case Difficulty.Easy:
                    yVel = -1f;
                    break;

                case Difficulty.Medium:
                    yVel = -2f;
                    break;

                case Difficulty.Hard:
                    yVel = -3f;
                    break;

                default:
                    yVel = -1f;
                    break;
            }

            // Initialize Ball Velocity
            xVel = Random.Range(0.4f, 2.0f);

            // The integer form of Random.Range excludes its upper bound, so it returns 0 or 1.
            // This gives even odds of launching left or right at a speed between 0.4 and 2.
            if (Random.Range(0, 2) == 0)
                xVel *= -1;
            
            // When more than one ball exists, the new ball launches upward instead of toward the
            // floor.
            if (ThBlockBreaker_Pointer.mainScript.ballCount > 1)
                yVel *= -1;

            ballRigidbody.linearVelocity = new Vector2(xVel, yVel);
        }


        private void Update()
        {
            // DestroyBall sets ballDestroyed before its first yield, so this guard stops later
            // frames from starting the coroutine again.
            if (ballDestroyed)
                return;

            CheckIfOutOfBounds();

            if (hitCooldownTimer > 0)
                hitCooldownTimer -= Time.deltaTime;
        }


        private void CheckIfOutOfBounds()
        {
            if (transform.position.y < yOutOfRangeLimit)
            {
                StartCoroutine(DestroyBall(true));
            }
            else if (transform.position.y > yTopBounds || transform.position.x < -xBounds || transform.position.x > xBounds)
            {
                Debug.LogError(transform.position.ToString() + " is outside bounds.");
                StartCoroutine(DestroyBall(false));
            }
        }

        private IEnumerator SoundCooldown(float seconds)
        {
            canPlaySound = false;

            yield return new WaitForSeconds(seconds);

            canPlaySound = true;
        }


        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (collisionTracker.Contains(collider.gameObject))
            {
                return;
            }

            StartCoroutine(ObjectTimeout(collider.gameObject));

            if (canPlaySound)
            {
                // A random hit clip plays at half volume. SoundCooldown then mutes further hit
                // sounds for 0.1 seconds.
                int p = Random.Range(0, objectHitSound.Length);

                soundPlayer.PlayOneShot(objectHitSound[p], 0.5f);

                StartCoroutine(SoundCooldown(0.1f));
            }               

            ballRigidbody.linearVelocity = GetNewVelocity(collider);

            // BallHit is reported only when the paddle contact leaves the ball moving upward.
            if (collider.gameObject.tag == "Player" && ballRigidbody.linearVelocity.y > 0)
                ThBlockBreaker_Pointer.mainScript.BallHit();           
        }

        /// <summary>
        /// Rounds both positions to two decimals. The sign of ball minus closest point then sets
        /// each velocity component pointing away from the collider. If the ball is at (1.00, 2.10)
        /// and the closest point is (0.98, 2.00), the difference is (0.02, 0.10). y is forced
        /// positive, and x keeps its sign because 0.02 is below 0.05. If the ball is inside the
        /// collider, ClosestPoint returns the ball's own position, so the velocity is unchanged.
        /// </summary>
        private Vector2 GetNewVelocity(Collider2D collider)
        {
            Vector2 ballPosition = new Vector2(transform.position.x, transform.position.y);
            Vector2 ballPositionTwoDecimals = RoundToTwoDecimals(ballPosition);
            Vector2 objectPosition = RoundToTwoDecimals(collider.ClosestPoint(ballPosition));

            float newXVelocity = ballRigidbody.linearVelocity.x;
            float newYVelocity = ballRigidbody.linearVelocity.y;
            Vector2 positionCompare = ballPositionTwoDecimals - objectPosition;

            if (positionCompare.x != 0 && positionCompare.y != 0)
            {
                newYVelocity = ((positionCompare.y) > 0 ? 1 : -1) * Mathf.Abs(newYVelocity);

                if(Mathf.Abs(positionCompare.x) >= 0.05f)
                    newXVelocity = ((positionCompare.x) > 0 ? 1 : -1) * Mathf.Abs(newXVelocity);
            }
            else if (positionCompare.x != 0)
            {
                newXVelocity = ((positionCompare.x) > 0 ? 1 : -1) * Mathf.Abs(newXVelocity);
            }
            else if (positionCompare.y != 0)
            {
                newYVelocity = ((positionCompare.y) > 0 ? 1 : -1) * Mathf.Abs(newYVelocity);
            }

            if (collider.gameObject.tag == "Player")
            {
                Debug.Log(collider.transform);

                newXVelocity = GetModifiedXVelocity(
                                ballRigidbody.linearVelocity.x,
                                newXVelocity,
                                ballPosition,
                                collider.transform.position,
                                collider.bounds.size.x);
            }

            return new Vector2(newXVelocity, newYVelocity);
        }

        /// <summary>
        /// checkRange is a quarter of the paddle's width. A reflected direction, or a hit on the
        /// middle half, keeps the new speed. Otherwise, a ball outside 1.5 * checkRange on the side
        /// it is moving away from is sent back. Any remaining hit is nudged by ±0.8 toward its side
        /// and clamped so that its sign is kept. With a width of 2, a ball at +0.6 moving at -1
        /// becomes -0.2, which is clamped to -0.4. At +0.8 it returns +1.
        /// </summary>
        private float GetModifiedXVelocity(float oldXVelocity, float newXVelocity, Vector2 ballPosition, Vector2 playerPosition, float xScale)
        {
            float checkRange = xScale / 4.0f;

            // Hit on move
            if ((oldXVelocity < 0 && newXVelocity > 0) || (oldXVelocity > 0 && newXVelocity < 0))
            { 
                return newXVelocity;
            }

            // Hit on middle
            if (ballPosition.x >= playerPosition.x - checkRange && ballPosition.x <= playerPosition.x + checkRange)
            {
                return newXVelocity;
            }

            float newdX = 0;

            if (newXVelocity < 0)
            {
                if (ballPosition.x >= playerPosition.x + 3 * checkRange / 2)
                    return -newXVelocity;

                if (ballPosition.x < playerPosition.x)
                    newdX = -0.8f;
                else
                    newdX = 0.8f;
            }
            else
            {
                if (ballPosition.x <= playerPosition.x - 3 * checkRange / 2)
                    return -newXVelocity;

                if (ballPosition.x < playerPosition.x)
                    newdX = -0.8f;
                else
                    newdX = 0.8f;
            }
            
            float minVelocity = (newXVelocity > 0 ? 0.4f : -2f);
            float maxVelocity = (newXVelocity > 0 ? 2f : -0.4f);

            return Mathf.Clamp(newXVelocity + newdX, minVelocity, maxVelocity);
        }

        public IEnumerator DestroyBall(bool BallMissed)
        {
            // The ball is hidden and its collider disabled at once, so it cannot hit or score
            // while the pop effect plays. The wait reuses the create system's duration plus its
            // lifetime.
            int p = Random.Range(0, ballPopSound.Length);
            soundPlayer.clip = ballPopSound[p];
            soundPlayer.Play();
            ballDestroyed = true;
            float seconds = createPartcileSystem.main.duration + createPartcileSystem.main.startLifetime.constantMax;
            float endtTime = seconds + Time.time;

            ballRenderer.enabled = false;
            ballCollider.enabled = false;

            if (BallMissed)
                ThBlockBreaker_Pointer.mainScript.BallMissed();
            

            destroyPartcileSystem.Play();

            while (Time.time < endtTime)
            {
                yield return new WaitForFixedUpdate();
            }

            // Unity's overloaded equality treats a destroyed component as null. This skips
            // unregistering if the ball was destroyed during the wait.
            if (this != null)
            {
                ThBlockBreaker_Pointer.mainScript.RemoveBall(gameObject);
                Destroy(gameObject);
            }
        }

        private Vector2 RoundToTwoDecimals(Vector2 vector)
        {
            // Scales by 100, rounds, and scales back. For example, 1.234 becomes 123.4, then 123,
            // then 1.23.
            float newX = Mathf.Round(vector.x * 100) * 0.01f;
            float newY = Mathf.Round(vector.y * 100) * 0.01f;
            return new Vector2(newX, newY);
        }


        private IEnumerator ObjectTimeout(GameObject otherObject)
        {
            collisionTracker.Add(otherObject);

            yield return new WaitForSeconds(0.05f);

            if(collisionTracker.Contains(otherObject))
                collisionTracker.Remove(otherObject);
        }
    }
}
