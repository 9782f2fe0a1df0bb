using System.Collections;
using UnityEngine;

namespace Games.BlockBreaker
{
    /// If I had a more specific name suggestion, I would use it gladly
    /// Because in the end, it's a collider that detects if the ball hits it
    /// To do like an "impulse" around the border, indicating it was hit
    /// I chose this name cause its glowing and its a wall and it has a glowy effect
    public class GlowyWall : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer flashSprite;
        
        private Color originalColor, newColor;
        /// Don't want to spam multiple couroutines at the same time
        private bool isFlashing;

        private void Start()
        {
            originalColor = flashSprite.color;
            
            // The flash colour depends on difficulty.
            switch (ThBlockBreaker_Pointer.mainScript.difficulty)
            {
                case Difficulty.Easy:
                    newColor = new Color32(0, 255, 37, 255);
                    break;
                case Difficulty.Medium:
                    newColor = new Color32(220, 255, 31, 255);
                    break;
                case Difficulty.Hard:
                    newColor = new Color32(0, 116, 255, 255);
                    break;
                default:
                    newColor = new Color32(0, 255, 37, 255);
                    break;
            }
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (!isFlashing && collision.gameObject.tag == "Ball")
            {
                StartCoroutine(Flash());
            }
        }

        private IEnumerator Flash()
        {
            isFlashing = true;

            flashSprite.color = newColor;
            
            yield return new WaitForSeconds(0.2f);
            
            flashSprite.color = originalColor;
            
            isFlashing = false;
        }
    }
}
