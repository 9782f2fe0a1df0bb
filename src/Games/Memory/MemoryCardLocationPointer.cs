/*
 * Static slot sharing one MemoryMain reference across classes; null until assigned.
 */
using UnityEngine;

namespace Games.Memory
{
    public static class MemoryCardLocationPointer
    {
        public static MemoryMain mainScript;
    }
}
