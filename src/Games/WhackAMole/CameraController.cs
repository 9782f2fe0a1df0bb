/*
 * Shakes the object vertically through one sine period over seven frames. It steps 60 degrees per
 * frame from 0 to 360 with an amplitude of 0.4 units and ends back at the position stored in
 * Start.
 */
using UnityEngine;
using System.Collections;

namespace Games.WhackAMole {

    public class CameraController : MonoBehaviour
    {
        private Vector3 defaultPos;
        private const float MAGNITUDE = 0.4f;

        // Use this for initialization
        void Start()
        {
            defaultPos = transform.position;
        }

        public void Shake()
        {
            StartCoroutine(_Shake());
        }

        IEnumerator _Shake()
        {
            for (int i = 0; i <= 360; i = i + 60)
            {
                transform.position= new Vector3(defaultPos.x, defaultPos.y + (MAGNITUDE * Mathf.Sin(i * Mathf.Deg2Rad)), defaultPos.z);
                yield return null;
            }
        }
    }
}
