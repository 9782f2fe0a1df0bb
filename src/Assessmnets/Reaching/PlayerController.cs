/*
 * Moves this object each frame to the filtered hand position multiplied by scaleModifier, kept
 * inside the orthographic camera's visible rectangle.
 */
using UnityEngine;

namespace Assessmnets.Reaching
{
    public class PlayerController : MonoBehaviour
    {
        [SerializeField] private Camera _mainCamera;
        [SerializeField] private float scaleModifier = 1;
    
        private void Update()
        {
            SetPosition();
        }

        private void SetPosition()
        {
            if (Control.LocationPointer.handMovementScript == null)
            {
                // Without a hand movement script the object stays where it is.
                return;
            }
            Vector3 newPos =  Control.LocationPointer.handMovementScript.filteredPosition * scaleModifier;
            newPos = ClampToCameraView(newPos); // Limit to the camera view
            transform.position = newPos;
        }

        private Vector3 ClampToCameraView(Vector3 pos)
        {
            if (_mainCamera == null)
            {
                // With no camera assigned, the position is used unclamped.
                return pos;
            }

            Vector3 camPos = _mainCamera.transform.position;
            float camHeight = _mainCamera.orthographicSize; 
            // Half-height is orthographicSize and half-width is that times aspect. For example,
            // size 5 and aspect 16/9 allow x within 8.89 of the camera and y within 5; z is left
            // unclamped.
            float camWidth = camHeight * _mainCamera.aspect; 

            pos.x = Mathf.Clamp(pos.x, camPos.x - camWidth, camPos.x + camWidth);
            pos.y = Mathf.Clamp(pos.y, camPos.y - camHeight, camPos.y + camHeight);

            return pos;
        }
    }
}
