/*
 * A chase camera that follows a target from behind at a set distance and height, in one of three
 * modes chosen each frame in Update. Repositioning eases y toward the target height and hands over
 * to snap mode once camera and target are close in x and y. Snap mode sets y and z directly. Free
 * mode eases the whole position toward x = 0 with an adjusted distance. LowerCamera and
 * RaiseCamera switch to free mode, and NormalizeCamera starts repositioning.
 */
using System;
using UnityEngine;

namespace Games.Racer
{
    public class RacerCameraMovement : MonoBehaviour
    {

        public Transform target;

        public float distance;
        public float height;

        private float beginningHeight;

        private bool onPlace;

        private bool cameraReposition;

        // Start is called before the first frame update
        void Start()
        {
            onPlace = true;
            cameraReposition = false;
            beginningHeight = height;
        }

        // Update is called once per frame
        void Update()
        {

            if(cameraReposition)
            {
                transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.position.y, target.position.y + height, 0.03f), target.position.z - distance);
                float cameraXPosition = Mathf.Abs((float)Math.Round(transform.position.x, 1));
                float carXPosition = (float)Math.Round(target.position.x, 1);
                carXPosition = Mathf.Abs(carXPosition);
                float shiftedCameraPosition = Mathf.Abs((float)Math.Round(transform.position.y, 1));
                float shiftedCarPosition = (float)Math.Round(target.position.y + height, 1);
                shiftedCarPosition = Mathf.Abs(shiftedCarPosition);
                // Both sides are rounded to one decimal and made absolute before comparing; x is
                // not moved in this mode, so it must already lie within 0.3 of the target's x.
                if ((Mathf.Abs(cameraXPosition - carXPosition) < 0.3f) && (Mathf.Abs(shiftedCameraPosition - shiftedCarPosition) < 0.2f))
                {
                    onPlace = true;
                    cameraReposition = false;
                }
                return;
            }

            if (onPlace)
            {
                transform.position = new Vector3(transform.position.x, target.position.y + height, target.position.z - distance);
                return;
            }
            float temp = distance;

            // With height starting at 8, LowerCamera (4) gives distance − 2 and RaiseCamera (12)
            // gives distance + 2.
            if (height < beginningHeight)
            {
                temp -= 2f;
            }
            else
            {
                temp += 2f;
            }
            transform.position = Vector3.Lerp(transform.position, new Vector3(0, target.position.y + height, target.position.z - temp), 0.05f);
        }

        public void LowerCamera()
        {
            height = 4;
            onPlace = false;
            cameraReposition = false;
        }

        public void NormalizeCamera()
        {
            height=8;
            cameraReposition = true;
        }

        public void RaiseCamera()
        {
            height=12;
            onPlace=false;
            cameraReposition= false;
        }
    }
}
