/*
 * Any object entering this trigger adds 100 points and moves on to the next table through the
 * object named "Controller".
 */
using UnityEngine;

namespace Games.Tilt_Table
{
    public class Finish : MonoBehaviour
    {
        private GameObject _controller;

        private void Awake()
        {
            _controller = GameObject.Find("Controller");
        }

        private void OnTriggerEnter(Collider other)
        {
            _controller.GetComponent<TiltController>().AddScore(100);
            _controller.GetComponent<TiltController>().NextLevel();
        }
    }
}
