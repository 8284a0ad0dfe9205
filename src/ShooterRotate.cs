using UnityEngine;

/// <summary>
/// Holds no state or logic of its own.
/// </summary>
public class ShooterRotate : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
