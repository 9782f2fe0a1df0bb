/*
 * Runs connect-the-dots rounds. The cursor follows the hand tracker or keyboard, and DotsCursor
 * advances through numbered points spawned on a fixed grid of 24 spots. Update watches the
 * cursor's expected number; when it reaches numberOfPoints, the points are destroyed, score is
 * added, the count grows within the difficulty's limits, and a coroutine spawns the next set a
 * second later. ChangeDifficulty sets those limits and must run after SetPositions, because
 * SetPoints reads the position tables.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Games.Dots
{
    public class DotsMain : AbstractGameController
    {
        public GameObject cursor;
        public GameObject pointPrefab;
        private float _gainMultiplier = 1.3f;
        GameObject[] Points = new GameObject[2];
        int[] pointPositions = new int[2];
        float[] positionsX = new float[24];
        float[] positionsY = new float[24];
        bool pointsSet = false;
        int MAX_NUMBER_OF_POINTS = 8;
        int MIN_NUMBER_OF_POINTS = 2;
        /// <summary>
        /// Points and numberOfPoints must stay in step, because DestroyAllPoints walks
        /// numberOfPoints entries. The count is therefore changed only after points are destroyed
        /// and before SetPoints reallocates the array.
        /// </summary>
        int numberOfPoints = 2;
        bool trail;

        //Keyboard-Related stuff
        private float _keyboardGain = 15f;
        private bool _keyboardMode = false;
        
        private void Awake()
        {
            difficulty = Control.LocationPointer.scenarioLoader.GetCurrentDifficulty();
        }


        void Start()
        {
            SetupGameUI();
            cursor.GetComponent<TrailRenderer>().time = 0;
            SetPositions();
            numberOfPoints = 2;
            ChangeDifficulty();
        }

        // Update is called once per frame
        void Update()
        {
            Move();

            if(pointsSet)
            {
                // The trail starts once point 0 is reached (the expected number becomes 1). Its
                // time grows each unpaused frame so the whole drawn path stays visible, and it
                // drops back to 0 when a round ends.
                if(cursor.GetComponent<DotsCursor>().GetCurrentPoint() == 1)
                {
                    trail = true;
                }
                if(trail && !gamePaused){cursor.GetComponent<TrailRenderer>().time += Time.deltaTime; cursor.GetComponent<TrailRenderer>().emitting = true;}
                else { cursor.GetComponent<TrailRenderer>().emitting = false; }
            
                if (cursor.GetComponent<DotsCursor>().GetCurrentPoint() == numberOfPoints)
                {
                    // The expected number resets before the points go. DestroyAllPoints clears
                    // pointsSet, which stops this block until Restart spawns new points. Example:
                    // finishing 4 points adds 40, and the next round has 5 if MAX_NUMBER_OF_POINTS
                    // allows.
                    cursor.GetComponent<DotsCursor>().SetCurrentPoint(0);
                    DestroyAllPoints();
                    AddScore(numberOfPoints * 10);
                    if(numberOfPoints < 25)
                    {
                        numberOfPoints++;
                        if (numberOfPoints > MAX_NUMBER_OF_POINTS)
                        {
                            numberOfPoints = MAX_NUMBER_OF_POINTS;
                        }
                    }
                    StartCoroutine(Restart());
                    cursor.GetComponent<TrailRenderer>().time = 0;
                }
            }
        }


        private void Move()
        {
            if (_keyboardMode)
            {
                // At full axis the keyboard moves the cursor 15 units per second, scaled by frame
                // time. Hand mode maps the filtered position directly, times 1.3, so a hand x of
                // 0.5 puts the cursor at 0.65. Both keep this object's z.
                var x = InputHelper.GetAxis("Horizontal") * _keyboardGain;
                var y = InputHelper.GetAxis("Vertical") * _keyboardGain;
                
                Vector3 cPos = cursor.transform.position;
                cPos += transform.right * x * Time.deltaTime;
                cPos += transform.up * y * Time.deltaTime;
                cursor.transform.position = new Vector3(cPos.x, cPos.y, transform.position.z);
            }
            else
            {
                var posx = Control.LocationPointer.handMovementScript.filteredPosition.x;
            
                var posy = Control.LocationPointer.handMovementScript.filteredPosition.y;
            
                cursor.transform.position = new Vector3((posx * _gainMultiplier), posy * _gainMultiplier, transform.position.z);
            }
        }

        void SetPoints()
        {
            // Clamps the count into the current difficulty's range before allocating.
            if (numberOfPoints < MIN_NUMBER_OF_POINTS)
            {
                numberOfPoints = MIN_NUMBER_OF_POINTS;
            }
            else if (numberOfPoints > MAX_NUMBER_OF_POINTS)
            {
                numberOfPoints = MAX_NUMBER_OF_POINTS;
            }
            Points = new GameObject[numberOfPoints];
            pointPositions = new int[numberOfPoints];
            // Distinct indices into the 24-spot tables keep points from overlapping. Point i gets
            // the i-th picked spot and number i, which sets the touch order.
            pointPositions = NonRepeatingRandomGenerator(24, numberOfPoints);
            for (int i = 0; i < numberOfPoints; i++)
            {
                Points[i] = Instantiate(pointPrefab, new Vector3(positionsX[pointPositions[i]], positionsY[pointPositions[i]], 0), pointPrefab.transform.rotation, transform);
                Points[i].GetComponent<DotsPoint>().SetNumber(i);
            }
            pointsSet = true;
        }

        IEnumerator Restart()
        {
            // The one-second gap leaves pointsSet false, so Update does not check the empty round.
            yield return new WaitForSeconds(1f);
            SetPoints();
        }

        void DestroyAllPoints()
        {
            pointsSet = false;
            trail = false;
            for (int i = 0; i < numberOfPoints; i++)
            {
                if (Points[i] != null)
                {
                    Destroy(Points[i].gameObject);
                }
            }
        }

        /// <summary>
        /// The 24 spots form a 5x5 grid from -1 to 1 in steps of 0.5, leaving out the centre (0,
        /// 0). Both tables must keep 24 entries to match NonRepeatingRandomGenerator(24, ...).
        /// </summary>
        void SetPositions()
        {
            positionsX = new float[]
            {
            -1f, -0.5f, 0f, 0.5f, 1f,
            -1f, -0.5f, 0f, 0.5f, 1f, 
            -1f, -0.5f,    0.5f, 1f,
            -1f, -0.5f, 0f, 0.5f, 1f,
            -1f, -0.5f, 0f, 0.5f, 1f
            };

            positionsY = new float[]
            {
           1f, 1f, 1f, 1f, 1f,
           0.5f, 0.5f, 0.5f, 0.5f, 0.5f,
           0f, 0f,0f, 0f,    
           -0.5f, -0.5f, -0.5f, -0.5f, -0.5f,
           -1f, -1f, -1f, -1f, -1f
            };
        }

        /// <summary>
        /// Easy runs 2-6 points, Medium 3-10 and Hard 4-14, each starting at its minimum; any other
        /// difficulty keeps the current values.
        /// </summary>
        void ChangeDifficulty()
        {
            DestroyAllPoints();
            if (difficulty == Difficulty.Easy)
            {
                MAX_NUMBER_OF_POINTS = 6;
                MIN_NUMBER_OF_POINTS = 2;
                numberOfPoints = 2;
            }
            else if (difficulty == Difficulty.Medium)
            {
                MAX_NUMBER_OF_POINTS = 10;
                MIN_NUMBER_OF_POINTS = 3;
                numberOfPoints = 3;
            }
            else if (difficulty == Difficulty.Hard)
            {
                MAX_NUMBER_OF_POINTS = 14;
                MIN_NUMBER_OF_POINTS = 4;
                numberOfPoints = 4;
            }
            cursor.GetComponent<DotsCursor>().SetCurrentPoint(0);
            cursor.GetComponent<TrailRenderer>().time = 0;
            SetPoints();
        }

        /// <summary>
        /// Partial shuffle: each step takes a random slot in the unconsumed part and overwrites it
        /// with the last unconsumed value. Example with maxNumber 4 and count 2: from [0,1,2,3],
        /// index 1 takes 1, giving [0,3,2,3]; then index 2 takes 2, returning {1, 2}. A count
        /// outside 1..maxNumber returns {-1}.
        /// </summary>
        private int[] NonRepeatingRandomGenerator(int maxNumber, int noRandomNumbers)
        {
            if (noRandomNumbers > 0 && noRandomNumbers <= maxNumber)
            {
                int[] arrobj = new int[maxNumber];
                int[] v = new int[noRandomNumbers];
                for (int i = 0; i < maxNumber; i++)
                {
                    arrobj[i] = i;
                }
                int RandomIndex;
                int LengthIndex = 0;
                for (int i = maxNumber - 1; i >= 0; i--)
                {
                    RandomIndex = Mathf.RoundToInt(UnityEngine.Random.Range(0f, 1f) * i);
                    v[LengthIndex] = arrobj[RandomIndex];
                    arrobj[RandomIndex] = arrobj[i];
                    LengthIndex++;
                    if (LengthIndex == noRandomNumbers)
                    {
                        break;
                    }
                }
                return v;
            }
            return new int[1] { -1 };
        }
        
    }
}
