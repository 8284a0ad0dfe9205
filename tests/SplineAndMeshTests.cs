/*
 * Unit tests for the spline, sampling, mesh and noise helpers that run without the game fixture.
 * Each test builds its own spline, points or meshes, so no state is shared between tests. The
 * tests check shifts and mode rules on control points, evenly spaced sampling, segment projection,
 * extrusion and combining of meshes, and repeatable noise.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SplineAndMeshTests
{
    /// <summary>
    /// The tests that use this spline expect seven points with x from 0 to 6, meaning two curves
    /// that share the anchor at index 3, and one mode per anchor, three in all.
    /// </summary>
    private static Spline TwoCurves()
    {
        var spline = new Spline(null, null);
        spline.InsertCurve(0, spline.StandarCurve(0));
        spline.InsertCurve(1, spline.StandarCurve(1));
        return spline;
    }

    [Fact]
    public void InsertAndDeleteCurveShiftTheLaterPoints()
    {
        Spline spline = TwoCurves();
        Assert.Equal(2, spline.GetCurveCount());
        // Two curves need 1 + 3 * 2 = 7 points, because each curve adds three points after the
        // shared start anchor.
        Assert.Equal(new[] { 0f, 1, 2, 3, 4, 5, 6 }, spline.controlPoints.Select(p => p.x));
        Assert.Equal(3, spline.controlPointModes.Count);

        // The inserted curve ends at x 4, so every later point moves right by 4. The old point at
        // x 1 ends at 5 and the old last point at 6 ends at 10.
        spline.InsertCurve(0, new[] { new Vector3(1, 1, 0), new Vector3(2, 1, 0), new Vector3(4, 0, 0) });
        Assert.Equal(3, spline.GetCurveCount());
        Assert.Equal(new[] { 0f, 1, 2, 4, 5, 6, 7, 8, 9, 10 }, spline.controlPoints.Select(p => p.x));

        // Deleting the same curve moves the later points back by 4, which restores the seven
        // points and the three modes.
        spline.DeleteCurve(0);
        Assert.Equal(new[] { 0f, 1, 2, 3, 4, 5, 6 }, spline.controlPoints.Select(p => p.x));
        Assert.Equal(3, spline.controlPointModes.Count);
    }

    [Fact]
    public void SetControlPointCarriesHandlesAndEnforcesTheAnchorMode()
    {
        Spline spline = TwoCurves();
        // Moving anchor 3 up by 2 moves its two handles, points 2 and 4, by the same offset.
        spline.SetControlPoint(3, new Vector3(3, 2, 0));
        Assert.Equal(new Vector3(2, 2, 0), spline.controlPoints[2]);
        Assert.Equal(new Vector3(4, 2, 0), spline.controlPoints[4]);

        spline.SetControlPointMode(3, ControlPointMode.Mirrored);
        // In mirrored mode, handle 2 at (2,1) is one unit left of and one unit below anchor (3,2).
        // Handle 4 therefore becomes its reflection, (4,3).
        spline.SetControlPoint(2, new Vector3(2, 1, 0));
        Assert.Equal(new Vector3(4, 3, 0), spline.controlPoints[4]);

        spline.SetControlPointMode(3, ControlPointMode.Aligned);
        // In aligned mode, handle 2 turns to the side opposite handle 4 and keeps its distance of
        // √2 from the anchor. Unity's Vector3 == tolerates the rounding of the square root.
        spline.SetControlPoint(4, new Vector3(5, 2, 0));
        Assert.True(new Vector3(3 - Mathf.Sqrt(2), 2, 0) == spline.controlPoints[2]);

        spline.SetControlPointMode(3, ControlPointMode.Free);
        // In free mode, moving one handle leaves the other where it was.
        spline.SetControlPoint(2, new Vector3(0, 0, 0));
        Assert.Equal(new Vector3(5, 2, 0), spline.controlPoints[4]);
    }

    [Fact]
    public void SegmenterSamplesACurveEvenlyAndEndsOnItsLastAnchor()
    {
        Spline spline = TwoCurves();
        // Curve 1 runs from x 3 to x 6, so samples 1 apart give x 3, 4, 5 and 6, rounded to three
        // decimals. A length of 10 is longer than the curve and gives a single point.
        List<Vector3> points = SplineSegmenter.GetCurvePoints(spline, 1, 1f);
        Assert.Equal(new[] { 3f, 4, 5, 6 }, points.Select(p => Mathf.Round(p.x * 1000) / 1000));
        Assert.Single(SplineSegmenter.GetCurvePoints(spline, 1, 10f));
    }

    [Fact]
    public void VectorHelperGivesTheClosestPointOnTheSegment()
    {
        // (1,5) projects straight down onto the segment at (1,0). (9,1) lies beyond the end of the
        // segment and is clamped to (4,0).
        Assert.Equal(new Vector3(1, 0, 0), VectorHelper.ClosestPointOnSegment(new Vector3(1, 5, 0), Vector3.zero, new Vector3(4, 0, 0)));
        Assert.Equal(new Vector3(4, 0, 0), VectorHelper.ClosestPointOnSegment(new Vector3(9, 1, 0), Vector3.zero, new Vector3(4, 0, 0)));
    }

    [Fact]
    public void ParallelExtrudesAStripAndFlatDropsAWallToThePivot()
    {
        var points = new List<Vector3> { new Vector3(0, 2, 0), new Vector3(1, 3, 0) };

        // The strip keeps the given row of points and adds a copy 2 along z, so the four vertices
        // are the original row followed by the offset row. The two triangles share the edge
        // between vertices 2 and 1.
        Mesh strip = MeshGenerator.Parallel(points, 2, "up", new Vector3(0, 0, 1), Vector3.zero, "y");
        Assert.Equal(new[] { new Vector3(0, 2, 0), new Vector3(1, 3, 0), new Vector3(0, 2, 2), new Vector3(1, 3, 2) }, strip.vertices);
        Assert.Equal(new[] { 0, 2, 1, 2, 3, 1 }, strip.triangles);
        Assert.Equal(new Vector2(1, 2), strip.uv[3]);

        // With the pivot at zero, the wall starts with a row at y 0 under each point and then adds
        // the points themselves.
        Mesh wall = MeshGenerator.Flat(points, 0, "down", Vector3.down, Vector3.zero, Vector3.zero, "z");
        Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 2, 0), new Vector3(1, 3, 0) }, wall.vertices);

        // Combining appends vertices, 4 + 4 = 8, and gives each input mesh its own submesh. The
        // wall's triangles 0,2,1,2,3,1 are therefore shifted by the strip's 4 vertices.
        CombinedMeshes combined = MeshUtils.CombineMeshes(new List<Mesh> { strip, wall }, new Material[2]);
        Assert.Equal(8, combined.mesh.vertexCount);
        Assert.Equal(2, combined.mesh.subMeshCount);
        Assert.Equal(new[] { 4, 6, 5, 6, 7, 5 }, combined.mesh.GetTriangles(1));
    }

    [Fact]
    public void NoiseRepeatsForASeed()
    {
        // The same arguments must give the same list, while seed 8 must give different heights.
        // The x values run 0 to 19 in steps of 1, and every height stays within ±3.
        List<Vector2> first = Noise.Generate(0, 1, 20, 7, 0.1f, 3);
        Assert.Equal(first, Noise.Generate(0, 1, 20, 7, 0.1f, 3));
        Assert.NotEqual(first.Select(p => p.y), Noise.Generate(0, 1, 20, 8, 0.1f, 3).Select(p => p.y));
        Assert.Equal(Enumerable.Range(0, 20).Select(i => (float)i), first.Select(p => p.x));
        Assert.All(first, p => Assert.InRange(p.y, -3f, 3f));
    }
}
