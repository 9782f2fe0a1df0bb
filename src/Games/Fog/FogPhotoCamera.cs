/*
 * A trigger that ends a fog round. When something stays inside it within the allowed horizontal
 * range, it hides the guide lines, plays its sound and hides the player. It then disables itself,
 * awards 50 points and starts the main script's fog respawn once the sound has played. OnEnable
 * turns the collider and sprite back on so the trigger can fire in the next round.
 */
using UnityEngine;

namespace Games.Fog
{
    public class FogPhotoCamera : MonoBehaviour
    {
        [SerializeField]
        private FogMainScript mainScript;

        [SerializeField]
        private FogPlayer playerScript;

        [SerializeField]
        private AudioSource audioSource;

        [SerializeField]
        private AudioSource simpleSoundSource;

        private SpriteRenderer buttonImage;

        private Collider2D collider2d;

        private float limitPosition;

        private void Awake()
        {
            this.audioSource.volume *= 1f;
            this.simpleSoundSource.volume *= 1f;
            this.buttonImage = this.GetComponent<SpriteRenderer>();
            this.collider2d = this.GetComponent<Collider2D>();
        }

        private void OnEnable()
        {
            this.collider2d.enabled = true;
            this.buttonImage.enabled = true;
        }

        private void OnTriggerStay2D(Collider2D collision)
        {
            // A limit of zero or less switches the range check off; with a limit of 3, an object
            // at x = 3.5 or x = -3.5 is ignored until it moves inside.
            if (this.limitPosition > 0f &&
                (collision.transform.position.x > this.limitPosition ||
                collision.transform.position.x < -this.limitPosition))
            {
                return;
            }

            this.mainScript.HideLines();
            this.audioSource.Play();
            this.playerScript.Hide();
            // Disabling the collider stops further stay events, which would otherwise repeat the
            // sound and the 50 points every physics step.
            this.collider2d.enabled = false;
            this.buttonImage.enabled = false;
            this.mainScript.AddScore(50);

            // The delay is the clip length plus half a second, so a 2 s clip brings the fog back
            // after 2.5 s; the coroutine belongs to this component and halts if this GameObject is
            // deactivated.
            this.StartCoroutine(this.mainScript.SpawnFog(this.audioSource.clip.length + 0.5f));
        }

        public void SetXLimit(float limitPosition)
        {
            this.limitPosition = limitPosition;
        }
    }
}
