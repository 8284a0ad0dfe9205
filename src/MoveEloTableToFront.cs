using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each mouse click flips the fadeOut flag.
/// </summary>
public class MoveEloTableToFront : MonoBehaviour {
	private bool fadeOut = false;

	// Use this for initialization
	void Start () {		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnMouseDown()
	{
		fadeOut = !fadeOut;
	}
}
