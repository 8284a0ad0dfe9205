/*
 * Places clones of one prefab along x in groups, following a PrefabRule, up to the chunk pool's
 * current end point. Each group puts groupSize clones groupSpacing apart at one y offset and one
 * z. After a group, x jumps by a random repeat distance, and the next group's offset, z and size
 * are drawn. Reset draws the first group. GeneratePrefabClones can be called again after the end
 * point moves, and it resumes where it stopped.
 */
using UnityEngine;

public class EndlessPrefab
{
    private ChunkPool chunkPool;
    public Prefab prefab;
    public PrefabRule prefabRule;

    public float prefabClonePositionX = 0;
    public float prefabClonePositionY = 0;
    public float prefabClonePositionZ = 0;
    public int groupSize;
    // used to start from where it was because a group can contain clones from different chunks
    public int startPrefabClone = 0;

    public EndlessPrefab(ChunkPool chunkPool, Prefab prefab, PrefabRule prefabRule)
    {
        this.chunkPool = chunkPool;
        this.prefab = prefab;
        this.prefabRule = prefabRule;
    }
    public void GeneratePrefabClones()
    {
        if (prefab.prefabToClone == null || prefabRule == null)
        {
            return;
        }
        float maxPositionX = chunkPool.GetEndPoint().x;
        while (prefabClonePositionX < maxPositionX)
        {
            for (int i = startPrefabClone; i < groupSize; i++)
            {
                float newPosition = prefabClonePositionX + prefabRule.groupSpacing;
                // With a spacing of 1, x at 4.5 and an end point of 6, one clone goes at 5.5 and
                // the call returns before 6.5.
                if (newPosition > maxPositionX)
                {
                    return;
                }
                prefabClonePositionX = newPosition;
                Vector3 position = new Vector3(prefabClonePositionX, 0, prefabClonePositionZ);
                prefab.InsertClone(position, Quaternion.identity, prefabClonePositionY);
                startPrefabClone = i + 1;
            }
            prefabClonePositionX += Random.Range(prefabRule.minRepeatDistance, prefabRule.maxRepeatDistance);
            prefabClonePositionY = Random.Range(prefabRule.minOffset, prefabRule.maxOffset);
            prefabClonePositionZ = Random.Range(prefabRule.minPositionZ, prefabRule.maxPositionZ);
            // Integer Random.Range excludes its maximum, so adding 1 lets maxGroupSize itself be
            // drawn; the float draws include both ends.
            groupSize = Random.Range(prefabRule.minGroupSize, prefabRule.maxGroupSize + 1);
            startPrefabClone = 0;
        }
    }
    public void Reset()
    {
        if (prefab.prefabToClone == null || prefabRule == null)
        {
            return;
        }
        // The first group starts one random repeat distance past x = 0.
        prefabClonePositionX = Random.Range(prefabRule.minRepeatDistance, prefabRule.maxRepeatDistance);
        groupSize = Random.Range(prefabRule.minGroupSize, prefabRule.maxGroupSize + 1);
        prefabClonePositionY = Random.Range(prefabRule.minOffset, prefabRule.maxOffset);
        prefabClonePositionZ = Random.Range(prefabRule.minPositionZ, prefabRule.maxPositionZ);
        startPrefabClone = 0;
    }
}
