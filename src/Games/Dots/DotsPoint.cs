/*
 * Shows one numbered dot. SetNumber stores the number and picks its sprite, SetGreenSprite marks
 * the dot done, and SetRedBlink flashes it red, which Update fades back to normalColor over 0.8
 * seconds.
 */
using UnityEngine;

namespace Games.Dots
{
public class DotsPoint : MonoBehaviour
    {
        int pointNumber;
        public Sprite[] pointSprites = new Sprite[24];
        SpriteRenderer thisSpriteRend;

        [SerializeField] private Color normalColor = new Color(.58431375f, .62352943f, .6509804f, 1);
        float COLOR_DELTA_TIME = .8f;
        float color_timer = 0;
        private void Awake()
        {
            thisSpriteRend = gameObject.GetComponentInChildren<SpriteRenderer>();
            // A zero-alpha color would make the dot invisible, so it is replaced by the default
            // grey.
            if (normalColor.a == 0)
            {
                normalColor = new Color(.58431375f, .62352943f, .6509804f, 1);
            }
        }
        // Update is called once per frame
        void Update()
        {
            if (color_timer > 0)
            {
                // A green dot ends the fade at once, so a red blink never overwrites a completed
                // point.
                if (thisSpriteRend.color == Color.green)
                {
                    color_timer = 0;
                    return;
                }

                color_timer -= Time.deltaTime;
                if (color_timer < 0)
                {
                    color_timer = 0;
                }
            
                // Example: with 0.4 seconds left, the color is halfway between normalColor and
                // red.
                thisSpriteRend.color = Color.Lerp(normalColor, Color.red, color_timer / COLOR_DELTA_TIME);
            }
        }
        public void SetNumber(int number)
        {
            pointNumber = number;
            SetNormalSprite(number);
        }
        public int GetNumber()
        {
            return pointNumber;
        }
        public void SetNormalSprite(int number)
        {
            // A number beyond the sprite array keeps the prefab's sprite and color.
            if(number < pointSprites.Length)
            {
                thisSpriteRend.sprite = pointSprites[number];
                thisSpriteRend.color = normalColor;
            }
        }
        public void SetGreenSprite()
        {
            thisSpriteRend.color = Color.green;
        }
        public void SetRedBlink()
        {
            color_timer = COLOR_DELTA_TIME;
            thisSpriteRend.color = Color.red;
        }
    }
    }
