/*
 * Keeps an ordered list of EndlessPrefab entries, each built from a Prefab, a PrefabRule and this
 * pool's shared ChunkPool, and passes clone generation and reset to every entry in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessPrefabPool {
    private ChunkPool chunkPool;

    public List<EndlessPrefab> endlessPrefabs;

    public EndlessPrefabPool(ChunkPool chunkPool) {
        this.chunkPool = chunkPool;
        endlessPrefabs = new List<EndlessPrefab>(); 
    }

    public void Insert(Prefab prefab, PrefabRule prefabRule) {
        var endlessPrefab = new EndlessPrefab(chunkPool, prefab, prefabRule);
        endlessPrefabs.Add(endlessPrefab);
    }

    /// <summary>
    /// The index is a list position, so removing an entry shifts every later entry down by one.
    /// </summary>
    public void Delete(int index) {
        endlessPrefabs.RemoveAt(index);
    }

    public void GenerateAllPrefabClones() {
        foreach(var endlessPrefab in endlessPrefabs) {
            endlessPrefab.GeneratePrefabClones();
        }
    }

    public void ResetAllEndlessPrefabs() {
        foreach(var endlessPrefab in endlessPrefabs) {
            endlessPrefab.Reset();
        }
    }
}
