using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class MoveCar : MonoBehaviour {
	private CarController m_Car; // the car controller we want to use
	public GameObject Car;
		
	// Use this for initialization
	void Start () {
		m_Car = Car.GetComponent<CarController> ();
	}

	/// <summary>
	/// Space gives full throttle. Steering stays at zero and the handbrake is never used.
	/// </summary>
	private void FixedUpdate()
	{
		// pass the input to the car!
		float h = 0;
		float v = 0;
		bool acceleration = false;

		if (Input.GetKey(KeyCode.Space))
		{
			acceleration = true;
		}
		if (acceleration)
		{
			v = 1;
		}
		// The same value is passed as both the accelerate and the footbrake input.
		m_Car.Move (h, v, v, 0f);
	}
}
