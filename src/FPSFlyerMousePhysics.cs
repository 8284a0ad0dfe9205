using UnityEngine;

// Require a rigidbody to be attached to the same game object
[RequireComponent(typeof(Rigidbody))]
public class FPSFlyerMousePhysics : MonoBehaviour
{
	Rigidbody myRigidbody;
	public float fwdForce = 6.0F;
	public float sideForce = 6.0F;
	
	void Start() 
	{
		myRigidbody = GetComponent<Rigidbody>();
	}

	void  FixedUpdate()
	{
		// Force is applied on every physics step and scaled by the input axis, so zero input adds
		// no force.
		myRigidbody.AddForce(transform.forward*fwdForce*Input.GetAxis("Vertical"));
		myRigidbody.AddForce(transform.right*sideForce*Input.GetAxis("Horizontal"));
	}
}
