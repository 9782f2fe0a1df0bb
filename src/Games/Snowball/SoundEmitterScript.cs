/*
 * Plays one clip through the required AudioSource and then destroys its own object after the
 * clip's length. With no source or clip, it destroys the object at once, so an emitter never
 * lingers.
 */
using UnityEngine;

namespace Games.Snowball
{
    [RequireComponent(typeof(AudioSource))]
    public class SoundEmitterScript : MonoBehaviour
    {
        private AudioSource audioSource;

        void Awake()
        {
            audioSource = GetComponent<AudioSource>();
        }

        public void PlaySound(AudioClip clip)
        {
            if (audioSource != null && clip != null)
            {
                audioSource.PlayOneShot(clip);
                Destroy(gameObject, clip.length);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
