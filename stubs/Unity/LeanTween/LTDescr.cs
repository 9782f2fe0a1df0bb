// Stand-in of LTDescr (the LeanTween asset's tween description) for running the scripts under plain .NET.
using System;
using UnityEngine;

/// <summary>
/// One tween: runs for its time in scaled (or, with setIgnoreTimeScale(true), unscaled) frame time,
/// applying the eased value to its target each frame. The setters return the tween for chaining.
/// </summary>
public class LTDescr
{
    internal GameObject target;
    internal float time;
    internal Action begin;
    internal Action<float> apply;
    /// <summary>The range of the value handed to onUpdate: LeanTween.value's own, else the eased ratio.</summary>
    internal float from;
    internal float to = 1f;
    internal bool removed;

    private float elapsed;
    private bool started;
    private LeanTweenType easeType = LeanTweenType.linear;
    private float overshoot = 1f;
    private bool ignoreTimeScale;
    private Action<float> onUpdate;

    internal Action onComplete;

    public LTDescr setEase(LeanTweenType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public LTDescr setEaseOutQuart() => setEase(LeanTweenType.easeOutQuart);

    /// <summary>How far elastic easings swing past the end (1 by default).</summary>
    public LTDescr setOvershoot(float overshoot)
    {
        this.overshoot = overshoot;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        ignoreTimeScale = useUnScaledTime;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    /// <summary>One frame: reads the start value on the first, applies the eased value; true once the time is up.</summary>
    internal bool Advance()
    {
        elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!started)
        {
            started = true;
            begin?.Invoke();
        }
        float ratio = time <= 0f ? 1f : elapsed / time;
        if (ratio >= 1f - 1e-5f)
        {
            ratio = 1f;
        }
        float eased = Ease(easeType, ratio, overshoot);
        apply?.Invoke(eased);
        onUpdate?.Invoke(from + (to - from) * eased);
        return ratio >= 1f;
    }

    /// <summary>The standard easing curves, from 0 at ratio 0 to 1 at ratio 1 (the shake returns to 0).</summary>
    internal static float Ease(LeanTweenType type, float t, float overshoot)
    {
        float u = 1f - t;
        switch (type)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutQuad:
                return 1f - u * u;
            case LeanTweenType.easeOutCubic:
                return 1f - u * u * u;
            case LeanTweenType.easeOutQuart:
                return 1f - u * u * u * u;
            case LeanTweenType.easeOutSine:
                return Mathf.Sin(t * Mathf.PI * 0.5f);
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f)
                {
                    return t <= 0f ? 0f : 1f;
                }
                // Decaying swings around the end, period 0.3; overshoot scales their size.
                return 1f + overshoot * Mathf.Pow(2f, -10f * t) * Mathf.Sin((10f * t - 0.75f) * (2f * Mathf.PI / 3f));
            case LeanTweenType.easeShake:
                // Two side-to-side swings that die away, back to the start value at the end.
                return Mathf.Sin(t * 4f * Mathf.PI) * u;
            default:
                return t;
        }
    }
}
