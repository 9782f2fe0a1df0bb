/*
 * Drives a grip-force gauge and a floating score label. While useForce is set, each frame fills
 * the gauge images from the squeeze force. Once the force has stayed at the cap for half a second
 * the gauge is tinted, and after three seconds the warning objects are shown; dropping below the
 * cap resets both. UpdateScoreIndicator pops the score text in, and a coroutine shrinks it a
 * second later.
 */
using System.Collections;
using System.Collections.Generic;
using Control;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ForceCursor : MonoBehaviour
{
    [SerializeField] private List<Image> forceIndicators;
    [SerializeField] private List<GameObject> overForceIndicators;
    [SerializeField] private TMP_Text scoreIndicator;

    [System.NonSerialized] public bool useForce;
    private float timer;

    /// <summary>
    /// These are the RGBA channels of the gauge tint. Only green and blue are changed.
    /// </summary>
    private List<byte> indicatorColor = new List<byte>() { 255, 255, 255, 255 };

    void Update()
    {
        if (useForce)
        {
            UpdateForceIndicator();
        }
    }

    private void UpdateForceIndicator()
    {
        float forceValue = LocationPointer.handMovementScript.rawSquezeForce.z;
        float dividedForce, mod = 20, cap = 0.25f;
        // A force of 20 gives 20 / 20 * 0.25 = 0.25, which is the fill that counts as reaching the
        // cap.
        dividedForce = (forceValue / mod) * cap;

        foreach (var forceIndicator in forceIndicators)
        {
            forceIndicator.fillAmount = dividedForce;
        }

        if (dividedForce >= cap)
        {
            timer += Time.deltaTime;
            if (timer > 0.5f && timer < 3)
            {
                // Byte addition wraps, so each frame 255 becomes 254, then 252, then 248, and
                // after eight frames 0. Red stays at 255, leaving the tint red.
                indicatorColor[1] += indicatorColor[1];
                indicatorColor[2] += indicatorColor[2];

                foreach (var forceIndicator in forceIndicators)
                {
                    forceIndicator.color = new Color32(indicatorColor[0], indicatorColor[1], indicatorColor[2], indicatorColor[3]);
                }
            }
            else if (timer > 3)
            {
                overForceIndicators[0].SetActive(true);
                overForceIndicators[1].SetActive(true);
            }
        }
        else
        {
            // The timer is only above zero after a stretch at the cap, so this reset runs once per
            // release.
            if (timer > 0)
            {
                indicatorColor[1] = 255;
                indicatorColor[2] = 255;

                foreach (var forceIndicator in forceIndicators)
                {
                    forceIndicator.color = new Color32(indicatorColor[0], indicatorColor[1], indicatorColor[2], indicatorColor[3]);
                }

                foreach (var overForceIndicator in overForceIndicators)
                {
                    overForceIndicator.SetActive(false);
                }
            }
            timer = 0;
        }
    }

    public void UpdateScoreIndicator(int score)
    {
        scoreIndicator.text = "+ " + score.ToString();
        scoreIndicator.transform.LeanScale(new Vector3(1f,1f,1f),0.4f).setEaseOutQuart();
        // Each call starts its own coroutine. A call made within a second of an earlier one is
        // shrunk when the earlier call's wait ends.
        StartCoroutine(ClearScore());
    }

    IEnumerator ClearScore()
    {
        yield return new WaitForSeconds(1);
        scoreIndicator.transform.LeanScale(new Vector3(0f,0f,0f),0.4f).setEaseOutQuart();
        yield break;
    }
}
