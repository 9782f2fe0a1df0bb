/*
 * Static slot sharing one RacerMain reference across classes; null until assigned.
 */
using UnityEngine;

namespace Games.Racer
{
    public static class RacerLocationPointer
    {
        public static RacerMain mainScript;
    }
}
