using UnityEngine;
using System.Collections.Generic;

namespace Control
{
    /// <summary>
    /// Display strings for the manual movement modes. Callers compare against these, so changing
    /// the text changes the match.
    /// </summary>
    public static class ManualModeNames
    {

        // Declaring name strings for the movement modalities available in the control scene
        public static readonly string BimanualSurface = "Bimanual Surface";
        public static readonly string UnimanualSurface = "Unimanual Surface";
        public static readonly string BimanualVertical = "Bimanual Vertical";
        public static readonly string UnimanualVertical = "Unimanual Vertical";
    }

    /// <summary>
    /// Each value has to equal a scene name in the build settings, character for character. Note
    /// the casing in "ElbowRoM" and the underscores in the stability scenes.
    /// </summary>
    public static class SceneNames
    {
        // To keep the sceneNames consistent throughout our project (the coder has he's focus on coding rather on checking where the scene is not defined properly and read-out to a mess of scene calls)
        public static readonly string Control = "ControlScene";
        public static readonly string MainMenu = "MainMenu";
        public static readonly string Reaching = "Reaching";
        public static readonly string Tremor = "Tremor";
        public static readonly string ElbowRom = "ElbowRoM";
        public static readonly string WristRom = "WristRoM";
        public static readonly string ShoulderRomFlexionExtension = "ShoulderRoMFlexionExtension";

        public static readonly string RapidBaseline = "RapidBaseline";
        public static readonly string PrecisionAndMotorControl = "PrecisionAndMotorControl";
        public static readonly string BimanualSynergy = "BimanualSynergy";
        public static readonly string FunctionalSpeedAndReaction = "FunctionalSpeedAndReaction";

        public static readonly string TiltTable = "TiltTable";
        public static readonly string WhackAMole = "WhackAMole";

        public static readonly string Slots = "Slots";
        public static readonly string SimonSays = "SimonSays";

        public static readonly string Match3 = "Match3";
        public static readonly string Garden = "Garden";

        // Gaming 1D
        public static readonly string FallingBlocks = "FallingBlocks";
        public static readonly string BlockBreaker = "BlockBreaker";
        public static readonly string TicToc = "TicToc";

        
        public static readonly string Coloring = "Coloring";
        public static readonly string Racer = "Racer";

        // Secret/Hidden Scenes
        public static readonly string TempUiRom = "GameUITemporary";

        public static readonly string Alphabet = "Alphabet";
        public static readonly string FruitPicker = "FruitPicker";
        public static readonly string Marketplace = "Marketplace";
        public static readonly string SlidePuzzle = "SlidePuzzle";
        public static readonly string RocketDelivery = "RocketDelivery";
        public static readonly string Shop = "Shop";
        public static readonly string Snowball = "Snowball";
        public static readonly string Space = "Space";
        public static readonly string GermBuster = "GermBuster";

        public static readonly string Algebra = "Algebra";
        public static readonly string Lights = "Lights";
        public static readonly string Dots = "Dots";
        public static readonly string Fog = "Fog";
        public static readonly string Ghost = "Ghost";
        public static readonly string Memory = "Memory";
        public static readonly string Puzzle = "Puzzle";
        public static readonly string Sar = "Sar";
        public static readonly string Sup = "Sup";
        public static readonly string Tracking = "Tracking";
        public static readonly string Labyrinth = "Labyrinth";

        public static readonly string StabilityAssisted = "Stability_Assisted";
        public static readonly string StabilityUnassisted = "Stability_Unassisted";
        public static readonly string ReachAndMatch = "ReachAndMatch";
    }

    public static class EllevikMathf
    {
        // Function to change the input-range of your objetc's coordinates. In line with the adjustable-movement K
        public static float TranslateRange(this float value, float oldMin, float oldMax, float newMin, float newMax)
        {
            // Linear remap. For example, value 5 in 0..10 mapped to 100..200 gives 150. Values
            // outside the old range land outside the new one, and oldMin equal to oldMax divides
            // by zero.
            return ((value - oldMin) * (newMax - newMin) / (oldMax - oldMin)) + newMin;
        }

