/*
 * Runs one reach target after SetData gives it the controller and its limits. It counts time each
 * frame and reports a reach once the hand has stayed inside continuously for the stay limit, or a
 * miss once the wait limit passes. A reach swaps in the success look, reports the elapsed time and
 * destroys the target a second later. A miss reports the wait limit and destroys the target at
 * once.
 */
using System.Collections;
using Control;
using UnityEngine;

namespace Assessmnets.Reaching
{
    public class TargetScript : MonoBehaviour
    {
        [SerializeField] private Sprite _successSprite;
        [SerializeField] private Color _sucessColor=Color.white;
        
        private AbstractReachingController _parentScript;
        private float _timePassed;
        private float _maxWaitTime = 10;
        private float _maxStayTime = 0.5f;
        private float _enteringColliderRadious;
        /// <summary>
        /// Collider radius used while the hand is inside: entering switches to it and exiting
        /// restores the starting radius, so leaving is judged against this radius rather than the
        /// entry one.
        /// </summary>
        [SerializeField] private float _exitingColliderRadious;
        private float _stayTime;
        private bool _playerInsideCircle;
        
        private bool _targetReached;
        private void Start()
        {
            _enteringColliderRadious = GetComponent<CircleCollider2D>().radius;
        }

        void Update()
        {
            // Once a reach has been reported, later frames skip all checks.
            if (_targetReached) return;
            if (_playerInsideCircle)
            {
                _stayTime += Time.deltaTime;
            }
            if (_stayTime >= _maxStayTime)
            {
                _targetReached = true;
                StartCoroutine(TargetReached());
            }
            
            if (_maxWaitTime <= _timePassed)
            {
                _parentScript.TargetMissed(_maxWaitTime);
                GetComponent<AudioSource>();
                Destroy(gameObject);
            }

            _timePassed += Time.deltaTime;
        }

        public void SetData(float maxWaitTime, float maxStayTime,AbstractReachingController parentScript)
        {
            _parentScript = parentScript;
            _maxWaitTime = maxWaitTime;
            _maxStayTime = maxStayTime;
        }
        IEnumerator TargetReached()
        {
            GetComponent<AudioSource>().Play();
            var spriteRenderer = GetComponent<SpriteRenderer>();
            spriteRenderer.color=_sucessColor;
            spriteRenderer.sprite =_successSprite;
            _parentScript.TargetReached(_timePassed);
            yield return new WaitForSeconds(1);
            Destroy(gameObject);
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            _playerInsideCircle = true;
            GetComponent<CircleCollider2D>().radius =_exitingColliderRadious;
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            _playerInsideCircle = false;
            // Leaving resets the stay timer, so with a 0.1 s limit the hand needs 0.1 s inside
            // without exiting.
            _stayTime = 0;
            GetComponent<CircleCollider2D>().radius =_enteringColliderRadious;
        }
    }
}
