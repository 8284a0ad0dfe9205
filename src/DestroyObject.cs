using UnityEngine;

public class DestroyObject : MonoBehaviour
{
    public float lifeTime = 0.0f;

    // Use this for initialization
    void Start()
    {
        // lifeTime is in seconds from Start. Zero destroys the object after the current frame's
        // update.
        Destroy(this.gameObject, lifeTime);
    }
}
