// Stand-in of LeanTweenType (the LeanTween asset) for running the scripts under plain .NET.

/// <summary>The easings the scripts use, with the asset's numeric values (serialized fields keep them).</summary>
public enum LeanTweenType
{
    linear = 1,
    easeOutQuad = 2,
    easeInQuad = 3,
    easeOutCubic = 6,
    easeOutQuart = 9,
    easeOutSine = 15,
    easeOutElastic = 30,
    easeShake = 33
}
