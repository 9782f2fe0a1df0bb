/*
 * Drives the two arrow prompts around the cursor. Awake records each arrow's resting position, and
 * Update bobs both arrows sideways around those positions while they are visible. The Show and
 * Hide calls, which PlayerScript makes, change the sprites and visibility. Both arrow objects are
 * switched on and off together, so the state of one stands for both.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Games.Snowball
{
    public class CursorScript : MonoBehaviour
    {
        [SerializeField]
        private GameObject _leftArrowsObject;
        [SerializeField]
        private GameObject _rightArrowsObject;

        [SerializeField]
        private Sprite _greenArrowsLeftDirectionSprite;
        [SerializeField]
        private Sprite _greenArrowsRightDirectionSprite;
        [SerializeField]
        private Sprite _redArrowsLeftDirectionSprite;
        [SerializeField]
        private Sprite _redArrowsRightDirectionSprite;

        /// <summary>
        /// Resting positions, kept so the bobbing is always measured from a fixed base and does not
        /// drift from frame to frame.
        /// </summary>
        private Vector2 _LArrowsOrigPos;
        private Vector2 _RArrowsOrigPos;

        private void Awake()
        {
            _LArrowsOrigPos = _leftArrowsObject.GetComponent<RectTransform>().anchoredPosition;
            _RArrowsOrigPos = _rightArrowsObject.GetComponent<RectTransform>().anchoredPosition;
        }

        private void Update()
        {
            if (ArrowsVisible())
            {
                // The offset swings between -8 and +8 units, one full cycle about every 1.57 s.
                // The left arrow subtracts it and the right arrow adds it, so at sin = 1 they sit
                // at x-8 and x+8 and move in mirror image.
                float moveArrow = 8f * Mathf.Sin(Time.time * 4f);
                _leftArrowsObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(_LArrowsOrigPos.x-moveArrow, _LArrowsOrigPos.y);
                _rightArrowsObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(_RArrowsOrigPos.x +moveArrow, _RArrowsOrigPos.y);  
            }
        }

        public void HideArrows()
        {
            _leftArrowsObject.SetActive(false);
            _rightArrowsObject.SetActive(false);
        }

        public void ShowReleaseArrows()
        {
            // The release prompt shows red arrows, each pointing the way its own side already
            // faces.
            _leftArrowsObject.GetComponent<Image>().sprite = _redArrowsLeftDirectionSprite;
            _rightArrowsObject.GetComponent<Image>().sprite = _redArrowsRightDirectionSprite;
            _leftArrowsObject.SetActive(true);
            _rightArrowsObject.SetActive(true);
        }

        public void ShowSqueezeArrows()
        {
            // The squeeze prompt swaps the directions: the left object gets the rightward sprite
            // and the right object the leftward one, so both point inward.
            _leftArrowsObject.GetComponent<Image>().sprite = _greenArrowsRightDirectionSprite;
            _rightArrowsObject.GetComponent<Image>().sprite = _greenArrowsLeftDirectionSprite;
            _leftArrowsObject.SetActive(true);
            _rightArrowsObject.SetActive(true);
        }

        public bool ArrowsVisible()
        {
            // Only the left arrow is checked, which is enough because every method here toggles
            // both arrows together.
            return _leftArrowsObject.activeSelf;
        }
    }
}
