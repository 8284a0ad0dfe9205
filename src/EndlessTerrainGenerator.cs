/*
 * A component that builds terrain from noise points in chunks, scatters prefab clones over it, and
 * keeps adding chunks to the right as the camera's view reaches the end. Load clears the object's
 * children, and Setup makes the chunk pool, prefab pool and renderer. Load then registers each
 * saved prefab with its rule and builds the first previewChunks chunks. Each InsertChunk draws
 * noise that continues from the previous chunk's last x, and then every endless prefab fills up to
 * the new end. Save writes the live prefabs and rules back into the data asset. The many
 * index-based methods forward straight to the pools, so their indexes must exist there.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessTerrainGenerator : MonoBehaviour
{
    public TerrainData terrainData;
    public NoiseData noiseData;
    public EndlessPrefabPoolData endlessPrefabPoolData;
    private ChunkPool chunkPool;
    private EndlessPrefabPool endlessPrefabPool;
    private PrefabPool prefabPool;
    private TerrainRenderer terrainRenderer;
    /// <summary>
    /// The x span each chunk covers, passed to Noise.Generate as its length; with segmentsLength
    /// 0.5, a length of 3 gives points at about 0, 0.5 … 2.5.
    /// </summary>
    public float chunkLength = 3f;
    /// <summary>
    /// How many chunks Generate builds up front; it is also handed to the chunk pool with each
    /// insert.
    /// </summary>
    public int previewChunks = 5;
    public Camera mainCamera;
    /// <summary>
    /// Handed to the renderer; Update compares the view edge against the renderer's offset.
    /// </summary>
    public float offset = 0;
    
    // The engine makes a component (AddComponent, a scene) through a constructor without arguments.
    public EndlessTerrainGenerator() { }

    /// <summary>
    /// Load runs at once, so every field it reads is assigned before the call.
    /// </summary>
    public EndlessTerrainGenerator(TerrainData terrainData, NoiseData noiseData, EndlessPrefabPoolData endlessPrefabsData, float chunkLength, Camera camera, float offset)
    {
        this.terrainData = terrainData;
        this.noiseData = noiseData;
        this.endlessPrefabPoolData = endlessPrefabsData;
        this.chunkLength = chunkLength;
        this.mainCamera = camera;
        this.offset = offset;
        Load();
    }
    public void OnValidate()
    {
        if (terrainData != null)
        {
            // Removing before adding keeps exactly one subscription when OnValidate runs many
            // times.
            terrainData.OnValuesUpdated -= OnValuesUpdated;
            terrainData.OnValuesUpdated += OnValuesUpdated;
        }
        if (noiseData != null)
        {
            noiseData.OnValuesUpdated -= OnValuesUpdated;
            noiseData.OnValuesUpdated += OnValuesUpdated;
        }
    }
    // Setups
    public void OnValuesUpdated()
    {
    }
    public bool IsSetup() {
        // True only once Setup has built all three pools and the renderer.
        if (chunkPool == null || prefabPool == null || terrainRenderer == null) {
            return false;
        }
        return true;
    }
    public bool IsData() {
        if (terrainData == null || noiseData == null || endlessPrefabPoolData == null) {
            return false;
        }
        return true;
    }
    public void Setup()
    {
        // The prefab pool and renderer both take the chunk pool, so it must be built first.
        this.chunkPool = new ChunkPool(terrainData, transform);
        this.prefabPool = new PrefabPool(terrainData, chunkPool);
        this.terrainRenderer = new TerrainRenderer(chunkPool, mainCamera, offset);

    }
    public void Reset()
    {
        // The engine also calls Reset when the component is added, before Load made the pools: nothing to reset then.
        if (this.endlessPrefabPool == null) {
            return;
        }
        // Placement restarts from the start, existing clones are removed, then the chunks go, and
        // Generate(true) rebuilds the preview with a new seed.
        this.endlessPrefabPool.ResetAllEndlessPrefabs();
        this.prefabPool.DeleteAllPrefabClones();
        this.chunkPool.DeleteAllChunks();
        Generate(true);
    }
    public void Load()
    {
        // On the first Load there is no prefab pool yet; otherwise the old pool's prefabs are
        // removed before Setup replaces it.
        if (prefabPool != null) {
            this.prefabPool.DeleteAllPrefabs();
        }
        // Clears every object left under this one by an earlier Load, before the new pools are
        // built.
        ChildrenUtils.DestroyChildren(this.gameObject);
        Setup();
        // Without all three data assets, the pools stay empty and no terrain is generated.
        if (IsData()) {
            this.endlessPrefabPool = new EndlessPrefabPool(chunkPool);
            for (int i = 0; i < endlessPrefabPoolData.endlessPrefabsData.Count; i++)
            {
                this.InsertPrefab(endlessPrefabPoolData.endlessPrefabsData[i].prefabToClone);
                // The index takes the prefab just inserted to be last in the pool, so each rule is
                // paired with its own prefab.
                int prefabIndex = prefabPool.prefabs.Count - 1;
                this.InsertEndlessPrefab(prefabIndex, endlessPrefabPoolData.endlessPrefabsData[i].prefabRule);
            }
            // The first group of every endless prefab is drawn before the chunks exist;
            // Generate(false) keeps the seed stored in noiseData.
            this.endlessPrefabPool.ResetAllEndlessPrefabs();
            Generate(false);
        }
    }
    public void Save()
    {
        if (IsSetup() && IsData()) {
            // The list is cleared and then refilled, so the asset ends up matching the live
            // endless prefabs, in order.
            endlessPrefabPoolData.endlessPrefabsData.Clear();
            for (int i = 0; i < endlessPrefabPool.endlessPrefabs.Count; i++)
            {

                EndlessPrefab endlessPrefab = this.endlessPrefabPool.endlessPrefabs[i];
                EndlessPrefabData endlessPrefabData = new EndlessPrefabData(endlessPrefab.prefab.prefabToClone, endlessPrefab.prefabRule);
                endlessPrefabPoolData.endlessPrefabsData.Add(endlessPrefabData);
            }
        }
    }
    public void Generate(bool useRandomSeed) {
        if (useRandomSeed) {
            // Integer Range excludes its maximum, so seeds run from 0 to 99999.
            int seed = UnityEngine.Random.Range(0, 100000);
            noiseData.seed = seed;
        }
        GeneratePreviewEdge();
    }
    public void GeneratePreviewEdge()
    {
        // Chunks are built in index order because each one takes its start x from the chunk before
        // it.
        for (int i = 0; i < this.previewChunks; i++)
        {
            this.InsertChunk(i);
        }
       
    }
    // Segments
    public void InsertChunk(int chunkIndex)
    {
 
        float startPoint = 0f;
        if (chunkIndex != 0)
        {
            // Noise.Generate includes its start x, so the new chunk repeats the previous chunk's
            // last x; noise depends only on x and the seed, so both chunks have the same y there
            // and the surface has no gap. Chunk 0 starts at x = 0.
            startPoint = chunkPool.chunks[chunkIndex - 1].points[chunkPool.chunks[chunkIndex - 1].points.Count - 1].x;
        }
        List<Vector2> points = Noise.Generate(startPoint, this.terrainData.segmentsLength, this.chunkLength, this.noiseData.seed, this.noiseData.frequency, this.noiseData.amplitude);
        this.chunkPool.InsertChunk(VectorListUtils.Vector2ToVector3(points), chunkIndex, previewChunks);
        // After every new chunk, each endless prefab places clones up to the new end point.
        this.endlessPrefabPool.GenerateAllPrefabClones();
    }
    public void DeleteChunk(int chunkIndex)
    {

    }
    public void UpdateAllChunks()
    {

    }
    public void DeleteAllChunks()
    {
        this.chunkPool.DeleteAllChunks();
    }
    // Endless Prefabs
    public int GetEndlessPrefabsCount()
    {
        return this.endlessPrefabPool.endlessPrefabs.Count;
    }
    public void InsertEndlessPrefab(int prefabIndex, PrefabRule prefabRule)
    {
        // The endless prefab holds this same Prefab object, so the clones it places go into that
        // prefab's clone list.
        Prefab prefab = this.prefabPool.prefabs[prefabIndex];
        this.endlessPrefabPool.Insert(prefab, prefabRule);
    }   
    public void DeleteEndlessPrefab(int endlessPrefabIndex)
    {
        this.endlessPrefabPool.Delete(endlessPrefabIndex);
    }
    public PrefabRule GetrefabRule(int prefabIndex)
    {
        // Here the index selects from the endless prefab list, not from the prefab pool.
        return this.endlessPrefabPool.endlessPrefabs[prefabIndex].prefabRule;
    }
    public void SetPrefabRule(int prefabIndex, PrefabRule prefabRule)
    {
        // GeneratePrefabClones reads the rule on each call, so a new rule applies to clones placed
        // from now on, continuing from the current x.
        this.endlessPrefabPool.endlessPrefabs[prefabIndex].prefabRule = prefabRule;
    }
    // Prefabs
    public int GetPrefabsCount()
    {
        return this.prefabPool.prefabs.Count;
    }
    
    public void InsertPrefab(GameObject prefabToClone)
    {

        this.prefabPool.InsertPrefab(prefabToClone);
    }
    public void DeletePrefab(int prefabIndex)
    {
        this.prefabPool.DeletePrefab(prefabIndex);
    }
    public GameObject GetPrefabToClone(int prefabIndex)
    {
        return this.prefabPool.prefabs[prefabIndex].prefabToClone;
    }
    public void SetPrefabToClone(int prefabIndex, GameObject prefabToClone)
    {
        this.prefabPool.prefabs[prefabIndex].prefabToClone = prefabToClone;
    }
    // Prefab Clones
    public int GetPrefabClonesCount(int prefabIndex)
    {
        return this.prefabPool.prefabs[prefabIndex].clones.Count;
    }
    public void InsertPrefabClone(int prefabIndex, Vector3 position, Quaternion rotation, float offset)
    {
        this.prefabPool.prefabs[prefabIndex].InsertClone(position, rotation, offset);
    }
    public void DeletePrefabClone(int prefabIndex, int cloneIndex)
    {
        this.prefabPool.prefabs[prefabIndex].DeleteClone(cloneIndex);
    }
    public Vector3 GetPrefabCloneGlobalPosition(int prefabIndex, int cloneIndex)
    {
        // The global getters read world space; lossyScale also includes the scale of every parent.
        return this.prefabPool.prefabs[prefabIndex].clones[cloneIndex].gameObject.transform.position;
    }
    public Quaternion GetPrefabCloneGlobalRotation(int prefabIndex, int cloneIndex)
    {
        return this.prefabPool.prefabs[prefabIndex].clones[cloneIndex].gameObject.transform.rotation;
    }
    public Vector3 GetPrefabCloneGlobalScale(int prefabIndex, int cloneIndex)
    {
        return this.prefabPool.prefabs[prefabIndex].clones[cloneIndex].gameObject.transform.lossyScale;
    }
    public Vector3 GetPrefabCloneLocalPosition(int prefabIndex, int cloneIndex)
    {
        // The local getters are relative to the clone's parent, which is a chunk object once
        // Update has run ParentToChunk.
        return this.prefabPool.prefabs[prefabIndex].clones[cloneIndex].gameObject.transform.localPosition;
    }
    public Quaternion GetPrefabCloneLocalRotation(int prefabIndex, int cloneIndex)
    {
        return this.prefabPool.prefabs[prefabIndex].clones[cloneIndex].gameObject.transform.localRotation;
    }
    public Vector3 GetPrefabCloneLocalScale(int prefabIndex, int cloneIndex)
    {
        return this.prefabPool.prefabs[prefabIndex].clones[cloneIndex].gameObject.transform.localScale;
    }
    public float GetPrefabCloneOffset(int prefabIndex, int cloneIndex)
    {
        return this.prefabPool.prefabs[prefabIndex].clones[cloneIndex].offset;
    }
    public void SetPrefabCloneLocalPosition(int prefabIndex, int cloneIndex, Vector3 position)
    {
        // Each setter reads the other three current values and sends all four through
        // Clone.Update, which resnaps the clone. The given x picks the surface point, y becomes
        // that surface y plus offset, and z is clamped to the terrain width. Any y passed in a
        // position is therefore ignored.
        Quaternion rotation = this.GetPrefabCloneLocalRotation(prefabIndex, cloneIndex);
        Vector3 scale = this.GetPrefabCloneLocalScale(prefabIndex, cloneIndex);
        float offset = this.GetPrefabCloneOffset(prefabIndex, cloneIndex);
        this.prefabPool.prefabs[prefabIndex].clones[cloneIndex].Update(position, rotation, scale, offset);
    }
    public void SetPrefabCloneLocalRotation(int prefabIndex, int cloneIndex, Quaternion rotation)
    {
        Vector3 position = GetPrefabCloneLocalPosition(prefabIndex, cloneIndex);
        Vector3 scale = this.GetPrefabCloneLocalScale(prefabIndex, cloneIndex);
        float offset = this.GetPrefabCloneOffset(prefabIndex, cloneIndex);
        this.prefabPool.prefabs[prefabIndex].clones[cloneIndex].Update(position, rotation, scale, offset);
    }
    public void SetPrefabCloneLocalScale(int prefabIndex, int cloneIndex, Vector3 scale)
    {
        Vector3 position = this.GetPrefabCloneLocalPosition(prefabIndex, cloneIndex);
        Quaternion rotation = this.GetPrefabCloneLocalRotation(prefabIndex, cloneIndex);
        float offset = this.GetPrefabCloneOffset(prefabIndex, cloneIndex);
        this.prefabPool.prefabs[prefabIndex].clones[cloneIndex].Update(position, rotation, scale, offset);
    }
    public void SetPrefabCloneOffset(int prefabIndex, int cloneIndex, float offset)
    {
        Vector3 position = this.GetPrefabCloneLocalPosition(prefabIndex, cloneIndex);
        Quaternion rotation = this.GetPrefabCloneLocalRotation(prefabIndex, cloneIndex);
        Vector3 scale = this.GetPrefabCloneLocalScale(prefabIndex, cloneIndex);
        this.prefabPool.prefabs[prefabIndex].clones[cloneIndex].Update(position, rotation, scale, offset);
    }
    public void DeletePrefabClonesBetween(int prefabIndex, float min, float max)
    {
        this.prefabPool.prefabs[prefabIndex].DeleteClonesBetween(min, max);
    }
    public void DeleteAllPrefabClonesBetween(float min, float max)
    {
        this.prefabPool.DeleteAllPrefabClonesBetween(min, max);
    }
    public void DeletePrefabClones(int prefabIndex)
    {
        this.prefabPool.prefabs[prefabIndex].DeleteAllClones();
    }
    public void DeleteAllPrefabClones()
    {
        this.prefabPool.DeleteAllPrefabClones();
    }
    // Start is called before the first frame update
    public void Start()
    {
        // The whole terrain is rebuilt from the data assets when play starts, before the renderer
        // starts.
        Load();
        terrainRenderer.Start();
    }

    // Update is called once per frame
    public void Update()
    {
        terrainRenderer.Update();
        // Viewport (1,0) is the bottom-right corner. The depth is the z distance from the camera
        // to this object, so the point lies in this object's plane. It is then converted to local
        // space to compare with chunk x.
        Vector3 viewPosition  = transform.InverseTransformPoint(mainCamera.ViewportToWorldPoint(new Vector3(1f, 0f, transform.position.z - mainCamera. transform.position.z)));
        // At most one chunk is added per frame, once the view's right edge comes within the
        // renderer's offset of the terrain's end.
        if (viewPosition.x >= this.chunkPool.GetEndPoint().x - terrainRenderer.offset)
        {
            // Using Count as the index appends after the last chunk, and the new chunk takes its
            // start x from that chunk.
            InsertChunk(this.chunkPool.chunks.Count);
            this.chunkPool.chunks[this.chunkPool.chunks.Count - 1].chunkObject.SetActive(false);
        }
    }
}
