/*
 * Ties a spline, a pool of mesh chunks (one chunk per curve of the spline), a pool of prefab
 * clones placed on those chunks and a camera-driven renderer into one editable terrain. Load
 * rebuilds all four runtime objects from three serialized data objects, and Save writes the spline
 * points and clone transforms back into that data. Start calls Load, then starts the renderer, and
 * Update ticks the renderer each frame. Edits through the public methods change the spline first,
 * then re-sample the affected curves with SplineSegmenter into their chunks, then readjust the
 * clones in those chunks. Nearly every method dereferences the runtime objects, so Setup or Load
 * must have run first.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * This class controls all the behavior that links every singular element of the terrain.
 */
public class EditableTerrainGenerator : MonoBehaviour
{
    /// <summary>
    /// Serialized inputs that Load reads and Save rewrites; terrainData also supplies
    /// segmentsLength for every sampling call and raises OnValuesUpdated.
    /// </summary>
    public TerrainData terrainData;
    public SplineData splineData;
    public PrefabPoolData prefabPoolData;

    /// <summary>
    /// Runtime objects built by Setup or Load; IsSetup is true only when all four are non-null.
    /// </summary>
    private Spline spline;
    private ChunkPool chunkPool;
    private PrefabPool prefabPool;
    private TerrainRenderer terrainRenderer;

    /// <summary>
    /// Handed to the TerrainRenderer when Setup or Load creates it.
    /// </summary>
    public Camera mainCamera;
    public float offset;

    // The engine makes a component (AddComponent, a scene) through a constructor without arguments.
    public EditableTerrainGenerator() { }

    /// <summary>
    /// Calls Load at once, so a terrain is built only if all three data objects are non-null;
    /// otherwise the runtime objects keep their current values.
    /// </summary>
    public EditableTerrainGenerator(TerrainData terrainData, SplineData splineData, PrefabPoolData prefabsData, Camera camera, float offset)
    {
        this.terrainData = terrainData;
        this.splineData = splineData;
        this.prefabPoolData = prefabsData;
        this.mainCamera = camera;
        this.offset = offset;
        this.Load();
    }

    public void OnValidate()
    {
        // Removing before adding keeps exactly one subscription, however many times the engine
        // calls OnValidate.
        if (terrainData != null)
        {
            terrainData.OnValuesUpdated -= this.OnValuesUpdated;
            terrainData.OnValuesUpdated += this.OnValuesUpdated;
        }
    }

    public void OnValuesUpdated()
    {
        // A data change before anything is built has no chunks to refresh, so it is ignored.
        if (this.IsSetup())
        {
            this.UpdateAllChunks();
        }
    }

    /// <summary>
    /// Builds empty defaults without reading splineData or prefabPoolData, unlike Load.
    /// </summary>
    public void Setup()
    {
        // Create default spline.
        this.spline = new Spline(null, null);

        // Create the chunk pool.
        this.chunkPool = new ChunkPool(terrainData, transform);

        // Create default prefabs pool.
        this.prefabPool = new PrefabPool(terrainData, chunkPool);

        // Create renderer to control what is rendered. 
        this.terrainRenderer = new TerrainRenderer(chunkPool, mainCamera, offset);
    }

    // Used to reset the terrain to its default state (one segment).
    public void Reset()
    {
        // The engine also calls Reset when the component is added, before Setup or Load made the pools: nothing to
        // reset then.
        if (!this.IsSetup())
        {
            return;
        }
        // The spline is replaced first because InsertChunk(0) below inserts its standard curve
        // into this new spline.
        this.spline = new Spline(null, null);
        this.DeleteAllPrefabClones();
        this.DeleteAllChunks();
        // No control points are passed, so InsertChunk falls back to spline.StandarCurve(0).
        this.InsertChunk(0);
    }

    // Given all classes comprising this MonoBehaviour are set, this method returns true, false otherwise.
    public bool IsSetup()
    {
        return (
           this.spline != null
        && this.chunkPool != null
        && this.prefabPool != null
        && this.terrainRenderer != null
        );
    }

    // Given all classes comprising this MonoBehaviour's data are set, this method returns true, false otherwise.
    public bool IsData()
    {
        return (
           this.terrainData != null
        && this.splineData != null
        && this.prefabPoolData != null
        );
    }

