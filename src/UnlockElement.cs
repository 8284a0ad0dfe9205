/*
 * A purchase confirmation dialog for unlocking a level or car or upgrading a car part.
 * SetInformation fills two panels: a confirm panel under Window/Title and a shortage panel under
 * Window/NotEnoughCoins. It gives them the price, currency icon and localized texts, shows only
 * the panel that matches GameSettings.Instance.MyMoney, and moves UI focus to that panel's button.
 * It first remembers what was focused, and Buy and Cancel hand that focus back when they hide the
 * dialog and raise their callbacks, with Closed last.
 */
using System;
using Assets;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UnlockElement : MonoBehaviour
{
    /// <summary>
    /// Raised only by Buy, after the dialog is hidden. Nothing in this class changes MyMoney.
    /// </summary>
    public Action BuySuccessFul;
    /// <summary>
    /// Raised by Cancel, which includes the joystick shortcut handled in Update.
    /// </summary>
    public Action BuyCanceled;

    /// <summary>
    /// Raised after BuySuccessFul or BuyCanceled, so one subscriber can react to any way the dialog
    /// is dismissed.
    /// </summary>
    public Action Closed;

    /// <summary>
    /// Set by SetInformation. If nothing was selected it is null, and restoring it clears the
    /// selection.
    /// </summary>
    private GameObject oldFocusedElement;

    /// <summary>
    /// Fills both panels whichever one ends up shown, so changing money between calls needs no
    /// other refresh. EventSystem.current must exist.
    /// </summary>
    public void SetInformation(UnlockElementType unlockElementType, Money price)
    {
        // Captured before the selection is moved below; captured later it would hold the dialog's
        // own button.
        oldFocusedElement = EventSystem.current.currentSelectedGameObject;


        var title = string.Empty;
        var description = string.Empty;

        // "N0" gives group separators and no decimals in the current culture, e.g. 12500 becomes
        // "12,500" under en-US.
        transform.Find("Window/Title/PricePanel/Price").GetComponent<Text>().text = price.Value.ToString("N0");

        // Only Coins and Diamonds set icons; any other currency leaves the sprites from the
        // previous use.
        if (price.Currency == Currency.Coins)
        {
            transform.Find("Window/Title/PricePanel/Image").GetComponent<Image>().sprite =
                Resources.Load<Sprite>("CoinGold");
            transform.Find("Window/NotEnoughCoins/PricePanel/Image").GetComponent<Image>().sprite =
                Resources.Load<Sprite>("CoinGold");
        }

        if (price.Currency == Currency.Diamonds)
        {
            transform.Find("Window/Title/PricePanel/Image").GetComponent<Image>().sprite =
                Resources.Load<Sprite>("Diamond");
            transform.Find("Window/NotEnoughCoins/PricePanel/Image").GetComponent<Image>().sprite =
                Resources.Load<Sprite>("Diamond");
        }

        transform.Find("Window/NotEnoughCoins/PricePanel/Price").GetComponent<Text>().text = price.Value.ToString("N0");

        // Any type without a case keeps both texts empty. Every car-part case shares one
        // description and formats the localized part name into the title template.
        switch (unlockElementType)
        {
            case UnlockElementType.Level:
                title = LanguageManager.Instance.GetTextValue("UnlockLevelTitle");
                description = LanguageManager.Instance.GetTextValue("UnlockLevelDescription");
                break;
            case UnlockElementType.Car:
                title = LanguageManager.Instance.GetTextValue("UnlockCarTitle");
                description = LanguageManager.Instance.GetTextValue("UnlockCarDescription");
                break;
            case UnlockElementType.CarComponentMotor:
                title = string.Format(LanguageManager.Instance.GetTextValue("UpdateCarComponentTitle"),
                    LanguageManager.Instance.GetTextValue("Motor"));
                description = LanguageManager.Instance.GetTextValue("UpdateCarComponentDescription");
                break;
            case UnlockElementType.CarComponentFuel:
                title = string.Format(LanguageManager.Instance.GetTextValue("UpdateCarComponentTitle"),
                    LanguageManager.Instance.GetTextValue("Fuel"));
                description = LanguageManager.Instance.GetTextValue("UpdateCarComponentDescription");
                break;
            case UnlockElementType.CarComponentWheels:
                title = string.Format(LanguageManager.Instance.GetTextValue("UpdateCarComponentTitle"),
                    LanguageManager.Instance.GetTextValue("Wheels"));
                description = LanguageManager.Instance.GetTextValue("UpdateCarComponentDescription");
                break;
            case UnlockElementType.CarComponentMethane:
                title = string.Format(LanguageManager.Instance.GetTextValue("UpdateCarComponentTitle"),
                    LanguageManager.Instance.GetTextValue("Methane"));
                description = LanguageManager.Instance.GetTextValue("UpdateCarComponentDescription");
                break;
            case UnlockElementType.CarComponentNitro:
                title = string.Format(LanguageManager.Instance.GetTextValue("UpdateCarComponentTitle"),
                    LanguageManager.Instance.GetTextValue("Nitro"));
                description = LanguageManager.Instance.GetTextValue("UpdateCarComponentDescription");
                break;
        }

        transform.Find("Window/Title/Title").GetComponent<Text>().text = title;
        transform.Find("Window/Title/Description").GetComponent<Text>().text = description;
        transform.Find("Window/NotEnoughCoins/Title").GetComponent<Text>().text = title;
        // Only Diamonds gets its own shortage text; every other currency falls back to the coins
        // wording.
        if (price.Currency == Currency.Diamonds)
        {
            transform.Find("Window/NotEnoughCoins/Description").GetComponent<Text>().text =
                LanguageManager.Instance.GetTextValue("NotEnoughDiamonds");
        }
        else
        {
            transform.Find("Window/NotEnoughCoins/Description").GetComponent<Text>().text =
                LanguageManager.Instance.GetTextValue("NotEnoughCoins");
        }

        // The shortage panel needs a strictly greater price, so a price equal to the money held
        // still opens the confirm panel.
        if (price > GameSettings.Instance.MyMoney)
        {
            transform.Find("Window/Title").gameObject.SetActive(false);
            transform.Find("Window/NotEnoughCoins").gameObject.SetActive(true);

            // The shortage panel has no buy button, so focus goes to its cancel button.
            EventSystem.current.SetSelectedGameObject(transform.Find("Window/NotEnoughCoins/ButtonCancel").gameObject);
        }
        else
        {
            transform.Find("Window/Title").gameObject.SetActive(true);
            transform.Find("Window/NotEnoughCoins").gameObject.SetActive(false);

            EventSystem.current.SetSelectedGameObject(transform.Find("Window/Title/ButtonBuy").gameObject);
        }
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Button 1 on the first joystick dismisses the dialog like Cancel. Once the object is
        // deactivated Unity stops calling Update, so the shortcut is only live while the dialog
        // shows.
        if (Input.GetKeyDown(KeyCode.Joystick1Button1))
        {
            Cancel();
        }
    }

    /// <summary>
    /// The dialog is hidden and the focus handed back before the callbacks run, so a handler may
    /// reopen it with SetInformation without being undone here. BuySuccessFul fires before Closed.
    /// </summary>
    public void Buy()
    {
        gameObject.SetActive(false);
        // Focus is restored first, so a reopen records the element focused before opening again
        // and any selection a callback makes is kept.
        EventSystem.current.SetSelectedGameObject(oldFocusedElement);
        if (BuySuccessFul != null)
        {
            BuySuccessFul();
        }

        if (Closed != null)
        {
            Closed();
        }
    }

    /// <summary>
    /// Same order as Buy: hide, restore focus, raise BuyCanceled, then Closed.
    /// </summary>
    public void Cancel()
    {
        gameObject.SetActive(false);
        EventSystem.current.SetSelectedGameObject(oldFocusedElement);
        if (BuyCanceled != null)
        {
            BuyCanceled();
        }

        if (Closed != null)
        {
            Closed();
        }
    }
}
