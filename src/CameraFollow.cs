using UnityEngine;

/// <summary>
/// Keeps the object at the distance it had from its target when it started, so effects such as
/// the fireworks stay in view of the camera.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public Transform target;

    private Vector3 offset;
    private bool offsetTaken;

    void LateUpdate()
    {
        if (target == null)
        {
            return;
        }

        if (!offsetTaken)
        {
            offset = transform.position - target.position;
            offsetTaken = true;
        }

        transform.position = target.position + offset;
    }
}
