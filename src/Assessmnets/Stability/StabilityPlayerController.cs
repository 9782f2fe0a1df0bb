/*
 * Moves this object to the hand device's raw position each frame: the raw x and y are scaled by
 * positionMultiplier, z is set to 0, and the result is clamped to the orthographic camera's
 * visible rectangle. When no hand-movement service is present, the object stays where it is. The
 * bounds come from the camera's world position but are applied to localPosition, so they line up
 * only when the parent has no offset or scale.
 */
using UnityEngine;
using Control;

namespace Assessmnets.Stability
{
    /// <summary>
    /// Drives the player cursor's position from raw hand data, scaled by a multiplier
    /// and clamped to the camera view.
    /// </summary>
    public class StabilityPlayerController : MonoBehaviour
    {
        [Header("Movement Settings")]
        [Tooltip("Multiplier for raw Galterio data to world space units")]
        [SerializeField] private float positionMultiplier = 1.0f;

        /// <summary>
        /// If no camera is assigned, positions are not clamped.
        /// </summary>
        [SerializeField] private Camera _mainCamera;

        void Update()
        {
            if (LocationPointer.handMovementScript != null)
            {
                Vector2 rawPos = LocationPointer.handMovementScript.rawPosition;
                Vector3 worldPos = new Vector3(rawPos.x * positionMultiplier, rawPos.y * positionMultiplier, 0f);

                worldPos = ClampToCameraView(worldPos);

                transform.localPosition = worldPos;
            }
        }

        private Vector3 ClampToCameraView(Vector3 localPos)
        {
            if (_mainCamera == null)
            {
                return localPos;
            }

            Vector3 camPos = _mainCamera.transform.position;
            float halfHeight = _mainCamera.orthographicSize;
            // Example: orthographicSize 5 and a 16:9 aspect give a half width of about 8.89, so x
            // is limited to camPos.x ± 8.89.
            float halfWidth = halfHeight * _mainCamera.aspect;

            localPos.x = Mathf.Clamp(localPos.x, camPos.x - halfWidth, camPos.x + halfWidth);
            localPos.y = Mathf.Clamp(localPos.y, camPos.y - halfHeight, camPos.y + halfHeight);

            return localPos;
        }
    }
}
