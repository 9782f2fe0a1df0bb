/*
 * Holds one plant's growth. currentState cycles 0 to 4 and back to 0 each time the player acts,
 * and phaseState, set by GardenObject, is the state at which it stops accepting actions. Each step
 * swaps child objects or the crop mesh, steps 1 to 3 after a short particle burst. It relies on
 * child order: children 1 and 2 are toggled, 3 is the crop, 4 the particle and 5 is shown at state
 * 3.
 */
using System.Collections;
using UnityEngine;

namespace Games.Garden {
    public class VegetableObject : MonoBehaviour {
        public int phaseState;
        public int currentState;
        public Mesh state1;
        public Mesh state2;
        public Mesh state3;
        public Mesh state4;
        public GameObject crop;
        public GameObject particle;

        private void Awake() {
            crop = transform.GetChild(3).gameObject;
            particle = transform.GetChild(4).gameObject;
            // Every vegetable starts waiting for state 2, which is GardenObject's first phase.
            phaseState = 2;
        }

        public void UpdateVegetable() {
            // Already at the phase its bed waits for, so further actions have no effect until the
            // bed advances.
            if (currentState == phaseState) {
                return;
            }

            // currentState moves on at once while the visual change runs later in Upgrade, so the
            // next check sees the new state immediately. Values outside 0 to 4 are left alone.
            switch (currentState) {
                case 0:
                    StartCoroutine(Upgrade(0));
                    currentState++;
                    break;
                case 1:
                    StartCoroutine(Upgrade(1));
                    currentState++;
                    break;
                case 2:
                    StartCoroutine(Upgrade(2));
                    currentState++;
                    break;
                case 3:
                    StartCoroutine(Upgrade(3));
                    currentState++;
                    break;
                case 4:
                    StartCoroutine(Upgrade(4));
                    currentState = 0;
                    break;
            }
        }

        private IEnumerator Upgrade(int state) {
            // Steps 1 to 3 show the particle for 0.5 seconds before the change, and steps 0 and 4
            // change at once.
            if (state != 0 && state != 4) {
                particle.SetActive(true);
                yield return new WaitForSeconds(0.5f);
            }

            switch (state) {
                case 0:
                    transform.GetChild(1).gameObject.SetActive(true);
                    transform.GetChild(2).gameObject.SetActive(false);
                    break;
                case 1:
                    crop.transform.GetComponent<MeshFilter>().mesh = state1;
                    break;
                case 2:
                    crop.transform.GetComponent<MeshFilter>().mesh = state2;
                    break;
                case 3:
                    crop.transform.GetComponent<MeshFilter>().mesh = state3;
                    gameObject.transform.GetChild(5).gameObject.SetActive(true);
                    break;
                // At harvest the crop mesh is cleared, child 5 is hidden and child 2 is shown
                // again, undoing the swap made at step 0.
                case 4:
                    crop.transform.GetComponent<MeshFilter>().mesh = null;
                    gameObject.transform.GetChild(5).gameObject.SetActive(false);
                    transform.GetChild(2).gameObject.SetActive(true);
                    break;
            }

            yield return new WaitForSeconds(1);
            particle.SetActive(false);
        }
    }
}
