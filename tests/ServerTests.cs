/*
 * Checks the game's network code in GameSettings against an in-process game server that
 * GAME_SERVER points at. Each test seeds a user on the server, runs a GameSettings coroutine on
 * the player loop and compares the client's state with the server's. Prices are compared code by
 * code through AssertPrice, which checks both the amount and the currency letter against the
 * server's price list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's own network code on the stand-in player loop against the stand-in server, started on a free loopback
/// port with GAME_SERVER pointing at it.
/// </summary>
public class ServerTests : GameFixture
{
    [Fact]
    public void ProfileLoadFillsMoneyPlayerLevelsCarsPricesWheelAchievementsRewardsAndNews()
    {
        ServerUser user = NewUser("Racer");
        user.Coins = 12345;
        user.Diamonds = 67;
        // Last online yesterday with two days in a row makes today the third day in a row, which
        // the reward count below reflects.
        user.LastOnlineDay = DateTime.Today.AddDays(-1);
        user.DaysOnlineInARow = 2;
        // Level(1) is the first level, so it shows up at index 0 of AvailableLevels;
        // UnlockLevel(2) also unlocks the second level.
        user.Level(1).Stars = 3;
        user.Level(1).ChestFound = 1;
        user.UnlockLevel(2).Stars = 1;
        // Car 3 is index 2 on the client.
        CarInfo car3 = user.UnlockCar(3);
        car3.KWLevel = 4;
        car3.NitroLevel = 2;
        user.Achievements.Add(new AchievementsInfo { AchievementCode = "A_Flip", UserId = user.Id });
        server.State.MessagesOfTheDay[0].Message = "New track";

        Assert.True(PlayerLoopRunner.RunCoroutine(GameSettings.Instance.LoadUserInfoAsync(), 20f));

        GameSettings settings = GameSettings.Instance;
        Assert.True(settings.UserSettingsLoaded);
        Assert.Equal(12345 + 3000, settings.MyMoney.Coins); // the third day in a row pays "G_3000"
        Assert.Equal(67, settings.MyMoney.Diamonds);
        Assert.Equal(user.Id, settings.PlayerId);
        Assert.Equal(user.Guid, settings.PlayerGuid);
        Assert.Equal("Racer", settings.PlayerName);
        Assert.Equal(3, settings.DailyRewards.DaysOnlineInARow);
        Assert.Equal(new[] { "G_3000", "G_5000", "D_10", "G_1000", "G_2000" },
            new[] { settings.DailyRewards.RewardDay1, settings.DailyRewards.RewardDay2, settings.DailyRewards.RewardDay3, settings.DailyRewards.RewardDay4, settings.DailyRewards.RewardDay5 });
        Assert.Equal("New track", settings.MessagesOfTheDay.Single().Message);

        Assert.Equal(3, Level.AvailableLevels[0].StarsReached);
        Assert.True(Level.AvailableLevels[0].ChestCollected);
        Assert.False(Level.AvailableLevels[1].IsLocked);
        Assert.Equal(1, Level.AvailableLevels[1].StarsReached);
        Assert.True(Level.AvailableLevels[2].IsLocked);
        Assert.False(Car.AvailableCars[2].IsLocked);
        Assert.True(Car.AvailableCars[1].IsLocked);
        // The client shows each server upgrade level one lower: KW 4 becomes 3, nitro 2 becomes 1,
        // and fuel, left unset, is 0.
        Assert.Equal(3, Car.AvailableCars[2].CurrentKWLevel);
        Assert.Equal(1, Car.AvailableCars[2].CurrentNitroLevel);
        Assert.Equal(0, Car.AvailableCars[2].CurrentFuelLevel);

        for (int c = 0; c < Car.AvailableCars.Length; c++)
        {
            Car car = Car.AvailableCars[c];
            AssertPrice("C" + (c + 1), car.Price);
            // Each car has ten levels for each of the five upgrades, priced under codes such as
            // "C1_K_1" for car 1, KW level 1.
            for (int l = 0; l < 10; l++)
            {
                AssertPrice(string.Format("C{0}_K_{1}", c + 1, l + 1), car.PriceKW[l]);
                AssertPrice(string.Format("C{0}_F_{1}", c + 1, l + 1), car.PriceFuel[l]);
                AssertPrice(string.Format("C{0}_W_{1}", c + 1, l + 1), car.PriceWheel[l]);
                AssertPrice(string.Format("C{0}_M_{1}", c + 1, l + 1), car.PriceMethane[l]);
                AssertPrice(string.Format("C{0}_N_{1}", c + 1, l + 1), car.PriceNitro[l]);
            }
        }
        for (int n = 1; n <= Level.LevelCount; n++)
        {
            Level level = Level.AvailableLevels[n - 1];
            AssertPrice("L" + n, level.Price);
            Assert.Equal(server.State.Price("L" + n + "_1S").P, level.Goal1Star);
            Assert.Equal(server.State.Price("L" + n + "_2S").P, level.Goal2Stars);
            Assert.Equal(server.State.Price("L" + n + "_3S").P, level.Goal3Stars);
            // The minimum and maximum multiplayer diamonds come from the third and fourth fields
            // of the price code itself, split at '_'; Single means each level must have exactly
            // one such code.
            string[] diamonds = server.State.Prices.Single(p => p.C.StartsWith("L" + n + "_M_")).C.Split('_');
            Assert.Equal(int.Parse(diamonds[2]), level.MultiplayerDiamondsMin);
            Assert.Equal(int.Parse(diamonds[3]), level.MultiplayerDiamondsMax);
        }
        Assert.Equal(Currency.Stars, Level.AvailableLevels[3].Price.Currency);
        for (int w = 0; w < 18; w++)
        {
            AssertPrice("W" + (w + 1), WheelOfFortune.Items[w].Coins);
        }
        foreach (Achievement achievement in settings.Achievements)
        {
            AssertPrice("A_" + achievement.AchievementType, achievement.Money);
            // Only the Flip achievement counts as completed, because it is the only one seeded on
            // the server user.
            Assert.Equal(achievement.AchievementType == AchievementType.Flip, achievement.Completed);
        }
    }

    [Fact]
    public void MoneyRefreshReadsTheServersCurrentCoinsAndDiamonds()
    {
        ServerUser user = NewUser("Banker");
        // The id and guid are set by hand without loading the profile, because the money refresh
        // identifies the player by them.
        GameSettings.Instance.PlayerId = user.Id;
        GameSettings.Instance.PlayerGuid = user.Guid;
        user.Coins = 4321;
        user.Diamonds = 12;

        Assert.True(PlayerLoopRunner.RunCoroutine(GameSettings.Instance.UpdateMoneyFromServer(), 20f));

        Assert.Equal(4321, GameSettings.Instance.MyMoney.Coins);
        Assert.Equal(12, GameSettings.Instance.MyMoney.Diamonds);
    }

    [Fact]
    public void AnUnreachableServerLeavesTheProfileUnloaded()
    {
        // Port 9 on loopback is unreachable; the coroutine still finishes, but the profile stays
        // marked as not loaded.
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:9");

        Assert.True(PlayerLoopRunner.RunCoroutine(GameSettings.Instance.LoadUserInfoAsync(), 20f));

        Assert.False(GameSettings.Instance.UserSettingsLoaded);
    }

    private void AssertPrice(string code, Money money)
    {
        // The server names each price's currency with one letter; a letter missing from this map
        // makes the lookup below throw and fails the test.
        var currencies = new Dictionary<string, Currency> { { "G", Currency.Coins }, { "D", Currency.Diamonds }, { "S", Currency.Stars }, { "T", Currency.Treasures }, { "M", Currency.MultiplayerGames } };
        PricesInfo price = server.State.Price(code);
        Assert.NotNull(money);
        Assert.Equal(price.P, money.Value);
        Assert.Equal(currencies[price.W], money.Currency);
    }
}