    // If all classes comprising this MonoBehaviour's data are loaded, this method uses them to create the terrain objects.
    public void Load()
    {
        // Destroy old prefab clones if prefabPool is set in order to avoid leftovers.
        if (this.prefabPool != null)
        {
            // Clone objects are deleted through the old pool before the pool reference is replaced
            // further down.
            this.prefabPool.DeleteAllPrefabs();
        }

        // Necessary when not creating a new TerrainGenerator.
        ChildrenUtils.DestroyChildren(this.gameObject);

        // The data used to load all needed objects.
        if (this.IsData())
        {
            // Create spline from the loaded data.
            this.spline = new Spline(splineData.controlPoints, splineData.controlPointModes);

            // Missing segment is replaced by default one.
            if (spline.controlPoints.Count == 1)
            {
                // A spline whose data holds a single control point gets a standard curve inserted
                // at index 0, so there is a segment to mesh.
                spline.InsertCurve(0, spline.StandarCurve(0));
            }

            // Create one chunk per segment of the spline.
            this.chunkPool = new ChunkPool(terrainData, transform);
            // Chunk i is built from points sampled along curve i every terrainData.segmentsLength,
            // so chunk indices and curve indices stay equal.
            for (int i = 0; i < spline.GetCurveCount(); i++)
            {
                List<Vector3> points = SplineSegmenter.GetCurvePoints(this.spline, i, this.terrainData.segmentsLength);
                this.chunkPool.InsertChunk(points, i, this.spline.GetCurveCount());
            }

            // Create a pool of prefabs to instantiate.
            this.prefabPool = new PrefabPool(terrainData, chunkPool);
            for (int i = 0; i < this.prefabPoolData.prefabsData.Count; i++)
            {
                // Each PrefabData becomes a Prefab and each of its CloneData entries a Clone with
                // the stored local position, rotation and offset.
                Prefab prefab = new Prefab(terrainData, chunkPool, this.prefabPoolData.prefabsData[i].prefabToClone);
                for (int j = 0; j < this.prefabPoolData.prefabsData[i].clonesData.Count; j++)
                {
                    Vector3 position = this.prefabPoolData.prefabsData[i].clonesData[j].position; 
                    Quaternion rotation = this.prefabPoolData.prefabsData[i].clonesData[j].rotation;  
                    float offset = this.prefabPoolData.prefabsData[i].clonesData[j].offset;  

                    Clone clone = new Clone(terrainData, chunkPool, prefab.prefabToClone, position, rotation, offset);
                    // Scale is not a Clone constructor argument, so it is written to the transform
                    // afterwards.
                    clone.gameObject.transform.localScale = this.prefabPoolData.prefabsData[i].clonesData[j].scale;
                    prefab.clones.Add(clone);
                }
                this.prefabPool.prefabs.Add(prefab);
            }

            // Create renderer to control what is rendered.          
            this.terrainRenderer = new TerrainRenderer(chunkPool, mainCamera, offset);

            // Save new terrain data.
            this.Save();
        }
    }

    // Save all created objects to the data in order to make them persistant when stopping play mode.
    public void Save()
    {
        // Both the runtime objects and the data targets must exist; otherwise nothing is written.
        if (this.IsSetup() && this.IsData())
        {
            // Save spline.
            this.splineData.controlPoints = new List<Vector3>();
            for (int i = 0; i < spline.controlPoints.Count; i++)
            {
                this.splineData.controlPoints.Add(spline.controlPoints[i]);
            }

            this.splineData.controlPointModes = new List<ControlPointMode>();
            for (int i = 0; i < spline.controlPointModes.Count; i++)
            {
                this.splineData.controlPointModes.Add(spline.controlPointModes[i]);
            }

            // Save prefabs.
            this.prefabPoolData.prefabsData.Clear();
            
            for (int i = 0; i < prefabPool.prefabs.Count; i++)
            {
                PrefabData prefabData = new PrefabData();
                prefabData.prefabToClone = this.prefabPool.prefabs[i].prefabToClone;
                for (int j = 0; j < this.prefabPool.prefabs[i].clones.Count; j++)
                {
                    CloneData cloneData = new CloneData();
                    cloneData.position = this.prefabPool.prefabs[i].clones[j].gameObject.transform.localPosition;
                    cloneData.rotation = this.prefabPool.prefabs[i].clones[j].gameObject.transform.localRotation;
                    cloneData.scale = this.prefabPool.prefabs[i].clones[j].gameObject.transform.localScale;
                    cloneData.offset = this.prefabPool.prefabs[i].clones[j].offset;
                    prefabData.clonesData.Add(cloneData);
                }
                prefabPoolData.prefabsData.Add(prefabData);
            }
        }
    }

