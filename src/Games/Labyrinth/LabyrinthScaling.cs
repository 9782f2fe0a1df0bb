/*
 * Pulses the object's uniform scale around _initScale by up to ±_deltaScale, following sin(2t)
 * with one cycle every π seconds; Awake applies the same scale so the first frame already matches.
 */
using UnityEngine;

namespace Games.Labyrinth
{
    public class LabyrinthScaling : MonoBehaviour
    {
        [SerializeField]
        private float _initScale;
        [SerializeField]
        private float _deltaScale;

        private float _newScale;

        void Awake()
        {
            _newScale = _initScale + _deltaScale * Mathf.Sin(2 * Time.time);
            transform.localScale = new Vector3(_newScale, _newScale, _newScale);
        }

        void Update()
        {
            _newScale = _initScale + _deltaScale * Mathf.Sin(2 * Time.time);
            transform.localScale = new Vector3(_newScale, _newScale, _newScale);
        }
    }
}
