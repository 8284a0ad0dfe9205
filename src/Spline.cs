/*
 * Stores a chain of curves in one control point list: points at multiples of three are anchors,
 * and the two points between anchors are handles. There is one mode per anchor, and an anchor and
 * its two handles share mode index (i + 1) / 3. EnforceMode uses that mode to reshape the handle
 * opposite the one changed, and InsertCurve and DeleteCurve keep both lists in step while shifting
 * later points along x.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spline {
    public List<Vector3> controlPoints;
    public List<ControlPointMode> controlPointModes;

    public Spline(List<Vector3> controlPoints, List<ControlPointMode> controlPointModes) {
        this.controlPoints = controlPoints;
        this.controlPointModes = controlPointModes;

        if(controlPoints == null || controlPoints.Count == 0) {
            this.controlPoints = new List<Vector3>() { new Vector2(0, 0)};
        }
        if(controlPointModes == null || controlPointModes.Count == 0) {
            this.controlPointModes = new List<ControlPointMode>() { ControlPointMode.Free };
        }
    }

    public int GetCurveCount() {
        // Each curve adds three points after the first anchor, so 7 points give (7 - 1) / 3 = 2
        // curves.
        return (controlPoints.Count - 1) / 3;
    }

    public int GetCurveIndex(int controlPointIndex) {
        int index = controlPointIndex / 3;
        // The last anchor ends the previous curve. With 7 points, index 6 gives 6 / 3 = 2, which
        // is returned as 1.
        if(controlPointIndex == controlPoints.Count-1) {
            return index - 1;
        }
        return index;
    }

    public Vector3 GetControlPoint(int controlPointIndex) {
        return controlPoints[controlPointIndex];
    }

    public ControlPointMode GetControlPointMode(int controlPointIndex) {
        // Points 2, 3 and 4 all map to mode 1, so each handle reads its anchor's mode.
        return controlPointModes[(controlPointIndex + 1) / 3];
    }

    public Vector3 GetLeftControlPoint(int controlPointIndex) {
        if(controlPointIndex - 1 >= 0) {
            Vector2 direction = (controlPoints[controlPointIndex-1] - controlPoints[controlPointIndex]).normalized;
            float distance = Vector3.Distance(controlPoints[controlPointIndex], controlPoints[controlPointIndex-1]);
            // Returns the offset toward the neighbour, not an absolute position; the direction is
            // cut to x and y before it is scaled.
            return direction * distance;
        }
        return Vector2.zero;
    }

    public Vector3 GetRightControlPoint(int controlPointIndex) {
        if(controlPointIndex + 1 <= controlPoints.Count-1) {
            
            Vector2 direction = (controlPoints[controlPointIndex+1] - controlPoints[controlPointIndex]).normalized;
            float distance = Vector2.Distance(controlPoints[controlPointIndex], controlPoints[controlPointIndex + 1]);
            return direction * distance;
        }
        return Vector2.zero;
    }

    public void SetControlPoint(int controlPointIndex, Vector3 point) {
        // Moving an anchor carries both of its handles by the same delta, while moving a handle
        // moves only that handle.
        if(controlPointIndex % 3 == 0) {
            Vector3 delta = point - controlPoints[controlPointIndex];
            if(controlPointIndex > 0) {
                controlPoints[controlPointIndex-1] += delta;
            }
            if(controlPointIndex + 1 < controlPoints.Count) {
                controlPoints[controlPointIndex + 1] += delta;
            }
        }

        controlPoints[controlPointIndex] = point;
        EnforceMode(controlPointIndex);
    }

    public void SetControlPointMode(int controlPointIndex, ControlPointMode controlPointMode) {
        controlPointModes[(controlPointIndex + 1) / 3] = controlPointMode;
        EnforceMode(controlPointIndex);
    }

    public int GetMiddleControlPointIndex(int controlPointIndex) {
        int modeIndex = (controlPointIndex + 1) / 3;
        int middleIndex = modeIndex * 3;
        return middleIndex;
    }

    public int GetFixedControlPointIndex(int controlPointIndex) {
        int middleIndex = GetMiddleControlPointIndex(controlPointIndex);
        int fixedIndex;
        // Picking the anchor or its left handle keeps the left handle fixed and enforces the right
        // one; picking the right handle swaps the roles. For example, index 4 has middle 3, so 4
        // is fixed and 2 is enforced.
        if(controlPointIndex <= middleIndex) {
            fixedIndex = middleIndex - 1;
        } else {
            fixedIndex = middleIndex + 1;
        }

        return fixedIndex;
    }

    public int GetEnforcedControlPointIndex(int controlPointIndex) {
        int middleIndex = GetMiddleControlPointIndex(controlPointIndex);
        int enforcedIndex;
        if(controlPointIndex <= middleIndex) {
            enforcedIndex = middleIndex + 1;
        } else {
            enforcedIndex = middleIndex - 1;
        }

        return enforcedIndex;
    }

    public void EnforceMode(int controlPointIndex) {
        int modeIndex = (controlPointIndex + 1) / 3;
        int middleIndex = modeIndex * 3;
        ControlPointMode mode = controlPointModes[modeIndex];

        // The first and last anchors are skipped because each has a handle on one side only.
        if(mode == ControlPointMode.Free || modeIndex == 0 || modeIndex == controlPointModes.Count-1) {
            return;
        }

        int fixedIndex = GetFixedControlPointIndex(controlPointIndex);
        int enforcedIndex = GetEnforcedControlPointIndex(controlPointIndex);
        
        Vector3 middle = controlPoints[middleIndex];
        // The enforced handle is mirrored through the anchor. Aligned keeps that handle's own
        // length, and any other non-Free mode copies the fixed handle's length as well.
        Vector3 enforcedTangent = middle - controlPoints[fixedIndex];
        
        if(mode == ControlPointMode.Aligned) {
            enforcedTangent = enforcedTangent.normalized * Vector3.Distance(middle, controlPoints[enforcedIndex]);
        }
        controlPoints[enforcedIndex] = middle + enforcedTangent;
    }

    public void InsertCurve(int curveIndex, Vector3[] newControlPoints) {
        int index = curveIndex * 3;
        // A spline emptied by DeleteCurve starts again from the anchor at the origin, as a new one does.
        if(controlPoints.Count == 0) {
            controlPoints.Add(Vector3.zero);
            controlPointModes.Add(ControlPointMode.Free);
        }
        for(int i = 0; i < newControlPoints.Length; i++) {
            controlPoints.Insert(index + i + 1, newControlPoints[i]);
        }

        // The width of the new curve is added to every point after index + 3. For example, an
        // anchor at x 0 with new points 1, 2, 3 gives xSum 3, so the old next anchor at 3 moves to
        // 6.
        float xSum = newControlPoints[newControlPoints.Length-1].x - controlPoints[index].x;

        for(int i = 0; i < controlPoints.Count; i++) {
            if(i > index + 3) {
                var controlPoint = controlPoints[i];
                controlPoint.x += xSum;
                controlPoints[i] = controlPoint;
            }
        }

        // One Free mode is added for the one new anchor, and the slot at the insert position is
        // also reset to Free.
        if(curveIndex <= GetCurveCount() - 1) {
            controlPointModes[curveIndex] = ControlPointMode.Free;
        }
        controlPointModes.Insert(curveIndex, ControlPointMode.Free);
    }

    public void DeleteCurve(int curveIndex) {
        int index = curveIndex * 3;
        // Removes the two handles and the end anchor after index, then shifts later points left by
        // the removed width. For example, x values 0 to 6 with curve 0 deleted keep 0, 4, 5, 6,
        // which become 0, 1, 2, 3.
        float xSum = controlPoints[index + 3].x - controlPoints[index].x;
        for(int i = 0; i < 3; i++) {
            controlPoints.RemoveAt(index + 1);
        }

        // A lone anchor is cleared, matching the single mode cleared below, so both lists end
        // empty together.
        if(controlPoints.Count == 1) {
            controlPoints.Clear();
        }

        for(int i = 0; i < controlPoints.Count; i++) {
            if(i > index) {
                var controlPoint = controlPoints[i];
                controlPoint.x -= xSum;
                controlPoints[i] = controlPoint;
            }
        }

        controlPointModes.RemoveAt(curveIndex);
        // The kept anchor takes over the removed anchor's mode slot and is reset to Free.
        controlPointModes[curveIndex] = ControlPointMode.Free;

        if(controlPointModes.Count == 1) {
            controlPointModes.Clear();
        }
    }

    public Vector3[] StandarCurve(int curveIndex) {
        int index = curveIndex * 3;
       
        List<Vector3> points = new List<Vector3>();
        for(int i = 0; i < 3; i++) {
            // Makes three points one, two and three units right of the anchor at index, at its y
            // and z, with the origin used for an empty spline.
            var origin = controlPoints.Count > 0 ? GetControlPoint(index) : Vector3.zero;
            var next = origin + new Vector3(i + 1, 0, 0);

            points.Add(next);
        }
        return points.ToArray();
    }

    public Vector3[] GetCurveControlPoints(int curveIndex) {
        Vector3[] curveControlPoints = new Vector3[4];
        int index = curveIndex * 3;
        curveControlPoints[0] = controlPoints[index];
        curveControlPoints[1] = controlPoints[index + 1];
        curveControlPoints[2] = controlPoints[index + 2];
        curveControlPoints[3] = controlPoints[index + 3];

        return curveControlPoints;
    }

    public Vector3 GetCurvePoint(int curveIndex, float t) {
        Vector3[] cp = GetCurveControlPoints(curveIndex);
        Vector3 p0 = cp[0];
        Vector3 p1 = cp[1];
        Vector3 p2 = cp[2];
        Vector3 p3 = cp[3];

        Vector3 p = Bezier.GetPoint(p0, p1, p2, p3, t);
        // The four points are evaluated through Bezier.GetPoint, and z is dropped, so results lie
        // in the z = 0 plane.
        return new Vector3(p.x, p.y, 0);
    }

    public Vector3 GetPoint(float t) {
        return Vector3.zero;
    }
}
