using UnityEngine;

namespace Games.Rocket
{
    /// <summary>
    /// Do podstawowej gry przybliżony jest tylko schemat spawnowania wrogów, prócz tego trzeba jeszcze w odpowiednich miejscach wstawić punkty spawnowania wrogów.
    /// </summary>
    public class EnemySpawner : MonoBehaviour
    {

        public GameObject[] obj;
        public GameObject[] spawnPoints;

        public bool isEnabled;

        void Update()
        {

            try
            {
                // Used only as an existence test: when no Enemy is found the lookup throws and the
                // catch spawns one, so at most one enemy exists at a time.
                var pos = GameObject.FindGameObjectWithTag("Enemy").transform.position;
            }
            catch
            {
                if (isEnabled)
                {
                    GameObject obj1 = obj[Random.Range(0, obj.GetLength(0))];
                    Instantiate(obj1, spawnPoints[UnityEngine.Random.Range(0, spawnPoints.GetLength(0))].transform.position, obj1.transform.rotation, transform);
                }
            }
        }
    }
}
