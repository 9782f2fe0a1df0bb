/*
 * Cuts one texture into equal horizontal strips, makes a fog segment for each, and decides which
 * segment the player must clear next. The first SpawnFog call creates the segments; later calls
 * restart the existing ones. Each cleared segment, and each finished drone climb, calls
 * ShowNextSlice. That call may add 25 points and, after a delay, activates a segment chosen away
 * from the last one. When none remain, the pressure pad is shown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Games.Fog
{
    public class FogSpawner : MonoBehaviour
    {
        [SerializeField]
        private FogMainScript mainScript;

        [SerializeField]
        private GameObject segmentPrefab;

        [SerializeField]
        private GameObject pressurePad;

        [SerializeField]
        private Texture2D fogTexture;

        [SerializeField]
        private FogPlayer playerScript;

        /// <summary>
        /// A value of -1 means nothing has been chosen this round, which makes ChoseNextSegment use
        /// its fixed opening pattern.
        /// </summary>
        private int lastChosen = -1;

        /// <summary>
        /// Counts down as segments are activated, so it holds how many remain; segments.Length
        /// keeps the total.
        /// </summary>
        private int numberOfSegments;

        private FogSegment[] segments;

        private bool[] segmentsShown;

        private int fogsReady;

        private float realWidth;

        /// <summary>
        /// The target time to reach the active segment, in the Shannon form of Fitts's law, using
        /// the two constants below.
        /// </summary>
        private float idealTime;

        private float reactionTime = 0.2f;

        private float bFactor = 0.4f;

        private float startPlayerTime;

        private float droneColliderRadious;

        private List<float> scores;

        private bool canScore;

        public void SpawnFog(
            int numberOfSegments,
            float forceSize,
            float lifetime,
            float startSize,
            int prewarmCycles,
            float limitPosition,
            float circleRadious)
        {
            var texture = this.fogTexture;
            this.numberOfSegments = numberOfSegments;
            this.segmentsShown = new bool[numberOfSegments];
            // This is integer division, so a 1000-pixel-high texture split into 3 gives 333-pixel
            // strips, and the top row is never used.
            float fullSegmentSize = texture.height / numberOfSegments;
            float width = texture.width;
            // Converts pixels to world units at 100 per unit, which is the pixels-per-unit
            // Sprite.Create uses by default.
            float fullSegmentSizeWorld = fullSegmentSize / 100;
            // Offsets the strips so the stack is centred on y = 0. For example, a 1000-pixel
            // texture split into 4 gives an offset of -3.75 and centres at -3.75, -1.25, 1.25 and
            // 3.75.
            float segmentSizeWorld = (fullSegmentSizeWorld / 2) - (texture.height / 200f);

            // Each segment receives this value as its trigger radius, and it also serves as the
            // target width in CalculateIdealTime.
            this.realWidth = circleRadious * 10.8f;
            this.droneColliderRadious = this.playerScript.droneCollider.radius;

            // Segments are built only on the first call; later calls reset the count and the shown
            // flags but do not re-apply the sizing arguments.
            if (segments == null)
            {
                this.segments = new FogSegment[numberOfSegments];

                for (int i = 0; i < numberOfSegments; i++)
                {
                    Sprite sprite = Sprite.Create(texture, new Rect(0, i * fullSegmentSize, width, fullSegmentSize), new Vector2(0.5f, 0.5f));
                    GameObject newSegment = Instantiate(this.segmentPrefab, this.transform);
                    newSegment.transform.position = new Vector3(0, i * fullSegmentSizeWorld + segmentSizeWorld, this.transform.position.z);
                    newSegment.transform.parent = this.transform;
                    this.segments[i] = newSegment.GetComponent<FogSegment>();
                    this.segments[i].InitializeObject(sprite, this, forceSize, lifetime, startSize, prewarmCycles, limitPosition, this.playerScript, this.realWidth, this.mainScript.difficulty);
                }
            }
            else
            {
                this.ResetAllSlices();
            }
        }

        /// <summary>
        /// Restarts every segment's refill cycle and clears lastChosen, so the next pick uses the
        /// opening pattern.
        /// </summary>
        public void ResetAllSlices()
        {
            this.fogsReady = 0;
            for (int i = 0; i < this.segments.Length; i++)
            {
                this.segments[i].ShowSegment();
            }

            this.lastChosen = -1;
        }

        /// <summary>
        /// When every segment has reported, the counter resets and the main script moves to the
        /// next image and shows the lines.
        /// </summary>
        public void FogShown()
        {
            this.fogsReady++;
            if (this.fogsReady == this.segments.Length)
            {
                this.fogsReady = 0;
                this.mainScript.NextImage();
                this.mainScript.ShowLines();
            }
        }

        /// <summary>
        /// Points are added as soon as the coroutine starts; the next segment appears only after
        /// extraTime plus half a second.
        /// </summary>
        public System.Collections.IEnumerator ShowNextSlice(float extraTime)
        {
            if (this.canScore)
            {
                this.mainScript.AddScore(25);
            }

            yield return new WaitForSeconds(extraTime + 0.5f);

            this.SliceShown();
        }

        /// <summary>
        /// Picks from the remaining count: with four or fewer left, any segment not yet shown is
        /// eligible. With five to eight left, the opening pick avoids indices 3 and 4, and later
        /// picks must be at least 3 away from the last one. With more left, the opening pick avoids
        /// indices 4 to 7, and later picks must be at least 5 away. Because the count shrinks, a
        /// 10-segment round switches to the middle rule once 8 remain.
        /// </summary>
        private List<int> ChoseNextSegment()
        {
            List<int> next = new List<int>();

            if (this.numberOfSegments <= 4)
            {
                for (int i = 0; i < this.segmentsShown.Length; i++)
                {
                    if (this.segmentsShown[i] == false)
                    {
                        next.Add(i);
                    }
                }
            }
            else if (this.numberOfSegments <= 8)
            {
                if (this.lastChosen == -1)
                {
                    for (int i = 0; i < this.segments.Length; i++)
                    {
                        if (i < 3 || i > 4)
                        {
                            next.Add(i);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < this.segments.Length; i++)
                    {
                        // For example, with 8 segments and index 5 chosen last, only indices 0, 1
                        // and 2 qualify, provided they have not been shown.
                        if (this.segmentsShown[i] == false && Mathf.Abs(this.lastChosen - i) >= 3)
                        {
                            next.Add(i);
                        }
                    }
                }
            }
            else
            {
                if (this.lastChosen == -1)
                {
                    for (int i = 0; i < this.segments.Length; i++)
                    {
                        if (i < 4 || i > 7)
                        {
                            next.Add(i);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < this.segments.Length; i++)
                    {
                        if (this.segmentsShown[i] == false && Mathf.Abs(this.lastChosen - i) >= 5)
                        {
                            next.Add(i);
                        }
                    }
                }
            }

            return next;
        }

        /// <summary>
        /// When no segments remain, scoring stops and the pressure pad appears; otherwise one
        /// eligible segment is chosen at random and activated.
        /// </summary>
        private void SliceShown()
        {
            if (this.numberOfSegments <= 0)
            {
                this.canScore = false;
                this.pressurePad.SetActive(true);
                return;
            }

            List<int> nextSegments = this.ChoseNextSegment();
            // The int overload of Random.Range excludes its upper bound, so every index of the
            // list can be drawn.
            int randomPosition = Random.Range(0, nextSegments.Count);

            this.segments[nextSegments[randomPosition]].ActivateSegment();
            this.segmentsShown[nextSegments[randomPosition]] = true;
            this.lastChosen = nextSegments[randomPosition];
            this.numberOfSegments -= 1;

            this.canScore = true;

            this.CalculateIdealTime(this.segments[nextSegments[randomPosition]].transform.position);
        }

        /// <summary>
        /// The straight-line distance is divided by the target width plus the drone's collider
        /// radius. For example, a distance of 3 with a width of 1 gives log2(4) = 2, so the ideal
        /// time is 0.2 + 0.4 × 2 = 1.0 s. The start time is recorded at the same moment.
        /// </summary>
        private void CalculateIdealTime(Vector3 segmentPosition)
        {
            float x = segmentPosition.x - this.playerScript.transform.position.x;
            float y = segmentPosition.y - this.playerScript.transform.position.y;
            float distance = Mathf.Sqrt(Mathf.Pow(x, 2) + Mathf.Pow(y, 2));
            float circleDiameter = this.realWidth + this.droneColliderRadious;

            this.idealTime = this.reactionTime + this.bFactor * (Mathf.Log(distance / circleDiameter + 1) / Mathf.Log(2));

            this.startPlayerTime = Time.time;
        }
    }
}
