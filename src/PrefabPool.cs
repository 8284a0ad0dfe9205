/*
 * Groups Prefab entries that share one TerrainData and ChunkPool and applies each query, adjust or
 * delete to every prefab in list order. The Get methods return new flat lists in prefab order, so
 * callers can change the pool while walking them. Removing prefabs always deletes their clones
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabPool {
    private TerrainData terrainData;
    private ChunkPool chunkPool;
    public List<Prefab> prefabs;

    public PrefabPool(TerrainData terrainData, ChunkPool chunkPool) {
        this.terrainData = terrainData;
        this.chunkPool = chunkPool;
        prefabs = new List<Prefab>();
    }

    public void InsertPrefab(GameObject prefabToClone) {
        var prefab = new Prefab(terrainData, chunkPool, prefabToClone);
        prefabs.Add(prefab);
    }

    public void DeletePrefab(int prefabIndex) {
        // Clones get Clone.Delete while the entry is still reachable; removing the entry alone
        // would skip that call for all its clones.
        prefabs[prefabIndex].DeleteAllClones();
        prefabs.RemoveAt(prefabIndex);
    }

    public List<Clone> GetAllPrefabClonesInChunk(int chunkIndex) {
        var clonesInChunk = new List<Clone>();

        foreach(var prefab in prefabs) {
            var cloneInChunk = prefab.GetClonesInChunk(chunkIndex);
            foreach(var clone in cloneInChunk) {
                clonesInChunk.Add(clone);
            }
        }

        return clonesInChunk;
    }

    public List<Clone> GetAllPrefabClonesBetween(float min, float max) {
        var clonesBetween = new List<Clone>();

        foreach(var prefab in prefabs) {
            var cloneBetween = prefab.GetClonesBetween(min, max);
            foreach(var clone in cloneBetween) {
                clonesBetween.Add(clone);
            }
        }

        return clonesBetween;
    }

    public List<Clone> GetAllPrefabClones() {
        var allClones = new List<Clone>();

        foreach(var prefab in prefabs) {
            foreach(var clone in prefab.clones) {
                allClones.Add(clone);
            }
        }

        return allClones;
    }

    public void AdjustAllPrefabClonesInChunk(int chunkIndex) {
        foreach(var prefab in prefabs) {
            prefab.AdjustClonesInChunk(chunkIndex);
        }
    }

    public void AdjustAllPrefabClonesBetween(float min, float max) {
        foreach(var prefab in prefabs) {
            prefab.AdjustClonesBetween(min, max);
        }
    } 

    public void AdjustAllPrefabClonesOutside() {
        foreach(var prefab in prefabs) {
            prefab.AdjustClonesOutside();
        }
    }

    public void DeleteAllPrefabClonesInChunk(int chunkIndex) {
        foreach(var prefab in prefabs) {
            var clonesInChunk = prefab.GetClonesInChunk(chunkIndex);
            foreach(var clone in clonesInChunk) {
                // The index is looked up again for each clone because every DeleteClone shifts
                // later clones down. For example, if clones 1 and 2 match, deleting clone 1 moves
                // the second one to index 1.
                var indexOf = prefab.clones.IndexOf(clone);
                prefab.DeleteClone(indexOf);
            }
        }
    }

    public void DeleteAllPrefabClonesBetween(float min, float max) {
        foreach(var prefab in prefabs) {
            prefab.DeleteClonesBetween(min, max);
        }
    }

    public void DeleteAllPrefabClones() {
        foreach(var prefab in prefabs) {
            prefab.DeleteAllClones();
        }
    }

    public void DeleteAllPrefabs() {
        // Clones are deleted while the prefabs are still listed, since Clear alone would never
        // call Clone.Delete on them.
        DeleteAllPrefabClones();
        prefabs.Clear();
    }
}
