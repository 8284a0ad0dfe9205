/*
 * Wraps one instantiated copy of a prefab that sits on the terrain surface. The constructor
 * creates the copy under the chunk pool's transform, sets its local pose, and snaps it through
 * Adjust. Update takes the surface point at the given x and raises its y by offset. It clamps z to
 * the terrain width, then moves the object under the chunk that covers its x. Adjust reruns Update
 * with the object's current values.
 */
using UnityEngine;

public class Clone {
    
   TerrainData terrainData;
    ChunkPool chunkPool;
    public GameObject gameObject;
    public float offset;
    public Clone(TerrainData terrainData, ChunkPool chunkPool, GameObject prefabToClone, Vector3 position, Quaternion rotation, float offset) {
        this.terrainData = terrainData;
        this.chunkPool = chunkPool;
        this.gameObject = GameObject.Instantiate(prefabToClone, Vector3.zero, Quaternion.identity);
        this.gameObject.transform.parent = chunkPool.GetTransform();
        this.gameObject.transform.localPosition = position;
        this.gameObject.transform.localRotation = rotation;
        this.offset = offset;
        Adjust();
    }
    public void ParentToChunk() {
        // Assigning parent keeps the world pose, so the object stays where Update placed it and
        // only its local values change.
        int chunkIndex = chunkPool.GetChunkIndex(this.gameObject.transform.localPosition.x);
        this.gameObject.transform.parent = chunkPool.chunks[chunkIndex].chunkObject.transform;
    }
    public void Update(Vector3 position, Quaternion rotation, Vector3 scale, float offset) {
        this.offset = offset;
        Vector2 surfacePoint = chunkPool.GetFixedPosition(position.x);
        // With a width of 10, a z of 12 becomes 10 and a z of -2 becomes 0.
        float depth = Mathf.Clamp(position.z, 0f, terrainData.width);
        this.gameObject.transform.localPosition = new Vector3(surfacePoint.x, surfacePoint.y + offset, depth);
        this.gameObject.transform.localRotation = rotation;
        this.gameObject.transform.localScale = scale;
        ParentToChunk();
    }
    public void Adjust() {
        Update(this.gameObject.transform.localPosition, this.gameObject.transform.localRotation, this.gameObject.transform.localScale, this.offset);
    }
    public void Delete()
    {
        GameObject.DestroyImmediate(gameObject);
    }
}
