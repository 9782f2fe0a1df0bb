using System;
using System.Collections;
using Control;
using UnityEngine;

namespace Games.TicToc
{
    /// <summary>
    /// The computer paddle. It predicts where the ball will cross its y, including wall bounces,
    /// and adds a random miss offset that grows with each bounce. It idles while the ball moves
    /// away.
    /// </summary>
    public class TicTocEnemy : MonoBehaviour
    {
        /// <summary>
        /// Movement speed in units per second. Start overrides it per difficulty.
        /// </summary>
        private float _speed = 1f;
        [SerializeField]
        private GameObject _leftWall, _rightWall;

        private GameObject _ball;
        
        private float _limitX = .87f;
        private float _offset = .1f;
        
        private float _successfulBounces;

        private bool _targetPositionSet;
        private float _targetPosition;
        
        
        private float _allowedPositionError = .05f;
    
        private float _idleSpeed = 0.5f;
        private float _idleTargetPosition;
        private bool _canIdle = true;

        #region Main methods

        /// <summary>
        /// Called before the first frame of the game.
        /// Used for initialilzing various variables.
        /// </summary>
        private void Start()
        {
            // A larger offset means bigger misses. The default keeps the field values of 0.1 and
            // 1.
            switch (TicTocLocationPointer.MainScript.difficulty)
            {
                case Difficulty.Easy:
                    _offset = .9f;
                    _speed = .5f;
                    break;

                case Difficulty.Medium:
                    _offset = .2f;
                    _speed = 1.5f;
                    break;

                case Difficulty.Hard:
                    _offset = .08f;
                    _speed = 2f;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Called each frame before rendering.
        /// Moves the enemy.
        /// </summary>
        private void Update()
        {
            // There is nothing to track until SetBall is called.
            if (_ball == null) return;
            MoveEnemy();
        }

        #endregion

        /// <summary>
        /// Moves the enemy closer to the destination or straight to the next position.
        /// When the ball is closer, idling ends to help the enemy concentrate on hitting the ball.
        /// </summary>
        private void MoveEnemy()
        {
            // The paddle only tracks a ball that is heading upward and above y 0.3.
            if (!_ball.GetComponent<TicTocBall>().goingToPlayer && _ball.transform.position.y > 0.3f)
            {
                // The target is worked out once per approach, and recomputed after SetBall or a
                // paddle contact.
                if (!_targetPositionSet)
                {
                    SetTargetPosition();
                    return;
                }

                var currentXPosition = transform.position.x;

                // A dead band of ±0.05 keeps the paddle from jittering around the target.
                if (transform.position.x < _targetPosition - _allowedPositionError)
                {
                    currentXPosition += Time.deltaTime * _speed;
                }
                else if (transform.position.x > _targetPosition + _allowedPositionError)
                {
                    currentXPosition -= Time.deltaTime * _speed;
                }

                if (currentXPosition > _limitX)
                {
                    currentXPosition = _limitX;
                }
                else if (currentXPosition < -_limitX)
                {
                    currentXPosition = -_limitX;
                }

                transform.position = new Vector3(currentXPosition, transform.position.y, transform.position.z);
            }
            else
            {
                Idling();
            }
        }

        /// <summary>
        /// Moves the paddle to a random position when ball is far from the enemy.
        /// </summary>
        private void Idling()
        {
            // While a new idle target is pending, idling stops. This also stops extra coroutines
            // from starting.
            if (!_canIdle)
                return;
            var currentXPosition = transform.position.x;

            if (transform.position.x < _idleTargetPosition - _allowedPositionError)
            {
                currentXPosition += Time.deltaTime * _idleSpeed;
            }
            else if (transform.position.x > _idleTargetPosition + _allowedPositionError)
            {
                currentXPosition -= Time.deltaTime * _idleSpeed;
            }
            else
            {
                StartCoroutine(SetNewIdleTarget());
            }

            if (currentXPosition > _limitX)
            {
                currentXPosition = _limitX;
            }
            else if (currentXPosition < -_limitX)
            {
                currentXPosition = -_limitX;
            }

            transform.position = new Vector3(currentXPosition, transform.position.y, transform.position.z);
        }
        
        /// <summary>
        /// Sets a new target for the paddle while idling.
        /// </summary>
        /// <returns>Coroutine.</returns>
        private IEnumerator SetNewIdleTarget()
        {
            _canIdle = false;
            // Waits between 0 and 0.2 s, then picks a target within ±_limitX.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.2f));
            _idleTargetPosition = UnityEngine.Random.Range(-_limitX, _limitX);
            _canIdle = true;
        }

        /// <summary>
        /// Sets the paddle's target.
        /// </summary>
        private void SetTargetPosition()
        {
            Vector2 ballVelocity = _ball.GetComponent<Rigidbody2D>().linearVelocity;
            Vector3 ballPosition = _ball.transform.position;
            var enemyYPosition = transform.position.y;


            _targetPosition = GetTargetPosition(ballVelocity, ballPosition, enemyYPosition);


            // The offset is a random value up to _offset times the bounce count. On Hard, five
            // bounces allow up to 0.4.
            float offSetChoice = UnityEngine.Random.Range(0, _offset) * _successfulBounces;
            // The cap is 1.2 paddle widths plus the ball width. A paddle scale of 0.3 and a ball
            // of 0.08 give 0.44.
            var maxOffset = 1.2f * transform.localScale.x + _ball.transform.localScale.x;
            

            if (offSetChoice > maxOffset)
            {
                offSetChoice = maxOffset;
            }

            // Random.Range with ints excludes the upper bound, so this returns 0 or 1 and the side
            // is a coin flip.
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                _targetPosition -= offSetChoice;
            }
            else
            {
                _targetPosition += offSetChoice;
            }

            _targetPositionSet = true;
        }

        /// <summary>
        /// Estimated target position for the enemy's paddle.
        /// </summary>
        /// <param name="ballVelocity">Velocity vector of the ball.</param>
        /// <param name="ballPosition">Position vector of the ball.</param>
        /// <param name="enemyYPosition">Y position of the enemy's paddle.</param>
        /// <returns>The estimated target position for the enemy's paddle as a float.</returns>
        private float GetTargetPosition(Vector2 ballVelocity, Vector2 ballPosition, float enemyYPosition)
        {
            // Straight-line extrapolation to the paddle's y. A ball at (0.2, 0.4) moving (0.5, 1)
            // toward y 1.0 gives 0.2 + 0.6 × 0.5 = 0.5.
            float estX = ballPosition.x + ((enemyYPosition - ballPosition.y) * ballVelocity.x / ballVelocity.y);
            

            if (!BallWillHitWall(ballVelocity.x, estX))
            {
                return estX;
            }
            else
            {
                Vector2 newBallPosition = new Vector2();

                // When the ball would pass a wall, it moves to where it meets that wall's inner
                // face, x is mirrored, and the prediction repeats until it lands between the
                // walls.
                if (ballVelocity.x < 0)
                {
                    newBallPosition.x = GetWallPosition(isLeftWall: true);
                }
                else
                {
                    newBallPosition.x = GetWallPosition(isLeftWall: false);
                }

                // This is the y where the ball's path reaches the wall's x.
                newBallPosition.y = ballPosition.y + ballVelocity.y / ballVelocity.x * (newBallPosition.x - ballPosition.x);
                

                return GetTargetPosition(
                    new Vector2(-ballVelocity.x, ballVelocity.y),
                    newBallPosition,
                    enemyYPosition
                    );
            }
        }

        private bool BallWillHitWall(float ballXVelocity, float estimatedXPosition)
        {
            if (ballXVelocity < 0)
            {
                return estimatedXPosition < GetWallPosition(isLeftWall: true);
            }
            else if (ballXVelocity > 0)
            {
                return estimatedXPosition > GetWallPosition(isLeftWall: false);
            }

            // With zero sideways speed no wall is reached, which ends the recursion.
            return false;
        }

        /// <param name="isLeftWall">Returns the left wall position if true, returns right wall position if false.</param>
        /// <returns>A float of the wall's X axis coordinate.</returns>
        private float GetWallPosition(bool isLeftWall)
        {
            if (isLeftWall)
            {
                // localScale.x is treated as the wall's width, so this is the inner face.
                return _leftWall.transform.position.x + (_leftWall.transform.localScale.x / 2);
            }
            else
            {
                return _rightWall.transform.position.x - (_rightWall.transform.localScale.x / 2);
            }
        }

        /// <param name="ball">Ball game object.</param>
        public void SetBall(GameObject ball)
        {
            // A new ball starts a fresh rally, with no target and no bounces.
            _targetPositionSet = false;
            _ball = ball;
            _successfulBounces = 0;
        }

        /// <summary>
        /// Called when ball collides with the paddle.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.tag == "Ball")
            {
                _targetPositionSet = false;
                // Each contact widens the possible miss offset for the next approach.
                _successfulBounces++;
            }
        }

    }
}
