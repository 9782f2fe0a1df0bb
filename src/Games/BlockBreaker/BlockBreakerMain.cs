using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Games.BlockBreaker
{
    /// <summary>
    /// Block breaker controller holding difficulty, score, sound volume and the live balls.
    /// </summary>
    public class BlockBreakerMain : AbstractGameController
    {
        public bool scenarioPaused { get; private set; } = true;
        public int soundVolume { get; private set; } = 5;
        public GameObject ballHolder;
        public int ballCount => allBalls.Count;

        /// Because multiple balls are spawn when hit by ball blocks, all of them need to be stored here
        private List<GameObject> allBalls = new List<GameObject>();
        
        [SerializeField] private GameObject ballPrefab;

        [SerializeField] private ThBlockBreaker_BlockSpawner blockSpawner;
        
        [SerializeField] private AudioListener listener;

        [SerializeField] private AudioSource winAudio;
        [SerializeField] private AudioSource loseAudio;
        
        private void Awake()
        {
            difficulty = Control.LocationPointer.scenarioLoader.GetCurrentDifficulty();
            
            // These both variables are used by other scripts to not have to serialize it all the way
            ThBlockBreaker_Pointer.mainScript = this;
            ThBlockBreaker_Pointer.listener = listener;
        }

        private void Start()
        {
            SetupGameUI();
        }

        public void BallHit()
        {
            // 45 points per ball hit, compared with 10 per destroyed block and 150 per cleared
            // wall.
            AddScore(45);
        }

        public void AddBall(GameObject ballScript)
        {
            allBalls.Add(ballScript);
        }
        
        public void BallMissed()
        {
        }

        /// Removes the missed ball from the list even though already destroyed, and if the ballcount is 0, spawns a new one
        public void RemoveBall(GameObject ballScript)
        {
            loseAudio.Play();
            allBalls.Remove(ballScript);
            
            // A new ball is spawned whenever the last one is lost, so play never runs out of
            // balls.
            if (allBalls.Count <= 0)
                Instantiate(ballPrefab, ballHolder.transform);
        }

        /// Coroutine that allows every remaining ball to be destroyed by the end of a level
        /// Even if they are the worst ball in the world and are the last ball missed
        /// Then spawns the next level
        public IEnumerator PrepareForNextLevel()
        {
            winAudio.Play();
            AddScore(150);
            yield return new WaitForSeconds(1);
            
            // Iterates backwards because destroyed balls may remove themselves from allBalls.
            for (int i = allBalls.Count - 1; i >= 0; i--)
            {
                StartCoroutine(allBalls[i].GetComponent<ThBlockBreaker_Ball>().DestroyBall(false));
            }

            // Short pause so the old balls are gone before the new wall appears.
            yield return new WaitForSeconds(0.5f);
            
            blockSpawner.NextLevel();
        }

        public override void StartScenario()
        {
            base.StartScenario();
            
            // First ball is spawnd
            Instantiate(ballPrefab, ballHolder.transform);
        }
    }
}
