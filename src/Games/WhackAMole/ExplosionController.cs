/*
 * Removes the object it is attached to one second after Start runs.
 */
using UnityEngine;

namespace Games.WhackAMole
{  

public class ExplosionController : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            Destroy(this.gameObject, 1f);
        }
    }
}
