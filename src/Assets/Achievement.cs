using SmartLocalization;

namespace Assets
{
    /// <summary>
    /// The server sends achievements as codes "A_&lt;name&gt;", so the names must stay as they are.
    /// </summary>
    public enum AchievementType
    {
        Unknown,
        UnlockMultiplayer,
        RatedInGooglePlayStore,
        RatedInWindowsStore,
        DriveOneHour,
        DriveTenHours,
        Drive10KmTotal,
        Drive100KmTotal,
        Drive1000KmTotal,
        Upgrade1Time,
        Upgrade5Times,
        Upgrade10Times,
        Upgrade50Times,
        UpgradeAComponentComplete,
        UpgradeAllComponentsOfACar,
        BuyAllCars,
        PlayAMultiplayerGame,
        Play10MultiplayerGames,
        Play100MultiplayerGames,
        WinAMultiplayerGame,
        Win10MultiplayerGames,
        Win100MultiplayerGames,
        Facebook,
        HighJump,
        MegaHighJump,
        LongJump,
        MegaLongJump,
        Flip,
        DoubleFlip,
        FlipMania,
        BackFlip,
        DoubleBackFlip,
        BackFlipMania
    }

    /// <summary>
    /// One achievement of the player. Its reward comes from the server's price codes; until then it
    /// is worth no coins.
    /// </summary>
    public class Achievement
    {
        public Achievement()
        {
            Money = new Money(Currency.Coins, 0);
        }

        public AchievementType AchievementType { get; set; }
        public bool Completed { get; set; }
        public Money Money { get; set; }

        public string GetTitle()
        {
            return LanguageManager.Instance.GetTextValue(string.Format("Achievement{0}Title", AchievementType));
        }

        public string GetDescription()
        {
            return LanguageManager.Instance.GetTextValue(string.Format("Achievement{0}Description", AchievementType));
        }
    }
}
