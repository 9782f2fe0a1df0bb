/*
 * Stores a letter prefab's stroke count and shows the child that matches the difficulty. Easy
 * shows child 0, Medium child 1 and Hard child 2. Any other value falls back to child 0 and logs
 * an error. It only activates a child and never hides the others.
 */
using UnityEngine;

namespace Games.Alphabet
{
    public class LetterScript : MonoBehaviour 
    {
        /// <summary>
        /// AlphabetMain passes this count to CursorScript. That script's arrays hold four entries,
        /// so the count is meant to stay between 1 and 4.
        /// </summary>
        public int segments = 1;

        public int GetSegments()
        {
            return segments;
        }

        public void SetDifficulty(Difficulty difficulty)
        {
            switch (difficulty)
            {
                case Difficulty.Easy:
                    transform.GetChild(0).gameObject.SetActive(true);
                    break;

                case Difficulty.Medium:
                    transform.GetChild(1).gameObject.SetActive(true);
                    break;

                case Difficulty.Hard:
                    transform.GetChild(2).gameObject.SetActive(true);
                    break;

                default:
                    transform.GetChild(0).gameObject.SetActive(true);
                    Debug.LogError(string.Format("Difficulty {0} is not defined.", difficulty));
                    break;
            }
        }
    }
}
