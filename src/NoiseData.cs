using System;
using UnityEngine;

/// <summary>
/// The noise that shapes the endless terrain: its seed, how fast it changes along x and how high it goes.
/// </summary>
public class NoiseData : ScriptableObject
{
    public int seed;
    public float frequency = 0.1f;
    public float amplitude = 2f;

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
