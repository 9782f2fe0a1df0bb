/*
 * Holds the per-piece state MarketplaceMain checks: whether the piece rests in a basket matching
 * its produce type, exposed as inCorrectBasket. It tracks whether the piece is or has been grabbed
 * and how long it has been left alone, and moves ungrabbed pieces back when they leave the x or z
 * range of -1 to 1. A piece earns 25 points once, the first time it is released into a matching
 * basket after being grabbed.
 */
using System;
using UnityEngine;

namespace Games.Marketplace
{
    public class MarketplaceObject : MonoBehaviour
    {
        [NonSerialized] public MarketplaceMain mainScript;
        [NonSerialized] public bool inCorrectBasket;
        [NonSerialized] public bool currentlyGrabbed;

        public ProduceType produceType;

        public bool _wasAlreadyGrabbed;

        private bool _alreadyScored;

        /// <summary>
        /// Seconds since the piece was last held; reset to zero every frame it is grabbed.
        /// </summary>
        private float movementTimer;

        private void Start()
        {
            movementTimer = 0f;
        }

        private void Update()
        {

            if (!currentlyGrabbed)
            {
                movementTimer += Time.deltaTime;
            }
            else
            {
                _wasAlreadyGrabbed = true;
                movementTimer = 0.0f;
            }

            LimitPositions();
        }

        public void LimitPositions()
        {
            if (currentlyGrabbed) return;

            // Leaving on x moves the piece to x = 0, z = 2, which then also trips the z check
            // below. For example, (1.5, 0.4, 0.3) becomes (0, 0.4, 2) and then (0, 2, 0).
            if (transform.position.x > 1f)
            {
                transform.position = new Vector3(0f, transform.position.y, 2f);
            }

            if (transform.position.x < -1f)
            {
                transform.position = new Vector3(0f, transform.position.y, 2f);
            }

            if (transform.position.z > 1f)
            {
                transform.position = new Vector3(transform.position.x, 2f, 0f);
            }

            if (transform.position.z < -1f)
            {
                transform.position = new Vector3(transform.position.x, 2f, 0f);
            }
        }

        private void OnTriggerStay(Collider other)
        {

            // Baskets are recognised by an "L1" tagged trigger whose parent carries the
            // MarketplaceBasket.
            if (!currentlyGrabbed && other.tag == "L1")
            {
                if (other.transform.parent.GetComponent<MarketplaceBasket>().produce == produceType)
                {
                    // A piece released by hand counts at once and scores only on its first such
                    // release.
                    if (_wasAlreadyGrabbed && !currentlyGrabbed)
                    {
                        inCorrectBasket = true;

                        if (!_alreadyScored)
                        {
                            mainScript.AddScore(25);
                            mainScript.PlayCorrectDropSound();
                        }

                        _alreadyScored = true;

                    }
                    else
                    {
                        // A piece that was never grabbed, such as one that fell in when spawned,
                        // counts only after staying ungrabbed for over a second.
                        if (movementTimer > 1.0f)
                        {
                            inCorrectBasket = true;

                        }
                    }

                  
                }


            }
        }



        /// <summary>
        /// Leaving the matching basket's trigger clears the flag, so FinalizeScene cannot start
        /// while this piece is outside.
        /// </summary>
        private void OnTriggerExit(Collider other)
        {
            if (other.tag == "L1")
            {
                if (other.transform.parent.GetComponent<MarketplaceBasket>().produce == produceType)
                {
                    inCorrectBasket = false;
                }
            }
        }
    }
}
