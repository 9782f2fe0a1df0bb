/*
 * Holds an object's maze role; LabyrinthGenerator sets it on walls and path blocks, and
 * HandCollision reads it on contact.
 */
using UnityEngine;

namespace Games.Labyrinth
{
    public class LabyrinthType : MonoBehaviour
    {
        public LabyrinthTypeEnum type;
    }
}
