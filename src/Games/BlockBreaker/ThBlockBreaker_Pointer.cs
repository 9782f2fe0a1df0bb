/*
 * Static properties that let block-breaker scripts reach the current BlockBreakerMain and
 * AudioListener directly.
 */
using UnityEngine;

namespace Games.BlockBreaker
{
    public static class ThBlockBreaker_Pointer
    {
        public static BlockBreakerMain mainScript { get; set; }
        public static AudioListener listener { get; set; }
    }
}
