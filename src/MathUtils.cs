/*
 * Returns p plus p2 - p1, scaled by the dot product of p - p1 with p2 - p1.
 */
using UnityEngine;

public static class MathUtils
{
    public static Vector3 ClosestPointOnSegment(Vector3 p, Vector3 p1, Vector3 p2)
    {
        var p1p = p - p1;
        var p1p2 = p2 - p1;
        var t = Vector3.Dot(p1p, p1p2);
        return p + t * p1p2;
    }
}
