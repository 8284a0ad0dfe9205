using UnityEngine;

// Require a character controller to be attached to the same game object
[RequireComponent(typeof(CharacterController))]
public class FPSFlyerMouse : MonoBehaviour
{
	CharacterController controller;
	Vector3 moveDirection = Vector3.zero;
	CollisionFlags flags;
	public float speed = 6.0F;
	
	void Start() 
	{
		controller = GetComponent<CharacterController>();
	}

	void  FixedUpdate()
	{
		moveDirection = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
		// Input is turned into world space, so movement follows the object's facing, including its
		// pitch.
		moveDirection = transform.TransformDirection(moveDirection);
		moveDirection *= speed;
		// Speed is in units per second. In FixedUpdate, Time.deltaTime returns the fixed step.
		flags = controller.Move(moveDirection * Time.deltaTime);
	}
}
