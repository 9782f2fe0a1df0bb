/*
 * Colours one instruction step by its state. The background and both edges share one colour, while
 * the text and the icons share another; the past state swaps the circle icon for a tick.
 * GenericJointROM's UpdateTasksUI calls SetState on three containers to show which step is done,
 * current or ahead.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assessmnets.ROM
{
    public class TaskContainer : MonoBehaviour
    {
        [Header("Colors - Future")]
        public Color futureBackgroundColor;
        public Color futureTextColor;

        [Header("Colors - Active")]
        public Color activeBackgroundColor;
        public Color activeTextColor;

        [Header("Colors - Past")]
        public Color pastBackgroundColor;
        public Color pastTextColor;

        public Image backgroundImage;
        public Image leftEdge;
        public Image rightEdge;
        public TextMeshProUGUI taskText;
        public GameObject tickIcon;
        public GameObject circleIcon;

        public void SetState(TaskState state)
        {
            // Starting from the future colours means a state that matches no case is drawn as
            // future, with the circle icon.
            Color backgroundColor = futureBackgroundColor;
            Color textColor = futureTextColor;

            bool past = false;

            switch (state)
            {
                case TaskState.Future:
                    backgroundColor = futureBackgroundColor;
                    textColor = futureTextColor;
                    break;
                case TaskState.Active:
                    backgroundColor = activeBackgroundColor;
                    textColor = activeTextColor;
                    break;
                case TaskState.Past:
                    backgroundColor = pastBackgroundColor;
                    textColor = pastTextColor;
                    past = true;
                    break;
            }

            // Each visual element is optional; unassigned ones are skipped.
            if (backgroundImage != null)
            {
                backgroundImage.color = backgroundColor;
            }

            if (leftEdge != null)
            {
                leftEdge.color = backgroundColor;
            }

            if (rightEdge != null)
            {
                rightEdge.color = backgroundColor;
            }

            if (taskText != null)
            {
                taskText.color = textColor;
            }

            if (tickIcon != null)
            {
                // The tick shows only for Past and the circle for every other state. Each icon
                // takes the text colour if it carries an Image.
                tickIcon.SetActive(past);
                Image tickImage = tickIcon.GetComponent<Image>();
                if (tickImage != null)
                {
                    tickImage.color = textColor;
                }
            }

            if (circleIcon != null)
            {
                circleIcon.SetActive(!past);
                Image circleImage = circleIcon.GetComponent<Image>();
                if (circleImage != null)
                {
                    circleImage.color = textColor;
                }
            }
        }
    }
}
