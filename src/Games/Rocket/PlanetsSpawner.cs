/*
 * Rebuilds the set of planets on each call. It clears the previous planets and the selection
 * marker, then places a random number of planets. Each planet gets a distinct slot and a distinct
 * prefab. The first planet placed becomes the delivery target: it is flagged through
 * PlanetController and gets the selection marker at its end point. Slot i uses
 * spawnStartingPoints[i] as its start and moveToPoint[i] as its end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Games.Rocket
{
    /// <summary>
    /// Do podstawowej gry przybliżony jest tylko schemat spawnowania prefabów konkretnych planet (z wykorzystaniem reguł) prócz tego trzeba jeszcze w odpowiednich miejscach wstawić punkty spawnowania oraz punkty docelowe.
    /// </summary>
    public class PlanetsSpawner : MonoBehaviour
    {

        public GameObject[] spawnStartingPoints;
        public GameObject[] moveToPoint;

        public GameObject[] obj;
        public GameObject selection;

        public int sideOfTraining;

        void Start()
        {
            Spawn();
        }

        public void Spawn()
        {

            //delete previous 
            foreach (var it in GameObject.FindGameObjectsWithTag("Planets"))
            {
                Destroy(it);
            }
            try
            {
                Destroy(GameObject.FindGameObjectWithTag("Selector"));
            }
            catch { }

            var values = new List<int>();
            var obj_types = new List<int>();

            // The upper bound is exclusive, so the count runs from 1 to the prefab count minus
            // one; with 5 prefabs that gives 1 to 4 planets.
            int howMuch = UnityEngine.Random.Range(1, obj.GetLength(0));

            int tryies = 0;

            bool chosenOne = true;

            for (int i = 0; i < howMuch; ++i)
            {
                bool isAdded = false;
                while (!isAdded)
                {
                    int rand_val = 0;
                    // Only the target planet is steered by sideOfTraining: 1 gives slots 0-2, 2
                    // gives 2-4, 3 gives 5-7 and 4 gives 7-9. Zero or any other value picks from
                    // all slots.
                    if (chosenOne && sideOfTraining!=0)
                    {
                        if (sideOfTraining ==1) rand_val = UnityEngine.Random.Range(0, 3);
                        else if (sideOfTraining == 2) rand_val = UnityEngine.Random.Range(2, 5);
                        else if (sideOfTraining ==3) rand_val = UnityEngine.Random.Range(5, 8);
                        else if (sideOfTraining == 4) rand_val = UnityEngine.Random.Range(7, 10);
                        else rand_val = UnityEngine.Random.Range(0, moveToPoint.GetLength(0));
                    }
                    else rand_val = UnityEngine.Random.Range(0, moveToPoint.GetLength(0));

                    if (values.Contains(rand_val) == false)
                    {
                        // The slot stays recorded even when the prefab type below is already
                        // taken, so that slot is skipped for the rest of this call.
                        values.Add(rand_val);
                        int obj_type = UnityEngine.Random.Range(0, obj.GetLength(0));

                        if (obj_types.Contains(obj_type) == false)
                        {
                            obj_types.Add(obj_type);
                            GameObject ob = Instantiate(obj[obj_type], spawnStartingPoints[rand_val].transform.position, Quaternion.identity, transform);
                            if (chosenOne)
                            {
                                // The marker goes at the target's end point, not at its spawn
                                // point.
                                Instantiate(selection, moveToPoint[rand_val].transform.position, Quaternion.identity, transform);
                            }
                            isAdded = true;
                            ob.transform.Rotate(85f, 0f, 0f);
                            ob.GetComponent<PlanetController>().setTheChosenOne(chosenOne);
                            chosenOne = false;
                        }
                    }

                    // The counter is shared by all planets. Once it passes 150, each remaining
                    // planet gets a single attempt and may be left out.
                    if (tryies++ > 150)
                    {
                        break;
                    }
                }
            }
        }
    }
}
