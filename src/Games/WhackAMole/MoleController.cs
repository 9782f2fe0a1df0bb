using UnityEngine;

namespace Games.WhackAMole
{
    /// <summary>
    /// One mole in its hole. It waits hidden for a random time, rises, stays up for upTime and
    /// sinks again, over and over. HummerController hits it through Hit; a hit mole sinks at once.
    /// The mole needs a collider on the same object for the hammer's raycast to find it.
    /// </summary>
    public class MoleController : MonoBehaviour
    {
        private enum MoleState { Hidden, Rising, Up, Sinking }

        /// <summary>
        /// Seconds a mole stays fully up when nobody hits it. GameManager sets it by difficulty.
        /// </summary>
        public float upTime = 1.5f;

        /// <summary>
        /// How far below its up position a hidden mole sits, in local units.
        /// </summary>
        [SerializeField] private float depth = 1f;

        /// <summary>
        /// Seconds to rise from hidden to up, and to sink back.
        /// </summary>
        [SerializeField] private float moveTime = 0.2f;

        /// <summary>
        /// Limits of the random time a mole stays hidden.
        /// </summary>
        [SerializeField] private float minHiddenTime = 1f;
        [SerializeField] private float maxHiddenTime = 4f;

        private MoleState _state = MoleState.Hidden;
        private Vector3 _upPosition;

        /// <summary>
        /// 0 is hidden, 1 is fully up.
        /// </summary>
        private float _height;

        private float _timer;

        private void Start()
        {
            // The mole is placed where it shows when up and starts hidden below.
            _upPosition = transform.localPosition;
            Hide();
        }

        /// <summary>
        /// Runs on scaled time, so a paused game also stops the moles.
        /// </summary>
        private void Update()
        {
            switch (_state)
            {
                case MoleState.Hidden:
                    _timer -= Time.deltaTime;
                    if (_timer <= 0)
                    {
                        _state = MoleState.Rising;
                    }
                    break;
                case MoleState.Rising:
                    _height += Time.deltaTime / moveTime;
                    if (_height >= 1)
                    {
                        _height = 1;
                        _timer = upTime;
                        _state = MoleState.Up;
                    }
                    break;
                case MoleState.Up:
                    _timer -= Time.deltaTime;
                    if (_timer <= 0)
                    {
                        _state = MoleState.Sinking;
                    }
                    break;
                case MoleState.Sinking:
                    _height -= Time.deltaTime / moveTime;
                    if (_height <= 0)
                    {
                        Hide();
                    }
                    break;
            }

            PlaceMole();
        }

        /// <summary>
        /// Accepts the hit only from a mole that is rising or up; it then sinks at once. A hidden
        /// or sinking mole, which includes one already hit, refuses it.
        /// </summary>
        /// <returns>True when the hit counts.</returns>
        public bool Hit()
        {
            if (_state != MoleState.Rising && _state != MoleState.Up) return false;

            _state = MoleState.Sinking;
            return true;
        }

        private void Hide()
        {
            _height = 0;
            _timer = Random.Range(minHiddenTime, maxHiddenTime);
            _state = MoleState.Hidden;
            PlaceMole();
        }

        private void PlaceMole()
        {
            transform.localPosition = _upPosition + Vector3.down * (depth * (1 - _height));
        }
    }
}
