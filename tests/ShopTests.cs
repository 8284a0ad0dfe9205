using System;
using System.Collections.Generic;
using System.Linq;
using Assets;
using GameServer;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The coin shop: the store starts with the main menu, the window lists the packs at the store's prices, and a
/// purchase goes through the store and the server. The store answers unpaid unless the test approves a purchase.
/// </summary>
public class ShopTests : GameFixture
{
    [Fact]
    public void TheShopListsThePacksAndOnlyAPaidPurchaseIsPostedConfirmedAndCredited()
    {
        ServerUser user = NewUser("Buyer");
        user.Coins = 1000;
        user.Diamonds = 0;
        server.State.SpecialOfferEnd = DateTime.Now.AddHours(1);
        var log = new List<string>();
        Action<string, LogType> listener = (text, type) => log.Add(text);
        Debug.LogWritten += listener;
        try
        {
            MainMenu menu = OpenMainMenu();
            Assert.Contains("OnInitialized: PASS", log);

            // The scene holds the six list items inside the shop window.
            Transform list = Existing("BuyCoinsWindow").transform.Find("Window/BuyCoinsList");
            GameObject itemPrefab = Resources.Load<GameObject>("MainMenu/BuyCoinsListItem");
            for (int i = 0; i < 6; i++)
                UnityEngine.Object.Instantiate(itemPrefab, list).name = i == 0 ? "BuyCoinsListItem" : "BuyCoinsListItem (" + i + ")";

            menu.ShowIAPWindow();
            PlayerLoopRunner.RunFrame();
            Assert.Null(Existing("MessageBox(Clone)"));
            Assert.True(Active("BuyCoinsWindow/Window/SpecialOfferTitle"));
            Transform[] items = list.Cast<Transform>().ToArray();
            Assert.Equal(new[] { "1,000,000", "2,000,000", "4,000,000", "10,000,000", "25,000,000", "100,000,000" },
                items.Select(i => i.Find("Button/PanelCoins/TextValue").GetComponent<Text>().text));
            Assert.Equal(new[] { "1,99 €", "2,99 €", "4,99 €", "9,99 €", "19,99 €", "49,99 €" },
                items.Select(i => i.Find("Button/LabelPrice").GetComponent<Text>().text));
            Assert.Equal(new[] { "0,99 €", "1,49 €", "2,49 €", "4,99 €", "9,99 €", "24,99 €" },
                items.Select(i => i.Find("Button/LabelPriceSpecial").GetComponent<Text>().text));
            Assert.Equal("+ Supermagnet", items[3].Find("Button/Label2").GetComponent<Text>().text);

            // Unpaid: the store declines, the game says so, nothing reaches the server.
            items[0].Find("Button").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("0,99 €", TextOf("MessageBoxShop(Clone)/Window/PricePanel/Text"));
            Existing("MessageBoxShop(Clone)").GetComponent<MessageBoxShop>().Button1Clicked();
            RunUntil(() => Existing("MessageBox(Clone)") != null);
            Assert.Equal("ErrorIAP", TextOf("MessageBox(Clone)/Window/Description"));
            Existing("MessageBox(Clone)").GetComponent<MessageBox>().Button1Clicked();
            RunUntil(() => Existing("MessageBox(Clone)") == null);
            Assert.Empty(user.Transactions);
            Assert.Null(Existing("ProgressWindow(Clone)"));
            Assert.Equal(1000, GameSettings.Instance.MyMoney.Coins);
            UnityEngine.Object.Destroy(Existing("MessageBoxShop(Clone)"));
            PlayerLoopRunner.RunFrame();

            // Paid (the test approves it): posted, confirmed, the money reloaded, the success shown.
            UnityPurchasing.ApproveNextPurchaseForTest();
            items[3].Find("Button").GetComponent<Button>().onClick.Invoke();
            Assert.True(Active("MessageBoxShop(Clone)/Window/DiamondsPanel"));
            Existing("MessageBoxShop(Clone)").GetComponent<MessageBoxShop>().Button1Clicked();
            RunUntil(() => Existing("MessageBox(Clone)") != null);
            Assert.Single(user.Transactions);
            Assert.Equal(1000 + 10000000, user.Coins);
            Assert.Equal(1000 + 10000000, GameSettings.Instance.MyMoney.Coins);
            Assert.Equal(1500, GameSettings.Instance.MyMoney.Diamonds);
            Assert.True(GameSettings.Instance.HideAds);
            Assert.Contains("Store: the purchase of coins4_special1 is complete", log);
            Assert.Equal("BuySuccessFulTitle", TextOf("MessageBox(Clone)/Window/Title"));
            Existing("MessageBox(Clone)").GetComponent<MessageBox>().Button1Clicked();

            // The server's offer ends a moment later: when it has run out the list goes back to the normal prices.
            server.State.SpecialOfferEnd = DateTime.Now.AddSeconds(2);
            Assert.True(PlayerLoopRunner.RunCoroutine(GameSettings.Instance.LoadUserInfoAsync(), 20f));
            RunUntil(() => !Active("BuyCoinsWindow/Window/SpecialOfferTitle"));
            Assert.All(items, i => Assert.False(i.Find("Button/LabelPriceSpecial").gameObject.activeSelf));
            Assert.Equal("1,99 €", items[0].Find("Button/LabelPrice").GetComponent<Text>().text);
        }
        finally
        {
            Debug.LogWritten -= listener;
        }
    }
}
