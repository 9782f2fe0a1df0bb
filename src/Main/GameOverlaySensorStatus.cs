/*
 * Registers this object's transform as the monitor's popup canvas on Awake, provided the monitor
 * exists.
 */
using UnityEngine;

namespace Main
{
    public class GameOverlaySensorStatus : MonoBehaviour
    {
        private void Awake()
        {
            if (Main.ConnectionMonitor.Instance != null)
            {
                Main.ConnectionMonitor.Instance.RegisterUiCanvas(transform);
            }
        }
    }
}
