/*
 * Laser shot that moves 3 units per second along its own local y axis and destroys itself once
 * either coordinate exceeds 3.5 in magnitude.
 */
using UnityEngine;

namespace Games.SpaceGame
{
    public class Laser : MonoBehaviour
    {
        // Update is called once per frame
        void Update()
        {
            if ((Mathf.Abs(transform.position.x) > 3.5f) || (Mathf.Abs(transform.position.y) > 3.5f))
                Destroy(gameObject);

            transform.Translate(0, Time.deltaTime * 3, 0);
        }
    }
}
