/*
 * Turns one memory-game card over by squashing its height to a sliver, swapping its sprite and
 * growing it back, stepped once per frame through a three-state machine. A turn starts in one of
 * two ways. One is a squeeze while a collider overlaps the card. The other applies when force
 * input is off: the overlap lasts longer than maxCount seconds, and the loading bar grows to show
 * that wait. No flip starts while the shared main script is checking cards. setSprites has to run
 * before any player-driven flip, because showed starts true and only hidden cards react to input.
 */
using UnityEngine;

namespace Games.Memory
{
    public class MemoryCard : MonoBehaviour
    {
        /// <summary>
        /// Index 0 is the face shown while the card is hidden; index 1 is the face revealed when a
        /// hidden card turns over.
        /// </summary>
        [SerializeField] private Sprite[] cardSprite = new Sprite[2];
        [SerializeField] private SpriteRenderer image;
        [SerializeField] private GameObject loadingBar;
        
        /// <summary>
        /// Starts true, so the card ignores the pointer until setSprites marks it hidden.
        /// </summary>
        private bool showed = true;
        private bool triggerOn;
        private float initScale = 1.0f;
        /// <summary>
        /// Seconds the pointer has rested on a hidden card in dwell mode; it also sets the loading
        /// bar's height.
        /// </summary>
        private float count;
        private float maxCount = 1.2f;
        private int index = -1;
        
        private float initLoadingBarScale;
        
        /// <summary>
        /// normal waits for input, shrinking squashes the height toward 0.05 and swaps the sprite
        /// there, and stretching grows it back to initScale.
        /// </summary>
        private enum State : ushort {normal, shrinking, stretching};
        
        private State scaleState = State.normal;

        private void Start()
        {
            initScale = transform.localScale.y;
            
            initLoadingBarScale = loadingBar.transform.localScale.x;
        }

        private void Update()
        {
            rotateCard();
            selectionBar();
        }

        private void rotateCard()
        {
            switch (scaleState)
            {
                case State.normal:
                {
                    // Only this state checks the flag, so a flip that has already started keeps
                    // animating.
                    if (MemoryCardLocationPointer.mainScript.isCheckingCards)
                    {
                        break;
                    }

                    if (Control.LocationPointer.handMovementScript.forceEnabled)
                    {
                        if (triggerOn && !showed)
                        {
                            // Setting mustRelease consumes the squeeze, so a held squeeze cannot
                            // flip another card until the flag is cleared.
                            if (MemoryCardLocationPointer.mainScript.squeezing && !MemoryCardLocationPointer.mainScript.mustRelease)
                            {
                                MemoryCardLocationPointer.mainScript.PlayCardTurnSound();
                                
                                MemoryCardLocationPointer.mainScript.mustRelease = true;
                                scaleState = State.shrinking;
                            }
                        }
                    }
                    else
                    {
                        if (triggerOn && !showed)
                        {
                            // At 60 frames per second count gains about 0.0167 per frame and
                            // passes 1.2 after about 73 frames.
                            count = count + Time.deltaTime;
                            if(count > maxCount)
                            {
                                MemoryCardLocationPointer.mainScript.PlayCardTurnSound();

                                scaleState = State.shrinking;
                            }
                        }
                        else
                        {
                            // Leaving the card, or the card already being shown, restarts the wait
                            // from zero.
                            count = 0;
                        }
                    }
                    break;
                }
                case State.shrinking:
                    // Zeroing count on every frame keeps the loading bar empty during the
                    // animation.
                    count = 0;
                    // Height falls 1.5 units per second, so from 1.0 it reaches 0.05 in about 0.63
                    // s.
                    transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y - 1.5f*Time.deltaTime, transform.localScale.z);
                    if (transform.localScale.y < 0.05f)
                    {
                        // Clamped at 0.05 rather than zero, and the sprite is swapped at this
                        // thinnest point.
                        transform.localScale = new Vector3(transform.localScale.x, 0.05f, transform.localScale.z);
                        scaleState = State.stretching;
                    
                        // The swap toggles: a hidden card shows cardSprite[1], and a shown card,
                        // for example after turnCard, goes back to cardSprite[0].
                        if (!showed)
                        {
                            image.sprite = cardSprite[1];
                            showed = true;
                        }
                        else
                        {
                            image.sprite = cardSprite[0];
                            showed = false;
                        }
                    }
                break;
                case State.stretching:
                    transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y + 1.5f*Time.deltaTime, transform.localScale.z);
                    // Overshoot is clamped so the height ends exactly at initScale before input is
                    // read again.
                    if (transform.localScale.y > initScale)
                    {
                        transform.localScale = new Vector3(transform.localScale.x, initScale, transform.localScale.z);
                        scaleState = State.normal;
                    }
                break;
                default:
                    break;
            }
        }

        private void selectionBar()
        {
            if (triggerOn)
            {
                // Height is the waited fraction of the initial scale; count 0.6 over maxCount 1.2
                // gives half of initLoadingBarScale.
                float newSize = initLoadingBarScale * count / maxCount;
                loadingBar.transform.localScale = new Vector3(loadingBar.transform.localScale.x, newSize, loadingBar.transform.localScale.z);
            }
            else
            {
                loadingBar.transform.localScale = new Vector3(loadingBar.transform.localScale.x, 0, loadingBar.transform.localScale.z);
            }
        }
        
        private void OnTriggerEnter2D(Collider2D other)
        {
            triggerOn = true;
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            triggerOn = false;
            // Resetting here means the wait starts over whenever the pointer leaves.
            count = 0;
        }

        public void setSprites(Sprite sprite1, Sprite sprite2)
        {
            // Stores both faces, shows the first and marks the card hidden, which enables
            // input-driven flips.
            cardSprite[0] = sprite1;
            cardSprite[1] = sprite2;

            image.sprite = cardSprite[0];

            showed = false;
        }

        public void turnCard()
        {
            // Starts a flip from any state without the input checks, so it can also hide a shown
            // card.
            scaleState = State.shrinking;
        }

        public bool isShowed()
        {
            return showed;
        }

        public void setIndex(int ind)
        {
            index = ind;
        }

        public int getIndex()
        {
            return index;
        }
    }
}
