/*
 * Spawns track pieces one after another and regulates platform speed. A piece is instantiated in
 * Awake and again whenever a PlatformEnd enters this trigger, with the finish piece used near the
 * end of the duration. _loadedPlatformValues holds the coin and obstacle counts of the last two
 * pieces, index 0 being the older, and coin pickups and obstacle hits decrement them. Obstacle
 * hits cut the speed, and SetSpeed brings it back to the difficulty's average.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Games.Racer
{
    public class RacerSpawnObjects : MonoBehaviour
    {
        /// <summary>
        /// Coin and obstacle counts per prefab, indexed like obj, so obj must not hold more entries
        /// than these 28-entry tables.
        /// </summary>
        private int[] _numOfCoinsOnPrefab = { 1, 0, 0, 1, 0, 0, 1, 0, 1, 0, 0, 2, 0, 0, 3, 0, 1, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1 };
        private int[] _numOfObstaclesOnPrefab = { 8, 2, 3, 2, 2, 3, 5, 3, 1, 1, 0, 0, 3, 3, 0, 2, 0, 3, 4, 1, 1, 2, 6, 3, 9, 7, 6, 6 };
        public GameObject[] obj;
        public GameObject finishObj;
        [System.NonSerialized] public float platformSpeed;

        private float _averageSpeed = 2f, _speedIncrease = 2f;
        private float _endTime = -1f;
        [SerializeField] private GameObject objectParent;
        private List<int[]> _loadedPlatformValues;
        private float _spawnFinishLineTime;

        private bool _obstacleHit;

        public void SetDifficultyAndDuration(Difficulty difficulty, int duration)
        {
            // Before this call _endTime is −1, so SpawnTrack never picks the finish piece and the
            // Awake spawn is always a regular piece.
            _endTime = Time.time + duration;

            switch (difficulty)
            {
                case Difficulty.Easy:
                    _averageSpeed = 3f;
                    _spawnFinishLineTime = 17f;
                    break;
                case Difficulty.Medium:
                    _averageSpeed = 5f;
                    _spawnFinishLineTime = 10f;
                    break;
                case Difficulty.Hard:
                    _averageSpeed = 6.5f;
                    _spawnFinishLineTime = 6f;
                    break;
                default:
                    Debug.LogError($"{difficulty} is not a valid difficulty");
                    break;
            }
            platformSpeed = _averageSpeed;
        }

        public void TemporaryReduceSpeed()
        {
            // Cuts speed to a third, e.g. 5 → 1.65; at 2 per second, SetSpeed needs about 1.6 s to
            // get back within 0.1 of 5.
            platformSpeed *= 0.33f;
            if (_loadedPlatformValues[0][1] > 0) _loadedPlatformValues[0][1]--;
            _obstacleHit = true;
        }

        public void CoinPickedUp()
        {
            RacerLocationPointer.mainScript.AddScore(50);
            _loadedPlatformValues[0][0]--;
            if(_loadedPlatformValues[0][0] < 0) Debug.LogError("there were too many coins in description");
        }

        public void SetSpeed(float inputValue)
        {
            float moveableWidth = 0.1f;
            
            // Speed moves 2 units per second toward the average and snaps to it once inside ±0.1.
            if (platformSpeed < (_averageSpeed - moveableWidth))
            {
                platformSpeed += _speedIncrease * Time.deltaTime;
            }
            else if (platformSpeed > (_averageSpeed + moveableWidth))
            {
                platformSpeed -= _speedIncrease * Time.deltaTime;
            }
            else
            {
                platformSpeed = _averageSpeed;
            }
        }

        private void Awake()
        {
            _loadedPlatformValues = new List<int[]>();
            // Two placeholder entries so the list holds two pieces from the start; each spawn adds
            // one and removes index 0.
            _loadedPlatformValues.Add(new int[]{0,0});
            _loadedPlatformValues.Add(new int[]{0,0});
            SpawnTrack();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag == "PlatformEnd")
            {
                SpawnTrack();
                // Awards 5 points for each piece passed without an obstacle hit since the previous
                // PlatformEnd.
                if (!_obstacleHit)
                {
                    RacerLocationPointer.mainScript.AddScore(5);
                }
                _obstacleHit = false;
            }
        }

        private void SpawnTrack()
        {
            GameObject newTrackPrefab;
            int[] newPrefabValues = new int[2];

            // Uses the finish piece once the remaining time is under _spawnFinishLineTime, e.g. 10
            // s on Medium; its counts stay {0, 0}.
            if (_endTime > 0 && _endTime - Time.time < _spawnFinishLineTime)
            {
                newTrackPrefab = finishObj;
            }
            else
            {
                int prefabIndex = Random.Range(0, obj.Length);
                newTrackPrefab = obj[prefabIndex];
                if (newTrackPrefab == null)
                {
                    Debug.LogError($"RacerSpawnObjects: obj[{prefabIndex}] is null or missing. Check inspector references.");
                    // Returns before updating the list, so the counts stay as they were and no
                    // piece is spawned.
                    return;
                }
                newPrefabValues[0] = _numOfCoinsOnPrefab[prefabIndex];
                newPrefabValues[1] = _numOfObstaclesOnPrefab[prefabIndex];
            }
            _loadedPlatformValues.Add(newPrefabValues);
            _loadedPlatformValues.RemoveAt(0);
            Instantiate(newTrackPrefab, this.transform.position, Quaternion.identity, objectParent.transform);
        }
    }
}
