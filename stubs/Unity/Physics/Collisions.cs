// The stand-in's own control surface (not Unity API): collision arguments for calling a script's OnCollision*
// handlers directly.
using UnityEngine;

namespace UnityStandIn
{
    public static class Collisions
    {
        /// <summary>The argument of OnCollisionEnter/Exit(Collision) for touching other.</summary>
        public static Collision With(GameObject other) => new Collision { other = other };

        /// <summary>The argument of OnCollisionEnter2D/Exit2D(Collision2D) for touching other.</summary>
        public static Collision2D With2D(GameObject other) => new Collision2D { other = other };
    }
}
