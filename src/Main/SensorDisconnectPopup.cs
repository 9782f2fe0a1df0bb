/*
 * Fills the disconnection popup for one sensor. It sets the name text, swaps in that sensor's icon
 * and shows the exclamation icon. Each UI reference is used only if it has been assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

namespace Main
{
    public class SensorDisconnectPopup : MonoBehaviour
    {
        [Header("UI Elements")]
        [SerializeField] private Image sensorIconDisplay;
        [SerializeField] private TextMeshProUGUI sensorNameText;
        [SerializeField] private GameObject exclamationIcon;
        
        [Header("Sensor-Specific Icons")]
        [SerializeField] private List<Sprite> sensorIcons;

        public void Show(int sensorIndex, string failedSensorName)
        {
            if (sensorNameText != null)
            {
                // A null name becomes empty text, so the previous sensor's name never lingers.
                sensorNameText.text = failedSensorName ?? "";
            }

            // The icon changes only when a sprite exists at that index. Otherwise the display
            // keeps its earlier sprite and visibility. Indices follow the monitor's order: 0
            // Master, 1 Upper Arm, 2 Forearm.
            if (sensorIconDisplay != null && sensorIcons != null && sensorIndex < sensorIcons.Count)
            {
                sensorIconDisplay.sprite = sensorIcons[sensorIndex];
                sensorIconDisplay.gameObject.SetActive(true);
            }

            if (exclamationIcon != null)
            {
                exclamationIcon.gameObject.SetActive(true);
            }
        }
    }
}
