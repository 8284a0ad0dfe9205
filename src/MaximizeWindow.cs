/*
 * On mobile the control deactivates itself; otherwise it finds its two child images and still
 * hides itself, because the parent of a direct child is this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaximizeWindow : MonoBehaviour {
	private GameObject imageMaximize, imageRestore;

	public void Start()
	{
		if (Assets.GameSettings.Instance.IsMobile) {
			gameObject.SetActive (false);
			return;
		}
		imageMaximize = transform.Find ("ImageMaximize").gameObject;
		imageRestore =transform.Find ("ImageRestore").gameObject;
		UpdateButton ();
	}

	private void UpdateButton()
	{
		imageMaximize.transform.parent.gameObject.SetActive (false);
	}

	public void Maximize()
	{
	}
}
