/*
 * Inserts dashes into a date typed into a ten-character input field, moving the caret after each
 * one.
 */
using TMPro;
using UnityEngine;

public class DateDashes : MonoBehaviour
{
    int prevoiusCharPos = -1;

    [SerializeField] TMP_InputField dateText = default;

    // Start is called before the first frame update
    void Start()
    {
        dateText.characterLimit = 10;
    }

    void Update()
    {
        int currentCharPos = dateText.text.Length;
        // A dash appears only when the length grows by one to 2 or to 5, so deleting a dash or
        // pasting past those lengths adds none.
        if (currentCharPos == 2 && prevoiusCharPos == 1)
        {
            dateText.text += "-";
            dateText.MoveToEndOfLine(false, true);
        }
        else if (currentCharPos == 5 && prevoiusCharPos == 4)
        {
            dateText.text += "-";
            dateText.MoveToEndOfLine(false, true);
        }

        prevoiusCharPos = currentCharPos;
    }
}
