/*
 * Builds new lists that turn 2D points into 3D at z = 0, or 3D points into 2D by dropping z; the
 * input lists are not changed.
 */
using UnityEngine;
using System.Collections.Generic;

public static class VectorListUtils {
    public static List<Vector3> Vector2ToVector3(List<Vector2> points)
    {
        List<Vector3> newPoints = new List<Vector3>();
        foreach (Vector2 point in points)
        {
            // The generator lifts its noise points into the z = 0 plane with this.
            newPoints.Add(new Vector3(point.x, point.y, 0f));
        }
        return newPoints;
    }
    public static List<Vector2> Vector3ToVector2(List<Vector3> points)
    {
        List<Vector2> newPoints = new List<Vector2>();
        foreach (Vector3 point in points)
        {
            newPoints.Add(new Vector2(point.x, point.y));
        }
        return newPoints;
    }
}
