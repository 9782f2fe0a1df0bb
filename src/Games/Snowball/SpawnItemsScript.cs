/*
 * Spawns one random item at a random spawn point, as a child of this object, a whole number of
 * seconds between 10 and 19 after start. The item keeps its prefab's rotation. A separate
 * 15-second call clears the spawned flag.
 */
using UnityEngine;

namespace Games.Snowball
{
    public class SpawnItemsScript : MonoBehaviour
    {
        public GameObject[] spawnPoints;
        public GameObject[] items;

        private bool spawned;

        void Start()
        {
            if (!spawned)
            {
                Invoke("Spawn", Random.Range(10, 20));
                Invoke("Despawn", 15f);
                spawned = true;
            }
        }

        void Spawn()
        {
            int spawn = UnityEngine.Random.Range(0, spawnPoints.Length);
            int item = Random.Range(0, items.Length);
            Instantiate(items[item], spawnPoints[spawn].transform.position, items[item].transform.rotation, transform);
        }

        void Despawn()
        {
            spawned = false;
        }
    }
}
