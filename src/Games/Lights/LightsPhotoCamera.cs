/*
 * A trigger button that takes the photo: when a collider stays inside it within the vertical band,
 * it hides the lines, player, button and all slices, then runs a timed sequence. That sequence
 * plays the shutter sound, adds 50 points, flashes the directional light up to 10 and back down to
 * 7, and then starts LightsMain.NextImage. Turning off its own collider keeps the trigger from
 * restarting the sequence while it runs; OnEnable restores the collider and sprite.
 */
using System.Collections;
using UnityEngine;

namespace Games.Lights
{
    public class LightsPhotoCamera : MonoBehaviour
    {
        private SpriteRenderer buttonImage;
        private Collider2D collider2d;

        [SerializeField] private AudioSource cameraAudio;
        [SerializeField] private AudioSource simpleAudioSource;
        [SerializeField] private Light directionalLight;
        [SerializeField] private LightsMain mainScript;
        [SerializeField] private LightsPlayer playerScript;
        [SerializeField] private LightsImageSlicer segmentHolder;

        private float limitPosition;

        private void Awake()
        {
            buttonImage = GetComponent<SpriteRenderer>();
            collider2d = GetComponent<Collider2D>();


            cameraAudio.volume *= 1;
            simpleAudioSource.volume *= 1;
            
        }

        private void OnEnable()
        {
            collider2d.enabled = true;
            buttonImage.enabled = true;
        }

        private void OnTriggerStay2D(Collider2D collision)
        {
            // With a limit of 1.75, a collider at y = 2.0 is ignored; a limit that was never set
            // accepts any height.
            if (limitPosition > 0)
            {
                if (collision.transform.position.y > limitPosition || collision.transform.position.y < -limitPosition)
                {
                    return;
                }
            }

            mainScript.HideLines();
            playerScript.Hide();
            // Disabled before the coroutine starts, so later OnTriggerStay2D calls do not start a
            // second sequence.
            collider2d.enabled = false;
            buttonImage.enabled = false;
            segmentHolder.HideAllSlices();
            StartCoroutine(TakePicture());
        }

        private IEnumerator TakePicture()
        {
            cameraAudio.Play();

            yield return new WaitForSeconds(1f);

            directionalLight.gameObject.SetActive(true);

            mainScript.AddScore(50);


            // Steps of 1.2 every 0.05 s can overshoot, for example 9.4 to 10.6, so the value is
            // then set to exactly 10; the fall is clamped to 7 the same way.
            while (directionalLight.intensity < 10f)
            {
                directionalLight.intensity += 1.2f;
                yield return new WaitForSeconds(0.05f);
            }

            directionalLight.intensity = 10f;
            while (directionalLight.intensity > 7f)
            {
                directionalLight.intensity -= 1.2f;
                yield return new WaitForSeconds(0.05f);
            }

            directionalLight.intensity = 7f;


            StartCoroutine(mainScript.NextImage());
        }

        /// <summary>
        /// Ensures the flash light is off whenever the button is disabled.
        /// </summary>
        private void OnDisable()
        {
            directionalLight.gameObject.SetActive(false);
        }

        /// <summary>
        /// Called from LightsMain.SetLineLimits with the same band used for the player.
        /// </summary>
        public void SetYLimit(float limitPosition)
        {
            this.limitPosition = limitPosition;
        }
    }
}
