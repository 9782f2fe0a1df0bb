/*
 * Static slot sharing one GameManager reference for WhackAMole; null until assigned.
 */
using UnityEngine;

namespace Games.WhackAMole
{
    public static class MoleLocationPointer
    {
        public static GameManager mainScript;
    }
}
