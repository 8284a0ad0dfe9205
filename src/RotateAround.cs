/*
 * Orbits the object around its parent's position about world up, at speed degrees per second.
 */
using UnityEngine;

public class RotateAround : MonoBehaviour
{
	public float speed;

	void Start()
	{

	}

	void Update()
	{
		Transform target = transform.parent;

		if (target != null)
		{
			transform.RotateAround(target.position, Vector3.up, speed * Time.deltaTime);
		}
	}

}
