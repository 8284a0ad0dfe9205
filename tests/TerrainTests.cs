/*
 * Tests for the two terrain generators, with frames run by PlayerLoopRunner. The editable
 * generator builds one chunk mesh per spline curve and places prefab clones from saved data. The
 * endless generator builds chunks from seeded noise as an orthographic camera moves. The helpers
 * create that camera, interpolate the surface height under a clone, and compare floats and vectors
 * within 0.001.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class TerrainTests
{
    /// <summary>
    /// With Unity's default orthographic size of 5 and an aspect of 2, the view reaches 10 units to
    /// each side of x.
    /// </summary>
    private static Camera NewCamera(float x)
    {
        Camera camera = new GameObject("TerrainCamera").AddComponent<Camera>();
        camera.orthographic = true;
        camera.aspect = 2f;
        camera.transform.position = new Vector3(x, 0, -10);
        return camera;
    }

    // The surface height at x, between the two points around it.
    private static float SurfaceY(IEnumerable<Vector3> points, float x)
    {
        List<Vector3> p = points.ToList();
        // FindIndex picks the first point at or past x. The clamp keeps i - 1 a valid index, and
        // InverseLerp keeps the result between the two heights. For example, with points (1,0) and
        // (2,1), x 1.5 gives a height of 0.5.
        int i = Mathf.Clamp(p.FindIndex(q => q.x >= x), 1, p.Count - 1);
        return Mathf.Lerp(p[i - 1].y, p[i].y, Mathf.InverseLerp(p[i - 1].x, p[i].x, x));
    }

    private static Vector3 V(float x, float y)
    {
        return new Vector3(x, y);
    }

    private static void AssertNear(float expected, float actual)
    {
        Assert.InRange(actual, expected - 0.001f, expected + 0.001f);
    }

    private static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.001f, expected + " != " + actual);
    }

    [Fact]
    public void EditableTerrainBuildsAChunkPerCurveKeepsClonesOnTheSurfaceAndSaves()
    {
        // Ten points make three curves of three points each, with anchors at indices 0, 3, 6 and
        // 9. Only anchor 3 is mirrored.
        var splineData = new SplineData
        {
            controlPoints = new List<Vector3> { V(0, 0), V(1, 0), V(2, 1), V(3, 1), V(4, 1), V(5, 0), V(6, 0), V(7, 0), V(8, 2), V(9, 2) },
            controlPointModes = new List<ControlPointMode> { ControlPointMode.Free, ControlPointMode.Mirrored, ControlPointMode.Free, ControlPointMode.Free }
        };
        // Both clones are given y 0. The test expects them to be lifted onto the surface, the
        // first with an extra 0.5 and the second with no offset.
        var poolData = new PrefabPoolData { prefabsData = { new PrefabData { prefabToClone = Resources.Load<GameObject>("TerrainRock"),
            clonesData = { new CloneData { position = new Vector3(4.5f, 0, 1), offset = 0.5f }, new CloneData { position = new Vector3(7.5f, 0, 2) } } } } };
        var terrain = new GameObject("EditableTerrain");
        var generator = terrain.AddComponent<EditableTerrainGenerator>();
        generator.Reset(); // the editor's call on adding the component: nothing to reset yet
        generator.terrainData = new TerrainData { segmentsLength = 0.25f, width = 4 };
        generator.splineData = splineData;
        generator.prefabPoolData = poolData;
        generator.mainCamera = NewCamera(4.5f);
        PlayerLoopRunner.RunFrame();
        System.Func<int, Vector3> clone = i => generator.GetPrefabCloneLocalPosition(0, i);
        // Each clone must sit at the surface height plus its offset. It must also be a child of
        // the first chunk whose last curve point reaches its x, at the same local position.
        System.Action assertClonesOnSurface = () =>
        {
            List<Vector3> surface = Enumerable.Range(0, generator.GetCurveCount()).SelectMany(generator.GetCurvePoints).ToList();
            for (int i = 0; i < generator.GetPrefabClonesCount(0); i++)
            {
                Vector3 p = clone(i);
                AssertNear(SurfaceY(surface, p.x) + generator.GetPrefabCloneOffset(0, i), p.y);
                int chunk = Enumerable.Range(0, generator.GetCurveCount()).First(c => p.x <= generator.GetCurvePoints(c).Last().x);
                Assert.Contains(generator.GetChunkGameObject(chunk).transform.Cast<Transform>(), t => t.localPosition == p && t.gameObject != null);
            }
        };
        // One chunk per curve, each 3 wide in x and 4 deep in z, as set by the terrain width.
        Assert.Equal(3, generator.GetChunksCount());
        for (int i = 0; i < 3; i++)
        {
            Mesh mesh = generator.GetChunkMeshFilter(i).sharedMesh;
            Assert.Equal(2, mesh.subMeshCount);
            AssertNear(3 * i, mesh.bounds.min.x);
            AssertNear(3 * i + 3, mesh.bounds.max.x);
            AssertNear(4, mesh.bounds.max.z);
        }
        assertClonesOnSurface();

        // An anchor is clamped by its neighbours' handles; a handle by the next anchor, the mirrored one follows.
        generator.SetControlPoint(3, new Vector2(20, 2));
        // Anchor 3 is clamped to x 5, the x of the next anchor's handle at index 5. Handle 4 is
        // then clamped to x 6, the next anchor's x. Because anchor 3 is mirrored, handle 2 becomes
        // (4,1), the reflection of (6,3) about (5,2), and chunk 0 now ends at x 5.
        Assert.Equal(V(5, 2), generator.GetControlPoint(3));
        generator.SetControlPoint(4, new Vector2(9, 3));
        Assert.Equal(V(6, 3), generator.GetControlPoint(4));
        Assert.Equal(V(4, 1), generator.GetControlPoint(2));
        AssertNear(5, generator.GetChunkMeshFilter(0).sharedMesh.bounds.max.x);
        assertClonesOnSurface();
        Vector3[] before = { clone(0), clone(1) };

        // The new chunk is inserted after chunk 0 and ends at x 8, 3 past anchor 3. The clone at x
        // 4.5 stays where it is, while the clone in the later chunk moves right by 3.
        generator.InsertChunk(1);
        Assert.Equal(4, generator.GetChunksCount());
        AssertNear(8, generator.GetChunkMeshFilter(1).sharedMesh.bounds.max.x);
        Assert.Equal(before[0], clone(0));
        AssertNear(before[1] + new Vector3(3, 0), clone(1));
        assertClonesOnSurface();

        generator.DeleteChunk(1);
        Assert.Equal(3, generator.GetChunksCount());
        AssertNear(before[1], clone(1));
        assertClonesOnSurface();

        generator.SetPrefabCloneLocalScale(0, 1, new Vector3(2, 2, 2));
        // Save writes back into the same SplineData and PrefabPoolData objects, so the local
        // variables show the edited points, the positions on the surface and the offsets.
        generator.Save();
        Assert.Equal(Enumerable.Range(0, 10).Select(generator.GetControlPoint), splineData.controlPoints);
        Assert.Equal(new[] { clone(0), clone(1) }, poolData.prefabsData[0].clonesData.Select(c => c.position));
        Assert.Equal(new[] { 0.5f, 0f }, poolData.prefabsData[0].clonesData.Select(c => c.offset));

        // Loading the saved data gives the same terrain back.
        generator.Load();
        Assert.Equal(3, generator.GetChunksCount());
        Assert.Equal(before[0], clone(0));
        Assert.Equal(new Vector3(2, 2, 2), generator.GetPrefabCloneLocalScale(0, 1));

        // Deleting every chunk empties the spline; a new chunk starts again from the origin.
        for (int i = 2; i >= 0; i--)
        {
            // Deleting from the last index down keeps the remaining indices valid. After the loop,
            // the inserted chunk's anchor 3 sits at (3,0).
            generator.DeleteChunk(i);
        }
        generator.InsertChunk(0);
        Assert.Equal(1, generator.GetChunksCount());
        Assert.Equal(V(3, 0), generator.GetControlPoint(3));
        Object.DestroyImmediate(terrain);
    }

    [Fact]
    public void EndlessTerrainFollowsTheCameraScattersClonesByTheirRuleAndHidesChunksOutOfView()
    {
        var rule = new PrefabRule { groupSpacing = 1, minRepeatDistance = 4, maxRepeatDistance = 6, minOffset = 0.5f, maxOffset = 1,
            minPositionZ = 1, maxPositionZ = 3, minGroupSize = 2, maxGroupSize = 3 };
        var terrain = new GameObject("EndlessTerrain");
        var generator = terrain.AddComponent<EndlessTerrainGenerator>();
        generator.Reset(); // the editor's call on adding the component: nothing to reset yet
        // The segment length of 0.5 matches the noise expected for chunk 0 below: three points 0.5
        // apart starting at x 0.
        generator.terrainData = new TerrainData { segmentsLength = 0.5f, width = 4 };
        generator.noiseData = new NoiseData { seed = 7, frequency = 0.1f, amplitude = 3 };
        generator.endlessPrefabPoolData = new EndlessPrefabPoolData { endlessPrefabsData = { new EndlessPrefabData(Resources.Load<GameObject>("TerrainTree"), rule) } };
        generator.offset = 1;
        generator.mainCamera = NewCamera(0);
        PlayerLoopRunner.RunFrame();

        // The chunk pool is a private field, so it is read by reflection.
        var pool = (ChunkPool)typeof(EndlessTerrainGenerator).GetField("chunkPool", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(generator);
        Assert.Equal(5, pool.chunks.Count);
        Assert.Equal(VectorListUtils.Vector2ToVector3(Noise.Generate(0, 0.5f, 3, 7, 0.1f, 3)), pool.chunks[0].points);
        Assert.Equal(2, pool.chunks[4].meshFilter.sharedMesh.subMeshCount);

        // The camera's right edge (x + 10) pulls new chunks in, one a frame, each starting where the last ends.
        for (int x = 2; x <= 40; x += 2)
        {
            // Twenty steps of 2 bring the camera to x 40 and its right edge to 50, hence the end
            // point between 49 and 53.
            generator.mainCamera.transform.position = new Vector3(x, 0, -10);
            PlayerLoopRunner.RunFrame();
        }
        Assert.InRange(pool.GetEndPoint().x, 49f, 53f);
        Assert.All(Enumerable.Range(1, pool.chunks.Count - 1), i => Assert.Equal(pool.GetChunkEndPoint(i - 1), pool.GetChunkStartPoint(i)));

        // Groups of 2 or 3 clones 1 apart share an offset and a depth; groups are 4 to 6 (plus the spacing) apart.
        List<Vector3> surface = pool.chunks.SelectMany(c => c.points).ToList();
        int count = generator.GetPrefabClonesCount(0), inGroup = 0;
        Assert.InRange(count, 8, 40);
        for (int i = 0; i < count; i++)
        {
            Vector3 p = generator.GetPrefabCloneLocalPosition(0, i), last = i == 0 ? Vector3.zero : generator.GetPrefabCloneLocalPosition(0, i - 1);
            float offset = generator.GetPrefabCloneOffset(0, i);
            AssertNear(SurfaceY(surface, p.x) + offset, p.y);
            Assert.InRange(offset, 0.5f, 1f);
            Assert.InRange(p.z, 1f, 3f);
            // A gap of exactly 1, the rule's groupSpacing, continues a group, and the clone must
            // repeat the previous offset and z.
            if (i > 0 && Mathf.Abs(p.x - last.x - 1) < 0.001f)
            {
                inGroup++;
                Assert.Equal(new Vector2(generator.GetPrefabCloneOffset(0, i - 1), last.z), new Vector2(offset, p.z));
            }
            else
            {
                // A new group must follow a previous one of 2 or 3 clones. Its gap must be the
                // repeat distance of 4 to 6 plus the spacing, so between 5 and 7. The first clone
                // has no previous group, so it allows 0.
                Assert.InRange(inGroup, i == 0 ? 0 : 2, 3);
                Assert.InRange(p.x - last.x, 5f, 7f);
                inGroup = 1;
            }
        }

        // Chunks left behind are hidden with their clones, and shown again when the camera comes back.
        Assert.False(pool.chunks[0].chunkObject.activeSelf);
        Assert.True(pool.chunks[pool.GetChunkIndex(40)].chunkObject.activeSelf);
        Assert.False(FirstClone(pool).activeInHierarchy);
        for (int i = 0; i < 30; i++)
        {
            // Thirty frames back at x 0 give the generator time to show chunk 0 again and hide the
            // last chunk.
            generator.mainCamera.transform.position = new Vector3(0, 0, -10);
            PlayerLoopRunner.RunFrame();
        }
        Assert.True(pool.chunks[0].chunkObject.activeSelf);
        Assert.True(FirstClone(pool).activeInHierarchy);
        Assert.False(pool.chunks.Last().chunkObject.activeSelf);
        Object.DestroyImmediate(terrain);
    }

    /// <summary>
    /// Finds the first chunk that holds any clone and returns that chunk's first child.
    /// </summary>
    private static GameObject FirstClone(ChunkPool pool)
    {
        return pool.chunks.First(c => c.chunkObject.transform.childCount > 0).chunkObject.transform.GetChild(0).gameObject;
    }
}