    /// <summary>
    /// Moving control point 0 moves the whole terrain: the transform is shifted so point 0 sits at
    /// the local origin, while the other anchors and the clones stay fixed in world space.
    /// </summary>
    private void MoveGameObject(Vector3 point)
    {
        // World positions of all control points are recorded before the move; the list holds
        // Vector2, so z is dropped.
        List<Vector2> controlPoints = new List<Vector2>();
        for (int i = 0; i < this.spline.controlPoints.Count; i++)
        {
            controlPoints.Add(this.transform.TransformPoint(this.spline.controlPoints[i]));    
        }

        // World positions of every clone are recorded the same way, one list per prefab, so they
        // can be restored after the move.
        List<List<Vector3>> prefabPoints = new List<List<Vector3>>();
        for (int i = 0; i < prefabPool.prefabs.Count; i++)
        {
            List<Vector3> partialPrefabPoints = new List<Vector3>();
            for (int j = 0; j < this.prefabPool.prefabs[i].clones.Count; j++)
            {
                partialPrefabPoints.Add(this.prefabPool.prefabs[i].clones[j].gameObject.transform.position);
            }
            prefabPoints.Add(partialPrefabPoints);
        }

        this.spline.SetControlPoint(0, point);
        // point is taken in local space; with identity rotation and scale and the transform at
        // (0,0), point (2,1) moves the transform to (2,1).
        this.transform.position = this.transform.TransformPoint(point);

        // Point 0 goes back to the origin of the moved transform.
        this.spline.SetControlPoint(0, Vector2.zero);
        // Index 1, the first handle, is not re-expressed, so it moves with the transform and keeps
        // its local offset from point 0; a point stored at world (10,0) becomes local (8,-1) in
        // the example above.
        for (int i = 2; i < this.spline.controlPoints.Count; i++)
        {
            this.spline.controlPoints[i] = this.transform.InverseTransformPoint(controlPoints[i]);
        }

        // Every chunk is re-sampled because all local coordinates changed; unlike UpdateChunk this
        // does not readjust clones.
        this.UpdateAllChunks();
                
        for (int i = 0; i < this.prefabPool.prefabs.Count; i++)
        {
            for (int j = 0; j < this.prefabPool.prefabs[i].clones.Count; j++)
            {
                // Clones are restored to their recorded world positions, and only those whose
                // local x now falls in chunk 0, the curve whose shape changed, are adjusted to it.
                this.prefabPool.prefabs[i].clones[j].gameObject.transform.position = prefabPoints[i][j];
                if (this.chunkPool.GetChunkIndex(this.prefabPool.prefabs[i].clones[j].gameObject.transform.localPosition.x) == 0)
                {
                    this.prefabPool.prefabs[i].clones[j].Adjust();
                }
            }
        }
    }

    /*
     * All methods from here on call methods using that class. Descriptions are basically the same as methods above.
     */

    public int GetCurveCount()
    {
        // From here on the methods forward to the spline, the chunk pool or the prefab pool and
        // need IsSetup to be true.
        return this.spline.GetCurveCount();
    }

    public List<Vector3> GetCurvePoints(int curveIndex)
    {
        return SplineSegmenter.GetCurvePoints(this.spline, curveIndex, this.terrainData.segmentsLength);
    }

    public int GetControlPointCount()
    {
        return this.spline.controlPoints.Count;
    }

    public int GetControlPointModeCount()
    {
        return this.spline.controlPointModes.Count;
    }

    public int GetMiddleControlPointIndex(int controlPointIndex)
    {
        return this.spline.GetMiddleControlPointIndex(controlPointIndex);
    }

    public Vector3 GetControlPoint(int controlPointIndex)
    {
        return this.spline.GetControlPoint(controlPointIndex);
    }

    public ControlPointMode GetControlPointMode(int controlPointIndex)
    {
        return this.spline.GetControlPointMode(controlPointIndex);
    }

