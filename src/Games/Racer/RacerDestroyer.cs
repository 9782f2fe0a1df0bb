/*
 * Destroys whatever collides with this object; when the collider sits on a child, the parent
 * object is destroyed instead, which removes the whole group.
 */
using UnityEngine;

namespace Games.Racer
{
    public class RacerDestroyer : MonoBehaviour
    {
        void OnCollisionEnter(Collision col)
        {
            if (col.gameObject.transform.parent)
            {
                Destroy(col.gameObject.transform.parent.gameObject);
            }
            else
            {
                Destroy(col.gameObject);
            }
            
        }
    }
}
