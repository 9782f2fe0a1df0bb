/*
 * Collector on the player's board. When an Obstacle-tagged trigger enters, it counts the hit,
 * plays a bubble sound, freezes the SupObject and disables its collider, then stows it in one of
 * two baskets or, once they are full, destroys it, and finally tells SupMain to add score.
 * ClearObjectsOnSup empties both baskets and resets the load count.
 */
using UnityEngine;

namespace Games.Sup
{
    public class SupPlayer : MonoBehaviour
    {
        [SerializeField] private SupMain mainScript;
        public GameObject basket, basket2;
        private AudioSource audio1;
        public AudioClip large_bubble;
        float BASKET_D_POS = .12f;
        /// <summary>
        /// hit_objects counts every pickup; objects_on_sup counts only those since the last clear.
        /// </summary>
        int volume_sounds = 1, hit_objects, objects_on_sup;

        // Use this for initialization
        void Start()
        {

            audio1 = GetComponent<AudioSource>();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag("Obstacle"))
            {
                hit_objects++;
                objects_on_sup++;
                // With volume_sounds at 1 the clip plays at 1 / 10 = 0.1 volume.
                audio1.PlayOneShot(large_bubble, 1f * (volume_sounds / 10f));
                other.gameObject.GetComponent<SupObject>().SetCollected(true);
                other.gameObject.GetComponent<Collider>().isTrigger = false;
                // Disabling the collider stops the object from triggering again, so each piece is
                // counted once.
                other.gameObject.GetComponent<Collider>().enabled = false;
                // The count is incremented first, so pickups 1 to 22 go into basket, 23 to 44 into
                // basket2, and from the 45th on objects are destroyed instead of stacked.
                if (objects_on_sup < 45)
                {
                    other.transform.localScale = new Vector3(.1f, .1f, .1f);
                    if (objects_on_sup < 23)
                        other.gameObject.transform.SetParent(basket.transform, true);
                    else
                        other.gameObject.transform.SetParent(basket2.transform, true);
                    // Random spot within ±0.12 in x and ±0.204 (1.7 * 0.12) in y of the basket, at
                    // local z 0.17.
                    other.gameObject.transform.localPosition =
                        new Vector3(Random.Range(-BASKET_D_POS, BASKET_D_POS),
                            Random.Range(-1.7f * BASKET_D_POS, 1.7f * BASKET_D_POS), .17f);
                }
                else
                {
                    if (other.gameObject != null)
                        Destroy(other.gameObject);
                }

                mainScript.UpdateScore();
            }
        }

        public int GetHitObjects()
        {
            return hit_objects;
        }

        public void ClearObjectsOnSup()
        {
            foreach (Transform t in basket.transform)
                Destroy(t.gameObject);
            foreach (Transform t in basket2.transform)
                Destroy(t.gameObject);
            // Resetting the count sends the next pickup into basket again.
            objects_on_sup = 0;
        }
    }
}
