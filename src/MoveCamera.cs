using Assets;
using System;
using UnityEngine;

/// <summary>
/// Camera that follows the car, moves back as speed rises and scrolls the parallax backgrounds.
/// </summary>
public class MoveCamera : MonoBehaviour {
	public Transform Car;
	public GameObject BackgroundBack;
	public GameObject BackgroundMiddle;
	public GameObject BackgroundFront;
	private Material materialBack;
	private Material materialFront;
	private Vector3 initialCameraPosition;
	private float currentCameraPosition;
	private Vector3 currentVelocity;
		
	// Use this for initialization
	void Start () {
		if (BackgroundBack != null && BackgroundBack.GetComponent<Renderer>() != null)
			materialBack = BackgroundBack.GetComponent<Renderer>().material;
		if (BackgroundFront != null) {
			materialFront = BackgroundFront.GetComponent<Renderer> ().material;
		}
		initialCameraPosition = transform.position;
		// Starts 5 units behind the initial position so the first frames ease into place.
		currentCameraPosition = initialCameraPosition.z - 5;
	}
	
	// Update is called once per frame
	void Update () {
		// Adjust camera position according to car speed
		float distance = initialCameraPosition.z - Math.Min(8.0f, GameStatus.Instance.CurrentSpeed / 20);
		float cameraYPosition = Car.position.y + GameStatus.Instance.CurrentLevel.CameraYPosition;
		// A minimum of zero means no floor, so zero cannot be used as a real floor.
		if (GameStatus.Instance.CurrentLevel.MinimumCameraPosition != 0 &&  
			cameraYPosition < GameStatus.Instance.CurrentLevel.MinimumCameraPosition) {
			cameraYPosition = GameStatus.Instance.CurrentLevel.MinimumCameraPosition;
		}
		// Exponential smoothing: each frame moves 2 × deltaTime of the remaining gap. For example,
		// a gap of 4 at 60 fps moves about 0.13 units per frame.
		var distanceD = (distance - currentCameraPosition) * 2 * Time.deltaTime;
		currentCameraPosition += distanceD;
		transform.position = new Vector3 (Car.position.x + 2, 
			cameraYPosition, currentCameraPosition);

		// Move background image
		if (BackgroundBack != null) {
			BackgroundBack.transform.position = new Vector3 (Car.position.x, Car.position.y + 1, BackgroundBack.transform.position.z);
			if (materialBack != null) {
				// The back layer scrolls at 1/500 of the car's x position and the front at 1/100,
				// which makes the front appear to move faster.
				materialBack.mainTextureOffset = new Vector2 (Car.position.x / 500, materialBack.mainTextureOffset.y);
			}
		}
		if (BackgroundFront != null) {
			BackgroundFront.transform.position = new Vector3 (Car.position.x, Car.position.y - 6, BackgroundFront.transform.position.z);
			// If BackgroundFront has no Renderer, materialFront is null and this line throws.
			materialFront.mainTextureOffset = new Vector2 (Car.position.x / 100, materialFront.mainTextureOffset.y);
		}
	}

    /// <summary>
    /// Copies Update method code
    /// Used in editor mode, scripts are not updated when a game object is selected but e.g. school bus door is not selected
    /// </summary>
    public void ManualUpdate()
    {
        Update();
    }
}
