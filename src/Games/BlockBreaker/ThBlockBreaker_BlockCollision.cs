using UnityEngine;

namespace Games.BlockBreaker
{
    /// Just triggers block explocion when hit by ball
    public class ThBlockBreaker_BlockCollision : MonoBehaviour
    {
        /// Simpler for block object to be the one to be considered a block,
        /// so the class where it receives "events" will just call parent to do so
        [SerializeField] private ThBlockBreaker_BlockObject parentScript;

        /// <summary>
        /// Hits from balls are passed on as non-explosion hits, so the break sound plays.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.tag == "Ball")
            {
                bool explosion = false;
                parentScript.BlockHit(explosion);
            }
        }
    }
}
