/*
 * Draws one upgrade row for a single stat of the car at carIndex in Car.AvailableCars.
 * UpdateStatus picks that stat's price, current value, next value and cap by Component. It then
 * sets the price text and icon, fills a current bar and a preview bar on a scale shared by all
 * cars, colours them by affordability, toggles the buy button and places a cap marker. Nothing
 * here reacts to changes by itself, so the row only changes when UpdateStatus is called again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Assets;

public class UpdateCarComponent : MonoBehaviour
{
    /// <summary>
    /// Chooses the stat shown. A value with no case below leaves the price null, which hides the
    /// button, cost and preview bar.
    /// </summary>
    public CarComponent Component;

    /// <summary>
    /// carIndex must be a valid index into Car.AvailableCars for any handled Component.
    /// </summary>
    public void UpdateStatus(int carIndex)
    {
        // A null price is what later switches the row into its hidden, no-upgrade state.
        Money updatePrice = null;
        float maxValue = 0;
        float maxStatusValue = 0;
        float statusValue = 0;
        float updatedStatusValue = 0;

        switch (Component)
        {
            case CarComponent.Motor:
                updatePrice = Car.AvailableCars[carIndex].UpdatePriceKW;
                // The scale is the largest cap among all cars, so bars of different cars are
                // comparable. If the top MaxKWValue is 200 and this car's KW is 50, the bar fills
                // 0.25.
                maxValue = Car.AvailableCars.Max(x => x.MaxKWValue);
                statusValue = Car.AvailableCars[carIndex].KW;
                updatedStatusValue = Car.AvailableCars[carIndex].UpdateKW;
                maxStatusValue = Car.AvailableCars[carIndex].MaxKWValue;
                break;
            case CarComponent.Fuel:
                updatePrice = Car.AvailableCars[carIndex].UpdatePriceFuel;
                maxValue = Car.AvailableCars.Max(x => x.MaxFuelValue);
                statusValue = Car.AvailableCars[carIndex].MaxFuel;
                updatedStatusValue = Car.AvailableCars[carIndex].UpdateMaxFuel;
                maxStatusValue = Car.AvailableCars[carIndex].MaxFuelValue;
                break;
            case CarComponent.Grip:
                updatePrice = Car.AvailableCars[carIndex].UpdatePriceGrip;
                maxValue = Car.AvailableCars.Max(x => x.MaxGripValue);
                statusValue = Car.AvailableCars[carIndex].Grip;
                updatedStatusValue = Car.AvailableCars[carIndex].UpdateGrip;
                maxStatusValue = Car.AvailableCars[carIndex].MaxGripValue;
                break;
            case CarComponent.Methane:
                updatePrice = Car.AvailableCars[carIndex].UpdatePriceMethane;
                maxValue = Car.AvailableCars.Max(x => x.MaxMethaneValue);
                statusValue = Car.AvailableCars[carIndex].MaxMethane;
                updatedStatusValue = Car.AvailableCars[carIndex].UpdateMaxMethane;
                maxStatusValue = Car.AvailableCars[carIndex].MaxMethaneValue;
                break;
            case CarComponent.Nitro:
                updatePrice = Car.AvailableCars[carIndex].UpdatePriceNitro;
                maxValue = Car.AvailableCars.Max(x => x.MaxNitroValue);
                statusValue = Car.AvailableCars[carIndex].MaxNitro;
                updatedStatusValue = Car.AvailableCars[carIndex].UpdateMaxNitro;
                maxStatusValue = Car.AvailableCars[carIndex].MaxNitroValue;
                break;
        }

        if (updatePrice != null)
        {
            if (updatePrice.Currency == Currency.Coins)
            {
                transform.Find("UpdateCost/MoneyImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("GoldCoin");
            }

            if (updatePrice.Currency == Currency.Diamonds)
            {
                transform.Find("UpdateCost/MoneyImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Diamond");
            }

            transform.Find("UpdateCost/UpdatePrice").GetComponent<Text>().text = updatePrice.Value.ToString("N0");
        }

        var defaultPanel = gameObject.transform.Find("UpdateStatus/PanelDefault");
        // The fill equals statusValue / maxValue, written as a multiplication.
        defaultPanel.GetComponent<Image>().fillAmount = 1f / maxValue * statusValue;
        var updatedStatusPanel = gameObject.transform.Find("UpdateStatus/PanelUpgrade");
        // Below the cap, the preview bar reaches the next level's value. At the cap it matches the
        // current bar, so no extra segment shows.
        if (statusValue < maxStatusValue)
        {
            updatedStatusPanel.GetComponent<Image>().fillAmount = 1f / maxValue * updatedStatusValue;
        }
        else
        {
            updatedStatusPanel.GetComponent<Image>().fillAmount = 1f / maxValue * statusValue;
        }

        if (updatePrice != null)
        {
            if (updatePrice.Currency == Currency.Coins)
            {
                transform.Find("UpdateCost/MoneyImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("CoinGold");
            }
            else
            {
                transform.Find("UpdateCost/MoneyImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Diamond");
            }


            // Red marks a price the player cannot pay or a locked car. An unlocked car that is too
            // expensive keeps a visible button in red, and a locked car hides it.
            if (updatePrice > GameSettings.Instance.MyMoney || Car.AvailableCars[carIndex].IsLocked)
            {
                transform.Find("UpdateCost/UpdatePrice").GetComponent<Text>().color = new Color(1f, 0, 0);
                updatedStatusPanel.GetComponent<Image>().color = new Color(1f, 0, 0);
                transform.Find("Button").gameObject.SetActive(!Car.AvailableCars[carIndex].IsLocked);
            }
            else
            {
                transform.Find("UpdateCost/UpdatePrice").GetComponent<Text>().color = new Color(0f, 1f, 0);
                updatedStatusPanel.GetComponent<Image>().color = new Color(0f, 1f, 0);
                // Here the price is affordable and the car unlocked, so the button depends only on
                // the cap. With a statusValue of 100 and a maxStatusValue of 100 it is hidden.
                transform.Find("Button").gameObject.SetActive(updatePrice <= GameSettings.Instance.MyMoney && !Car.AvailableCars[carIndex].IsLocked && statusValue < maxStatusValue);
            }


            // A locked car hides the cost and preview bar whatever colours were set above.
            transform.Find("UpdateCost").gameObject.SetActive(!Car.AvailableCars[carIndex].IsLocked);
            updatedStatusPanel.gameObject.SetActive(!Car.AvailableCars[carIndex].IsLocked);
        }
        else
        {
            transform.Find("Button").gameObject.SetActive(false);
            updatedStatusPanel.gameObject.SetActive(false);
            transform.Find("UpdateCost").gameObject.SetActive(false);
        }

        // The marker sits at width / maxValue * maxStatusValue. With a width of 300, a maxValue of
        // 200 and a cap of 150 it sits at 225 from its anchor, where the full bar would stop at
        // the cap.
        float parentWidth = defaultPanel.transform.gameObject.GetComponent<RectTransform>().rect.width;
        var maxImage = gameObject.transform.Find("UpdateStatus/PanelMax");
        maxImage.transform.gameObject.GetComponent<RectTransform>().anchoredPosition =
            new Vector3(parentWidth / maxValue * maxStatusValue, 0);
    }
}
