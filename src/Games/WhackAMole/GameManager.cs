using Control;
using UnityEngine;

namespace Games.WhackAMole
{
    /// <summary>
    /// Drives whack-a-mole: puts one mole on each spawn point, and each mole then pops up and down
    /// on its own timing. HummerController hits the moles and scores 10 per hit through AddScore.
    /// The round is timed by the GameOverlay, as in every game.
    /// </summary>
    public class GameManager : AbstractGameController
    {
        /// <summary>
        /// A mole with a MoleController and a collider for the hammer's raycast.
        /// </summary>
        [SerializeField] private GameObject molePrefab;

        /// <summary>
        /// The holes. A mole is placed at each one, as its child, in its up position.
        /// </summary>
        [SerializeField] private Transform[] spawnPoints;

        private void Awake()
        {
            // Registers this instance as the one HummerController reaches through the static
            // pointer.
            MoleLocationPointer.mainScript = this;

            difficulty = LocationPointer.scenarioLoader.GetCurrentDifficulty();
        }

        private void Start()
        {
            SetupGameUI();
            SpawnMoles();
        }

        /// <summary>
        /// The harder the game, the shorter a mole stays up: 2 s on Easy, 1.5 s on Medium and
        /// Custom, 1 s on Hard.
        /// </summary>
        private void SpawnMoles()
        {
            float upTime;
            switch (difficulty)
            {
                case Difficulty.Easy:
                    upTime = 2f;
                    break;
                case Difficulty.Hard:
                    upTime = 1f;
                    break;
                default:
                    upTime = 1.5f;
                    break;
            }

            foreach (Transform point in spawnPoints)
            {
                GameObject mole = Instantiate(molePrefab, point.position, point.rotation, point);
                mole.GetComponent<MoleController>().upTime = upTime;
            }
        }
    }
}
