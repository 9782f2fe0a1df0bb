// The stand-in's own control surface (not Unity API): sends pointer events to UI objects the way
// Unity's input module does after a raycast, since nothing raycasts here.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandIn
{
    public static class Pointer
    {
        /// <summary>Event data as a raycast at that screen position would give it (on an overlay canvas; there is no event system).</summary>
        public static PointerEventData Event(Vector2 position) => new PointerEventData(null) { position = position };

        /// <summary>Drags the nearest object, from target up its parents, with an active drag handler; false if none.</summary>
        public static bool BeginDrag(GameObject target, PointerEventData data)
            => Bubble<IBeginDragHandler>(target, handler => handler.OnBeginDrag(data));

        public static bool Drag(GameObject target, PointerEventData data)
            => Bubble<IDragHandler>(target, handler => handler.OnDrag(data));

        private static bool Bubble<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                if (Send(t.gameObject, call))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Runs call on each handler of the object that is active and enabled, as ExecuteEvents does.</summary>
        private static bool Send<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            bool handled = false;
            foreach (T handler in go.GetComponents<T>())
            {
                if (handler is Behaviour behaviour && !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                call(handler);
                handled = true;
            }
            return handled;
        }
    }
}
