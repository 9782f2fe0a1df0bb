/*
 * Disables stonesCollider once a collider inside this trigger is above the ramp's origin; nothing
 * here enables it again.
 */
using UnityEngine;

namespace Games.Racer {
public class RacerRamp: MonoBehaviour
{
    [SerializeField] private Collider stonesCollider;

    private void OnTriggerStay(Collider other)
    {
        if (other.transform.position.y > transform.position.y)
        {
            stonesCollider.enabled = false;
        }
    }
}
}
