using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The saved prefab clones of the editable terrain, one entry per prefab.
/// </summary>
public class PrefabPoolData : ScriptableObject
{
    public List<PrefabData> prefabsData = new List<PrefabData>();
}

/// <summary>
/// One prefab and the clones placed of it.
/// </summary>
[Serializable]
public class PrefabData
{
    public GameObject prefabToClone;
    public List<CloneData> clonesData = new List<CloneData>();
}

/// <summary>
/// One placed clone, local to the terrain; offset is its height above the surface.
/// </summary>
[Serializable]
public class CloneData
{
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 scale = Vector3.one;
    public float offset;
}
