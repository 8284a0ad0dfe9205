/*
 * Shows a modal dialog built from the MessageBox prefab in Resources, with a title, text and
 * either an OK button or Yes/No buttons. The static Show creates the instance and fills it through
 * the instance Show. It also wraps the caller's actions so the shared IsActive flag clears before
 * each action runs, which lets an action open a new box. While the flag is set, further static
 * Show calls do nothing. A click or key fades the dialog, destroys it after 0.2 seconds, runs the
 * chosen action and gives the selection back to whatever was selected before.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MessageBox : MonoBehaviour {
	public Action Button1;
	public Action Button2;
	/// <summary>
	/// Zero or less keeps the prefab's own description font size.
	/// </summary>
	public int FontSizeDescription = 0;
	private MessageBoxButtons messageBoxButtons;
	private GameObject oldFocusedElement;
	public static bool IsActive = false;

	// Use this for initialization
	void Start () {		
	}

	void Update() {
		// Escape answers "No" on a YesNo box, keypad Enter "Yes"; either answers "OK" on an OK box.
		if (Input.GetKeyDown (KeyCode.Escape) || Input.GetKeyDown (KeyCode.KeypadEnter)) {
			if (this.messageBoxButtons == MessageBoxButtons.YesNo && Input.GetKeyDown (KeyCode.Escape)) {
				 Button2Clicked ();
			} else {
				 Button1Clicked ();
			}
		}
	}

	internal void Show (string title, string text)
	{
		Show (title, text, MessageBoxButtons.YesNo);
	}

	internal void Show (string title, string text, MessageBoxButtons messageBoxButtons)
	{
		// Remembered so the click handlers can restore this selection after the box closes.
		oldFocusedElement = EventSystem.current.currentSelectedGameObject;
		this.messageBoxButtons = messageBoxButtons;
		transform.Find ("Window/Title").GetComponent<Text> ().text = title;
		transform.Find ("Window/Description").GetComponent<Text> ().text = text;
		if (FontSizeDescription > 0) {
			transform.Find ("Window/Description").GetComponent<Text> ().fontSize = FontSizeDescription;
		}
		EventSystem.current.SetSelectedGameObject (transform.Find ("Window/Button1").gameObject);
		if (messageBoxButtons == MessageBoxButtons.OK) {
			transform.Find ("Window/Button2").gameObject.SetActive (false);
			// An OK box centres its single button horizontally, keeps its y and z, and relabels it
			// through the localization key.
			transform.Find ("Window/Button1").localPosition = new Vector3 (0, transform.Find ("Window/Button1").localPosition.y, transform.Find ("Window/Button1").localPosition.z);
            transform.Find("Window/Button1").GetComponentInChildren<SmartLocalization.Editor.LocalizedText>().localizedKey = "OK";
		}
	}

	public void Button1Clicked()
	{
		foreach (var transitionalObject in this.GetComponentsInChildren<TransitionalObject>())
		{
			transitionalObject.TriggerFadeOut();
		}
		foreach (var animator in this.GetComponentsInChildren<Animator>())
		{
			Destroy(animator);
		}
		// Destruction waits 0.2 seconds so the fade-out just triggered can play. Button1 is
		// invoked directly, so it must already be assigned, as the static Show does.
		Destroy (gameObject, 0.2f);
		Button1 ();
		EventSystem.current.SetSelectedGameObject (this.oldFocusedElement);
	}

	public void Button2Clicked()
	{
		foreach (var transitionalObject in this.GetComponentsInChildren<TransitionalObject>())
		{
			transitionalObject.TriggerFadeOut();
		}
		foreach (var animator in this.GetComponentsInChildren<Animator>())
		{
			Destroy(animator);
		}
		Destroy (gameObject, 0.2f);
		Button2 ();
		EventSystem.current.SetSelectedGameObject (this.oldFocusedElement);
	}

	public static void Show(string title, string text, MessageBoxButtons messageBoxButtons, Action actionButton1, Action actionButton2 = null)
	{
		if (IsActive) {
			// Message box already exists
			return;
		}
        GameObject newGameObject = Instantiate(Resources.Load<GameObject>("MessageBox"));
		newGameObject.GetComponent<MessageBox> ().Show (title, text, messageBoxButtons);
		IsActive = true;
		newGameObject.GetComponent<MessageBox> ().Button1 = delegate {
			IsActive = false;
			if (actionButton1 != null) {
				actionButton1();
			}
		};
		newGameObject.GetComponent<MessageBox>().Button2 = delegate {
			IsActive = false;
			if (actionButton2 != null) {
				actionButton2();
			}
		};
	}
}
