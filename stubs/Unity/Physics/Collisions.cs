// The stand-in's own control surface (not Unity API): collision arguments for calling a script's OnCollision*
// handlers directly, and what Physics.Raycast hits (nothing, unless a test says so).
using System;
using UnityEngine;

namespace UnityStandIn
{
    public static class Collisions
    {
        static Collisions()
        {
            Engine.Resetting += () => RaycastTarget = null;
        }

        /// <summary>
        /// Answers Physics.Raycast(ray, out hit, maxDistance): the collider hit, or null for a miss. The hit point is
        /// the point of the ray nearest the collider's position. Null (the default) makes every raycast miss.
        /// Cleared by Engine.Reset.
        /// </summary>
        public static Func<Ray, float, Collider> RaycastTarget { get; set; }

        /// <summary>The argument of OnCollisionEnter/Exit(Collision) for touching other (its first Collider, if any).</summary>
        public static Collision With(GameObject other)
        {
            return new Collision { other = other, otherCollider = other.GetComponent<Collider>() };
        }

        /// <summary>The argument of OnCollisionEnter2D/Exit2D(Collision2D) for touching other (its first Collider2D, if any).</summary>
        public static Collision2D With2D(GameObject other)
        {
            return new Collision2D { other = other, otherCollider = other.GetComponent<Collider2D>() };
        }
    }
}
