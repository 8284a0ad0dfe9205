/*
 * Shows a purchase confirmation for an IAPItem, filling in the title, price, coin and diamond
 * counts, image and magnet panel, and selects Button1. Escape and keypad Enter both choose
 * Button2. Either choice deactivates the dialog rather than destroying it, runs the assigned
 * action and restores the earlier selection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets;
using SmartLocalization;
using UnityEngine.EventSystems;

public class MessageBoxShop : MonoBehaviour {
	public Action Button1;
	public Action Button2;
	private GameObject oldFocusedElement;

	// Use this for initialization
	void Start () {		
	}

	void Update() {
		if (Input.GetKeyDown (KeyCode.Escape) || Input.GetKeyDown (KeyCode.KeypadEnter)) {
			Button2Clicked ();
		}
	}

	internal void Show (IAPItem iapItem)
	{
		oldFocusedElement = EventSystem.current.currentSelectedGameObject;
		transform.Find ("Window/Title").GetComponent<Text> ().text = LanguageManager.Instance.GetTextValue("BuyCoins");
		// Shows the special-offer price while GameSettings reports an offer, and the normal price
		// otherwise.
		transform.Find ("Window/PricePanel/Text").GetComponent<Text> ().text = GameSettings.Instance.SpecialOfferExists ? iapItem.SpecialOfferPrice : iapItem.NormalPrice;
		// N0 formats with the current culture's group separators and no decimals, so 25000 shows
		// as 25,000.
		transform.Find ("Window/CoinsPanel/Description").GetComponent<Text> ().text = iapItem.Coins.ToString("N0");
		transform.Find ("Window/Image").GetComponent<Image> ().sprite = Resources.Load<Sprite>(iapItem.Image);
		// The diamond panel is hidden when the item grants none.
		if (iapItem.Diamonds > 0) {
			transform.Find ("Window/DiamondsPanel/Description").GetComponent<Text> ().text = iapItem.Diamonds.ToString("N0");
		} else {
			transform.Find ("Window/DiamondsPanel").gameObject.SetActive (false);
		}
		if (!iapItem.Magnet) {
			transform.Find ("Window/MagnetPanel").gameObject.SetActive (false);
		}
        EventSystem.current.SetSelectedGameObject (transform.Find ("Window/Button1").gameObject);
	}

	public void Button1Clicked()
	{
		gameObject.SetActive (false);
		Button1 ();
		EventSystem.current.SetSelectedGameObject (this.oldFocusedElement);
	}

	public void Button2Clicked()
	{
		gameObject.SetActive (false);
		Button2 ();
		EventSystem.current.SetSelectedGameObject (this.oldFocusedElement);
	}
}
