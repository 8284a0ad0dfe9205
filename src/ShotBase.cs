using UnityEngine;

public class ShotBase : MonoBehaviour {
	
	/// <summary>
	/// Public flag for other scripts. This class never reads it.
	/// </summary>
	public bool bEnd = false;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
