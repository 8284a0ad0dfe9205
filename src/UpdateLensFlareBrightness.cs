using System;
using UnityEngine;

public class UpdateLensFlareBrightness : MonoBehaviour
{
    public GameObject Car;
    public GameObject Camera;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        float distance = Vector3.Distance(Camera.transform.position, Car.transform.position);
        // At distance 5 or less the brightness is 0.65. At 14, (14 - 4) / 20 = 0.5 hits the 0.2
        // floor.
        float scaled = (Math.Max(distance, 5.0f) - 4.0f) / 20.0f;
        GetComponent<LensFlare>().brightness = Math.Max(0.2f, 0.7f - scaled);
    }
}
