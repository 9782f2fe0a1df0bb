/*
 * Tags an on-screen answer label with an index and keeps its 2D trigger collider's width matched
 * to the text length. Awake caches the text, the collider and the starting length. Update resizes
 * the collider only when the character count changes between frames.
 */
using UnityEngine;
using TMPro;

namespace Games.Algebra
{
    public class AlgebraAnswer : MonoBehaviour
    {
        public TextMeshProUGUI Text;

        private BoxCollider2D collider;
        /// <summary>
        /// Stays -1 until SetIndex is called. AlgebraCursor reads it through GetIndex when its
        /// trigger enters this object.
        /// </summary>
        private int index = -1;

        private int characterLength;

        public void SetIndex(int value)
        {
            index = value;
        }

        public int GetIndex()
        {
            return index;
        }

        void Awake()
        {
            Text = GetComponent<TextMeshProUGUI>();

            collider = GetComponent<BoxCollider2D>();

            characterLength = Text.text.Length;
        }

        private void Update()
        {
            if(characterLength != Text.text.Length)
            {
                characterLength = Text.text.Length;
                collider.size = SetSize(characterLength);
            }
        }

        /// <summary>
        /// Chooses a width from the character count and keeps the current height. A count of 0 or 1
        /// gives 200, 2 gives 150, and 3 or more gives 120. For example, "7" is 200 wide and "-12"
        /// is 120 wide.
        /// </summary>
        private Vector2 SetSize(int length)
        {
            float x;

            if(length <= 1)
            {
                x = 200;
            }else if(length == 2)
            {
                x = 150;
            }
            else
            {
                x = 120;
            }

            return new Vector2(x, collider.size.y);
        }
    }
}
