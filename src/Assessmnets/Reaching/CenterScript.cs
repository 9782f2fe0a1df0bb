/*
 * Marks the center point. The first trigger entry after each activation hides the sprite, plays
 * the hit sound and waits a second, then calls CenterReached on the controller and deactivates the
 * center.
 */
using System.Collections;
using Control;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace Assessmnets.Reaching
{
    public class CenterScript : MonoBehaviour
    {
        [SerializeField] private AbstractReachingController _parentScript;
        [SerializeField] private AudioSource _hitSource;
        

        private bool _targetReached;

        void OnEnable()
        {
            // Reset on every activation, so each appearance of the center accepts exactly one hit.
            _targetReached = false;
        }
    
        IEnumerator TargetReached()
        {
            GetComponent<SpriteRenderer>().enabled = false;
            _hitSource.Play();
            yield return new WaitForSeconds(1);
            _parentScript.CenterReached();
            gameObject.SetActive(false);
            // Runs after deactivation so the sprite is visible again the next time the center is
            // enabled.
            GetComponent<SpriteRenderer>().enabled = true;
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (!_targetReached)
            {
                StartCoroutine(TargetReached());
                _targetReached = true;
            }
        }

    }
}
