/*
 * Estimates a curve's length from sampled points and turns a target segment length into evenly
 * spaced t samples along that curve.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SplineSegmenter {
    public static float GetCurveLength(Spline spline, int curveIndex) {
        Vector3 previous = spline.GetCurvePoint(curveIndex, 0f);
        float length = 0f;
        // Sums 10 chords between 11 samples at t = 0, 0.1 and so on up to 1; the first pass adds
        // zero.
        for(int i = 0; i <= 10; i++) {
            Vector3 point = spline.GetCurvePoint(curveIndex, (float) i / 10);
            length += Vector3.Distance(previous, point);
            previous = point;
        }

        return length;
    }

    public static int GetCurveSegments(Spline spline, int curveIndex, float segmentsLength) {
        // The division truncates, so a length of 5.5 with segment length 2 gives 2.
        int segments = (int) (GetCurveLength(spline, curveIndex) / segmentsLength);
        return segments;
    }

    public static List<Vector3> GetCurvePoints(Spline spline, int curveIndex, float segmentsLength) {
        int segments = GetCurveSegments(spline, curveIndex, segmentsLength);
        List<Vector3> curvePoints = new List<Vector3>();

        for(int i = 0; i < segments; i++) {
            Vector3 point = spline.GetCurvePoint(curveIndex, (float) i / segments);
            curvePoints.Add(point);
        }

        // The end point is added separately, giving segments + 1 points in total, or only the end
        // point when segments is 0.
        curvePoints.Add(spline.GetCurvePoint(curveIndex, 1f)); 

        return curvePoints;
    }
}
