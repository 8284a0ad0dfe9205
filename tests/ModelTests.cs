/*
 * Checks the client model classes without opening a scene: settings persistence through
 * PlayerPrefs, Money parsing and arithmetic, car stats and upgrade prices, the GameStatus
 * checksum, and level indexing. TestSetup.NewProcessState resets the shared state, so the next
 * GameSettings.Instance or GameStatus.Instance starts as in a fresh launch, and each test that
 * touches these singletons calls it first.
 */
using System.Linq;
using System.Reflection;
using Assets;
using UnityEngine;
using Xunit;

public class ModelTests
{
    [Fact]
    public void SettingsSavedToPlayerPrefsLoadBackInANewProcess()
    {
        // Starting from a reset keeps values left by other tests out of the singleton.
        TestSetup.NewProcessState();
        GameSettings settings = GameSettings.Instance;
        settings.ExtendedControls = true;
        settings.LastCarSelected = 3;
        settings.LastLevelSelected = 2;
        settings.PlayerId = 42;
        settings.PlayerGuid = "4f1c";
        // Simple with Auto off must come back as quality index 1.
        settings.ScreenQuality = "Simple";
        settings.AutoScreenQuality = false;
        settings.SoundVolume = 0.25f;
        settings.MusicVolume = 0.5f;
        settings.HelpShown.Add(ShowHelpType.Nitro);
        settings.Save();

        // A second reset drops the in-memory instance, so everything read below comes from what
        // Save wrote.
        TestSetup.NewProcessState();
        GameSettings loaded = GameSettings.Instance;

        Assert.NotSame(settings, loaded);
        Assert.True(loaded.ExtendedControls);
        // InvertControls was never set and reads back false.
        Assert.False(loaded.InvertControls);
        Assert.Equal(3, loaded.LastCarSelected);
        Assert.Equal(2, loaded.LastLevelSelected);
        Assert.Equal(42, loaded.PlayerId);
        Assert.Equal("4f1c", loaded.PlayerGuid);
        Assert.False(loaded.AutoScreenQuality);
        Assert.Equal(1, loaded.ScreenQualityIndex);
        Assert.Equal(0.25f, loaded.SoundVolume);
        // Loading also applies the sound volume to the AudioListener.
        Assert.Equal(0.25f, AudioListener.volume);
        Assert.Equal(0.5f, loaded.MusicVolume);
        Assert.Equal(new[] { ShowHelpType.Nitro }, loaded.HelpShown);
    }

    [Fact]
    public void MoneyParsesPricesAndBalancesAddSubtractAndCompareOnlyTheirOwnCurrency()
    {
        // A price string is a currency letter, an underscore and the amount, with G for coins and
        // D for diamonds.
        Money coins = Money.Parse("G_100");
        Money diamonds = Money.Parse("D_5");
        Assert.Equal(Currency.Coins, coins.Currency);
        Assert.Equal(100, coins.Value);
        Assert.Equal(Currency.Diamonds, diamonds.Currency);
        Assert.Equal(5, diamonds.Value);
        // An unknown letter or a missing underscore gives null rather than an exception.
        Assert.Null(Money.Parse("T_5"));
        Assert.Null(Money.Parse("G100"));
        // The two-argument form takes the amount and the letter separately, with S for stars.
        Assert.Equal(Currency.Stars, Money.Parse(3, "S").Currency);
        Assert.Null(Money.Parse(3, "X"));

        var balance = new MyMoney { Coins = 150, Diamonds = 3 };
        // A price changes only its own currency. Spending 100 coins from 150 leaves 50, with the 3
        // diamonds unchanged, while adding 5 diamonds gives 8.
        MyMoney afterBuy = balance - coins;
        MyMoney afterReward = balance + diamonds;
        Assert.Equal(50, afterBuy.Coins);
        Assert.Equal(3, afterBuy.Diamonds);
        Assert.Equal(8, afterReward.Diamonds);
        // Two balances subtract field by field: 150 - 50 leaves 100 coins.
        Assert.Equal(100, (balance - afterBuy).Coins);

        // A price compares against the balance amount in its own currency: 100 coins against 150,
        // and 5 diamonds against 3.
        Assert.True(coins <= balance);
        Assert.True(coins < balance);
        Assert.False(coins > balance);
        Assert.True(diamonds > balance);
        Assert.False(diamonds <= balance);
        var stars = new Money(Currency.Stars, 5);
        // Against this balance, a stars price makes neither comparison true.
        Assert.False(stars <= balance);
        Assert.False(stars >= balance);
    }

