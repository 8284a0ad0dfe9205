using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// class to create mesh from list of points over the list
/// </summary>

public static class MeshGenerator
{
    /// <summary>
    /// Sets the list of vertices, by adding vertices over the list of points for each point with extended by a direction and an offset
    /// </summary>
    /// <param name="points">list of points to extrude</param>
    /// <param name="extend">extrusion of the depth</param>
    /// <param name="side">can have "down" or "up" value, where down means copying the script before itself and up behind</param>
    /// <param name="direction">the direction can have anything but is used for rotation. (1, 0, 0) is X, (0, 1, 0) is Y and (0, 0, 1) is depth.</param>
    /// <param name="offset">transform the whole mesh by an offset</param>
    /// <param name="uvs">directs the uvs to keep the same format and extension of a material. "x" would make the texture slide in the x whereas "z" will make the texture slide in z. "y" simply counts the height / goes by scale.y.</param>
    public static Mesh Parallel(List<Vector3> points, float extend, string side, Vector3 direction, Vector3 offset, string uvs)
    {

        MeshData data = new MeshData();
        // One quad per pair of neighbouring points, so n points give n - 1 quads and fewer than
        // two points give an empty mesh.
        for (int i = 0; i < points.Count - 1; i++)
        {

            Vector3 p1 = new Vector3();
            Vector3 p1d = new Vector3();
            Vector3 p2 = new Vector3();
            Vector3 p2d = new Vector3();
            // Any side other than "down" or "up" leaves all four corners at the zero vector.
            if (side == "down")
            {
                p1 = (points[i] + (direction * extend)) + offset;
                p1d = (points[i + 1] + (direction * extend)) + offset;
                p2 = points[i] + offset;
                p2d = points[i + 1] + offset;
            }
            else if (side == "up")
            {
                p1 = (points[i]) + offset;
                p1d = (points[i + 1]) + offset;
                // For "up", the points stay as the first edge and the extruded copy is the second,
                // flipping which pair is extruded compared with "down".
                p2 = points[i] + (direction * extend) + offset;
                p2d = points[i + 1] + (direction * extend) + offset;
            }
            data.vertices.Add(p1);
            data.vertices.Add(p1d);
            data.vertices.Add(p2);
            data.vertices.Add(p2d);
            // Each quad adds four vertices, so quad i starts at index 4 * i; for i 2 that is 8.
            int triangleOffset = i * 4;
            // Two triangles per quad: (0, 2, 1) and (2, 3, 1). Changing this order flips the
            // facing side.
            data.triangles.Add(triangleOffset);
            data.triangles.Add(triangleOffset + 2);
            data.triangles.Add(triangleOffset + 1);
            data.triangles.Add(triangleOffset + 2);
            data.triangles.Add(triangleOffset + 3);
            data.triangles.Add(triangleOffset + 1);

            Vector2 uv1 = new Vector2();
            Vector2 uv2 = new Vector2();
            Vector2 uv3 = new Vector2();
            Vector2 uv4 = new Vector2();

            // Uvs take the two axes other than the named one, in world units, so the texture tiles
            // with size and offset. Other values leave uvs at zero.
            if (uvs == "x")
            {
                uv1 = new Vector2(p1.z, p1.y);
                uv2 = new Vector2(p1d.z, p1d.y);
                uv3 = new Vector2(p2.z, p2.y);
                uv4 = new Vector2(p2d.z, p2d.y);
            }
            else if (uvs == "y")
            {
                uv1 = new Vector2(p1.x, p1.z);
                uv2 = new Vector2(p1d.x, p1d.z);
                uv3 = new Vector2(p2.x, p2.z);
                uv4 = new Vector2(p2d.x, p2d.z);
            }
            else if (uvs == "z")
            {
                uv1 = new Vector2(p1.x, p1.y);
                uv2 = new Vector2(p1d.x, p1d.y);
                uv3 = new Vector2(p2.x, p2.y);
                uv4 = new Vector2(p2d.x, p2d.y);

            }
            data.uvs.Add(uv1);
            data.uvs.Add(uv2);
            data.uvs.Add(uv3);
            data.uvs.Add(uv4);
        }
        return data.CreateMesh();
    }
    public static Mesh Flat(List<Vector3> points, float extend, string side, Vector3 direction, Vector3 offset, Vector3 pivot, string uvs)
    {
        MeshData data = new MeshData();
        // One quad per pair of neighbouring points; fewer than two points give an empty mesh.
        for (int i = 0; i < points.Count - 1; i++)
        {

            Vector3 p1 = new Vector3();
            Vector3 p1d = new Vector3();
            Vector3 p2 = new Vector3();
            Vector3 p2d = new Vector3();

            // Finds where each point lies along the axis through pivot in the given direction.
            Vector3 pointPivot1 = MathUtils.ClosestPointOnSegment(points[i], pivot, pivot + direction);
            Vector3 pointPivot2 = MathUtils.ClosestPointOnSegment(points[i + 1], pivot, pivot + direction);

            // Distance is signed: positive only when the point lies exactly along direction from
            // the axis point, otherwise negative.
            float pointPivotPos1 = (points[i] - pointPivot1).normalized == direction.normalized ? (points[i] - pointPivot1).magnitude : -(points[i] - pointPivot1).magnitude;

            float pointPivotPos2 = (points[i + 1] - pointPivot2).normalized == direction.normalized ? (points[i + 1] - pointPivot2).magnitude : -(points[i + 1] - pointPivot2).magnitude;
            // Each point is moved by its own signed distance, so edge height differs per point
            // instead of a fixed extend.
            if (side == "down")
            {
                p1 = (points[i] + (direction * pointPivotPos1)) + offset;
                p1d = (points[i + 1] + (direction * pointPivotPos2)) + offset;
                p2 = points[i] + offset;
                p2d = points[i + 1] + offset;
            }
            else if (side == "up")
            {
                p1 = (points[i]) + offset;
                p1d = (points[i + 1]) + offset;
                p2 = points[i] + (direction * pointPivotPos1) + offset;
                p2d = points[i + 1] + (direction * pointPivotPos2) + offset;
            }
            data.vertices.Add(p1);
            data.vertices.Add(p1d);
            data.vertices.Add(p2);
            data.vertices.Add(p2d);
            // Each quad adds four vertices, so quad i starts at index 4 * i.
            int triangleOffset = i * 4;
            data.triangles.Add(triangleOffset);
            data.triangles.Add(triangleOffset + 2);
            data.triangles.Add(triangleOffset + 1);
            data.triangles.Add(triangleOffset + 2);
            data.triangles.Add(triangleOffset + 3);
            data.triangles.Add(triangleOffset + 1);

            Vector2 uv1 = new Vector2();
            Vector2 uv2 = new Vector2();
            Vector2 uv3 = new Vector2();
            Vector2 uv4 = new Vector2();

            // Uvs take the two axes other than the named one; other values leave uvs at zero.
            if (uvs == "x")
            {
                uv1 = new Vector2(p1.z, p1.y);
                uv2 = new Vector2(p1d.z, p1d.y);
                uv3 = new Vector2(p2.z, p2.y);
                uv4 = new Vector2(p2d.z, p2d.y);
            }
            else if (uvs == "y")
            {
                uv1 = new Vector2(p1.x, p1.z);
                uv2 = new Vector2(p1d.x, p1d.z);
                uv3 = new Vector2(p2.x, p2.z);
                uv4 = new Vector2(p2d.x, p2d.z);
            }
            else if (uvs == "z")
            {
                uv1 = new Vector2(p1.x, p1.y);
                uv2 = new Vector2(p1d.x, p1d.y);
                uv3 = new Vector2(p2.x, p2.y);
                uv4 = new Vector2(p2d.x, p2d.y);

            }
            data.uvs.Add(uv1);
            data.uvs.Add(uv2);
            data.uvs.Add(uv3);
            data.uvs.Add(uv4);
        }
        return data.CreateMesh();
    }
}
