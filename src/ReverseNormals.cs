/*
 * On start, turns a mesh inside out by negating every normal and reversing each triangle's winding
 * in every submesh, then gives the changed mesh to the MeshCollider.
 */
using UnityEngine;
 
[RequireComponent(typeof(MeshFilter))]
public class ReverseNormals : MonoBehaviour {
	// Use this for initialization
	void Start () {
		MeshFilter filter = GetComponent(typeof(MeshFilter)) as MeshFilter;
			if (filter != null) {
			Mesh mesh = filter.mesh;
 
			Vector3[] normals = mesh.normals;
			for (int i=0;i<normals.Length;i++)
				normals[i] = -normals[i];
			mesh.normals = normals;
 
			for (int m=0;m<mesh.subMeshCount;m++) {
				int[] triangles = mesh.GetTriangles(m);
				// Swapping the first two indices of each triple, e.g. (0,1,2) to (1,0,2), reverses
				// its winding, so the other side becomes the front face.
				for (int i=0;i<triangles.Length;i+=3) {
					int temp = triangles[i + 0];
					triangles[i + 0] = triangles[i + 1];
					triangles[i + 1] = temp;
				}
				mesh.SetTriangles(triangles, m);
			}
		}
		GetComponent<MeshCollider>().sharedMesh = filter.mesh;
	}
}
