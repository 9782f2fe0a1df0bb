/*
 * Shows one or two labelled angles sent by GenericJointROM.ButtonSaveResults. Its two buttons
 * route back to the controller set in GenericJointROM.Start: discard exits without saving, and
 * finish saves and then exits.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assessmnets.ROM
{
    public class ROMResultsCard : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI firstAngleText;
        [SerializeField]
        TextMeshProUGUI firstAngleValue;
        [SerializeField]
        TextMeshProUGUI secondAngleText;
        [SerializeField]
        TextMeshProUGUI secondAngleValue;

        [SerializeField]
        Button discardButton;
        [SerializeField]
        Button finishAssessmentButton;

        /// <summary>
        /// Set at runtime rather than in the inspector, and it must be assigned before either
        /// button is pressed.
        /// </summary>
        [NonSerialized]
        public GenericJointROM controller;

        public void Awake()
        {
            discardButton.onClick.AddListener(ButtonDiscard);
            finishAssessmentButton.onClick.AddListener(ButtonFinishAssessment);
        }

        public void DisplayData(List<(string, float)> angles)
        {
            // The list must hold at least one entry. Values are rounded to the nearest degree, so
            // 89.6 shows 90°.
            firstAngleText.text = angles[0].Item1 + ":";
            firstAngleValue.text = Mathf.RoundToInt(angles[0].Item2).ToString() + "°";

            // With a single entry, the second label and value are hidden and keep their previous
            // text.
            bool secondAngle = angles.Count > 1;

            secondAngleText.gameObject.SetActive(secondAngle);
            secondAngleValue.gameObject.SetActive(secondAngle);

            if (secondAngle)
            {
                secondAngleText.text = angles[1].Item1 + ":";
                secondAngleValue.text = Mathf.RoundToInt(angles[1].Item2).ToString() + "°";
            }
        }

        public void ButtonDiscard()
        {
            controller.ButtonExitROMAssessment();
        }

        public void ButtonFinishAssessment()
        {
            controller.ButtonFinishAssessment();
        }
    }
}
