/*
 * One collectable light segment of the Lights game. InitializeObject stores the slicer, player and
 * main controller, and sets the collider radius, sprite and colour. It also sets light range,
 * intensity and lens size by difficulty. After ActivateSegment turns on the light and trigger, the
 * segment is collected while something stays in its trigger and the drone is nearly still.
 * Collection turns the light off, plays the sound, shows the image slice, adds 25 points and
 * requests the next slice.
 */
using UnityEngine;

namespace Games.Lights
{
    public class LightsSegment : MonoBehaviour
    {
        [SerializeField]
        private GameObject imageSlice;
        [SerializeField]
        private SpriteRenderer spriteRenderer;
        [SerializeField]
        private GameObject lightHolder;
        [SerializeField]
        private GameObject lens;
        [SerializeField]
        private AudioSource audioSource;
        [SerializeField]
        private CircleCollider2D testCollider;
        [SerializeField]
        private Light pointLight;

        //private
        private LightsImageSlicer imageSlicerScript;
        private float limitPosition;
        private LightsPlayer playerScript;
        private LightsMain lightsMain;

        private void Awake()
        {
            audioSource.volume *= 1f;
        }

        //This is called by LightsImageSlicer when creating the object
        public void InitializeObject(Sprite sprite, Color color, LightsImageSlicer imageSlicerScript, float limitPosition, float radious, LightsPlayer playerScript, LightsMain lightsMain)
        {
            this.lightsMain = lightsMain;
            testCollider.radius = radious;
            spriteRenderer.sprite = sprite;
            spriteRenderer.color = color;
            this.imageSlicerScript = imageSlicerScript;
            this.limitPosition = limitPosition;
            this.playerScript = playerScript;
            // Easy and Medium share a wider lens and range; Hard uses a smaller lens, a shorter
            // range and a brighter light.
            if (lightsMain.difficulty == Difficulty.Easy || lightsMain.difficulty == Difficulty.Medium)
            {
                pointLight.range = 1.6f;
                pointLight.intensity = 12;
                lens.transform.localScale = new Vector3(2f, 2f, 1f);
            }
            else if (lightsMain.difficulty == Difficulty.Hard)
            {
                pointLight.range = 1.3f;
                pointLight.intensity = 23;
                lens.transform.localScale = new Vector3(1.24f, 1.24f, 1f);
            }
            else
            {
                Debug.LogError(lightsMain.difficulty.ToString() + " isn't a valid difficulty.");
            }
        }

        public void ActivateSegment()
        {
            lightHolder.SetActive(true);
            testCollider.enabled = true;
        }

        /// <summary>
        /// Runs every physics step while the trigger is occupied, but collects only once
        /// droneVelocity is under 0.05. Disabling the collider stops further calls, so the points
        /// are added once per activation.
        /// </summary>
        private void CollisionScript(Collider2D collision)
        {
            if (playerScript.droneVelocity.magnitude >= 0.05f)
            {
                return;
            }
            lightHolder.SetActive(false);
            audioSource.Play();
            imageSlice.SetActive(true);
            testCollider.enabled = false;
            lightsMain.AddScore(25);
            StartCoroutine(imageSlicerScript.ShowNextSlice());
        }

        private void OnTriggerStay2D(Collider2D collision)
        {
            CollisionScript(collision);
        }

        public void HideSegment()
        {
            imageSlice.SetActive(false);
            this.gameObject.SetActive(false);
        }
    }
}
