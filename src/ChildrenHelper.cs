/*
 * Collects every descendant object below a given object, nested ones included, and can destroy
 * them all through that same list.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ChildrenHelper
{
    public static List<GameObject> GetChildren(GameObject gameObject) {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in gameObject.GetComponentsInChildren<Transform>())
        {
            // GetComponentsInChildren returns the object's own Transform too; this name test drops
            // it, and it also drops any descendant with the same name.
            if (child.gameObject.name != gameObject.name)
            {
                children.Add(child.gameObject);
            }
        }
        return children;
    }
    public static void DestroyChildren(GameObject gameObject) {
        List<GameObject> children = GetChildren(gameObject);
        foreach (GameObject child in children) {
            GameObject.DestroyImmediate(child);
        } 
    }

}
