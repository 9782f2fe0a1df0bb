/*
 * Shows an instruction video before the stability task: the video is mirrored for the left arm,
 * plays while this panel is enabled and stops when it is disabled. Continue hides the panel to
 * reveal the task, and Return leaves through the controller's ButtonBack.
 */
using UnityEngine;
using UnityEngine.Video;

using Control;

namespace Assessmnets.Stability
{
    public class StabilitySetup : MonoBehaviour
    {
        [SerializeField] private VideoPlayer _videoPlayer;

        [SerializeField] private StabilityController stabilityController;

        private void Awake() {
            if (LocationPointer.dataToMatlab.selectedArm == SelectedArm.Left)
            {
                // Flipping the x scale to -1 mirrors the video horizontally.
                _videoPlayer.transform.localScale = new Vector3(-1, 1, 1);
            }
        }

        private void OnEnable()
        {
            _videoPlayer.Play();
        }

        public void ButtonReturn()
        {
            // Delegates to the controller so the menu camera is restored and the scene is
            // unloaded.
            stabilityController.ButtonBack();
        }

        public void ButtonContinue()
        {
            // Hiding the panel triggers OnDisable, which stops the video.
            gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            _videoPlayer.Stop();
        }
    }
}
