/*
 * Cuts a picture into equal vertical strips, gives each strip to a LightsSegment placed side by
 * side along x, then lights the strips one at a time in a random order that keeps successive picks
 * apart. SliceImage must run first, since it sets the remaining-segment countdown and the shown
 * flags; later calls reuse the existing segment objects and only hand them new sprites. Each
 * ShowNextSlice call scores the previously lit strip, waits half a second and lets SliceShown
 * light the next one and start its timer. Once the countdown reaches zero the pressure pad is
 * enabled instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Games.Lights
{
    public class LightsImageSlicer : MonoBehaviour
    {

        [SerializeField] private GameObject segmentPrefab;
        [SerializeField] private GameObject pressurePad;
        [SerializeField] private LightsPlayer playerScript;
        [SerializeField] private Color litUpColor = Color.white;

        private LightsMain lightsMain;

        private int numberOfSegments;
        private LightsSegment[] segments;
        /// <summary>
        /// -1 means nothing has been picked yet in this round, which makes ChoseNextSegment use its
        /// spread-out opening set.
        /// </summary>
        private int lastChosen = -1;

        /// <summary>
        /// Indexed by segment; reset only when SliceImage allocates a new array.
        /// </summary>
        private bool[] segmentsShown;

        /// <summary>
        /// Constant term and slope of the logarithmic ideal-time formula in CalculateIdealTime.
        /// </summary>
        private float reactionTime = 0.2f;
        private float bFactor = 0.4f;

        private float realWidth;
        private float droneColliderWidth;



        private float idealTime;
        private float startPlayerTime;
        /// <summary>
        /// True from the moment a slice is lit until the next ShowNextSlice scores it.
        /// </summary>
        private bool canScore;

        private List<float> scores;

        #region Set up progress panel and images
        [SerializeField] TextMeshProUGUI[] ideal;
        [SerializeField] TextMeshProUGUI[] current;

        private string fullCSVPath;
        private string directoryPath;
        private string dateTime;
        #endregion
        

        public void SliceImage(int numberOfSegments, Texture2D source, float limitPosition, float circleRadious, LightsMain lightsMain)
        {

            this.lightsMain = lightsMain;
            this.numberOfSegments = numberOfSegments;

            segmentsShown = new bool[numberOfSegments];
            


            // Integer division happens before the float conversion, so a 1920 px texture cut in 8
            // gives 240 px strips, and any leftover pixels of a width that does not divide evenly
            // are dropped.
            float textureWidth = source.width / numberOfSegments;
            float textureHeight = source.height;

            // Arithmetics to get position of each segment.
            float segmentRealWidth = textureWidth / 100f;
            // Positions assume 100 pixels per world unit. For 1920 px and 8 strips, each strip is
            // 2.4 units wide, extraDistance 1.2 and outerDistance 9.6, so strip 0 lands at x =
            // -8.4 and strip 7 at x = 8.4, centring the row on 0.
            float extraDistance = segmentRealWidth / 2f;
            float outerDistance = (float)source.width / 200f;

            // For example, radius 0.05 on a 1920 px texture gives 0.96.
            realWidth = circleRadious * (float)source.width / 100;
            droneColliderWidth = playerScript.droneCollider.radius;

            // Segments are created only on the first call; later rounds reuse them.
            if (segments == null)
            {
                segments = new LightsSegment[numberOfSegments];

                for (int i = 0; i < numberOfSegments; i++)
                {
                    Sprite sprite = Sprite.Create(source, new Rect(i * textureWidth, 0, textureWidth, textureHeight), new Vector2(0.5f, 0.5f));


                    GameObject t_Object = Instantiate(segmentPrefab, transform);


                    t_Object.transform.position = new Vector3(i * segmentRealWidth + extraDistance - outerDistance, 0, 0);

                    t_Object.transform.parent = transform;


                    segments[i] = t_Object.GetComponent<LightsSegment>();

                    segments[i].InitializeObject(sprite, litUpColor, this, limitPosition, realWidth, playerScript, lightsMain);
                }

                // Only the first round activates the player here; on later rounds
                // LightsMain.NextImage does it.
                playerScript.Activate();
            }

            else
            {
                for (int i = 0; i < numberOfSegments; i++)
                {
                    Sprite sprite = Sprite.Create(source, new Rect(i * textureWidth, 0, textureWidth, textureHeight), new Vector2(0.5f, 0.5f));


                    // Re-enables strips that may have been hidden by HideAllSlices.
                    segments[i].gameObject.SetActive(true);

                    segments[i].InitializeObject(sprite, litUpColor, this, limitPosition, realWidth, playerScript, lightsMain);
                }
            }


        }

        /// <summary>
        /// Clearing lastChosen makes the next round's first pick come from the opening set again.
        /// </summary>
        public void HideAllSlices()
        {
            for (int i = 0; i < segments.Length; i++)
            {
                segments[i].HideSegment();
            }

            lastChosen = -1;

            
        }

        void CalculateScore()
        {
            float endPlayerTime = Time.time;

            float playerTime = endPlayerTime - startPlayerTime;


            // Ratio of ideal to actual time, capped at 1: an ideal of 0.8 s reached in 1.6 s
            // scores 0.5, and anything faster than ideal scores 1.
            float scoreCircle = idealTime / playerTime;

            if (scoreCircle > 1)
            {
                scoreCircle = 1;
            }

            if (scores == null)
            {
                scores = new List<float>();
            }

            scores.Add(scoreCircle);

            float average = 0;
            foreach (float score in scores)
            {
                average += score;
            }
        }


        private void CalculateIdealTime(Vector3 segmentPosition)
        {

            float xDistance = segmentPosition.x - playerScript.transform.position.x;
            float yDistance = segmentPosition.y - playerScript.transform.position.y;


            // Straight-line distance from the player to the centre of the lit strip.
            float distance = Mathf.Sqrt(Mathf.Pow(xDistance, 2) + Mathf.Pow(yDistance, 2));

            // The target size counts both the circle width and the drone collider radius.
            float minDistance = realWidth + droneColliderWidth;

            // With realWidth 0.96 and a collider radius of 0.24, the minimum is 1.2; a distance of
            // 3.6 gives log2(3 + 1) = 2, so the ideal time is 0.2 + 0.4 * 2 = 1.0 s.
            idealTime = reactionTime + bFactor * Mathf.Log(((distance / minDistance) + 1), 2f);

            startPlayerTime = Time.time;


        }

        /// <summary>
        /// Scores only when a slice was actually lit since the last call, then lights the next one
        /// after 0.5 s.
        /// </summary>
        public IEnumerator ShowNextSlice()
        {

            if (canScore)
            {
                CalculateScore();
            }

            yield return new WaitForSeconds(0.5f);

            SliceShown();

        }

        /// <summary>
        /// Selects the next segment to be shown.
        /// </summary>
        private List<int> ChoseNextSegment()
        {
            // numberOfSegments is the remaining count, which shrinks with each pick, so the branch
            // can change within a round. With 8 strips, the fifth pick already falls under the "4
            // or fewer" rule and accepts any unshown strip.
            List<int> chosenSegments = new List<int>();


            if (numberOfSegments <= 4)
            {
                for (int i = 0; i < segmentsShown.Length; i++)
                {
                    if (!segmentsShown[i])
                    {
                        chosenSegments.Add(i);
                    }
                }
            }
            else if (numberOfSegments <= 8)
            {
                // The first pick for 8 strips comes from {0, 1, 2, 5, 6, 7}, skipping the middle
                // pair; later picks must be unshown and at least 3 indices from the last one.
                if (lastChosen == -1)
                {
                    for (int i = 0; i < segments.Length; i++)
                    {
                        if (i < 3 || i > 4)
                        {
                            chosenSegments.Add(i);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < segments.Length; i++)
                    {
                        if (!segmentsShown[i] && Mathf.Abs(lastChosen - i) >= 3)
                        {
                            chosenSegments.Add(i);
                        }
                    }
                }
            }

            else
            {
                // The first pick skips indices 4 through 7; later picks must be unshown and at
                // least 5 indices away from the last one.
                if (lastChosen == -1)
                {
                    for (int i = 0; i < segments.Length; i++)
                    {
                        if (i < 4 || i > 7)
                        {
                            chosenSegments.Add(i);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < segments.Length; i++)
                    {
                        if (!segmentsShown[i] && Mathf.Abs(lastChosen - i) >= 5)
                        {
                            chosenSegments.Add(i);
                        }
                    }
                }
            }

            return chosenSegments;
        }

        private void SliceShown()
        {


            // The countdown is exhausted, so scoring stops and the pressure pad takes over.
            if (numberOfSegments <= 0)
            {
                canScore = false;
                pressurePad.SetActive(true);
              
                return;
            }

            List<int> chosenSegments = ChoseNextSegment();

            // The integer overload of Random.Range excludes its maximum, so this is a valid index
            // into the candidates.
            int index = Random.Range(0, chosenSegments.Count);

            segments[chosenSegments[index]].ActivateSegment();
            segmentsShown[chosenSegments[index]] = true;
            lastChosen = chosenSegments[index];
            numberOfSegments--;
            canScore = true;

            CalculateIdealTime(segments[chosenSegments[index]].transform.position);
          


        }


    }
}
