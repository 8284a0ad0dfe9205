/*
 * Copies one array into another, reverses an array in place, or swaps two elements.
 */
using UnityEngine;

public static class ArrayUtils
{
    /// <summary>
    /// newData needs at least data.Length slots; any later slots keep their old values.
    /// </summary>
    public static void Copy<T>(T[] data, T[] newData)
    {
        for (int i = 0; i < data.Length; i++)
        {
            newData[i] = data[i];
        }
    }
    public static void Reverse<T>(T[] data)
    {
        for (int i = 0; i < data.Length / 2; i++)
        {
            Swap(data, i, data.Length - 1 - i);
        }
    }
    public static void Swap<T>(T[] data, int a, int b)
    {
        T temp = data[a];
        data[a] = data[b];
        data[b] = temp;
    }
}
