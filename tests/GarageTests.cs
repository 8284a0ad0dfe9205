/*
 * Opens the SelectCar scene for a new server user shaped by a seed callback and drives
 * UpdateCarManager's unlock, upgrade, colour, start and back actions. OpenGarage wires the car
 * strip and the stat rows by hand before the profile loads. Purchases go through the BuySomething
 * window, and each result is waited for with RunUntil, because the money and levels change only
 * after the server answers. The expected texts follow the default price table, for example 5,000
 * for car 2, which is (2 - 1)² × 5000 coins.
 */
using System;
using System.Linq;
using Assets;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The garage's jobs through UpdateCarManager as the SelectCar scene starts it; the profile loads in the garage.
/// </summary>
public class GarageTests : GameFixture
{
    private ServerUser user;
    private UpdateCarManager garage;

    /// <summary>
    /// The seed runs before the scene loads, so the profile the garage loads already holds its
    /// changes.
    /// </summary>
    private void OpenGarage(Action<ServerUser> seed = null)
    {
        user = NewUser("Racer");
        seed?.Invoke(user);
        LoadScene("SelectCar", () => Existing("Canvas") != null);
        // The scene's car strip holds one item per car in its inspector list, and each stat row names its
        // component; placeholders hold neither, so the test wires them as the scene does.
        var strip = Existing("Canvas").GetComponent<ElementSelection>();
        // One strip item per available car, in the same order, so a child's index is the car's
        // 0-based index.
        strip.elements = Car.AvailableCars.Select(c => new ElementSelectionItem { ImagePath = "Cars/" + c.Name }).ToArray();
        strip.CreateElements();
        foreach (string row in new[] { "Motor", "Fuel", "Wheels", "Methane", "Nitro" })
            Row(row).Component = row == "Wheels" ? CarComponent.Grip : (CarComponent)Enum.Parse(typeof(CarComponent), row);
        garage = Existing("SelectCar").GetComponent<UpdateCarManager>();
        RunUntil(() => GameSettings.Instance.UserSettingsLoaded);
        PlayerLoopRunner.RunFrame();
    }

    private static UpdateCarComponent Row(string name)
    {
        // GameObject.Find returns only active objects, so CarParameter must be active when a row
        // is looked up.
        return GameObject.Find("CarParameter").transform.Find(name).GetComponentInChildren<UpdateCarComponent>();
    }

    /// <summary>Clicks the car's item in the strip.</summary>
    private static void Choose(int car)
    {
        // The index is 0-based: Choose(1) clicks the second car.
        Existing("Canvas/Content").transform.GetChild(car).GetComponent<Button>().onClick.Invoke();
        PlayerLoopRunner.RunFrame();
    }

    private static UnlockElement ShopWindow()
    {
        // Takes the last active root of that name, so a deactivated window left from an earlier
        // purchase is skipped.
        return SceneManager.GetActiveScene().GetRootGameObjects().Last(g => g.name == "BuySomething(Clone)" && g.activeSelf).GetComponent<UnlockElement>();
    }

    private void WaitForAchievements(params AchievementType[] types)
    {
        // An achievement counts only once the server record (A_<type>) and the Steam stats both
        // list it. After one more frame the client must mark it completed and show the server's
        // coins and diamonds, so any reward must reach both sides.
        RunUntil(() => types.All(t => user.Achievements.Any(a => a.AchievementCode == "A_" + t) && Steamworks.SteamUserStats.Achievements.Contains(t.ToString())));
        PlayerLoopRunner.RunFrame();
        Assert.All(types, t => Assert.True(GameSettings.Instance.Achievements.Single(a => a.AchievementType == t).Completed));
        Assert.Equal(user.Coins, GameSettings.Instance.MyMoney.Coins);
        Assert.Equal(user.Diamonds, GameSettings.Instance.MyMoney.Diamonds);
    }

