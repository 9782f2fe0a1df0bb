/*
 * Static slot sharing one TiltController reference; null until some code assigns it.
 */
using UnityEngine;

namespace Games.Tilt_Table
{
    public static class TiltTableLocationPointer
    {
        public static TiltController controller;
    }
}
