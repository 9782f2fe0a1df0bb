/*
 * Keeps this object across scene loads, then loads the MainMenu scene and switches the window to
 * full screen on start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Control
{
    public class Controller : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(this);
        }

        private void Start()
        {
            SceneManager.LoadScene("MainMenu"); // Load the main menu scene
            Screen.fullScreen = true;
        }

    }
}
