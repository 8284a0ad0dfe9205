/*
 * Builds a flat strip mesh one unit wide along +Z at Start and assigns it to the MeshFilter.
 * Vertices come in left/right pairs, one pair per unit of z, and SplitMesh sets how many quads are
 * stitched from them. With SplitMesh = 1, four vertices at z 0 and 1 form one quad.
 */
using UnityEngine;

[RequireComponent (typeof (MeshFilter))]

public class Create_MyLineMesh : MonoBehaviour {
private Mesh mesh;
public int SplitMesh =1;

	// Use this for initialization
	void Start () {
		mesh = new Mesh();
		//頂点数が必要なので動的生成
		Vector3[] vertices = new Vector3[SplitMesh * 4];
		Vector2[] uv = new Vector2[SplitMesh * 4];
		int[] triangles = new int[6 * SplitMesh];
		
		//頂点
		for (int i = 0; i < SplitMesh * 4; i += 2) {
		// The left vertex sits at x -0.5 with V 0, and the right at x 0.5 with V 1. U grows as z /
		// SplitMesh.
		vertices [i + 0] = new Vector3 (-0.5f, 0, (float)(i/2));
		vertices [i + 1] = new Vector3 (0.5f, 0, (float)(i/2));
		
		//UV
		uv [i + 0] = new Vector2 ((float)(i / 2) / (float)SplitMesh, 0);
		uv [i + 1] = new Vector2 ((float)(i / 2) / (float)SplitMesh, 1);
		}
		//三角ポリゴン
		int k = 0, m = 0;
		// Each pass emits the two triangles of one quad, joining vertex pair m to the next pair.
		// For the first quad these are 0,2,1 and 2,3,1.
		while (k < SplitMesh * 2 * 3) {
		//1つ目
		triangles [k + 0] = 0 + m;
		triangles [k + 1] = 2 + m;
		triangles [k + 2] = 1 + m;
		//2つ目
		triangles [k + 3] = 2 + m;
		triangles [k + 4] = 3 + m;
		triangles [k + 5] = 1 + m;
		k += 6;
		m += 2;
		}
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
		GetComponent<MeshFilter>().sharedMesh = mesh;
		GetComponent<MeshFilter>().sharedMesh.name = "MyLineMesh";
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
