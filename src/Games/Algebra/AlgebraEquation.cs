/*
 * Builds one random arithmetic question for a given difficulty, along with its shuffled
 * multiple-choice options. The constructor sets the answer count and calls one Generate method.
 * That method fills number_1, operand, number_2 and result, then hands off to the matching Set
 * method. Each Set method draws distinct wrong values, gets a shuffled list of slot positions from
 * RandomSequence, writes the options as strings into answers, and records in correctIndex the slot
 * holding the right one. Every UnityEngine.Random.Range call here takes integers, so its upper
 * bound is excluded.
 */
using System; 
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Games.Algebra
{
    public class AlgebraEquation
    {
        private enum Operation { addition, subtraction, multiplication }

        public int number_1;
        public int number_2;
        public int result;
        public int correctIndex;
        public string operand;
        public string[] answers;
        /// <summary>
        /// Slot count for answers; the Medium and Hard Set methods write a slot through indeces[3],
        /// so they rely on this being 4.
        /// </summary>
        private int numAnwsers;

        public AlgebraEquation(Difficulty difficulty)
        {
            number_1 = 1;
            number_2 = 1;

            // For a value outside the three cases only an error is logged, so answers stays null
            // and both numbers stay 1.
            switch (difficulty)
            {
                case Difficulty.Easy:
                    numAnwsers = 2;
                    GenerateEasyAnswers();
                    break;
                case Difficulty.Medium:
                    numAnwsers = 4;
                    GenerateMediumAnswers();
                    break;
                case Difficulty.Hard:
                    numAnwsers = 4;
                    GenerateHardAnswers();
                    break;
                default:
                    Debug.LogError(difficulty.ToString() + " is not a valid difficulty."); 
                    break;
            }
        }

        private void GenerateEasyAnswers()
        {
            // Operands and results stay within 0..9, so Easy never shows two-digit answers.
            number_1 = UnityEngine.Random.Range(0, 10);
            // Range(0, 2) casts only to addition or subtraction, so multiplication is never picked
            // for Easy.
            Operation addOrSub = (Operation)UnityEngine.Random.Range(0, 2);

            switch(addOrSub)
            {
                case Operation.addition:
                    operand = "+";
                    // The upper bound 10 - number_1 is excluded, so the sum is at most 9; with
                    // number_1 = 9 the only choice for number_2 is 0.
                    number_2 = UnityEngine.Random.Range(0, 10 - number_1);
                    result = number_1 + number_2;
                    break;

                case Operation.subtraction:
                    operand = "-";
                    // number_2 ranges over 0..number_1, so the difference is never negative; e.g.
                    // number_1 = 7 allows number_2 of 0..7 and results of 7 down to 0.
                    number_2 = UnityEngine.Random.Range(0, number_1 + 1);
                    result = number_1 - number_2;
                    break;

                default:
                    Debug.LogError(addOrSub.ToString() + " is not a valid value.");
                    break;
            }

            SetEasyAnwsers();
        }

        private void SetEasyAnwsers()
        {
            // Redraws until the value differs from the result; every result lies in 0..9, leaving
            // nine other values, so the loop ends.
            int wrong = UnityEngine.Random.Range(0, 10);
            while (wrong == result)
            {
                wrong = UnityEngine.Random.Range(0, 10);
            }

            // With two slots the shuffle is either [0,1] or [1,0]; the first entry takes the right
            // answer and the second the wrong one.
            int[] indeces = RandomSequence(numAnwsers);
            correctIndex = indeces[0];
            answers = new string[numAnwsers];

            answers[indeces[0]] = result.ToString();
            answers[indeces[1]] = wrong.ToString();
        }

        private void GenerateMediumAnswers()
        {
            Operation operation = (Operation)UnityEngine.Random.Range(0, 3);

            switch (operation)
            {
                case Operation.addition:
                    operand = "+";
                    // number_1 is 10..98 and number_2 is 1..9; after the optional swap the
                    // two-digit value may sit on either side, which leaves the sum unchanged.
                    number_1 = UnityEngine.Random.Range(10, 99);
                    number_2 = UnityEngine.Random.Range(1, 10);
                    // sometimes, make it so that the larger number is the one added
                    if(UnityEngine.Random.Range(0, 2) == 0)
                    {
                        int temp = number_1;
                        number_1 = number_2;
                        number_2 = temp;
                    }
                    result = number_1 + number_2;
                    break;

                case Operation.subtraction:
                    operand = "-";
                    number_1 = UnityEngine.Random.Range(10, 99);
                    number_2 = UnityEngine.Random.Range(1, 10);
                    result = number_1 - number_2;
                    break;

                case Operation.multiplication:
                    operand = "×";
                    number_1 = UnityEngine.Random.Range(1, 10);
                    number_2 = UnityEngine.Random.Range(1, 10);
                    result = number_1 * number_2;
                    break;

                default:
                    Debug.LogError(operation.ToString() + " is not a valid value.");
                    break;
            }

            SetMediumAnswers(operation);
        }

        private void SetMediumAnswers(Operation operation)
        {
            List<int> wrongs = new List<int>();
            while(wrongs.Count < 3)
            {
                int wrong = -1;
                switch (operation)
                {
                    case Operation.addition:
                        if(number_1 >= number_2)
                        {
                            // Wrong values come from the ten numbers just above the larger
                            // operand; e.g. 45 + 7 = 52 draws from 46..55, which contains the
                            // result, so nine candidates remain and three distinct ones are always
                            // reachable.
                            wrong = UnityEngine.Random.Range(number_1 + 1, number_1 + 11);
                        }
                        else
                        {
                            wrong = UnityEngine.Random.Range(number_2 + 1, number_2 + 11);
                        }
                        break;
                    case Operation.subtraction:
                        // Draws from the ten numbers below number_1, the same band the true
                        // difference falls in; e.g. 30 - 4 = 26 draws from 20..29.
                        wrong = UnityEngine.Random.Range(number_1 - 10, number_1);
                        break;
                    case Operation.multiplication:
                        // Any product of two digits 1..9 can be a wrong option, so these may be
                        // far from the result.
                        wrong = UnityEngine.Random.Range(1, 10) * UnityEngine.Random.Range(1, 10);
                        break;
                    default:
                        Debug.LogError(operation.ToString() + " is not a valid operation.");
                        break;
                }

                // Rejects the result and repeats, so the three wrong options differ from it and
                // from each other; the loop runs until three pass.
                if(wrong != result && !wrongs.Contains(wrong))
                {
                    wrongs.Add(wrong);
                }
            }

            int[] indeces = RandomSequence(numAnwsers);
            answers = new string[numAnwsers];
            // Wrong values fill the slots named by the first three shuffled entries and the result
            // takes the fourth, so correctIndex is whatever slot indeces[3] holds.
            for(int i = 0; i < wrongs.Count; i++)
            {
                answers[indeces[i]] = wrongs[i].ToString();
            }
            answers[indeces[3]] = result.ToString();
            correctIndex = indeces[3];
        }

        private void GenerateHardAnswers()
        {
            Operation operation = (Operation)UnityEngine.Random.Range(0, 3);

            switch (operation)
            {
                case Operation.addition:
                    operand = "+";
                    number_1 = UnityEngine.Random.Range(10, 100);
                    number_2 = UnityEngine.Random.Range(10, 100);
                    result = number_1 + number_2;
                    break;

                case Operation.subtraction:
                    operand = "-";
                    number_1 = UnityEngine.Random.Range(30, 100);
                    // The upper bound number_1 - 9 is excluded, so number_2 is at most number_1 -
                    // 10 and the difference is at least 10; with number_1 = 30, number_2 and the
                    // result both range over 10..20.
                    number_2 = UnityEngine.Random.Range(10, number_1 - 9);
                    result = number_1 - number_2;
                    break;

                case Operation.multiplication:
                    operand = "×";
                    // 10..20 times 2..9 gives products from 20 to 180 whichever operand ends up
                    // first.
                    number_1 = UnityEngine.Random.Range(10, 21);
                    number_2 = UnityEngine.Random.Range(2, 10);
                    // sometimes, make it so that the larger number is the one multiplied
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        int temp = number_1;
                        number_1 = number_2;
                        number_2 = temp;
                    }
                    result = number_1 * number_2;
                    break;

                default:
                    Debug.LogError(operation.ToString() + " is not a valid value.");
                    break;
            }

            SetHardAnswers(operation);
        }

        private void SetHardAnswers(Operation operation)
        {
            List<int> wrongs = new List<int>();
            while (wrongs.Count < 3)
            {
                int wrong = -1;
                switch (operation)
                {
                    case Operation.addition:
                        // Wrong values lie within 5 either side of the result, giving ten
                        // candidates besides it; e.g. 57 draws from 52..62.
                        wrong = UnityEngine.Random.Range(result - 5, result + 6);
                        break;
                    case Operation.subtraction:
                        wrong = UnityEngine.Random.Range(result - 5, result + 6);
                        break;
                    case Operation.multiplication:
                        // Multiplication widens the band to 10 either side; e.g. 120 draws from
                        // 110..130.
                        wrong = UnityEngine.Random.Range(result - 10, result + 11);
                        break;
                    default:
                        Debug.LogError(operation.ToString() + " is not a valid operation.");
                        break;
                }

                if (wrong != result && !wrongs.Contains(wrong))
                {
                    wrongs.Add(wrong);
                }
            }

            int[] indeces = RandomSequence(numAnwsers);
            answers = new string[numAnwsers];
            for (int i = 0; i < wrongs.Count; i++)
            {
                answers[indeces[i]] = wrongs[i].ToString();
            }
            answers[indeces[3]] = result.ToString();
            correctIndex = indeces[3];
        }

        /// <summary>
        /// Returns a random ordering of 0..length-1. It fills the array in order, then runs a
        /// Fisher–Yates shuffle, swapping each position from the end down to index 1 with a random
        /// position at or before it. For length 4 that is three swaps, at i = 4, 3 and 2.
        /// </summary>
        private int[] RandomSequence(int length)
        {
            int[] ints = new int[length];
            for(int i = 0; i < length; i++)
            {
                ints[i] = i;
            }

            for(int i = length; i > 1; i--)
            {
                int rand = UnityEngine.Random.Range(0, i);
                int temp = ints[i - 1];
                ints[i - 1] = ints[rand];
                ints[rand] = temp;
            }

            return ints;
        }
    }
}
