/*
 * Static slots sharing the SnowballMain and PlayerScript references; both null until assigned.
 */
using UnityEngine;

namespace Games.Snowball
{
    public static class SnowballLocationPointer
    {
        public static SnowballMain mainScript;
        public static PlayerScript playerScript;
    }
}
