/*
 * Returns the point on segment p1–p2 closest to p; t is clamped to 0–1, so the result stays
 * between the ends.
 */
using UnityEngine;

public static class VectorHelper
{
    public static Vector3 ClosestPointOnSegment(Vector3 p, Vector3 p1, Vector3 p2)
    {
        var p1p = p - p1;
        var p1p2 = p2 - p1;
        var t = Mathf.Clamp01(Vector3.Dot(p1p, p1p2) / p1p2.sqrMagnitude);
        return p1 + t * p1p2;
    }
}
