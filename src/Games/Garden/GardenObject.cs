/*
 * Watches one bed of vegetables and moves it through its growth phases. Each frame it checks
 * whether all vegetables have reached the state held in phaseState, and when they have it tells
 * ControllerObject to advance the timeline and gives the bed its next phase. months and timeline
 * are parallel arrays read by ControllerObject, pairing each step with a month, and trigger names
 * this bed's camera animation.
 */
using System.Collections;
using UnityEngine;

namespace Games.Garden {
    public class GardenObject : MonoBehaviour {
        public Month[] months;
        public int[] timeline;
        public VegetableObject[] vegetableObjects;
        public string trigger;

        public ControllerObject controllerObject { get; set; }

        private void Update() {
            int state = 0;
            int full = 0;
            foreach (VegetableObject vegetable in vegetableObjects) {
                if (vegetable.currentState != vegetable.phaseState) {
                    continue;
                }

                full++;
                state = vegetable.phaseState;
                // Finished vegetables stop receiving raycasts until the bed moves on, so the
                // player can't act on them meanwhile.
                vegetable.gameObject.GetComponent<SphereCollider>().enabled = false;
            }


            // An empty vegetableObjects array also passes this check.
            if (full == vegetableObjects.Length) {
                if (controllerObject == null) {
                    return;
                }

                controllerObject.NextInTimeline();
                // Phase order is 2, 3, 4, 0, then 2 again. Phase 1 is skipped, and any other value
                // is kept.
                switch (state) {
                    case 0:
                        state = 2;
                        break;
                    case 2:
                        state = 3;
                        break;
                    case 3:
                        state = 4;
                        break;
                    case 4:
                        state = 0;
                        break;
                }

                foreach (VegetableObject vegetable in vegetableObjects) {
                    StartCoroutine(EnableCollider(vegetable));
                    // Tested before phaseState is overwritten, so leaving phase 2 hides the soil
                    // child after 2 seconds.
                    if (vegetable.phaseState == 2) {
                        StartCoroutine(RemoveSoil(vegetable));
                    }

                    vegetable.phaseState = state;
                    if (state != 0) {
                        continue;
                    }

                    // Integer Random.Range excludes 10, so i runs from 1 to 9 and the state4 mesh
                    // is chosen with a 2 in 9 chance.
                    int i = Random.Range(1, 10);
                    if (i == 1 || i == 2) {
                        vegetable.crop.transform.GetComponent<MeshFilter>().mesh = vegetable.state4;
                    }
                }
            }
        }

        private static IEnumerator RemoveSoil(Component vegetable) {
            yield return new WaitForSeconds(2);
            vegetable.transform.GetChild(1).gameObject.SetActive(false);
        }

        private static IEnumerator EnableCollider(Component vegetable) {
            yield return new WaitForSeconds(2);
            vegetable.gameObject.GetComponent<SphereCollider>().enabled = true;
        }
    }
}