    [Fact]
    public void CarStatsAndNextUpgradePricesFollowTheLevels()
    {
        // Upgrade prices are set to level times 100 coins so that the next price can be predicted.
        Car car = new CarGolf();
        for (int i = 0; i < car.PriceKW.Length; i++)
        {
            car.PriceKW[i] = new Money(Currency.Coins, i * 100);
        }

        // A new car starts at level 0, with 80 kW and a top speed of 180.
        Assert.Equal(80f, car.KW, 3);
        Assert.Equal(180, car.MaxSpeed);
        car.CurrentKWLevel = 5;
        car.CurrentFuelLevel = 3;
        car.CurrentGripLevel = 9;
        car.CurrentNitroLevel = 4;
        car.CurrentMethaneLevel = 1;

        // kW rises from 80 in steps of 50/9 per level, reaching 130 at level 9. Level 5 gives
        // about 107.8, and UpdateKW is the value one level higher.
        Assert.Equal(80f + 50f / 9 * 5, car.KW, 3);
        Assert.Equal(80f + 50f / 9 * 6, car.UpdateKW, 3);
        Assert.Equal(189, car.MaxSpeed);
        Assert.Equal(50f, car.MaxFuel, 3);
        Assert.Equal(1.1f, car.Grip, 3);
        Assert.Equal(5f, car.MaxNitro, 3);
        Assert.Equal(3f, car.UpdateMaxMethane, 3);
        // The next upgrade from level 5 costs PriceKW[6], which is 600 coins.
        Assert.Equal(600, car.UpdatePriceKW.Value);

        // At level 9 there is no next price, and grip, set to 9 above, also has none.
        car.CurrentKWLevel = 9;
        Assert.Null(car.UpdatePriceKW);
        Assert.Null(car.UpdatePriceGrip);
        Assert.Equal(14, Car.AvailableCars.Select(c => c.Name).Distinct().Count());
        // Every car has a proper min/max range for kW and fuel and starts locked.
        Assert.All(Car.AvailableCars, c => Assert.True(c.MinKWValue < c.MaxKWValue && c.MinFuelValue < c.MaxFuelValue && c.IsLocked));
    }

    [Fact]
    public void VerifyChecksumFlagsAValueChangedBehindItsChecksum()
    {
        TestSetup.NewProcessState();
        GameStatus status = GameStatus.Instance;
        status.MaxDistance = 120;
        status.LevelMoney = 50;
        status.LevelDiamonds = 2;

        Assert.True(status.VerifyChecksum());
        Assert.False(status.HackDetected);

        // Writing the private field directly bypasses the property, so the stored checksum no
        // longer matches the value.
        typeof(GameStatus).GetField("levelMoney", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(status, 5000);

        // A failed verification also sets HackDetected.
        Assert.False(status.VerifyChecksum());
        Assert.True(status.HackDetected);
    }

    [Fact]
    public void LevelListOpensOnlyTheFirstAndCurrentLevelMapsBonusAndMultiplayerIndexes()
    {
        TestSetup.NewProcessState();

        // Level names run Level1, Level2 and so on, in order.
        Assert.Equal(Enumerable.Range(1, Level.AvailableLevels.Length).Select(i => "Level" + i), Level.AvailableLevels.Select(l => l.Name));
        Assert.False(Level.AvailableLevels[0].IsLocked);
        // Every level after the first starts locked and carries a price.
        Assert.All(Level.AvailableLevels.Skip(1), l => Assert.True(l.IsLocked && l.Price != null));
        Assert.Equal(Level.AvailableLevels.Length, Level.VisibleLevelCount);

        GameStatus status = GameStatus.Instance;
        // CurrentLevelIndex is 1-based, so 3 selects AvailableLevels[2].
        status.CurrentLevelIndex = 3;
        Assert.Same(Level.AvailableLevels[2], status.CurrentLevel);
        // Index 99 is the bonus level, which counts as level 3 for the coin factor.
        status.CurrentLevelIndex = 99;
        Assert.Same(Level.BonusLevel, status.CurrentLevel);
        Assert.True(status.IsBonusLevel);
        Assert.Equal(3, status.LevelIndexForCoinFactor);
        // Index 50 selects the first multiplayer level and keeps its own index for the coin
        // factor.
        status.CurrentLevelIndex = 50;
        Assert.Same(Level.MultiplayerLevel1, status.CurrentLevel);
        Assert.Equal(50, status.LevelIndexForCoinFactor);
    }
}
