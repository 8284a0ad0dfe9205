/*
 * Drives a Cinemachine follow camera and parallax backgrounds for a car supplied later through
 * SetCar; until then Update does nothing. Each frame it eases a distance value toward a target
 * derived from the current speed and writes it into the transposer's follow offset. Meanwhile the
 * back and front backgrounds follow the car and scroll their textures at different rates.
 */
using Assets;
using System;
using UnityEngine;
using Cinemachine;

public class MoveCamera2 : MonoBehaviour {
	private Transform car;
	public GameObject BackgroundBack;
	public GameObject BackgroundMiddle;
	public GameObject BackgroundFront;
	private Material materialBack;
	private Material materialFront;
	private Vector3 initialCameraPosition;
	private float currentCameraPosition;
	private GameObject cinemachineCam;
	private CinemachineVirtualCamera cinemachineVirtualCamera;
	private CinemachineTransposer cinemachineTransposer;
		
	// Use this for initialization
	void Start () {
		if (BackgroundBack != null && BackgroundBack.GetComponent<Renderer>() != null)
			materialBack = BackgroundBack.GetComponent<Renderer>().material;
		if (BackgroundFront != null) {
			materialFront = BackgroundFront.GetComponent<Renderer> ().material;
		}
		initialCameraPosition = transform.position;
		// The eased distance starts at the camera's initial z minus 5.
		currentCameraPosition = initialCameraPosition.z - 5;
		cinemachineCam = GameObject.Find("FollowCam");
		cinemachineVirtualCamera = cinemachineCam.GetComponent<CinemachineVirtualCamera> ();
        cinemachineTransposer = cinemachineVirtualCamera.GetComponentInChildren<CinemachineTransposer>();
	}
	
	// Update is called once per frame
	void Update () {
		if (car == null) {
			return;
		}
		// Adjust camera position according to car speed
		float distance = Math.Min(8.0f, GameStatus.Instance.CurrentSpeed / 20);
		float cameraYPosition = car.position.y + GameStatus.Instance.CurrentLevel.CameraYPosition;
		if (GameStatus.Instance.CurrentLevel.MinimumCameraPosition != 0 &&  
			cameraYPosition < GameStatus.Instance.CurrentLevel.MinimumCameraPosition) {
			cameraYPosition = GameStatus.Instance.CurrentLevel.MinimumCameraPosition;
		}
		// Covers a fraction 2 × deltaTime of the remaining gap each frame, about 3.3% at 60 fps,
		// so the offset approaches the target smoothly.
		var distanceD = (distance - currentCameraPosition) * 2 * Time.deltaTime;
		currentCameraPosition += distanceD;
		cinemachineTransposer.m_FollowOffset = new Vector3 (16 + currentCameraPosition, 4, 2);

		// Move background image
		if (BackgroundBack != null) {
			BackgroundBack.transform.position = new Vector3 (car.position.x, car.position.y + 1, BackgroundBack.transform.position.z);
			if (materialBack != null) {
				materialBack.mainTextureOffset = new Vector2 (car.position.x / 500, materialBack.mainTextureOffset.y);
			}
		}
		if (BackgroundFront != null) {
			BackgroundFront.transform.position = new Vector3 (car.position.x, car.position.y - 6, BackgroundFront.transform.position.z);
			// Dividing by 100 instead of 500 scrolls the front texture five times faster than the
			// back one per unit the car travels.
			materialFront.mainTextureOffset = new Vector2 (car.position.x / 100, materialFront.mainTextureOffset.y);
		}
	}

	public void SetCar(Transform carTransform)
	{
		car = carTransform;
	}
}
