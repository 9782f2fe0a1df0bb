// Stand-in of LeanTween (the LeanTween asset's static API) for running the scripts under plain .NET.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

/// <summary>
/// Starts and cancels tweens. Every tween advances once a frame, after Update and the coroutines, by
/// Time.deltaTime (or the unscaled delta with setIgnoreTimeScale(true)); it reads its start value on its
/// first frame, calls onUpdate each frame and onComplete once at the end. A time of 0 completes on the
/// first frame. Tweens whose GameObject is destroyed are dropped without callbacks.
/// </summary>
public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        Loop.AfterUpdate += Tick;
        Engine.Resetting += tweens.Clear;
    }

    /// <summary>Moves a UI element's anchored position (x, y) and its local z.</summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        Vector3 from = Vector3.zero;
        return Add(rectTrans.gameObject, time,
            () =>
            {
                Vector2 anchored = rectTrans.anchoredPosition;
                from = new Vector3(anchored.x, anchored.y, rectTrans.localPosition.z);
            },
            e =>
            {
                Vector3 p = from + (to - from) * e;
                rectTrans.anchoredPosition = new Vector2(p.x, p.y);
                Vector3 local = rectTrans.localPosition;
                local.z = p.z;
                rectTrans.localPosition = local;
            });
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = Vector3.zero;
        return Add(gameObject, time, () => from = t.localPosition, e => t.localPosition = from + (to - from) * e);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        float from = 0f;
        return Add(gameObject, time, () => from = t.localPosition.y, e =>
        {
            Vector3 p = t.localPosition;
            p.y = from + (to - from) * e;
            t.localPosition = p;
        });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = Vector3.zero;
        return Add(gameObject, time, () => from = t.localScale, e => t.localScale = from + (to - from) * e);
    }

    /// <summary>Turns the object's z angle the short way round to the given degrees.</summary>
    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        float from = 0f;
        float end = to;
        return Add(gameObject, time,
            () =>
            {
                from = t.eulerAngles.z;
                end = from + Mathf.DeltaAngle(from, to);
            },
            e =>
            {
                Vector3 angles = t.eulerAngles;
                angles.z = from + (end - from) * e;
                t.eulerAngles = angles;
            });
    }

    /// <summary>Fades the alpha of the object's UI graphic (images, TextMeshPro text) or sprite renderer.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        List<ColorTarget> targets = null;
        return Add(gameObject, time, () => targets = ColorTargets(gameObject), e =>
        {
            foreach (ColorTarget target in targets)
            {
                Color c = target.get();
                c.a = target.from.a + (to - target.from.a) * e;
                target.set(c);
            }
        });
    }

    /// <summary>Tints the object's UI graphic (images, TextMeshPro text) or sprite renderer.</summary>
    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        List<ColorTarget> targets = null;
        return Add(gameObject, time, () => targets = ColorTargets(gameObject), e =>
        {
            foreach (ColorTarget target in targets)
            {
                target.set(Color.LerpUnclamped(target.from, to, e));
            }
        });
    }

    /// <summary>Tweens a number from one value to another, handing it to onUpdate each frame.</summary>
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr tween = Add(gameObject, time, null, null);
        tween.from = from;
        tween.to = to;
        return tween;
    }

    /// <summary>Calls the callback after the delay (scaled time unless setIgnoreTimeScale(true)).</summary>
    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
        => Add(gameObject, delayTime, null, null).setOnComplete(callback);

    /// <summary>Stops the object's tweens and delayed calls without calling onComplete.</summary>
    public static void cancel(GameObject gameObject) => cancel(gameObject, false);

    /// <summary>Stops the object's tweens and delayed calls, calling their onComplete if callOnComplete is set
    /// (the values stay where they are).</summary>
    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        if (ReferenceEquals(gameObject, null))
        {
            return;
        }
        var cancelled = new List<LTDescr>();
        foreach (LTDescr tween in tweens)
        {
            if (ReferenceEquals(tween.target, gameObject))
            {
                cancelled.Add(tween);
            }
        }
        foreach (LTDescr tween in cancelled)
        {
            Remove(tween);
        }
        if (callOnComplete)
        {
            foreach (LTDescr tween in cancelled)
            {
                Complete(tween);
            }
        }
    }

    private static LTDescr Add(GameObject gameObject, float time, Action begin, Action<float> apply)
    {
        var tween = new LTDescr
        {
            target = gameObject,
            time = time,
            begin = begin,
            apply = apply
        };
        tweens.Add(tween);
        return tween;
    }

    private static void Remove(LTDescr tween)
    {
        tween.removed = true;
        tweens.Remove(tween);
    }

    private static void Complete(LTDescr tween)
    {
        try
        {
            tween.onComplete?.Invoke();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    private static void Tick()
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (tween.removed)
            {
                continue;
            }
            if (tween.target == null)
            {
                Remove(tween);
                continue;
            }
            bool done;
            try
            {
                done = tween.Advance();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                continue;
            }
            if (done && !tween.removed)
            {
                Remove(tween);
                Complete(tween);
            }
        }
    }

    private sealed class ColorTarget
    {
        public Func<Color> get;
        public Action<Color> set;
        public Color from;
    }

    /// <summary>The colours on the object a colour or alpha tween drives, each with its start value.</summary>
    private static List<ColorTarget> ColorTargets(GameObject gameObject)
    {
        var targets = new List<ColorTarget>();
        foreach (Component component in gameObject.GetComponents<Component>())
        {
            if (component is Graphic graphic)
            {
                targets.Add(new ColorTarget { get = () => graphic.color, set = c => graphic.color = c });
            }
            else if (component is SpriteRenderer sprite)
            {
                targets.Add(new ColorTarget { get = () => sprite.color, set = c => sprite.color = c });
            }
        }
        foreach (ColorTarget target in targets)
        {
            target.from = target.get();
        }
        return targets;
    }
}
