// Stand-in of UnityEngine.Camera (Unity's engine API) for running the scripts under plain .NET.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A camera's settings and its projection maths (orthographic, or a pinhole of fieldOfView);
    /// nothing is rendered. Screen coordinates are pixels of the target texture, or of Screen when there is none.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        private float aspectValue;
        private bool aspectSet;

        public bool orthographic { get; set; }

        /// <summary>Half the view height in world units, for an orthographic camera.</summary>
        public float orthographicSize { get; set; } = 5f;

        /// <summary>Vertical field of view in degrees, for a perspective camera.</summary>
        public float fieldOfView { get; } = 60f;

        public float nearClipPlane { get; } = 0.3f;

        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

        public RenderTexture targetTexture { get; set; }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;

        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        /// <summary>Width over height: the pixel size's unless set.</summary>
        public float aspect
        {
            get => aspectSet ? aspectValue : (pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight);
            set
            {
                aspectValue = value;
                aspectSet = true;
            }
        }

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Loop.LiveGameObjects())
                {
                    if (!go.activeInHierarchy || !go.CompareTag("MainCamera"))
                    {
                        continue;
                    }
                    foreach (Camera camera in go.GetComponents<Camera>())
                    {
                        if (camera.enabled)
                        {
                            return camera;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>Viewport (0..1 across the view) at z world units in front of the camera, to world space.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtentsAt(position.z);
            Vector3 local = new Vector3((2f * position.x - 1f) * half.x, (2f * position.y - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>A ray from the near plane through the screen point: along the view for an orthographic camera,
        /// away from the camera's position for a perspective one.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 viewport = new Vector3(pos.x / pixelWidth, pos.y / pixelHeight, nearClipPlane);
            Vector3 origin = ViewportToWorldPoint(viewport);
            Vector3 direction = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        /// <summary>Half the width and height of the view, in world units, at a distance in front of the camera.</summary>
        private Vector2 HalfExtentsAt(float distance)
        {
            float halfHeight = orthographic
                ? orthographicSize
                : distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }
    }
}
