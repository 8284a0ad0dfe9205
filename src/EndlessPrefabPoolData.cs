using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prefabs that the endless terrain scatters, each with its rule.
/// </summary>
public class EndlessPrefabPoolData : ScriptableObject
{
    public List<EndlessPrefabData> endlessPrefabsData = new List<EndlessPrefabData>();
}

[Serializable]
public class EndlessPrefabData
{
    public GameObject prefabToClone;
    public PrefabRule prefabRule;

    public EndlessPrefabData(GameObject prefabToClone, PrefabRule prefabRule)
    {
        this.prefabToClone = prefabToClone;
        this.prefabRule = prefabRule;
    }
}

/// <summary>
/// How clones are scattered: groups of minGroupSize to maxGroupSize clones, groupSpacing apart in x, a repeat
/// distance between groups, and per group a height offset above the surface and a depth (z).
/// </summary>
[Serializable]
public class PrefabRule
{
    public float groupSpacing;
    public float minRepeatDistance, maxRepeatDistance;
    public float minOffset, maxOffset;
    public float minPositionZ, maxPositionZ;
    public int minGroupSize, maxGroupSize;
}
