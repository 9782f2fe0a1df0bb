/*
 * Moves a tracing cursor, using keyboard axes or the filtered hand position, and records a
 * letter's strokes one segment at a time through tagged triggers. For segment n, "P"+n starts the
 * stroke, "L"+n is the path the cursor must stay inside, and "E"+n completes it. Points go both
 * into pathPoints and into LineRenderer n-1. On completion the line is replaced by a smoothed
 * curve and the segment advances. After the last segment, finished is set for AlphabetMain to
 * poll. SetSegments resets all strokes for each new letter.
 */
using System.Collections.Generic;
using UnityEngine;
using Control;

namespace Games.Alphabet
{
    public class CursorScript : MonoBehaviour
    {
        private float _gainMultiplier = 1.5f;
        private float _keyboardGain = 0.05f;
        private bool keyboardMode = false;
        private bool drawing, finished;

        /// <summary>
        /// Segments are numbered from 1, and the arrays are indexed with segment - 1. Because every
        /// array holds four entries, a letter can have at most four segments.
        /// </summary>
        private int segment = 1;
        private int segments = 3;
        private int pathLength;

        /// <summary>
        /// While true, contact with the current path extends the stroke. When false, the same
        /// contact cancels the stroke.
        /// </summary>
        private bool NoGrasping = true;

        public GameObject MainScript;
        public GameObject[] R = new GameObject[4];

        private LineRenderer[] LR = new LineRenderer[4];

        public GameObject[] StartP = new GameObject[4];
        public GameObject[] EndP = new GameObject[4];

        Vector2 prevPoint = new Vector2(0f, 0f);

        List<Vector3> pathPoints = new List<Vector3>(0);

        private void Awake()
        {
            // All four R, StartP and EndP entries must be assigned, because each one is
            // dereferenced here.
            for (int i = 0; i < 4; i++)
            {
                LR[i] = R[i].GetComponent("LineRenderer") as LineRenderer;
                StartP[i].SetActive(false);
                EndP[i].SetActive(false);
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
            MovePlayer();
        }

        private void MovePlayer()
        {
            if (keyboardMode)
            {//Mode keyboard
                float pX = InputHelper.GetAxis("Horizontal") * _keyboardGain;
                float pY = InputHelper.GetAxis("Vertical") * _keyboardGain;

                // At a full axis value, the cursor moves 0.05 * 200 = 10 units per second along
                // its own right and up vectors.
                Vector3 vectorp = transform.position + transform.right * (pX) * Time.deltaTime * 200 + transform.up * (pY) * Time.deltaTime * 200;
                transform.position = vectorp;
            }
            else
            {
                float pX =  LocationPointer.handMovementScript.filteredPosition.x;
                float pY =  LocationPointer.handMovementScript.filteredPosition.y;

                // The hand position is scaled by 1.5, so a filtered x of 2 places the cursor at x
                // = 3. z is pinned to 0.
                transform.position = new Vector3(pX * _gainMultiplier, pY * _gainMultiplier, 0);
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Only the end marker of the current segment counts, and only during a stroke. In
            // segment 2 only a trigger tagged "E2" completes the stroke.
            if (drawing && other.tag == "E"+segment.ToString())
            {
                drawing = false;

                AddPathPoint(other.gameObject.transform.position);

                EndP[segment - 1].transform.position = other.gameObject.transform.position;

                // The raw points, which end at the marker just added, are passed through
                // MakeSmoothCurve. The returned points then overwrite the line drawn so far.
                var midRayDrawing = Control.EllevikMathf.MakeSmoothCurve(pathPoints.ToArray(), 1.0f);
                LR[segment - 1].positionCount = midRayDrawing.Length;

                for (int i = 0; i < midRayDrawing.Length; i++)
                {
                    LR[segment - 1].SetPosition(i, midRayDrawing[i]);
                }

                segment++;

                // With 3 segments, finishing the third raises segment to 4, which equals segments
                // + 1, so finished is set. Earlier segments instead award 25 points and play a
                // sound.
                if (segment == (segments+1))
                {
                    finished = true;
                }
                else
                {
                    MainScript.GetComponent<AlphabetMain>().AddScore(25);
                    MainScript.GetComponent<AlphabetMain>().PlaySegmentCompletedSound();
                }
            }
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            if (other == null)
                return;

            // start drawing
            if (!drawing && other.tag == "P"+segment.ToString() && NoGrasping)
            {
                // Touching the current start marker begins a stroke. The point list is reset, both
                // markers are shown, and the line is seeded with the marker position and the
                // cursor position.
                drawing = true;
                pathLength = 0;
                pathPoints.Clear();

                StartP[segment-1].transform.position = other.gameObject.transform.position;
                EndP[segment-1].transform.position = transform.position;

                StartP[segment - 1].SetActive(true);
                EndP[segment - 1].SetActive(true);

                AddPathPoint(other.gameObject.transform.position);
                AddPathPoint(transform.position);

                prevPoint = new Vector2(transform.position.x, transform.position.y);
            }

            if (drawing)
            {
                if (other.tag == "L" + segment.ToString() && NoGrasping)
                {
                    EndP[segment - 1].transform.position = transform.position;
                    Vector2 currentPosition = new Vector2(transform.position.x, transform.position.y);

                    // A point is kept only once the cursor has moved more than sqrt(0.016), about
                    // 0.126 units, from the last kept point. This limits how many points each
                    // stroke collects.
                    if (Vector2.SqrMagnitude(prevPoint - currentPosition) > 0.016f)
                    {
                        //drawing a point
                        prevPoint = currentPosition;
                        AddPathPoint(transform.position);
                    }
                }
                else if(other.tag == "L" + segment.ToString() && !NoGrasping)
                {
                    drawing = false;
                    LR[segment - 1].positionCount = 0;
                    StartP[segment - 1].SetActive(false);
                    EndP[segment - 1].SetActive(false);
                    
                    pathPoints.Clear();
                }
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other == null)
                return;

            // Leaving the current path wipes the stroke but keeps the segment number, so the
            // player must restart from the same start marker.
            if(drawing && other.tag == "L" + segment.ToString())
            {
                drawing = false;
                LR[segment - 1].positionCount = 0;
                StartP[segment - 1].SetActive(false);
                EndP[segment - 1].SetActive(false);

                pathPoints.Clear();
            }
        }

        /// <summary>
        /// pathLength counts the points in the current segment's line and mirrors pathPoints. Both
        /// are reset when a stroke starts.
        /// </summary>
        void AddPathPoint(Vector3 point)
        {
            pathLength++;
            LR[segment - 1].positionCount = pathLength;
            LR[segment - 1].SetPosition(pathLength - 1, point);
            pathPoints.Add(point);
        }

        /// <summary>
        /// Empties all four lines, hides every marker and returns to segment 1, so a new letter
        /// starts clean.
        /// </summary>
        void ClearRenderes()
        {
            drawing = false;
            finished = false;

            for (int i = 0; i < 4; i++)
            {
                LR[i].positionCount = 0;
                StartP[i].SetActive(false);
                EndP[i].SetActive(false);
            }

            segment = 1;
        }

        public void SetSegments(int seg)
        {
            segments = seg;
            ClearRenderes();
        }

        public bool IsFinished()
        {
            return finished;
        }
    }
}
