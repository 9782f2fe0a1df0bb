/*
 * Any object entering this trigger moves the tilt-table respawn point here until the next table
 * spawns.
 */
using UnityEngine;

namespace Games.Tilt_Table
{
    public class Checkpoint : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            TiltTableLocationPointer.controller.UpdateSpawnPosition(transform.position);
        }
    }
}