    [Fact]
    public void TheGarageShowsEachCarsNameLockPriceAndStatsAndGatesCarsBehindLockedLevels()
    {
        OpenGarage(u => { u.UnlockLevel(2); u.UnlockLevel(3); });
        Assert.Equal("V7 GTI", TextOf("CarName"));
        Assert.True(Active("ButtonStart") && !Active("CarLockedPanel/Content"));
        // The motor's next upgrade from level 1 is C1_K_2: (2 - 1) × (200 + 100 × 1) = 300 coins.
        Assert.Equal("300", TextOf("CarParameter/Motor/UpdateCost/UpdatePrice"));
        Assert.Equal(Car.AvailableCars[0].UpdateKW / Car.AvailableCars.Max(c => c.MaxKWValue), Existing("CarParameter/Motor/UpdateStatus/PanelUpgrade").GetComponent<Image>().fillAmount, 3);
        Assert.Equal(40f / Car.AvailableCars.Max(c => c.MaxFuelValue), Existing("CarParameter/Fuel/UpdateStatus/PanelDefault").GetComponent<Image>().fillAmount, 3);
        Assert.True(Active("CarParameter/Wheels/Button") && Active("CarParameter/Methane"));
        Assert.False(Active("CarParameter/Nitro"));
        Assert.False(Existing("Canvas/Content").transform.GetChild(0).Find("Locked").gameObject.activeSelf);
        Assert.Equal("5,000", Existing("Canvas/Content").transform.GetChild(1).Find("Locked/Price").GetComponent<Text>().text);

        Choose(1);
        Assert.Equal("Muscle V8", TextOf("CarName"));
        Assert.True(Active("CarLockedPanel/Content/Button") && !Active("ButtonStart"));
        Assert.Equal("5,000", TextOf("CarLockedPanel/Content/Panel/Text"));
        Assert.False(Active("CarParameter/Motor/UpdateCost"));

        // The fourth car costs 3 × 3 × 5000 = 45,000. Only levels 1 to 3 are open here, and the
        // panel shows UnlockLevelFirst in place of the buy button.
        Choose(3);
        Assert.Equal("45,000", TextOf("CarLockedPanel/Content/Panel/Text"));
        Assert.True(Active("CarLockedPanel/Content/UnlockLevelFirst") && !Active("CarLockedPanel/Content/Button"));
    }

    [Fact]
    public void UnlockingACarPaysItsPriceOrShowsNotEnoughMoneyAndTheLastCarGivesBuyAllCars()
    {
        // All cars but the second are owned, so buying car 2 completes the set and earns
        // BuyAllCars.
        OpenGarage(u => { for (int i = 3; i <= 14; i++) u.UnlockCar(i); });
        Choose(1);
        garage.UnlockCar();
        Assert.True(Active("BuySomething(Clone)/Window/NotEnoughCoins"));
        // A new user starts with 1000 coins, less than the 5000 that car 2 costs, so the first
        // attempt ends at NotEnoughCoins.
        ShopWindow().Cancel();

        user.Coins = 6000;
        // The server and the client are given the same 6000 coins, so after paying 5000 both
        // should hold 1000.
        GameSettings.Instance.MyMoney = new MyMoney { Coins = 6000, Diamonds = user.Diamonds };
        garage.UnlockCar();
        ShopWindow().Buy();
        RunUntil(() => !Car.AvailableCars[1].IsLocked);
        Assert.Equal(1000, GameSettings.Instance.MyMoney.Coins);
        Assert.NotNull(user.Car(2));
        Assert.True(Active("ButtonStart") && !Active("CarLockedPanel/Content"));
        Assert.False(Existing("Canvas/Content").transform.GetChild(1).Find("Locked").gameObject.activeSelf);
        WaitForAchievements(AchievementType.BuyAllCars);
    }

