using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Loads MainMenu in the background and shows the progress as the image fill.
/// </summary>
public class MySplashScreen : MonoBehaviour {

	private AsyncOperation asyncOperation;
	private Image image;

	// Use this for initialization
	void Start () {
		image = GameObject.Find ("Progress").GetComponent<Image> ();
		asyncOperation = SceneManager.LoadSceneAsync ("MainMenu");
	}
	
	// Update is called once per frame
	void Update () {
		if (asyncOperation != null) {
			// Unity reports at most 0.9 progress until the scene activates, so the bar may stop
			// short of full.
			image.fillAmount = 1f * asyncOperation.progress;
		}
	}
}
