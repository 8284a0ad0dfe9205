using UnityEngine;

public class MouseTgt : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// create ray from touched position
		Vector3 inputPos = Input.mousePosition;
		Ray ray = Camera.main.ScreenPointToRay(inputPos);

		//get direction of ray
		Vector3 direction = (ray.direction).normalized;
		
		// Points this object along the camera ray through the pointer. The 16 only places the look
		// target.
		transform.LookAt (transform.position + direction*16);
		
	
	}
}
