using System.Linq;

namespace Assets
{
    /// <summary>
    /// A race track. Prices, star goals and multiplayer rewards come from the server's price codes
    /// and the unlocked levels from the player's profile; until then every level but the first is
    /// locked.
    /// </summary>
    public class Level
    {
        /// <summary>The level scenes' objects are named "Level1".."Level10"; the list is 1-based in use.</summary>
        public const int LevelCount = 10;

        public static Level[] AvailableLevels;
        public static Level BonusLevel;
        public static Level MultiplayerLevel1;

        static Level()
        {
            Init();
        }

        public Level(int index)
        {
            Name = "Level" + index;
            DisplayName = "Level " + index;
            IsLocked = true;
            Price = new Money(Currency.Coins, 0);
            PlayBackgroundMusic = true;
            AmbientLight = 1f;
            DirectionalLight = 1f;
            CameraXRotation = 10f;
            CameraYPosition = 2f;
            Gravity = -9.81f;
            SunRotation = 50f;
        }

        /// <summary>
        /// Builds the level list anew: all locked but the first, no stars, no chests.
        /// </summary>
        public static void Init()
        {
            AvailableLevels = Enumerable.Range(1, LevelCount).Select(i => new Level(i)).ToArray();
            AvailableLevels[0].IsLocked = false;
            BonusLevel = new Level(99) { IsLocked = false, IsHidden = true, DisplayName = "Bonus" };
            MultiplayerLevel1 = new Level(50) { IsLocked = false, IsHidden = true, IsMultiplayerLevelOnly = true };
        }

        /// <summary>The levels that the level lists show as cards, before the bonus level's card.</summary>
        public static int VisibleLevelCount
        {
            get { return AvailableLevels.Count(x => !x.IsHidden && !x.IsMultiplayerLevelOnly); }
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Sky { get; set; }
        public string SkyBox { get; set; }
        public string BackgroundSound { get; set; }

        public bool IsLocked { get; set; }
        public bool IsHidden { get; set; }
        public bool IsMultiplayerLevelOnly { get; set; }
        public bool ChestCollected { get; set; }
        public bool LightsAlwaysOn { get; set; }
        public bool PlayBackgroundMusic { get; set; }

        public int StarsReached { get; set; }
        public int Goal1Star { get; set; }
        public int Goal2Stars { get; set; }
        public int Goal3Stars { get; set; }
        public int MultiplayerDiamondsMin { get; set; }
        public int MultiplayerDiamondsMax { get; set; }

        public Money Price { get; set; }

        public float AmbientLight { get; set; }
        public float DirectionalLight { get; set; }
        public float CameraXRotation { get; set; }
        public float CameraYPosition { get; set; }
        /// <summary>0 means the camera may go as low as the car.</summary>
        public float MinimumCameraPosition { get; set; }
        public float DefaultSkyBoxRotation { get; set; }
        public float Gravity { get; set; }
        public float SunRotation { get; set; }
        /// <summary>When set, replaces the level factor that scales the points.</summary>
        public float? OverwriteLevelFactor { get; set; }
    }
}
