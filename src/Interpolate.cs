using UnityEngine;

/// <summary>
/// A static Interpolate class with static functions for basic interpolation.
/// </summary>

public static class Interpolate
{
    /// <summary>
    /// Eases a value using an InterpFunc.
    /// </summary>
    public static float Ease(float start, float end, float t, InterpFunc interpFunc)
    {
        // t is clamped to 0..1 before easing, so out-of-range times hold the end values. The
        // curve's output is not clamped.
        t = interpFunc(Mathf.Clamp(t, 0, 1));
        // For example, start 10, end 20 and eased t 0.25 give 12.5.
        return start + (end - start) * t;
    }

    /// <summary>
    /// Eases a Vector2 using an InterpFunc.
    /// </summary>
    public static Vector2 Ease(Vector2 start, Vector2 end, float t, InterpFunc interpFunc)
    {
        t = interpFunc(Mathf.Clamp(t, 0, 1));
        return new Vector2(start.x + (end.x - start.x) * t, start.y + (end.y - start.y) * t);
    }

    /// <summary>
    /// Eases a Vector3 using an InterpFunc.
    /// </summary>
    public static Vector3 Ease(Vector3 start, Vector3 end, float t, InterpFunc interpFunc)
    {
        t = interpFunc(Mathf.Clamp(t, 0, 1));
        return new Vector3(start.x + (end.x - start.x) * t, start.y + (end.y - start.y) * t, start.z + (end.z - start.z) * t);
    }

    /// <summary>
    /// Eases a Color using an InterpFunc.
    /// </summary>
    public static Color Ease(Color begin, Color end, float t, InterpFunc interpFunc)
    {
        // Each channel, alpha included, is eased separately with the same curve.
        return new Color(
            Ease(begin.r, end.r, t, interpFunc),
            Ease(begin.g, end.g, t, interpFunc),
            Ease(begin.b, end.b, t, interpFunc),
            Ease(begin.a, end.a, t, interpFunc));
    }
}
