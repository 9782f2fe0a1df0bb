/*
 * Sets up the hand initialization screen: on Awake it restores the "don't show" toggle from
 * PlayerPrefs and picks the video clip matching the selected arm, and SaveToggle writes the toggle
 * state back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
    public class InitializationHand : MonoBehaviour
    {
        [SerializeField] private UnityEngine.Video.VideoClip leftArm;
        [SerializeField] private UnityEngine.Video.VideoClip rightArm;
        [SerializeField] private UnityEngine.Video.VideoPlayer videoPlayer;
        [SerializeField] private Toggle dontShowToggle;
        private void Awake()
        {
            // Any stored value other than 1, including a missing key that reads as 0, leaves the
            // toggle off.
            if (PlayerPrefs.GetInt("HandInitializationToggle") == 1)
            {
                dontShowToggle.isOn = true;
            }
            else
            {
                dontShowToggle.isOn = false;
            }
            // Any arm other than Left gets the right-arm clip.
            if (Control.LocationPointer.dataToMatlab.selectedArm == SelectedArm.Left)
            {
                videoPlayer.clip = leftArm;
            }
            else
            {
                videoPlayer.clip = rightArm;
            }
        }
        /// <summary>
        /// Writes 1 or 0 and saves immediately so the choice persists across sessions.
        /// </summary>
        public void SaveToggle()
        {
            if (dontShowToggle.isOn)
            {
                PlayerPrefs.SetInt("HandInitializationToggle", 1);
                PlayerPrefs.Save();
            }
            else
            {
                PlayerPrefs.SetInt("HandInitializationToggle", 0);
                PlayerPrefs.Save();
            }
        }
    }
}
