// Stand-in of UnityEngine.Canvas and UnityEngine.RectTransformUtility (Unity's engine API) for running the scripts under plain .NET.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The root of a UI tree, drawn over the screen (screen-space overlay, the only mode here). As in Unity, a root
    /// canvas drives its RectTransform to cover the screen: size Screen.width x Screen.height, centred at
    /// (width/2, height/2, 0), so one world unit is one screen pixel. This happens at the start of each frame,
    /// in ForceUpdateCanvases and when rootCanvas is read.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
        private static readonly List<Canvas> all = new List<Canvas>();
        private static Material defaultCanvasMaterial;

        static Canvas()
        {
            Loop.FrameStarted += ForceUpdateCanvases;
            UnityStandIn.Engine.Resetting += () =>
            {
                lock (all)
                {
                    all.Clear();
                }
            };
        }

        public Canvas()
        {
            lock (all)
            {
                all.Add(this);
            }
        }

        public bool isRootCanvas => FindParentCanvas() == null;

        /// <summary>The outermost canvas above this one (itself when it has none).</summary>
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Canvas c = FindParentCanvas(); c != null; c = c.FindParentCanvas())
                {
                    root = c;
                }
                root.DriveRectTransform();
                return root;
            }
        }

        /// <summary>The built-in UI material, one shared asset ("Default UI Material").</summary>
        public static Material GetDefaultCanvasMaterial()
            => defaultCanvasMaterial ??= Material.Default("Default UI Material", "UI/Default");

        /// <summary>Lays out every canvas now; here that drives the screen-covering root canvases.</summary>
        public static void ForceUpdateCanvases()
        {
            Canvas[] canvases;
            lock (all)
            {
                all.RemoveAll(c => c.isDestroyed);
                canvases = all.ToArray();
            }
            foreach (Canvas canvas in canvases)
            {
                if (canvas.owner != null)
                {
                    canvas.DriveRectTransform();
                }
            }
        }

        private Canvas FindParentCanvas()
        {
            for (Transform t = transform?.parent; !ReferenceEquals(t, null); t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null)
                {
                    return canvas;
                }
            }
            return null;
        }

        private void DriveRectTransform()
        {
            if (isDestroyed || owner == null || !(transform is RectTransform rt) || rt.root.gameObject.isAsset || !isRootCanvas)
            {
                return;
            }
            Vector3 parentScale = ReferenceEquals(rt.parent, null) ? Vector3.one : rt.parent.lossyScale;
            Drive(rt.anchorMin, Vector2.zero, v => rt.anchorMin = v);
            Drive(rt.anchorMax, Vector2.zero, v => rt.anchorMax = v);
            Drive(rt.pivot, new Vector2(0.5f, 0.5f), v => rt.pivot = v);
            Drive(rt.sizeDelta, new Vector2(Screen.width, Screen.height), v => rt.sizeDelta = v);
            Drive(rt.rotation, Quaternion.identity, v => rt.rotation = v);
            Drive(rt.localScale, Transform.Divide(Vector3.one, parentScale), v => rt.localScale = v);
            Drive(rt.position, new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f), v => rt.position = v);
        }

        /// <summary>Sets only what differs, so transforms are not marked changed every frame.</summary>
        private static void Drive<T>(T current, T wanted, Action<T> set)
        {
            if (!current.Equals(wanted))
            {
                set(wanted);
            }
        }
    }

    /// <summary>Maps screen points onto RectTransforms.</summary>
    public static class RectTransformUtility
    {
        /// <summary>
        /// Where the ray through the screen point meets the rect's plane: a straight-on ray for a null camera
        /// (screen-space overlay, where world units are pixels), the camera's ray otherwise.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Ray ray = cam == null
                ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward)
                : cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float facing = Vector3.Dot(ray.direction, normal);
            if (Math.Abs(facing) < 1e-6f)
            {
                return false;
            }
            float distance = Vector3.Dot(rect.position - ray.origin, normal) / facing;
            if (distance < 0f)
            {
                return false;
            }
            worldPoint = ray.GetPoint(distance);
            return true;
        }

        /// <summary>The screen point in the rect's local space (its pivot is the origin).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world))
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