        public static string TimeToString(float seconds)
        {
            string minutesString, secondsString;
            // Both parts are truncated, so 125.9 s becomes "02:05". Minutes are not capped, so
            // 6000 s becomes "100:00".
            int minutes = (int)(seconds / 60);
            int secondsRelevant = (int)(seconds % 60);
            if (minutes < 10)
            {
                minutesString = string.Format("0{0}", minutes);
            }
            else
            {
                minutesString = minutes.ToString();
            }
            if (secondsRelevant < 10)
            {
                secondsString = string.Format("0{0}", secondsRelevant);
            }
            else
            {
                secondsString = secondsRelevant.ToString();
            }
            return (minutesString + ":" + secondsString);
        }

        // More accurate modulo functionality (% in C# is not really a modulo operator).
        public static int Modulo(int num, int mod)
        {
            // C# % keeps the sign of num, so -1 % 360 is -1. Adding the absolute value of mod
            // gives 359. A mod of 0 throws.
            int modResult = num % mod;
            if (modResult < 0)
            {
                return modResult + Mathf.Abs(mod);
            }
            return modResult;
        }

        /// <summary>
        /// Both bounds are normalized into 0..360, so min 330 and max 50 describe a range that
        /// wraps through 0. Both ends count as inside.
        /// </summary>
        public static bool IsAngleInsideRange(float angle, float min, float max)
        {
            // Includes 0 angle check.
            var checkedAngle = GetSmallestAngle(angle);
            var rangeMin = GetSmallestAngle(min);
            var rangeMax = GetSmallestAngle(max);

            // Normal case,
            // min: 50, max: 200
            if (rangeMin <= rangeMax)
                return checkedAngle >= rangeMin && checkedAngle <= rangeMax;
            // Cross-zero range case,
            // min: 330, max: 50
            return rangeMin <= checkedAngle && checkedAngle <= 360 || 0 <= checkedAngle && checkedAngle <= rangeMax;
        }

        // Takes an angle between -359(.9 conceptually) and 359.9, gets fractional part, and moudulos by 360.
        public static float GetSmallestAngle(float angle)
        {
            // The whole and fractional parts are handled separately because Modulo works on ints.
            // For example, -30.5 gives -0.5 plus Modulo(-30) = 330, which is 329.5.
            float fractionalAngle = angle % 1;
            float smallAngle = Modulo((int)(angle - fractionalAngle), 360) + fractionalAngle;
            // Catches a fractional remainder that makes the sum negative. For example, -0.5 has
            // whole part 0 and fraction -0.5, and becomes 359.5.
            if (smallAngle < 0)
                smallAngle += 360;
            return smallAngle;
        }

        /// <summary>
        /// Vector3 is a struct, so target is a copy. The caller gets a new vector and the original
        /// is left unchanged.
        /// </summary>
        public static Vector3 SetX(float value, Vector3 target)
        {
            Vector3 setVector = target;
            setVector.x = value;
            return setVector;
        }

        public static Vector3 SetY(float value, Vector3 target)
        {
            Vector3 setVector = target;
            setVector.y = value;
            return setVector;
        }

        public static Vector3 SetZ(float value, Vector3 target)
        {
            Vector3 setVector = target;
            setVector.z = value;
            return setVector;
        }

