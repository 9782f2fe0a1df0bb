/*
 * Keeps an orthographic camera's size and vertical position fitted to the screen's aspect ratio.
 * The two inspector pairs, one for 16:9 and one for 16:10, define a straight line: GetMultiplier
 * gives its slope and GetStartingValue its intercept. ResolutionSetter runs from Awake and from
 * every Update, but it only recomputes when the screen size has changed.
 */
using UnityEngine;

public class CameraSizeHandler : MonoBehaviour
{
    [SerializeField] private float _size16By9;
    [SerializeField] private float _yPosition16By9;
    [SerializeField] private float _size16By10;
    [SerializeField] private float _yPosition16By10;

    private float _16By9 = 1.7777778f;
    private float _16By10 = 1.6f;

    /// <summary>
    /// These start at zero, so the first ResolutionSetter call always sees a change and applies the
    /// layout.
    /// </summary>
    private float _oldScreenWidth;
    private float _oldScreenHeight;

    private void Awake()
    {
        ResolutionSetter();
    }

    private void Update()
    {
        ResolutionSetter();
    }

    private void ResolutionSetter()
    {
        float currentScreenWidth = Screen.width;
        float currentScreenHeight = Screen.height;

        if (_oldScreenWidth != currentScreenWidth || _oldScreenHeight != currentScreenHeight)
        {
            _oldScreenWidth = currentScreenWidth;
            _oldScreenHeight = currentScreenHeight;

            float currentAspectRatio = currentScreenWidth / currentScreenHeight;

            //Cap the aspect ratio so that it doesn't get bigger than 16:9
            if (_16By9 < currentAspectRatio)
            {
                currentAspectRatio = _16By9;
            }

            // Ratios wider than 16:9 are clamped, while narrower ones are extrapolated along the
            // line with no lower bound. Example: sizes 5 at 16:9 and 6 at 16:10 give slope -5.625
            // and intercept 15, so 16:10 yields 6 and 4:3 (1.333) yields 7.5.
            float tempPositionY = currentAspectRatio * GetMultiplier(false) + GetStartingValue(false);
            float tempSize = currentAspectRatio * GetMultiplier(true) + GetStartingValue(true);

            transform.position = new Vector3(transform.position.x, tempPositionY, transform.position.z);
            // A Camera component must sit on the same GameObject, and it is looked up on each
            // change.
            this.GetComponent<Camera>().orthographicSize = tempSize;
        }
    }

    private float GetMultiplier(bool isSize)
    {
        float round1 = _16By9;
        float round2 = _16By10;
        float diff1 = isSize ? _size16By9 : _yPosition16By9;
        float diff2 = isSize ? _size16By10 : _yPosition16By10;

        return (diff2 - diff1) / (round2 - round1);
    }

    private float GetStartingValue(bool isSize)
    {
        float round1 = _16By9;
        float round2 = _16By10;
        float diff1 = isSize ? _size16By9 : _yPosition16By9;
        float diff2 = isSize ? _size16By10 : _yPosition16By10;

        return diff1 - round1 * (diff2 - diff1) / (round2 - round1);
    }
}
