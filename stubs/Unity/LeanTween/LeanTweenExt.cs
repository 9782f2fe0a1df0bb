// Stand-in of LeanTweenExt (the LeanTween asset's extension methods) for running the scripts under plain .NET.
using UnityEngine;

public static class LeanTweenExt
{
    public static LTDescr LeanMoveLocal(this Transform transform, Vector3 to, float time)
        => LeanTween.moveLocal(transform.gameObject, to, time);

    public static LTDescr LeanMoveLocalY(this Transform transform, float to, float time)
        => LeanTween.moveLocalY(transform.gameObject, to, time);

    public static LTDescr LeanRotateZ(this Transform transform, float to, float time)
        => LeanTween.rotateZ(transform.gameObject, to, time);

    public static LTDescr LeanScale(this Transform transform, Vector3 to, float time)
        => LeanTween.scale(transform.gameObject, to, time);
}
