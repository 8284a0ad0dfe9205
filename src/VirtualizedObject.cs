using UnityEngine;

public class VirtualizedObject : MonoBehaviour
{
    //reference to camera
    public Transform Camera;

    //The virtualized object itself
    public GameObject TheVirtualizedObject;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if(Camera != null)
        {
            //20m draw distance
            if (Camera.position.x > this.transform.position.x - 20)
            {
                TheVirtualizedObject.SetActive(true);
            }
        }
    }
}
