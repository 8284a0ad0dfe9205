// Stand-in for the Unity engine's rendering types (UnityEngine): Mesh keeps its geometry and combines meshes;
// renderers, materials, textures and sprites keep their values. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public sealed class Mesh : Object
    {
        private Vector3[] verticesValue = new Vector3[0];
        private readonly List<int[]> subMeshes = new List<int[]> { new int[0] };

        /// <summary>
        /// Unlike vertices, the uv, normals and colors properties store and hand out the array
        /// itself; Unity copies it, so a write into a returned array changes this mesh here but not
        /// in Unity.
        /// </summary>
        public Vector3[] vertices { get { return (Vector3[])verticesValue.Clone(); } set { verticesValue = (Vector3[])(value ?? new Vector3[0]).Clone(); } }

        public int[] triangles
        {
            get { return subMeshes.SelectMany(s => s).ToArray(); }
            // Unity recalculates the bounds when triangles are assigned and rejects indices past
            // the vertex count; this setter does neither, so bounds stay stale until
            // RecalculateBounds.
            set
            {
                subMeshes.Clear();
                subMeshes.Add((int[])(value ?? new int[0]).Clone());
            }
        }

        public Vector2[] uv { get; set; } = new Vector2[0];

        public Vector3[] normals { get; set; } = new Vector3[0];

        public Color[] colors { get; set; } = new Color[0];

        public Bounds bounds { get; set; }

        public int vertexCount { get { return verticesValue.Length; } }

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                while (subMeshes.Count < value)
                    subMeshes.Add(new int[0]);
                while (subMeshes.Count > Math.Max(value, 1))
                    subMeshes.RemoveAt(subMeshes.Count - 1);
            }
        }

        public int[] GetTriangles(int submesh) { return (int[])subMeshes[submesh].Clone(); }

        public void SetTriangles(int[] tris, int submesh)
        {
            subMeshCount = Math.Max(subMeshCount, submesh + 1);
            subMeshes[submesh] = (int[])tris.Clone();
        }

        public void SetTriangles(List<int> tris, int submesh) { SetTriangles(tris.ToArray(), submesh); }

        /// <summary>
        /// Colors and bounds survive here; Unity's Clear drops all vertex data, colors included.
        /// </summary>
        public void Clear()
        {
            verticesValue = new Vector3[0];
            subMeshes.Clear();
            subMeshes.Add(new int[0]);
            uv = new Vector2[0];
            normals = new Vector3[0];
        }

        public void RecalculateBounds()
        {
            if (verticesValue.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            var b = new Bounds(verticesValue[0], Vector3.zero);
            foreach (Vector3 v in verticesValue)
                b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[verticesValue.Length];
            int[] tris = triangles;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 face = Vector3.Cross(verticesValue[tris[i + 1]] - verticesValue[tris[i]], verticesValue[tris[i + 2]] - verticesValue[tris[i]]);
                n[tris[i]] += face;
                n[tris[i + 1]] += face;
                n[tris[i + 2]] += face;
            }
            normals = n.Select(v => v.normalized).ToArray();
        }

        /// <summary>Appends each instance's mesh, moved by its matrix; each becomes a submesh unless merged.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var verts = new List<Vector3>();
            var uvs = new List<Vector2>();
            var parts = new List<int[]>();
            foreach (CombineInstance instance in combine)
            {
                if (instance.mesh == null)
                    continue;
                int offset = verts.Count;
                verts.AddRange(instance.mesh.verticesValue.Select(v => useMatrices ? instance.transform.MultiplyPoint3x4(v) : v));
                Vector2[] sourceUv = instance.mesh.uv;
                uvs.AddRange(sourceUv.Length == instance.mesh.vertexCount ? sourceUv : new Vector2[instance.mesh.vertexCount]);
                parts.Add(instance.mesh.triangles.Select(i => i + offset).ToArray());
            }
            verticesValue = verts.ToArray();
            uv = uvs.ToArray();
            subMeshes.Clear();
            if (mergeSubMeshes || parts.Count == 0)
                subMeshes.Add(parts.SelectMany(p => p).ToArray());
            else
                subMeshes.AddRange(parts);
            RecalculateBounds();
        }
    }

    public class Shader : Object
    {
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            foreach (var pair in source.properties)
                properties[pair.Key] = pair.Value;
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Texture mainTexture { get; set; }

        public Vector2 mainTextureOffset { get; set; }

        public void SetColor(string name, Color value) { properties[name] = value; }

        public Color GetColor(string name) { return properties.TryGetValue(name, out object v) ? (Color)v : Color.white; }

        public void SetFloat(string name, float value) { properties[name] = value; }

        public float GetFloat(string name) { return properties.TryGetValue(name, out object v) ? (float)v : 0f; }

        public void SetInt(string name, int value) { properties[name] = value; }

        public void SetTexture(string name, Texture value) { properties[name] = value; }

        public Texture GetTexture(string name) { return properties.TryGetValue(name, out object v) ? (Texture)v : null; }
    }

    public class Renderer : Component
    {
        private Material[] materialsValue = { new Material() };

        public bool enabled { get; set; } = true;

        /// <summary>
        /// True whenever the renderer is enabled and active; Unity's isVisible is true only while
        /// some camera sees the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

        /// <summary>
        /// material and sharedMaterial are one object here, as are MeshFilter's mesh and
        /// sharedMesh; Unity's material and mesh getters give this object its own copy first, so
        /// changes made here also reach every other owner of the same asset.
        /// </summary>
        public Material material { get { return materialsValue.Length > 0 ? materialsValue[0] : null; } set { materialsValue = new[] { value }; } }

        public Material sharedMaterial { get { return material; } set { material = value; } }

        public Material[] materials { get { return materialsValue; } set { materialsValue = value ?? new Material[0]; } }

        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }

        public Bounds bounds
        {
            get
            {
                MeshFilter filter = gameObject.GetComponents<MeshFilter>().FirstOrDefault();
                if (filter == null || filter.sharedMesh == null)
                    return new Bounds(transform.position, Vector3.zero);
                Bounds local = filter.sharedMesh.bounds;
                return new Bounds(transform.TransformPoint(local.center), Vector3.Scale(local.size, transform.lossyScale));
            }
        }

        public int sortingOrder { get; set; }

        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }

        public Mesh sharedMesh { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }

        public Rect rect { get; set; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        public void Apply(bool updateMipmaps) { }

        /// <summary>
        /// Always an empty array here; Unity returns the encoded JPG bytes of the texture.
        /// </summary>
        public byte[] EncodeToJPG() { return new byte[0]; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