    /// <summary>
    /// Returns point with only x clamped; indices divisible by 3 are treated as anchors (curve
    /// ends) and the others as handles.
    /// </summary>
    private Vector2 FixControlPoint(int controlPointIndex, Vector2 point)
    {
        Vector2 pointFixed = point;
        if (controlPointIndex % 3 == 0)
        {
            // length0 is the anchor's gap to its left handle and length1 the previous anchor's gap
            // to its right handle; for index 0 both are 0 and min is negative infinity.
            float length0 = (controlPointIndex - 1 > 0) ? this.spline.controlPoints[controlPointIndex].x - this.spline.controlPoints[controlPointIndex - 1].x : 0;
            float length1 = (controlPointIndex - 1 > 0) ? this.spline.controlPoints[controlPointIndex - 2].x - this.spline.controlPoints[controlPointIndex - 3].x : 0;
            float maxSegmentLength = (length0 > length1) ? length0 : length1;
            // Example, index 3 with x values 0, 2, 5, 8 at indices 0 to 3: length0 = 3, length1 =
            // 2, so min = 0 + 3 = 3.
            float min = (controlPointIndex - 1 > 0) ? this.spline.controlPoints[controlPointIndex - 3].x + maxSegmentLength : Mathf.NegativeInfinity;

            // Mirrored on the right: max is the next anchor's x minus the longer of the two handle
            // gaps of the following curve, or positive infinity for the last anchor.
            float length2 = (controlPointIndex + 1 < this.spline.controlPoints.Count - 1) ? this.spline.controlPoints[controlPointIndex + 1].x - this.spline.controlPoints[controlPointIndex].x : 0;
            float length3 = (controlPointIndex + 1 < this.spline.controlPoints.Count - 1) ? this.spline.controlPoints[controlPointIndex + 3].x - this.spline.controlPoints[controlPointIndex + 2].x : 0;
            float maxSegmentLength1 = (length2 > length3) ? length2 : length3;
            float max = (controlPointIndex + 1 < this.spline.controlPoints.Count - 1) ? this.spline.controlPoints[controlPointIndex + 3].x - maxSegmentLength1 : Mathf.Infinity;

            pointFixed = new Vector2(Mathf.Clamp(pointFixed.x, min, max), pointFixed.y);
        }
        else
        {
            float min = 0.0f, max = 0.0f;

            int middleControlPointIndex = GetMiddleControlPointIndex(controlPointIndex);
            Vector3 middlePoint = this.spline.controlPoints[middleControlPointIndex];

            // Handle 1 and handle Count-2, the handles next to the first and last anchors, take
            // the simpler else branch below.
            if ((controlPointIndex - 1 != 0) && (controlPointIndex + 1 != this.spline.controlPoints.Count - 1))
            {
                // This handle lies right of its anchor: min holds the anchor's x and max is
                // reached by the chosen branch.
                if (controlPointIndex == middleControlPointIndex + 1)
                {
                    min = middlePoint.x;
                    // diff is the x width of the curve on this anchor's left (anchor minus
                    // previous anchor).
                    float diff = this.spline.controlPoints[controlPointIndex - 1].x - this.spline.controlPoints[controlPointIndex - 4].x;
                    // If the anchor's left handle does not reach past the previous anchor, the
                    // right handle may extend by that width; otherwise it stops at the next
                    // anchor.
                    max = ((this.spline.controlPoints[middleControlPointIndex - 1].x <= this.spline.controlPoints[controlPointIndex - 4].x)) ? middlePoint.x + diff : this.spline.controlPoints[middleControlPointIndex + 3].x;
                }

                // Mirror case for a handle left of its anchor: max is the anchor's x and min is
                // chosen from the right curve's width or the previous anchor.
                if (controlPointIndex == middleControlPointIndex - 1)
                {
                    max = middlePoint.x;
                    float diff = this.spline.controlPoints[controlPointIndex + 4].x - this.spline.controlPoints[controlPointIndex + 1].x;
                    min = ((this.spline.controlPoints[middleControlPointIndex + 1].x >= this.spline.controlPoints[controlPointIndex + 4].x)) ? middlePoint.x - diff : this.spline.controlPoints[middleControlPointIndex - 3].x;
                }
            }
            else
            {
                // Clamps between the anchors of this handle's own curve; with 7 points, handle 1
                // stays between anchors 0 and 3 and handle 5 between anchors 3 and 6.
                min = this.spline.controlPoints[(controlPointIndex / 3) * 3].x;
                max = this.spline.controlPoints[((controlPointIndex + 1 + 1) / 3) * 3].x;
            }

            pointFixed = new Vector2(Mathf.Clamp(point.x, min, max), point.y);
        }
        return pointFixed;
    }

