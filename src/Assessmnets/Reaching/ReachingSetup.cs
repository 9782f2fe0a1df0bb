/*
 * Setup screen with an instruction video. The video is mirrored horizontally when the left arm is
 * selected, plays while the screen is enabled and stops when disabled. The return and continue
 * buttons forward to the reaching controller.
 */
using System;
using Control;
using UnityEngine;
using UnityEngine.Video;

namespace Assessmnets.Reaching
{
    public class ReachingSetup : MonoBehaviour
    {
        [SerializeField] private VideoPlayer _videoPlayer;

        /// <summary>
        /// Not serialized, so code must assign it before either button is pressed.
        /// </summary>
        [NonSerialized] public AbstractReachingController reachingController;

        private void Awake()
        {
            if (LocationPointer.dataToMatlab.selectedArm == SelectedArm.Left)
            {
                _videoPlayer.transform.localScale = new Vector3(-1, 1, 1);
            }
        }

        private void OnEnable()
        {
            _videoPlayer.Play();
        }

        public void ButtonReturn()
        {
            reachingController.ButtonSetupReturn();
        }

        public void ButtonContinue()
        {
            reachingController.ButtonSetupForward();
        }

        private void OnDisable()
        {
            _videoPlayer.Stop();
        }
    }
}
