/*
 * Repeatedly spawns random land and air animals at random spawn points, as children of this
 * object. The first land animal appears after 10 seconds and the first air animal after 20. Each
 * spawn schedules the next one using the current timer value. Values set through setFloorAirTimers
 * therefore apply from the next scheduling on, not to a call already pending.
 */
using UnityEngine;

namespace Games.Snowball
{
    public class SpawnAnimalsScript : MonoBehaviour
    {
        public GameObject[] floorSpawners;
        public GameObject[] floorAnimals;

        public GameObject[] airSpawners;
        public GameObject[] airAnimals;

        private float floorAnimalTimer;
        private float airAnimalTimer;

        void Start()
        {
            floorAnimalTimer = 10;
            Invoke("spawnLandAnimals", floorAnimalTimer);

            airAnimalTimer = 20;
            Invoke("spawnAirAnimals", airAnimalTimer);
        }

        private void spawnLandAnimals()
        {
            int animal = Random.Range(0, floorAnimals.Length);
            int spawner = Random.Range(0, floorSpawners.Length);

            // Floor spawner 0 turns the animal 180 degrees and marks it as left side; every other
            // floor spawner keeps the base rotation.
            var animalInstance = Instantiate(floorAnimals[animal], floorSpawners[spawner].transform.position,
                transform.rotation * Quaternion.Euler(0f, spawner == 0 ? 180 : 0, 0f), transform);

            var archetype = animalInstance.GetComponent<AnimalScript>();
            archetype.isLeftSite(spawner == 0 ? true : false);

            Invoke("spawnLandAnimals", floorAnimalTimer);
        }

        private void spawnAirAnimals()
        {
            int animal = Random.Range(0, airAnimals.Length);
            int spawner = Random.Range(0, airSpawners.Length);

            // Air spawner 1 yaws by -80 degrees and all others by +80, while only spawner 0 is
            // flagged as left side.
            var animalInstance = Instantiate(airAnimals[animal], airSpawners[spawner].transform.position,
                transform.rotation * Quaternion.Euler(0f, spawner == 1 ? -80 : 80, 0f), transform);

            var archetype = animalInstance.GetComponent<AirAnimalScript>();
            archetype.isLeftSide(spawner == 0 ? true : false);

            Invoke("spawnAirAnimals", airAnimalTimer);
        }

        public void setFloorAirTimers(float floor, float air)
        {
            floorAnimalTimer = floor;
            airAnimalTimer = air;
        }
    }
}