    public void SetControlPoint(int controlPointIndex, Vector2 point)
    {
        // Runs before any spline change, including the index 0 path.
        this.prefabPool.AdjustAllPrefabClonesOutside();

        if (controlPointIndex == 0)
        {
            // Index 0 skips clamping and moves the whole GameObject instead.
            this.MoveGameObject(point);
            return;
        }

        Vector2 pointFixed = FixControlPoint(controlPointIndex, point);

        // Set new Control Point.
        this.spline.SetControlPoint(controlPointIndex, pointFixed);

        // Update self chunk.
        int curveIndex = this.spline.GetCurveIndex(controlPointIndex);
        // UpdateChunk re-samples the curve and also readjusts the clones in that chunk.
        this.UpdateChunk(curveIndex);

        // If the control point is enforced, update the referenced control point.
        if (this.spline.GetControlPointMode(controlPointIndex) != ControlPointMode.Free)
        {
            // A non-Free point also moves the point enforced against it, which can lie on the
            // neighbouring curve, so that curve's chunk is rebuilt too.
            int enforcedControlPointIndex = this.spline.GetEnforcedControlPointIndex(controlPointIndex);
            int enforcedCurveIndex = this.spline.GetCurveIndex(enforcedControlPointIndex);
            this.UpdateChunk(enforcedCurveIndex);
        }

        // Constrain the middle control point.
        if (controlPointIndex % 3 == 0)
        {
            // Moving an anchor can also move another point the spline keeps fixed to it, so the
            // chunk holding that point is rebuilt as well.
            int fixedControlPointIndex = this.spline.GetFixedControlPointIndex(controlPointIndex);
            int fixedCurveIndex = this.spline.GetCurveIndex(fixedControlPointIndex);
            this.UpdateChunk(fixedCurveIndex);
        }
    }

    public void SetControlPointMode(int controlPointModeIndex, ControlPointMode controlPointMode)
    {
        this.spline.SetControlPointMode(controlPointModeIndex, controlPointMode);
        // Only the curve holding the enforced point of this index is rebuilt.
        int curveIndex = this.spline.GetCurveIndex(this.spline.GetEnforcedControlPointIndex(controlPointModeIndex));
        this.UpdateChunk(curveIndex);
    }

    public int GetChunksCount()
    {
        // Chunk indices equal curve indices because chunks are created, inserted and deleted
        // together with curves.
        return this.chunkPool.chunks.Count;
    }

    public GameObject GetChunkGameObject(int chunkIndex)
    {
        return this.chunkPool.chunks[chunkIndex].chunkObject;
    }

    public MeshFilter GetChunkMeshFilter(int chunkIndex)
    {
        return this.chunkPool.chunks[chunkIndex].meshFilter;
    }

    public MeshRenderer GetChunkMeshRenderer(int chunkIndex)
    {
        return this.chunkPool.chunks[chunkIndex].meshRenderer;
    }

    // Insert a new default chunk to the chunk pool.
    public void InsertChunk(int chunkIndex, Vector3[] controlPoints = null)
    {
        // If no control points are specified, use a default one.
        if(controlPoints == null)
        {
            controlPoints = this.spline.StandarCurve(chunkIndex);
        }

        // The curve is inserted into the spline before sampling, so the sampled points come from
        // the spline that includes it.
        this.spline.InsertCurve(chunkIndex, controlPoints);
        List<Vector3> points = SplineSegmenter.GetCurvePoints(this.spline, chunkIndex, this.terrainData.segmentsLength);

        float diff = 3.0f;
        this.chunkPool.InsertChunk(points, chunkIndex, this.GetCurveCount());

        // Starting the rebuild at chunkIndex refreshes the new chunk and every later chunk whose
        // index and curve shifted.
        for (int i = 0; i < this.GetCurveCount(); i++)
        {
            if (i >= chunkIndex)
            {
                this.UpdateChunk(i);
            }
        }

        // Queried after the rebuild, so the range starts at the new chunk's first point; clones
        // from there to the terrain's end are shifted by diff (3 units) along local x.
        foreach (Clone clone in this.prefabPool.GetAllPrefabClonesBetween(this.chunkPool.chunks[chunkIndex].points[0].x, this.chunkPool.GetEndPoint().x))
        {
            Vector3 pos = new Vector3(clone.gameObject.transform.localPosition.x + diff, clone.gameObject.transform.localPosition.y, clone.gameObject.transform.localPosition.z);
            clone.Update(pos, clone.gameObject.transform.localRotation, clone.gameObject.transform.localScale, clone.offset);
        }
    }

