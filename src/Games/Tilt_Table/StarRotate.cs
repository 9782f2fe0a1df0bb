/*
 * Spins a star around the world up axis at 50 degrees per second. Any entering object collects it
 * for 100 points.
 */
using Control;
using UnityEngine;

namespace Games.Tilt_Table
{
    public class StarRotate : MonoBehaviour
    {
        private GameObject _controller;

        [SerializeField]
        private AudioClip starSound;

        private void Awake()
        {
            _controller = GameObject.Find("Controller");
        }

        private void Update()
        {
            transform.RotateAround(transform.position, Vector3.up, 50 * Time.deltaTime);
        }

        private void OnTriggerEnter(Collider other)
        {
            // PlayClipAtPoint plays from its own temporary object, so the sound outlives the star
            // that is destroyed next.
            AudioSource.PlayClipAtPoint(starSound, transform.position);
            Destroy(gameObject);
            _controller.GetComponent<TiltController>().AddScore(100);
        }
    }
}
