/*
 * Sets an orthographic camera's vertical size so the design resolution's full width stays in view.
 * Screens narrower than the target aspect get a larger size, and wider ones keep the target size.
 * It runs on wake, on inspector changes, and each frame in the editor or in debug builds.
 */
using UnityEngine;

namespace Games {
    [RequireComponent(typeof(Camera))]
    [ExecuteAlways]
    public class CameraResizer : MonoBehaviour
    {
        [Header("Design Settings")]
        [SerializeField]
        private Vector2 targetResolution = new Vector2(3840, 2160);
        
        [SerializeField]
        private float targetOrthoSize = 5.4f;
        
        private Camera componentCamera;

        private void Awake()
        {
            componentCamera = GetComponent<Camera>();
            AdjustCameraSize();
        }

        private void Update()
        {
            if (!Application.isPlaying || Debug.isDebugBuild)
                AdjustCameraSize();
        }

        private void OnValidate()
        {
            AdjustCameraSize();
        }

        public void AdjustCameraSize() 
        {
            if (componentCamera == null)
            {
                componentCamera = GetComponent<Camera>();
            }
            if (componentCamera == null)
            {
                return; 
            }

            float targetAspect = targetResolution.x / targetResolution.y;
            float currentAspect = (float)Screen.width / Screen.height;

            // Example: 3840x2160 gives a target aspect of 1.778, and a 4:3 screen gives 1.333, so
            // the factor is 1.333 and the size becomes 5.4 × 1.333 = 7.2.
            if (currentAspect < targetAspect)
            {
                float factor = targetAspect / currentAspect;
                componentCamera.orthographicSize = targetOrthoSize * factor;
            }
            else
            {
                componentCamera.orthographicSize = targetOrthoSize;
            }
        }
    }
}