        // Picks a number of unique random indices between 0 and maxNumber - 1 (e.g. to choose video-files from a videobank without repeating the same picture twice in a row). The indices are drawn through a Fisher-Yates shuffle.
        // https://stackoverflow.com/questions/5892173/get-unique-random-numbers-in-range-in-c
        // https://stackoverflow.com/questions/17042106/random-number-generator-to-play-all-elements-without-repetition
        // https://stackoverflow.com/questions/7081302/generation-of-an-array-of-non-repeated-random-numbers-c
        public static int[] NonRepeatingRandomGenerator(int maxNumber, int noRandomNumbers)
        {
            int[] initialInputArray;
            int[] outputArray;
            // Valid only when 1 <= noRandomNumbers <= maxNumber. Otherwise the result is the
            // one-element array {-1}, so callers must check for that rather than trust the length.
            if (noRandomNumbers > 0 && noRandomNumbers <= maxNumber)
            {
                // AND FINALLY, THE ACTUAL INITIALISATION OF THE NONREPEATING RANDOM ARRAY THROUGH FISER YATES SHUFFLE:
                // Creating a local variable "input"
                initialInputArray = new int[maxNumber];

                // Creating a local variable "output" that has the exact length as the number of requested random numbers between 0 and a maxNumber. 
                outputArray = new int[noRandomNumbers];

                // Creating the array to contain all possible numbers between 0 and maxNumber - 1
                for (int i = 0; i < maxNumber; i++)
                {
                    initialInputArray[i] = i;
                }

                int destinationIndex;
                int outputIndex = 0;

                // Partial Fisher-Yates: each pick is taken from slots 0..i, and then the last
                // unused value is moved into the picked slot. No index is returned twice.
                for (int i = maxNumber - 1; i >= 0; i--)
                {
                    // Rounding a scaled float means the end slots 0 and i are chosen about half as
                    // often as the middle ones. For example, with i = 4, slot 0 comes up for r <
                    // 0.125.
                    destinationIndex = Mathf.RoundToInt(UnityEngine.Random.Range(0f, 1f) * i);

                    outputArray[outputIndex] = initialInputArray[destinationIndex];

                    initialInputArray[destinationIndex] = initialInputArray[i];

                    outputIndex = outputIndex + 1;

                    // The loop aborts when the number of digits requires has been reached 
                    if (outputIndex == noRandomNumbers)
                    {
                        // Stops once enough numbers are drawn, so the rest of the input array is
                        // never shuffled.
                        break;
                    }
                }
            }
            // In case the number of requested random numbers is not positive or greater than the max number of possible numbers, an array containing only -1 is returned
            else
            {
                outputArray = new int[1];

                // the number -1 has no meaning, and the code could be adapted to a simple number-check to see wether it corresponds with the max number or not.
                outputArray[0] = -1;
            }

            return outputArray;
        }



        // Smooths the rawData (wave-form) curve into a smoothened curve.
        public static Vector3[] MakeSmoothCurve(Vector3[] arrayToCurve, float smoothness)
        {
            // Below 1 the curve would have fewer samples than input points, so smoothness is
            // clamped to 1. It is rounded later, so 1.4 acts as 1.
            if (smoothness < 1.0f) smoothness = 1.0f;

            List<Vector3> startingPoints;
            int pointsLength = 0;
            int custom_Length = 0;
            float lerp = 0;
            int location;
            Vector3[] pointsList;
            int SLength;
            int S;

            pointsLength = arrayToCurve.Length;

            // Number of output samples minus one. For example, 4 points at smoothness 3 give 11,
            // so 12 samples are produced with t going from 0 to 1.
            custom_Length = pointsLength * Mathf.RoundToInt(smoothness) - 1;
            List<Vector3> pointsWithinSegment = new List<Vector3>(custom_Length);
            for (location = 0; location < custom_Length + 1; location++)
            {
                // t is the sample's position along the whole curve. With custom_Length at 0 (one
                // point and smoothness 1), InverseLerp returns 0.
                lerp = Mathf.InverseLerp(0f, custom_Length, location);
                // The input is copied fresh for each sample, because the reduction below
                // overwrites the list in place.
                startingPoints = new List<Vector3>(arrayToCurve);
                // De Casteljau reduction over all the points, which gives one Bezier curve of
                // order n-1. It passes through only the first and last input points, and the cost
                // grows with the square of the point count for every sample. An empty input array
                // throws here.
                for (SLength = pointsLength - 1; SLength > 0; SLength--)
                {
                    for (S = 0; S < SLength; S++)
                    {
                        startingPoints[S] = (1 - lerp) * startingPoints[S] + lerp * startingPoints[S + 1];
                    }
                }
                pointsWithinSegment.Add(startingPoints[0]);
            }
            return pointsWithinSegment.ToArray();
        }

    }
}
