using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rotates a ring image based on its fill amount.
/// Uses ExecuteAlways to work in Edit Mode.
/// </summary>
[ExecuteAlways]
public class RingFiller : MonoBehaviour
{
    /// <summary>
    /// fillAmount runs from 0 to 1, so the pivot turns 0 to -360 degrees; 0.25 gives -90, a quarter
    /// turn clockwise.
    /// </summary>
    public Image ringImage;           // This is the 'Image' component whose fill amount we read.
    public RectTransform fillPivot;   // This is the pivot transform we will rotate.

    void Update()
    {
        // Guard clause
        if (ringImage == null || fillPivot == null)
        {
            return;
        }

        // Calculate the target rotation angle.
        float zAngle = ringImage.fillAmount * -360f;

        // Apply the rotation.
        fillPivot.localEulerAngles = new Vector3(0, 0, zAngle);
    }

}
