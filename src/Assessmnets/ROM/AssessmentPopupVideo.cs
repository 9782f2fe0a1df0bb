/*
 * Shows one of two instruction videos at a time and swaps them on each toggle. For a left-arm
 * session, both videos are mirrored horizontally first.
 */
using UnityEngine;
using Control;

namespace Assessmnets.ROM
{
    public class AssessmentPopupVideo : MonoBehaviour
    {
        [SerializeField] private GameObject _video1;
        [SerializeField] private GameObject _video2;

        public void Awake()
        {
            // Setting x to minus its absolute value leaves both videos mirrored even if a prefab
            // was already flipped, where a plain negation would undo that flip.
            if (LocationPointer.dataToMatlab.selectedArm == SelectedArm.Left)
            {
                Vector3 scale1 = _video1.transform.localScale;
                scale1.x = -Mathf.Abs(scale1.x);
                _video1.transform.localScale = scale1;

                Vector3 scale2 = _video2.transform.localScale;
                scale2.x = -Mathf.Abs(scale2.x);
                _video2.transform.localScale = scale2;
            }

            _video1.SetActive(true);
            _video2.SetActive(false);
        }
        /// <summary>
        /// Starts true to match Awake, which leaves the first video visible.
        /// </summary>
        private bool _playingVideo1 = true;

        public void ToggleVideo()
        {
            _playingVideo1 = !_playingVideo1;
            _video1.SetActive(_playingVideo1);
            _video2.SetActive(!_playingVideo1);
        }

        public void NextVideo()
        {
            ToggleVideo();
        }
    }    
}
