/*
 * Merges a list of meshes into one mesh and pairs it with a material array in a CombinedMeshes
 * value.
 */
using UnityEngine;
using System.Collections.Generic;
public struct CombinedMeshes {
    public Mesh mesh;
    public Material[] materials;
    public CombinedMeshes(Mesh mesh, Material[] materials) {
        this.mesh = mesh;
        this.materials = materials;
    }
}


public static class MeshUtils
{
    public static CombinedMeshes CombineMeshes(List<Mesh> meshes, Material[] materials)
    { 
        CombineInstance[] combine = new CombineInstance[meshes.Count];
        for (int i = 0; i < meshes.Count; i++)
        {
            combine[i].mesh = meshes[i];
            combine[i].transform = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
        }
        Mesh finalCombinedMesh = new Mesh();
        // Identity transforms leave vertices where they are. Passing false keeps each input as its
        // own submesh, so submesh i comes from meshes[i].
        finalCombinedMesh.CombineMeshes(combine, false);
        return new CombinedMeshes(finalCombinedMesh, materials);
    }
}
