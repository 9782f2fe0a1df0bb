using UnityEngine;

namespace Games.Rocket
{
    /// <summary>
    /// Do podstawowej gry przybliżony jest tylko schemat generowania komet w losowych miejscach, prócz tego trzeba jeszcze je ustawić, zostały one jako obiekty na scenie.
    /// </summary>
    public class CometSpawner : MonoBehaviour
    {

        public GameObject[] obj;
        public GameObject[] spawnPoints;
        public int spawnMin;
        public int spawnMax;

        public bool isEnabled;

        // Start is called before the first frame update
        void Start()
        {
            Spawn();
        }

        /// <summary>
        /// Reschedules itself every time, even while disabled, so enabling isEnabled later starts
        /// spawning at the next tick. The int overload of Random.Range excludes spawnMax, so delays
        /// run from spawnMin to spawnMax minus 1 whole seconds.
        /// </summary>
        void Spawn()
        {
            if (isEnabled)
            {
                GameObject obj1 = obj[Random.Range(0, obj.GetLength(0))];
                Instantiate(obj1, spawnPoints[UnityEngine.Random.Range(0, spawnPoints.GetLength(0))].transform.position, transform.rotation, transform);
            }
            Invoke("Spawn", Random.Range(spawnMin, spawnMax));
        }
    }
}
