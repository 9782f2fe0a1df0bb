/*
 * At scene start, forces landscape orientation and turns the difficulty set in SnowballMain into
 * an enemy cap and spawn timers. An unknown difficulty logs an error and falls back to Easy's
 * values.
 */
using Control;
using UnityEngine;

namespace Games.Snowball
{
    public class LevelController : MonoBehaviour
    {

        void Start()
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;

            int numEnemies;
            switch(SnowballLocationPointer.mainScript.difficulty)
            {
                case Difficulty.Easy:
                    numEnemies = 1;
                    break;
                case Difficulty.Medium:
                    numEnemies = 3;
                    break;
                case Difficulty.Hard:
                    numEnemies = 6;
                    break;
                default:
                    Debug.LogError(string.Format("Difficulty {0} is not defined.", SnowballLocationPointer.mainScript.difficulty));
                    numEnemies = 1;
                    break;  
            }

            gameObject.GetComponent<SpawnEnemyScript>().setNumOfAllowedEnemies(numEnemies);
            // Both timers shrink as the enemy count grows: Easy gives 40 and 100, Medium about
            // 13.3 and 33.3, Hard about 6.67 and 16.67.
            gameObject.GetComponent<SpawnAnimalsScript>().setFloorAirTimers(40f / numEnemies, 100f / numEnemies);
        }
    }
}
