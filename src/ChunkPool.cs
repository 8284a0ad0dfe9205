using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The terrain's chunks in x order, each a child of the terrain's transform at its origin, so chunk points and
/// clone positions are all local to the terrain. Neighbouring chunks share their boundary point.
/// </summary>
public class ChunkPool
{
    private TerrainData terrainData;
    private Transform transform;
    public List<Chunk> chunks = new List<Chunk>();

    public ChunkPool(TerrainData terrainData, Transform transform)
    {
        this.terrainData = terrainData;
        this.transform = transform;
    }

    public void InsertChunk(List<Vector3> points, int index, int count)
    {
        this.chunks.Insert(index, new Chunk(terrainData, transform, points, index, count));
    }

    // The clones parented to the chunk are kept: they go back under the terrain until a chunk takes them again.
    public void DeleteChunk(int index)
    {
        Transform chunkTransform = this.chunks[index].chunkObject.transform;
        while (chunkTransform.childCount > 0)
        {
            chunkTransform.GetChild(0).parent = transform;
        }
        Object.DestroyImmediate(this.chunks[index].chunkObject);
        this.chunks.RemoveAt(index);
    }

    public void DeleteAllChunks()
    {
        while (this.chunks.Count > 0)
        {
            this.DeleteChunk(this.chunks.Count - 1);
        }
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public Vector3 GetStartPoint()
    {
        return this.GetChunkStartPoint(0);
    }

    public Vector3 GetEndPoint()
    {
        return this.GetChunkEndPoint(this.chunks.Count - 1);
    }

    public Vector3 GetChunkStartPoint(int index)
    {
        return this.chunks[index].points[0];
    }

    public Vector3 GetChunkEndPoint(int index)
    {
        return this.chunks[index].points[this.chunks[index].points.Count - 1];
    }

    // The chunk whose x range holds x (the left one at a shared boundary); x beyond an end gives the end chunk.
    public int GetChunkIndex(float x)
    {
        for (int i = 0; i < this.chunks.Count - 1; i++)
        {
            if (x <= this.GetChunkEndPoint(i).x)
            {
                return i;
            }
        }
        return this.chunks.Count - 1;
    }

    // The surface point at x, between the two chunk points around it; x is clamped into the terrain.
    public Vector3 GetFixedPosition(float x)
    {
        x = Mathf.Clamp(x, this.GetStartPoint().x, this.GetEndPoint().x);
        List<Vector3> points = this.chunks[this.GetChunkIndex(x)].points;
        for (int i = 0; i < points.Count - 1; i++)
        {
            if (x <= points[i + 1].x)
            {
                float t = Mathf.InverseLerp(points[i].x, points[i + 1].x, x);
                return new Vector3(x, Mathf.Lerp(points[i].y, points[i + 1].y, t), 0);
            }
        }
        return new Vector3(x, points[points.Count - 1].y, 0);
    }
}

/// <summary>
/// One stretch of the terrain: its surface points and the child object whose mesh MeshGenerator builds from them.
/// </summary>
public class Chunk
{
    private TerrainData terrainData;
    public List<Vector3> points;
    public GameObject chunkObject;
    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;

    public Chunk(TerrainData terrainData, Transform parent, List<Vector3> points, int index, int count)
    {
        this.terrainData = terrainData;
        this.chunkObject = new GameObject();
        this.chunkObject.transform.SetParent(parent, false);
        this.meshFilter = this.chunkObject.AddComponent<MeshFilter>();
        this.meshRenderer = this.chunkObject.AddComponent<MeshRenderer>();
        this.Update(points, index, count);
    }

    // Two submeshes: the top strip over z 0 to the terrain's width, and the front wall at z 0 from the surface down
    // to below the chunk's lowest point (as deep as the terrain is wide). Both use the renderer's material.
    public void Update(List<Vector3> points, int index, int count)
    {
        this.points = points;
        this.chunkObject.name = "Chunk " + index;
        Vector3 bottom = new Vector3(0, points.Min(p => p.y) - terrainData.width, 0);
        List<Mesh> meshes = new List<Mesh>
        {
            MeshGenerator.Parallel(points, terrainData.width, "up", Vector3.forward, Vector3.zero, "y"),
            MeshGenerator.Flat(points, 0, "down", Vector3.down, Vector3.zero, bottom, "z")
        };
        Material material = this.meshRenderer.sharedMaterial;
        CombinedMeshes combined = MeshUtils.CombineMeshes(meshes, new Material[] { material, material });
        this.meshFilter.sharedMesh = combined.mesh;
        this.meshRenderer.sharedMaterials = combined.materials;
    }
}