    [Fact]
    public void EachStatUpgradeRaisesItsLevelForItsPriceAndTheUpgradeAchievementsPopUp()
    {
        // 5 x 8 levels on the first car and 5 on the second: five more upgrades make 50.
        OpenGarage(u =>
        {
            // Every component of car 1 is at 9 (5 × 8 upgrades above level 1) and car 2's motor is
            // at 6 (5 upgrades): 45 in all.
            u.Diamonds = 100;
            for (int level = 1; level <= 5; level++) u.UnlockLevel(level);
            CarInfo golf = u.Car(1);
            golf.KWLevel = golf.FuelLevel = golf.WheelLevel = golf.NitroLevel = golf.MethaneLevel = 9;
            u.UnlockCar(2).KWLevel = 6;
        });
        garage.UpdateMotor();
        ShopWindow().Buy();
        // Level 10 costs 5 × 1 = 5 diamonds (100 → 95). The client reports 9 here while the server
        // stores 10.
        RunUntil(() => Car.AvailableCars[0].CurrentKWLevel == 9);
        Assert.Equal(95, GameSettings.Instance.MyMoney.Diamonds);
        Assert.Equal(10, user.Car(1).KWLevel);
        PlayerLoopRunner.RunFrame();
        // At the top level both the cost and the upgrade button are hidden.
        Assert.False(Active("CarParameter/Motor/UpdateCost") || Active("CarParameter/Motor/Button"));

        foreach (Action upgrade in new Action[] { garage.UpdateFuel, garage.UpdateWheels, garage.UpdateNitro, garage.UpdateMethane })
        {
            int before = UpdateCarManager.GetTotalUpgradeCount();
            upgrade();
            ShopWindow().Buy();
            // Each remaining component goes from 9 to 10, adding one upgrade, so the five
            // purchases bring the total from 45 to 50.
            RunUntil(() => UpdateCarManager.GetTotalUpgradeCount() == before + 1);
        }
        Assert.Equal(50, UpdateCarManager.GetTotalUpgradeCount());
        WaitForAchievements(AchievementType.Upgrade1Time, AchievementType.Upgrade5Times, AchievementType.Upgrade10Times, AchievementType.Upgrade50Times,
            AchievementType.UpgradeAComponentComplete, AchievementType.UpgradeAllComponentsOfACar);
        RunUntil(() => Active("AchievementPanel"));
    }

    [Fact]
    public void TheChosenColourRecoloursTheCarAndIsKeptForTheRace()
    {
        OpenGarage();
        // The car prefab's body renderer is tagged ChangeColor.
        var body = new GameObject("Body").AddComponent<MeshRenderer>();
        body.tag = "ChangeColor";
        body.transform.SetParent(Existing("PresentationPlatform/Golf(Clone)").transform, false);

        // A value of 0.5 is used as the hue, with full saturation, 0.5 lightness and opaque alpha,
        // and is also stored in GameStatus for the race.
        garage.ColorValueChanged(0.5f);
        Assert.Equal(Utilities.HslToRgba(new Vector4(0.5f, 1, 0.5f, 1)), body.material.color);
        Assert.True(GameStatus.Instance.CarColorChanged);
        Assert.Equal(0.5f, GameStatus.Instance.CarColor);
    }

    [Fact]
    public void StartStoresTheChosenCarAndLoadsTheLevelAndBackGoesToTheMainMenu()
    {
        OpenGarage(u => u.UnlockCar(2));
        garage.GoToMainMenu();
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");

        LoadScene("SelectCar", () => Existing("Canvas/Content") != null);
        // The garage is loaded again after the trip to the main menu; index 1 selects car 2, which
        // the seed unlocked, and the test checks that the choice is stored in the settings, the
        // player prefs and GameStatus.
        Existing("Canvas").GetComponent<ElementSelection>().SetManualSelection(1);
        Existing("SelectCar").GetComponent<UpdateCarManager>().StartGame();
        RunUntil(() => SceneManager.GetActiveScene().name == "Level");
        Assert.Equal(1, GameSettings.Instance.LastCarSelected);
        Assert.Equal(1, PlayerPrefs.GetInt("LastCarIndex"));
        Assert.Equal(1, GameStatus.Instance.CurrentCarIndex);
    }
}
