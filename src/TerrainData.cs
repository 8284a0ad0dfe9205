using System;
using UnityEngine;

/// <summary>
/// The terrain's shared settings: how far apart a chunk's surface points are and how deep (in z) its top strip is.
/// </summary>
public class TerrainData : ScriptableObject
{
    public float segmentsLength = 0.5f;
    public float width = 5f;

    public event Action OnValuesUpdated;

    // The editor calls this when a value changes in the inspector; the generators listen to the event.
    private void OnValidate()
    {
        if (OnValuesUpdated != null)
        {
            OnValuesUpdated();
        }
    }
}