    // Delete chunk in chunk pool, together with its segment of the spline and the prefab clones in it.
    public void DeleteChunk(int chunkIndex)
    {
        // Clones inside the chunk are deleted while chunkIndex still names that chunk.
        this.prefabPool.DeleteAllPrefabClonesInChunk(chunkIndex);

        float diff = 3.0f;
        // Clones from the deleted chunk's start to the terrain's end move back by diff, mirroring
        // InsertChunk, before the chunk's points are gone.
        foreach (Clone clone in this.prefabPool.GetAllPrefabClonesBetween(this.chunkPool.chunks[chunkIndex].points[0].x, this.chunkPool.GetEndPoint().x))
        {
            Vector3 pos = new Vector3(clone.gameObject.transform.localPosition.x - diff, clone.gameObject.transform.localPosition.y, clone.gameObject.transform.localPosition.z);
            clone.Update(pos, clone.gameObject.transform.localRotation, clone.gameObject.transform.localScale, clone.offset);
        }

        this.spline.DeleteCurve(chunkIndex);
        this.chunkPool.DeleteChunk(chunkIndex);
    
        // Chunks from chunkIndex on now hold the following curves and are re-sampled.
        for (int i = 0; i < this.GetCurveCount(); i++)
        {
            if (i >= chunkIndex)
            {
                this.UpdateChunk(i);
            }
        }
    }

    public void UpdateChunk(int chunkIndex)
    {
        List<Vector3> points = SplineSegmenter.GetCurvePoints(this.spline, chunkIndex, this.terrainData.segmentsLength);
        // Rebuilds one chunk and then readjusts only the clones in that chunk.
        this.chunkPool.chunks[chunkIndex].Update(points, chunkIndex, this.GetCurveCount());

        prefabPool.AdjustAllPrefabClonesInChunk(chunkIndex);
    }

    public void UpdateAllChunks()
    {
        // Rebuilds every chunk but, unlike UpdateChunk, does not readjust clones.
        for (int i = 0; i < this.chunkPool.chunks.Count; i++)
        {
            List<Vector3> points = SplineSegmenter.GetCurvePoints(this.spline, i, this.terrainData.segmentsLength);
            this.chunkPool.chunks[i].Update(points, i, this.GetCurveCount());
        }
    }

    public void DeleteAllChunks()
    {
        chunkPool.DeleteAllChunks();
    }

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
        // Only the reference is replaced; the existing clone objects are left as they are, and
        // Save stores the new reference.
        this.prefabPool.prefabs[prefabIndex].prefabToClone = prefabToClone;
    }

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
        return this.prefabPool.prefabs[prefabIndex].clones[cloneIndex].gameObject.transform.position;
    }

    public Quaternion GetPrefabCloneGlobalRotation(int prefabIndex, int cloneIndex)
    {
        return this.prefabPool.prefabs[prefabIndex].clones[cloneIndex].gameObject.transform.rotation;
    }

    public Vector3 GetPrefabCloneGlobalScale(int prefabIndex, int cloneIndex)
    {
        // lossyScale is the engine's approximate world scale.
        return this.prefabPool.prefabs[prefabIndex].clones[cloneIndex].gameObject.transform.lossyScale;
    }

    public Vector3 GetPrefabCloneLocalPosition(int prefabIndex, int cloneIndex)
    {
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
        // Each setter reads the clone's other three current values and passes all four to
        // Clone.Update, so only one value changes; position is local.
        Quaternion rotation = this.GetPrefabCloneLocalRotation(prefabIndex, cloneIndex);
        Vector3 scale = this.GetPrefabCloneLocalScale(prefabIndex, cloneIndex);
        float offset = this.GetPrefabCloneOffset(prefabIndex, cloneIndex);
        this.prefabPool.prefabs[prefabIndex].clones[cloneIndex].Update(position, rotation, scale, offset);
    }

    public void SetPrefabCloneLocalRotation(int prefabIndex, int cloneIndex, Quaternion rotation)
    {
        Vector3 position = this.GetPrefabCloneLocalPosition(prefabIndex, cloneIndex);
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

    public void DuplicatePrefabClone(int prefabIndex, int cloneIndex)
    {
        this.prefabPool.prefabs[prefabIndex].DuplicateClone(cloneIndex);
    }

    public void DeletePrefabClonesBetween(int prefabIndex, float min, float max)
    {
        // min and max are passed through to the prefab's own range deletion.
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

    /*
     * Unity-specific methods.
     */

    // This method loads the terrain and starts the renderer.
    public void Start()
    {
        // Load creates the terrainRenderer, so it must run before the renderer is started.
        this.Load();
        this.terrainRenderer.Start();
    }

    // This method is only in charge of calling the renderer.
    public void Update()
    {
        // Forwards every frame to the renderer built by Load.
        this.terrainRenderer.Update();
    }
}
