using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Games.Slots
{
    /// <summary>
    /// One reel of the slot machine. The reel is a vertical strip of the seven symbols, in the
    /// order of Slots, one slotHeight apart, with a copy of the first symbol after the last so the
    /// wrap from the end back to the start cannot be seen. Showing symbol i means the strip sits
    /// i slotHeights below its start position. Each pull of the handle spins the strip downwards
    /// for a random time, then on to a random symbol, where it stops.
    /// </summary>
    public class Row : MonoBehaviour
    {
        /// <summary>
        /// The symbols from the bottom of the strip to the top, as SlotsController.CheckResults
        /// names them.
        /// </summary>
        private static readonly string[] Slots = { "Diamond", "Crown", "Melon", "Bar", "Seven", "Cherry", "Lemon" };

        /// <summary>
        /// Each symbol is passed in this many steps.
        /// </summary>
        private const int StepsPerSlot = 4;

        /// <summary>
        /// The symbol the next reel shows before its first spin. Each reel takes the next one, so
        /// the three reels of a machine start on three different symbols and no prize is counted
        /// before the first pull.
        /// </summary>
        private static int _nextStartSlot;

        /// <summary>
        /// Distance between two symbols on the strip, in local units.
        /// </summary>
        [SerializeField] private float slotHeight = 1f;

        /// <summary>
        /// Seconds between two steps, so a symbol passes every StepsPerSlot × stepTime seconds (at
        /// least one frame per step).
        /// </summary>
        [SerializeField] private float stepTime = 0.025f;

        /// <summary>
        /// Limits of the random spinning time, before the run on to the final symbol.
        /// </summary>
        [SerializeField] private float minSpinTime = 1f;
        [SerializeField] private float maxSpinTime = 3f;

        /// <summary>
        /// True while the reel stands still. SlotsController only allows a pull when every reel
        /// has stopped.
        /// </summary>
        [NonSerialized] public bool rowStopped = true;

        /// <summary>
        /// The symbol shown since the last stop. Only meaningful while rowStopped is true.
        /// </summary>
        [NonSerialized] public string stoppedSlot;

        private Vector3 _startPosition;

        /// <summary>
        /// Current position of the strip in steps, from 0 (first symbol) to
        /// Slots.Length × StepsPerSlot - 1.
        /// </summary>
        private int _step;

        private void Awake()
        {
            _startPosition = transform.localPosition;

            int slot = _nextStartSlot % Slots.Length;
            _nextStartSlot = slot + 1;
            _step = slot * StepsPerSlot;
            PlaceStrip();
            stoppedSlot = Slots[slot];
        }

        private void OnEnable()
        {
            SlotsController.HandlePulled += StartSpinning;
        }

        private void OnDisable()
        {
            // The event is static and outlives the scene, so a reel that is gone must leave it.
            SlotsController.HandlePulled -= StartSpinning;
        }

        private void StartSpinning()
        {
            // A pull while this reel still spins changes nothing.
            if (!rowStopped) return;

            rowStopped = false;
            StartCoroutine(Spin());
        }

        /// <summary>
        /// Steps the strip for a random time of at least minSpinTime, then on until a randomly
        /// chosen symbol is in view, where it stops. Scaled time is used, so a paused game also
        /// pauses the reels.
        /// </summary>
        private IEnumerator Spin()
        {
            float spinEnd = Time.time + Random.Range(minSpinTime, maxSpinTime);
            int targetStep = Random.Range(0, Slots.Length) * StepsPerSlot;
            var wait = new WaitForSeconds(stepTime);

            while (Time.time < spinEnd || _step != targetStep)
            {
                yield return wait;

                _step = (_step + 1) % (Slots.Length * StepsPerSlot);
                PlaceStrip();
            }

            stoppedSlot = Slots[_step / StepsPerSlot];
            rowStopped = true;
        }

        private void PlaceStrip()
        {
            transform.localPosition = _startPosition + Vector3.down * (_step * slotHeight / StepsPerSlot);
        }
    }
}
