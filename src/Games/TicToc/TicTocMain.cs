/*
 * Controller for a ball game. Awake reads the difficulty and registers this instance as
 * TicTocLocationPointer.MainScript; Start builds the UI, spawns the first ball and, for a joint
 * that is not horizontal, rotates the camera by 90 degrees. InstantiateNewBall creates each ball
 * at the origin, passes ballToEnemy to its ActivateBall and hands the ball to the enemy through
 * SetBall. Hits score 10 and player goals 150.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Games.TicToc
{
    public class TicTocMain : AbstractGameController
    {
        public GameObject Player;
        public GameObject Enemy;

        public int BallCount { get; set; }
        public bool AdvancedGraphics { get; set; } = true;
        public AudioClip hit, gameComplete;

        [SerializeField] private GameObject ballPrefab;

        [SerializeField] private GameObject gameCamera;

        private Vector3 startingPosition = new Vector3(0, 0, 0);
        private const float BallScale = 1.2f;
        private float _introTime;
        private GameObject _ball, _adaptiveScr;

        private void Awake()
        {
            difficulty = Control.LocationPointer.scenarioLoader.GetCurrentDifficulty();
            // Registered in Awake, before any Start method runs.
            TicTocLocationPointer.MainScript = this;
        }

        void Start()
        {
            SetupGameUI();
            InstantiateNewBall(false);
            SetCameraRotation();
        }

        private void SetCameraRotation()
        {
            // Only joint mode with a joint that IsJointHorizontal reports as non-horizontal
            // rotates the camera: +90 about z for the Left arm, -90 for any other arm.
            if (Control.LocationPointer.handMovementScript.deviceModeValue == DeviceMode.JointMode &&
                !Control.Trigonometry.IsJointHorizontal(Control.LocationPointer.handMovementScript.jointTypeValue))
            {
                if (Control.LocationPointer.handMovementScript.selectedArmValue == SelectedArm.Left)
                    gameCamera.transform.Rotate(0, 0, 90);
                else
                    gameCamera.transform.Rotate(0, 0, -90);
            }
        }

        public void UpdateScoreHit()
        {
            AddScore(10);
        }

        public void PlayerScored()
        {
            AddScore(150);
        }

        public void InstantiateNewBall(bool ballToEnemy)
        {
            // Each ball is parented to this controller at startingPosition, the origin.
            GameObject ball = Instantiate(ballPrefab, startingPosition, Quaternion.identity, transform);
            ball.GetComponent<TicTocBall>().ActivateBall(ballToEnemy);
            Enemy.GetComponent<TicTocEnemy>().SetBall(ball);
        }
    }
}
