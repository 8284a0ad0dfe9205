// Stand-in for the 2D terrain package that the level prefabs' terrain uses (EditableTerrain2D): its control
// points, and the chunk meshes that it rebuilds on request (nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

public class EditableTerrain2D : MonoBehaviour
{
    public List<Vector3> controlPoints = new List<Vector3>();

    /// <summary>The first control point of each chunk rebuilt so far.</summary>
    public readonly List<int> UpdatedChunks = new List<int>();

    public void UpdateChunkMesh(int controlPointIndex)
    {
        UpdatedChunks.Add(controlPointIndex);
    }
}
