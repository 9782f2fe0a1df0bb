/*
 * Gold pickup that falls straight down, destroys itself once below y = -1.8, and on touching a
 * Player-tagged collider stores code 3 in the static SpaceMain.spaceCollisionTrigger before
 * removing itself.
 */
using UnityEngine;

namespace Games.SpaceGame
{
    public class Gold : MonoBehaviour
    {
        Vector3 goldPosition = new Vector3(0, 2, 0);
        float goldSpeed = 1;

        // Update is called once per frame
        void Update()
        {
            // With goldSpeed 1 this is 1 * 0.3 = 0.3 units per second, independent of frame rate.
            transform.Translate(new Vector3(0, -1, 0) * goldSpeed * Time.deltaTime * .3f);

            if (transform.position.y < -1.8)
            {
                Destroy(gameObject);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag == "Player")
            {
                SpaceMain.spaceCollisionTrigger = 3;
                Destroy(gameObject);
            }
        }
    }
}
