using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The saved spline of the editable terrain: its control points and one mode per anchor.
/// </summary>
public class SplineData : ScriptableObject
{
    public List<Vector3> controlPoints = new List<Vector3>();
    public List<ControlPointMode> controlPointModes = new List<ControlPointMode>();
}
