/*
 * Component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Games.Labyrinth
{
    public class LabyrinthStart : MonoBehaviour
    {

    }
}
