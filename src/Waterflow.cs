using UnityEngine;

public class Waterflow : MonoBehaviour
{

    // The material are working with
    Material material;

    float y = 0.0f;

    // Use this for initialization
    void Start()
    {
        material = GetComponent<Renderer>().material;
        y = 0.0f;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        //just scroll the waterflow up
        material.mainTextureOffset = new Vector2(0, y);

        // Resetting after 10 texture lengths keeps the offset small. At 0.001 per fixed step, that
        // is 10000 steps.
        if (y < -10.0f)
        {
            y = 0.0f;
        }

        //scroll up start from bottom edge
        y -= 0.001f;
    }
}
