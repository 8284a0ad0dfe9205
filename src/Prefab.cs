/*
 * Owns one source GameObject and the clones made from it, each built with the shared TerrainData
 * and ChunkPool. Clones are picked by the x of their local position: against a chunk's first and
 * last points, an open range, or the ChunkPool's start and end points. The Adjust and Delete
 * variants call the matching Get method and act on the list it returns, and deleting calls
 * Clone.Delete before the clone leaves the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class Prefab {
    private TerrainData terrainData;
    private ChunkPool chunkPool;
    
    public GameObject prefabToClone;
    public List<Clone> clones;

    public Prefab(TerrainData terrainData, ChunkPool chunkPool, GameObject prefabToClone) {
        this.terrainData = terrainData;
        this.chunkPool = chunkPool;
        this.prefabToClone = prefabToClone;

        clones = new List<Clone>();
    }

    public void InsertClone(Vector3 position, Quaternion rotation, float offset) {
        // With no source object set, nothing is added, so such a Prefab never gains clones.
        if(prefabToClone == null) {
            return;
        }
        var clone = new Clone(terrainData, chunkPool, prefabToClone, position, rotation, offset);
        clones.Add(clone);
    }

    public void DeleteClone(int cloneIndex) {
        clones[cloneIndex].Delete();
        clones.RemoveAt(cloneIndex);
    }

    public void DeleteClone(Clone clone) {
        clone.Delete();
        clones.Remove(clone);
    }

    public void DuplicateClone(int cloneIndex) {
        var clone = clones[cloneIndex];
        var position = clone.gameObject.transform.localPosition;
        var rotation = clone.gameObject.transform.localRotation;
        var offset = clone.offset;

        // The copy takes the original's local position, rotation and offset, so it sits exactly on
        // top of the original until moved.
        InsertClone(position, rotation, offset);
    }

    public List<Clone> GetClonesInChunk(int chunkIndex) {
        var clonesInChunk = new List<Clone>();

        // Both ends of the chunk range are inclusive, unlike the strict bounds in
        // GetClonesBetween.
        var min = (Vector2)chunkPool.chunks[chunkIndex].points[0];
        var max = (Vector2)chunkPool.chunks[chunkIndex].points[chunkPool.chunks[chunkIndex].points.Count - 1];
        
        foreach(var clone in clones) {
            if(clone.gameObject.transform.localPosition.x >= min.x && clone.gameObject.transform.localPosition.x <= max.x) {
                clonesInChunk.Add(clone);
            }
        }

        return clonesInChunk;
    }

    public List<Clone> GetClonesBetween(float min, float max) {
        var clonesBetween = new List<Clone>();

        foreach(var clone in clones) {
            // A clone exactly at min or max is left out.
            if(clone.gameObject.transform.localPosition.x > min && clone.gameObject.transform.localPosition.x < max) {
                clonesBetween.Add(clone);
            }
        }

        return clonesBetween;
    }

    public List<Clone> GetClonesOutside() {
        var clonesOutside = new List<Clone>();

        var min = chunkPool.GetStartPoint();
        var max = chunkPool.GetEndPoint();

        foreach(var clone in clones) {
            // A clone exactly on the pool's start or end point counts as inside.
            if(clone.gameObject.transform.localPosition.x < min.x || clone.gameObject.transform.localPosition.x > max.x) {
                clonesOutside.Add(clone);
            }
        }

        return clonesOutside;
    }

    public void AdjustClonesInChunk(int chunkIndex) {
        var clonesInChunk = GetClonesInChunk(chunkIndex);
        foreach(var clone in clonesInChunk) {
            clone.Adjust();
        }
    }

    public void AdjustClonesBetween(float min, float max) {
        var clonesBetween = GetClonesBetween(min, max);
        foreach(var clone in clonesBetween) {
            clone.Adjust();
        }
    }

    public void AdjustClonesOutside() {
        var clonesOutside = GetClonesOutside();
        foreach(var clone in clonesOutside) {
            clone.Adjust();
        }
    }

    public void DeleteClonesInChunk(int chunkIndex) {
    }

    public void DeleteClonesBetween(float min, float max) {
        // Deleting loops over the separate list from GetClonesBetween, so removing from clones
        // inside the loop does not disturb the enumeration.
        var clonesBetween = GetClonesBetween(min, max);
        foreach(var clone in clonesBetween) {
            DeleteClone(clone);
        }
    }

    public void DeleteClonesOutside() {
    }

    public void DeleteAllClones() {
        // Each clone is deleted first and the list is cleared once afterwards, because removing
        // items inside this foreach would invalidate the enumerator.
        foreach(var clone in clones) {
            clone.Delete();
        }
        clones.Clear();
    }
}
