/*
 * List versions of the array helpers: swap, element copy and in-place reverse, plus builders that
 * return a copy or a reversed copy and leave the input list alone.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ListUtils
{
    public static void Swap<T>(List<T> data, int a, int b)
    {
        T temp = data[a];
        data[a] = data[b];
        data[b] = temp;
    }
    public static void Copy<T>(List<T> data, List<T> newData)
    {
        for (int i = 0; i < data.Count; i++)
        {
            // newData must already hold data.Count elements; indexed assignment does not grow a
            // List, so a shorter list throws.
            newData[i] = data[i];
        }
    }
    public static void Reverse<T>(List<T> data)
    {
        for (int i = 0; i < data.Count / 2; i++)
        {
            Swap(data, i, data.Count - 1 - i);
        }
    }
    public static List<T> GetCopy<T>(List<T> data)
    {
        // The copy is shallow: reference elements are shared with the input, not cloned.
        List<T> copyData = new List<T>();
        for (int i = 0; i < data.Count; i++)
        {
            copyData.Add(data[i]);
        }
        Copy(data, copyData);
        return copyData;
    }
    public static List<T> GetReversed<T>(List<T> data)
    {
        List<T> dataCopy = GetCopy(data);
        Reverse(dataCopy);
        return dataCopy;
    }
}
