/*
 * Checks whether a float, or either component of a 2D vector, is NaN or infinite.
 */
using UnityEngine;

public static class Maths
{
    // NaN or infinite
    public static bool invalid(float f)
    {
        return float.IsNaN(f) || float.IsInfinity(f);
    }

    public static bool invalid(Vector2 v)
    {
        return invalid(v.x) || invalid(v.y);
    }
}
