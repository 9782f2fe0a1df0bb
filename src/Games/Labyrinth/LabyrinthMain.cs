/*
 * Links the hand, the maze generator and audio for the labyrinth game. It reads the scenario's
 * difficulty on wake and hands itself to HandCollision on start. It then turns the hand's events
 * into maze generation, end point display, sounds and score.
 */
using UnityEngine;

namespace Games.Labyrinth
{
    public class LabyrinthMain : AbstractGameController
    {
        [SerializeField] private AudioClip _endReachedSound;
        [SerializeField] private AudioClip _wallHitSound;

        [SerializeField] private GameObject _hand;

        private HandCollision _handCollision;
        private LabyrinthGenerator _generator;
        private AudioSource _audioSource;

        private void Awake()
        {
            difficulty = Control.LocationPointer.scenarioLoader.GetCurrentDifficulty();
            _handCollision = _hand.GetComponent<HandCollision>();
            _generator = GetComponent<LabyrinthGenerator>();
            _audioSource = GetComponent<AudioSource>();
        }

        // Start is called before the first frame update
        void Start()
        {
            SetupGameUI();
            // Until this runs, HandCollision ignores all contacts.
            _handCollision.mainScript = this;
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void GenerateLabyrinth()
        {
            _generator.GenerateLabyrinth(difficulty);
        }

        public void WallHit()
        {
            _audioSource.PlayOneShot(_wallHitSound);
        }

        /// <summary>
        /// A run with no wall hit earns 30 on top of the 10 per path block. The maze is then
        /// destroyed, and HandCollision reactivates the start point for the next round.
        /// </summary>
        public void EndPointReached(bool wallHit)
        {
            if (!wallHit)
            {
                AddScore(30);
            }

            _audioSource.PlayOneShot(_endReachedSound);
            _generator.DeleteLabyrinth();

        }

        public void ShowEndPoint()
        {
            _generator.ShowEndPoint();
        }
    }
}
