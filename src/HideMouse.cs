/*
 * Shows the cursor when either mouse axis reading differs from the stored value, and hides it once
 * two seconds pass without such a change.
 */
using System;
using UnityEngine;

/// <summary>
/// Script shows mouse cursort that hides automatically after some time
/// </summary>
public class HideMouse : MonoBehaviour
{
    private float lastMouseX;

    private float lastMouseY;

    private DateTime lastMouseMoved;

    void Start()
    {

    }

    void Update()
    {

        if (this.lastMouseX != Input.GetAxis("Mouse X") ||
            this.lastMouseY != Input.GetAxis("Mouse Y"))
        {
            Cursor.visible = true;
            this.lastMouseMoved = DateTime.Now;
        }

        if (Cursor.visible)
        {
            // DateTime.Now is wall-clock time, so this delay ignores Time.timeScale.
            if (DateTime.Now - this.lastMouseMoved > TimeSpan.FromSeconds(2))
            {
                Cursor.visible = false;
            }
        }

    }
}
