/*
 * Holds the game's settings and player profile as a lazily created singleton, keeping local
 * options in Unity PlayerPrefs and filling server-side state from web requests. The first read of
 * Instance runs the constructor, which seeds achievements and builds the resolution list. It then
 * runs Load, which restores saved options, applies volume, resolution and quality, and picks the
 * UI language from the Steam client. LoadUserInfoAsync and UpdateMoneyFromServer are coroutines
 * that query the game server and copy the replies into this object and into the static car, level,
 * wheel-of-fortune and achievement tables. Save writes the local options back and reapplies the
 * sound volume.
 */
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets
{
    public class GameSettings
    {
        /// <summary>
        /// Sent as the appVersion query parameter when the full user profile is requested.
        /// </summary>
        public const int AppVersion = 5;
        /// <summary>
        /// Static list of selectable screen sizes, filled by CreateResolutions and addressed by
        /// ScreenResolutionIndex; it holds the local Resolution class, not Unity's.
        /// </summary>
        public static List<Resolution> Resolutions = new List<Resolution>();
        /// <summary>
        /// Private so the only instance comes from Instance; it creates the money object, turns on
        /// metric units, adds one achievement per type and builds Resolutions, which Load needs
        /// before it can pick a default resolution index.
        /// </summary>
        private GameSettings()
        {
            MyMoney = new MyMoney();
            UseMetricSystem = true;
            CreateAchievements();

            CreateResolutions();
        }

        /// <summary>
        /// Each entry's Index equals its position in the list, so the position found by name in
        /// SetResolutionAndQuality equals Index; Name is the value matched against ScreenQuality.
        /// </summary>
        public static readonly List<QualitySetting> AvailableQualitySettings = 
            new List<QualitySetting>(){
                 new QualitySetting() {Index = 0, Name = "Fastest", ResourceKey="Low"},
                  new QualitySetting() { Index = 1, Name = "Simple", ResourceKey="Medium" },
                  new QualitySetting() {Index = 2, Name = "Beautiful", ResourceKey="High" },
                 new QualitySetting() { Index = 3, Name = "Fantastic", ResourceKey="Excellent" }
            };
     
        private float _soundVolume;
        /// <summary>
        /// Setting the volume also pushes it to the global AudioListener at once, so Load's
        /// assignment takes effect without a separate call.
        /// </summary>
        public float SoundVolume
        {
            get
            {
                return _soundVolume;
            }
            set
            {
                _soundVolume = value;
                SetSoundVolume();
            }
        }

        private float _musicVolume;
        /// <summary>
        /// Storing a new value asks the background music object to update its status, but only when
        /// that object exists; otherwise the value is just stored.
        /// </summary>
        public float MusicVolume
        {
            get
            {
                return _musicVolume;
            }
            set
            {
                _musicVolume = value;
                if (BackgroundMusic.Instance != null)
                {
                    BackgroundMusic.Instance.UpdateMusicStatus();
                }
            }
        }

        public bool ExtendedControls { get; set; }
        public bool InvertControls { get; set; }
        public bool PushNotifications { get; set; }
        public int ScreenResolutionIndex { get; set; }
        public string ScreenQuality { get; set; }
        public int ScreenQualityIndex { get; set; }
        public bool AutoScreenQuality { get; set; }
        public bool HighQualityWater { get; set; }
        public bool DisableImageEffects { get; set; }
        public MyMoney MyMoney { get; set; }
        public int PlayerId { get; set; }
        public string PlayerGuid { get; set; }
        public string PlayerName { get; set; }
        public int UserNameChangedCount { get; set; }
        public int UserNameMaxChangeCount { get; set; }
        public string PlayerCountry { get; set; }
        public string NotificationChannelUri { get; set; }
        public string OneSignalPlayerId { get; set; }
        public List<Achievement> Achievements { get; set; }
        public int LastLevelSelected { get; set; }
        public int LastCarSelected { get; set; }
        public bool UseMetricSystem { get; set; }
        /// <summary>
        /// Becomes true only after a server reply has been fully applied; any early exit or
        /// exception in LoadUserInfoAsync leaves it false.
        /// </summary>
        public bool UserSettingsLoaded { get; set; }
        public List<ShowHelpType> HelpShown { get; set; }
        /// <summary>
        /// DailyRewards and MessagesOfTheDay have private setters and are filled only from the
        /// server reply in LoadUserInfoAsync.
        /// </summary>
        public DailyRewards DailyRewards { get; private set; }
        public int TotalTimePlayedInSeconds { get; set; }
        public int TotalDistanceInMeter { get; set; }
        public int TotalJumpWidth { get; set; }
        public int TotalJumpHeight { get; set; }
        public bool UserIsLocked { get; set; }
        public MessageOfTheDay[] MessagesOfTheDay { get; private set; }
        public bool HideAds { get; set; }
        public bool MagnetUpgraded { get; set; }
        public bool FirstHelpShown { get; set; }
        public int LastTimeRateAppShown { get; set; }
        public bool DontRateApp { get; set; }
        public bool IsMobile { get; set; }
        public bool IsXBox { get; set; }
        public string FacebookId { get; set; }
        public int LastNewsIdShown { get; set; }
        public int HallOfFamePosition { get; set; }
        public bool MaximumMultiplayerGamesReached { get; set; }
        public int MultiplayerGamesPlayed { get; set; }
        public int MultiplayerGamesWon { get; set; }
        /// <summary>
        /// A public field rather than a property; LoadUserInfoAsync replaces it and then computes
        /// each entry's LevelStarted.
        /// </summary>
        public MultiPlayerListEntry[] MultiPlayerGameList;
        public AwardListEntry WeeklyAward { get; set; }
        public bool SpecialOfferExists { get; set; }
        public int LastTimeInternalAdShown { get; set; }
        public DateTime SpecialOfferEndDate { get; set; }

        private static GameSettings instance;

        /// <summary>
        /// Lazily creates the singleton on first access. The field is assigned before Load runs, so
        /// code inside Load that reads Instance, such as SetSoundVolume through the SoundVolume
        /// setter, gets this same object instead of building a second one.
        /// </summary>
        public static GameSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameSettings();
                    instance.Load();
                }
                return instance;
            }
        }

        /// <summary>
        /// Adds a not-completed entry for every AchievementType except Unknown that has none yet,
        /// so repeated calls never create duplicates and existing entries keep their state.
        /// </summary>
        private void CreateAchievements()
        {
            if (Achievements == null)
            {
                Achievements = new List<Achievement>();
            }

            foreach (AchievementType value in Enum.GetValues(typeof(AchievementType)))
            {
                if (value != AchievementType.Unknown && Achievements.FirstOrDefault(x => x.AchievementType == value) == null)
                {
                    Achievements.Add(new Achievement()
                    {
                        AchievementType = value,
                        Completed = false
                    });
                }
            }
        }

        /// <summary>
        /// Booleans are stored as 1 or 0 under fixed keys that Load reads back; PlayerPrefs.Save
        /// flushes them to disk before the volume is reapplied.
        /// </summary>
        internal void Save()
        {
            PlayerPrefs.SetInt("ExtendedControls", ExtendedControls ? 1 : 0);
            PlayerPrefs.SetInt("InvertControls", InvertControls ? 1 : 0);
            PlayerPrefs.SetInt("LastCarIndex", LastCarSelected);
            PlayerPrefs.SetInt("LastLevelIndex", LastLevelSelected);
            PlayerPrefs.SetInt("PlayerId", PlayerId);
            PlayerPrefs.SetString("PlayerGuid", PlayerGuid);
            PlayerPrefs.SetString("ScreenQuality", ScreenQuality);
            PlayerPrefs.SetInt("AutoScreenQuality", AutoScreenQuality ? 1 : 0);
            PlayerPrefs.SetInt("ScreenResolutionIndex", ScreenResolutionIndex);
            PlayerPrefs.SetInt("HighQualityWater", HighQualityWater ? 1 : 0);
            PlayerPrefs.SetFloat("SoundVolume", SoundVolume);
            PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
            PlayerPrefs.SetInt("FirstHelpShown", FirstHelpShown ? 1 : 0);
            PlayerPrefs.SetInt("DontRateApp", DontRateApp ? 1 : 0);
            PlayerPrefs.SetInt("LastTimeRateAppShown", LastTimeRateAppShown);
            PlayerPrefs.SetInt("LastNewsIdShown", LastNewsIdShown);
            PlayerPrefs.SetInt("LastTimeInternalAdShown", LastTimeInternalAdShown);
            // Only shown help types are written, with value 1; a key already set is not reset to 0
            // here, so a type once shown stays shown on the next Load.
            foreach (ShowHelpType helpType in HelpShown)
            {
                PlayerPrefs.SetInt("ShowHelp" + helpType.ToString(), 1);
            }

            PlayerPrefs.Save();

            SetSoundVolume();

        }

        /// <summary>
        /// Restores every value Save writes, using defaults when a key is missing, then applies
        /// volume, resolution and quality; it relies on CreateResolutions having filled Resolutions
        /// and set IsMobile.
        /// </summary>
        private void Load()
        {
            // GetInt returns 0 for a missing key, so these options start as false on a fresh
            // install.
            ExtendedControls = PlayerPrefs.GetInt("ExtendedControls") == 1 ? true : false;
            InvertControls = PlayerPrefs.GetInt("InvertControls") == 1 ? true : false;
            LastCarSelected = PlayerPrefs.GetInt("LastCarIndex", 0);
            LastLevelSelected = PlayerPrefs.GetInt("LastLevelIndex", 0);
            LastNewsIdShown = PlayerPrefs.GetInt("LastNewsIdShown", 0);
            int defaultScreenResolutionIndex;

            // The default index is the entry 1280 pixels wide on mobile, otherwise the entry
            // matching the monitor's current resolution; FindIndex gives -1 when none matches, and
            // the range check in SetResolutionAndQuality then skips the change.
            if (IsMobile)
            {
                defaultScreenResolutionIndex = Resolutions.FindIndex(x => x.Width == 1280);
            }
            else
            {
                defaultScreenResolutionIndex = Resolutions.FindIndex(x => x.Width == Screen.currentResolution.width && x.Height == Screen.currentResolution.height);
            }
            ScreenResolutionIndex = PlayerPrefs.GetInt("ScreenResolutionIndex", defaultScreenResolutionIndex);
            // Without a saved value the default is the name of Unity's currently active quality
            // level.
            ScreenQuality = PlayerPrefs.GetString("ScreenQuality", QualitySettings.names[QualitySettings.GetQualityLevel()]);
            HighQualityWater = PlayerPrefs.GetInt("HighQualityWater", 0) == 1 ? true : false;
            // Unlike the other flags, automatic quality defaults to on: a missing key yields 1 and
            // therefore true.
            AutoScreenQuality = PlayerPrefs.GetInt("AutoScreenQuality", 1) == 1 ? true : false;
            SoundVolume = PlayerPrefs.GetFloat("SoundVolume", 1f);
            MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 1f);
            // Rebuilt from scratch on every load: each ShowHelpType whose key, "ShowHelp" followed
            // by the enum name, holds 1 is added back.
            HelpShown = new List<ShowHelpType>();
            FirstHelpShown = PlayerPrefs.GetInt("FirstHelpShown", 0) == 1 ? true : false;
            DontRateApp = PlayerPrefs.GetInt("DontRateApp", 0) == 1 ? true : false;
            LastTimeRateAppShown = PlayerPrefs.GetInt("LastTimeRateAppShown", 0);
            LastTimeInternalAdShown = PlayerPrefs.GetInt("LastTimeInternalAdShown", 0);

            foreach (ShowHelpType helpType in Enum.GetValues(typeof(ShowHelpType)))
            {
                if (PlayerPrefs.GetInt("ShowHelp" + helpType.ToString(), 0) == 1)
                {
                    HelpShown.Add(helpType);
                }
            }

            PlayerId = PlayerPrefs.GetInt("PlayerId");
            PlayerGuid = PlayerPrefs.GetString("PlayerGuid");

            SetSoundVolume();
            SetResolutionAndQuality();
            // The Steam client's UI language picks the localization: the value german selects de
            // and anything else en; LoadUserInfoAsync sends the same code to the server.
            if (SteamUtils.GetSteamUILanguage() == "german")
            {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("de");
            }
            else
            {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
            }
        }

        /// <summary>
        /// Coroutine that fetches the player's profile, so the caller must run it as a coroutine.
        /// It waits for notification channel registration, sends the Steam ID, app version,
        /// language, client date, escaped persona name and a hash, and applies the reply. All waits
        /// happen before the try block because C# forbids yield return inside a try that has a
        /// catch; yield break is allowed there.
        /// </summary>
        internal IEnumerator LoadUserInfoAsync()
        {
            yield return Notifications.RegisterNotificationChannel();
            // Client date as a four-digit year, two-digit month and two-digit day, zero-padded and
            // joined by hyphens.
            string currentDate = string.Format("{0:D4}-{1:D2}-{2:D2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

            WWW userInfoData = new WWW(string.Format("https://game-api.example/xracer25d/api/UserSteam?SteamId={0}&appVersion={1}&language={2}&ClientDate={3}&PlayerName={4}&Country={5}&HashValue={6}",
                       SteamUser.GetSteamID().ToString(), 
                       AppVersion, 
                       SteamUtils.GetSteamUILanguage() == "german" ? "de" : "en",
                       currentDate,
                        WWW.EscapeURL(SteamFriends.GetPersonaName()),
                        string.Empty,
                       WWW.EscapeURL(HashCommonFunctions.ComputeHash(SteamUser.GetSteamID().ToString())))

                   );
            // Times the wait for the response; the time is logged only when the reply has text.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            yield return userInfoData;
            try
            {
                // An empty reply ends the coroutine with nothing changed and UserSettingsLoaded
                // still false.
                if (string.IsNullOrEmpty(userInfoData.text))
                {
                    yield break;
                }

                stopwatch.Stop();
                Debug.Log("Get User Info: " + stopwatch.ElapsedMilliseconds);


                // The first and last characters of the body are dropped before decompression: for
                // a body of length 10, Substring(1, 8) keeps characters 1 through 8. The result is
                // then decrypted and parsed as a JSON UserInfo.
                string response = Crypt.DecompressString(userInfoData.text.Substring(1, userInfoData.text.Length - 2));
                string decryptedText = Crypt.DecryptStringAES(response, string.Empty);
                UserInfo userInfo = JsonUtility.FromJson<UserInfo>(decryptedText);

                // A negative result code ends the coroutine before any field is touched.
                if (userInfo.ResultValue < 0)
                {
                    yield break;
                }
                // Instance and this are the same object when the coroutine is started on the
                // singleton, so both forms write the same fields.
                Instance.MyMoney.Coins = userInfo.Coins;
                Instance.MyMoney.Diamonds = userInfo.Diamonds;
                Instance.PlayerId = userInfo.PlayerId;
                Instance.PlayerName = userInfo.PlayerName;
                this.PlayerGuid = userInfo.PlayerGuid;
                this.PlayerCountry = userInfo.Country;
                this.FacebookId = userInfo.FacebookId;
                this.UserNameChangedCount = userInfo.UserNameChangedCount;
                this.UserNameMaxChangeCount = userInfo.UserNameMaxChangeCount;
                Instance.TotalTimePlayedInSeconds = userInfo.TotalTime;
                Instance.TotalDistanceInMeter = userInfo.TotalDistance;
                Instance.TotalJumpWidth = userInfo.TotalJumpWidth;
                Instance.TotalJumpHeight = userInfo.TotalJumpHeight;
                Instance.HideAds = userInfo.NoAds;
                Instance.MagnetUpgraded = userInfo.MagnetUpgraded;
                Instance.UserIsLocked = userInfo.IsLocked;
                Instance.MessagesOfTheDay = userInfo.MessagesOfTheDay;
                Instance.MultiPlayerGameList = userInfo.MultiPlayerGameList;
                Instance.MaximumMultiplayerGamesReached = userInfo.MaximumMultiplayerGamesReached;
                Instance.HallOfFamePosition = userInfo.MultiplayerHighscorePos;
                Instance.MultiplayerGamesPlayed = userInfo.MultiPlayerGamesPlayed;
                Instance.MultiplayerGamesWon = userInfo.MultiPlayerGamesWon;
                Instance.PushNotifications = !userInfo.NotificationsDisabled;
                Instance.UseMetricSystem = userInfo.UseMetricSystem;

                WeeklyAward = userInfo.AwardEntry;
                // The server sends the remaining seconds, which become a local end time: 3600
                // gives one hour after now.
                WeeklyAward.AwardEndDate = DateTime.Now + TimeSpan.FromSeconds(userInfo.AwardEntry.AwardEndTimeSeconds);

                SpecialOfferExists = userInfo.SpecialOfferExists;
                SpecialOfferEndDate = DateTime.Now + TimeSpan.FromSeconds(userInfo.SpecialOfferSecondsRemaining);

                // Each game's start time is worked out backwards from the seconds elapsed since it
                // began, so 120 gives two minutes before now.
                foreach (var item in MultiPlayerGameList)
                {
                    item.LevelStarted = DateTime.Now - TimeSpan.FromSeconds(item.SecondsSinceStart);
                }

                // Server level indices are 1-based, so level 1 addresses element 0; only listed
                // levels are unlocked, and the others keep their current state.
                foreach (LevelInfo info in userInfo.Levels)
                {
                    Level.AvailableLevels[info.LevelIndex - 1].IsLocked = false;
                    Level.AvailableLevels[info.LevelIndex - 1].StarsReached = info.Stars;
                    Level.AvailableLevels[info.LevelIndex - 1].ChestCollected = info.ChestFound == 1 ? true : false;
                }

                // Car indices are 1-based like level indices, and upgrade levels are shifted to
                // 0-based too, so a KWLevel of 3 becomes CurrentKWLevel 2.
                foreach (CarInfo info in userInfo.Cars)
                {
                    Car.AvailableCars[info.CarIndex - 1].IsLocked = false;
                    Car.AvailableCars[info.CarIndex - 1].CurrentKWLevel = info.KWLevel - 1;
                    Car.AvailableCars[info.CarIndex - 1].CurrentFuelLevel = info.FuelLevel - 1;
                    Car.AvailableCars[info.CarIndex - 1].CurrentGripLevel = info.WheelLevel - 1;
                    Car.AvailableCars[info.CarIndex - 1].CurrentNitroLevel = info.NitroLevel - 1;
                    Car.AvailableCars[info.CarIndex - 1].CurrentMethaneLevel = info.MethaneLevel - 1;
                }

                // Each code in C starts with a letter choosing the target and a 1-based number,
                // with further parts split on underscores; P and W are handed to Money.Parse. C3
                // sets car 3's price at index 2, C3_K_2 sets its PriceKW[1], and F, W, M and N
                // pick the fuel, wheel, methane and nitro prices the same way.
                foreach (PricesInfo item in userInfo.Prices)
                {
                    if (item.C.StartsWith("C"))
                    {
                        string[] items = item.C.Split('_');
                        int index = Convert.ToInt32(items[0].Substring(1)) - 1;

                        if (items.Length == 1)
                        {
                            Car.AvailableCars[index].Price = Money.Parse(item.P, item.W);
                        }
                        else
                        {
                            // The third part is the 1-based upgrade level, so C3_F_1 writes
                            // PriceFuel[0].
                            int upgradeLevel = Convert.ToInt32(items[2]) - 1;
                            if (items[1] == "K")
                            {
                                Car.AvailableCars[index].PriceKW[upgradeLevel] = Money.Parse(item.P, item.W);
                            }

                            if (items[1] == "F")
                            {
                                Car.AvailableCars[index].PriceFuel[upgradeLevel] = Money.Parse(item.P, item.W);
                            }

                            if (items[1] == "W")
                            {
                                Car.AvailableCars[index].PriceWheel[upgradeLevel] = Money.Parse(item.P, item.W);
                            }

                            if (items[1] == "M")
                            {
                                Car.AvailableCars[index].PriceMethane[upgradeLevel] = Money.Parse(item.P, item.W);
                            }

                            if (items[1] == "N")
                            {
                                Car.AvailableCars[index].PriceNitro[upgradeLevel] = Money.Parse(item.P, item.W);
                            }
                        }
                    }
                    else if (item.C.StartsWith("L"))
                    {
                        // Level codes: L5 sets level 5's price; L5_1S, L5_2S and L5_3S store P as
                        // the one-, two- and three-star goals; L5_M_10_20 sets the multiplayer
                        // diamond range to 10 through 20.
                        string[] items = item.C.Split('_');
                        int index = Convert.ToInt32(items[0].Substring(1)) - 1;
                        if (items.Length == 1)
                        {
                            Level.AvailableLevels[index].Price = Money.Parse(item.P, item.W);
                        }
                        else if (items.Length == 2)
                        {
                            if (items[1] == "1S")
                            {
                                Level.AvailableLevels[index].Goal1Star = item.P;
                            }
                            else if (items[1] == "2S")
                            {
                                Level.AvailableLevels[index].Goal2Stars = item.P;
                            }
                            else if (items[1] == "3S")
                            {
                                Level.AvailableLevels[index].Goal3Stars = item.P;
                            }

                        }
                        else if (items.Length == 4 && items[1] == "M")
                        {
                            Level.AvailableLevels[index].MultiplayerDiamondsMin = Convert.ToInt32(items[2]);
                            Level.AvailableLevels[index].MultiplayerDiamondsMax = Convert.ToInt32(items[3]);
                        }
                    }
                    else if (item.C.StartsWith("W"))
                    {
                        // W4 replaces wheel-of-fortune slot 3 with a new item holding only the
                        // parsed coins.
                        string[] items = item.C.Split('_');
                        int index = Convert.ToInt32(items[0].Substring(1)) - 1;
                        WheelOfFortune.Items[index] = new WheelOfFortuneItem();
                        WheelOfFortune.Items[index].Coins = Money.Parse(item.P, item.W);

                    }
                    else if (item.C.StartsWith("A"))
                    {
                        // The achievement name is the part after the first underscore. A name that
                        // is not an AchievementType leaves Unknown, which CreateAchievements never
                        // adds, so the lookup finds nothing and that price is dropped.
                        string[] items = item.C.Split('_');
                        AchievementType achievementType = AchievementType.Unknown;
                        try
                        {
                            achievementType = (AchievementType)Enum.Parse(typeof(AchievementType), items[1]);
                        }
                        catch (ArgumentException)
                        {

                        }
                        Achievement achievement = Instance.Achievements.FirstOrDefault(x => x.AchievementType == achievementType);
                        if (achievement != null)
                        {
                            achievement.Money = Money.Parse(item.P, item.W);
                        }

                    }
                }

                foreach (AchievementsInfo info in userInfo.Achievements)
                {
                    // The achievement name is everything after the first two characters of the
                    // code. An unknown name makes Enum.Parse throw, and the outer catch then stops
                    // the rest of the method, so DailyRewards and UserSettingsLoaded are not set.
                    AchievementType achievementType = (AchievementType)Enum.Parse(typeof(AchievementType), info.AchievementCode.Substring(2));

                    var achievment = instance.Achievements.FirstOrDefault(x => x.AchievementType == achievementType);

                    achievment.Completed = true;
                }

                DailyRewards = userInfo.DailyRewards;
                // Set last, so it is true only when every part of the reply was applied without an
                // exception.
                UserSettingsLoaded = true;
            }
            catch(Exception ex)
            {
                // Errors are only logged; fields assigned before the failure keep their new
                // values.
                Debug.Log(ex);
            }
        }

        /// <summary>
        /// Fills the static Resolutions list. IsMobile is set to false first, and Load reads it
        /// afterwards. UnityEngine.Resolution is spelled out because the local Resolution class has
        /// the same name.
        /// </summary>
        private void CreateResolutions()
        {
            IsMobile = false;

            if(!IsMobile && !IsXBox)
            {
                foreach (UnityEngine.Resolution res in Screen.resolutions)
                {
                    
                        Resolutions.Add(new Resolution() { Width = res.width, Height = res.height});
                   
                }
            }
            else
            {
                // In this branch heights come from the current window's aspect ratio: a 1920 by
                // 1080 window gives a ratio of about 1.778, so width 1280 gets height 720 and
                // width 1366 gets 768 after truncation.
                double ratio = (double)Screen.width / Screen.height;
                Resolutions.Add(new Resolution() { Width = 800, Height = (int)(800.0/ratio) });
                Resolutions.Add(new Resolution() { Width = 1024, Height = (int)(1024.0 / ratio) });
                Resolutions.Add(new Resolution() { Width = 1280, Height = (int)(1280.0 / ratio) });
                Resolutions.Add(new Resolution() { Width = 1366, Height = (int)(1366.0 / ratio) });
                Resolutions.Add(new Resolution() { Width = 1680, Height = (int)(1680.0 / ratio) });
                Resolutions.Add(new Resolution() { Width = 1920, Height = (int)(1920.0 / ratio) });
                Resolutions.Add(new Resolution() { Width = Screen.width, Height = Screen.height });
            }
        }

        /// <summary>
        /// Looks the ScreenQuality name up twice: among Unity's quality level names to apply it,
        /// and among AvailableQualitySettings to set ScreenQualityIndex. Either lookup gives -1
        /// when the name is absent.
        /// </summary>
        internal void SetResolutionAndQuality()
        {
            int qualityIndex = QualitySettings.names.ToList().FindIndex(x => x == ScreenQuality);
            int availableQualityIndex = AvailableQualitySettings.FindIndex(x => x.Name == ScreenQuality);

            ScreenQualityIndex = availableQualityIndex;

            QualitySettings.SetQualityLevel(qualityIndex);

            // The range check skips the resolution change for an index of -1 or one beyond the
            // list, for example when no entry matched the monitor in Load.
            if (ScreenResolutionIndex < Resolutions.Count && ScreenResolutionIndex >= 0)
            {
                Screen.SetResolution(Resolutions[ScreenResolutionIndex].Width, Resolutions[ScreenResolutionIndex].Height, true);
            }

            if(IsMobile)
            {
                Instance.DisableImageEffects = true;
            }
            else
            {
                // Image effects are turned off for Fastest (0) and Simple (1), and also for -1
                // when the name is not in AvailableQualitySettings; Beautiful and Fantastic keep
                // them on.
                Instance.DisableImageEffects = ScreenQualityIndex < 2;
            }
        }

        /// <summary>
        /// Applies the stored volume to Unity's global AudioListener volume, which scales all game
        /// audio.
        /// </summary>
        internal void SetSoundVolume()
        {
            AudioListener.volume = Instance.SoundVolume;
        }

        /// <summary>
        /// Coroutine that refreshes only coins and diamonds, identifying the player by PlayerId and
        /// PlayerGuid plus their hash. The reply is read as plain JSON, without the strip,
        /// decompress and decrypt steps of LoadUserInfoAsync.
        /// </summary>
        internal IEnumerator UpdateMoneyFromServer()
        {
            WWW userInfoData = new WWW(string.Format("https://game-api.example/xracer25d/api/UserMinimal?userId={0}&userGuid={1}&HashValue={2}",
                      Instance.PlayerId,
                      Instance.PlayerGuid,
                      WWW.EscapeURL(HashCommonFunctions.ComputeHash(Instance.PlayerId, Instance.PlayerGuid)))
                  );
            yield return userInfoData;
            UserMinimalInfo userInfo = JsonUtility.FromJson<UserMinimalInfo>(userInfoData.text);
            // Money is applied only when the reply parses and its result code is exactly 0,
            // stricter than the full load, which rejects only negative codes; otherwise the money
            // is left unchanged.
            if (userInfo != null && userInfo.ResultValue == 0)
            {
                Instance.MyMoney.Coins = userInfo.Coins;
                Instance.MyMoney.Diamonds = userInfo.Diamonds;

            }
        }
    }


    /// <summary>
    /// Quality choice matched by Name against ScreenQuality, whose Index is its position in
    /// AvailableQualitySettings.
    /// </summary>
    public class QualitySetting
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string ResourceKey { get; set; }
    }

    /// <summary>
    /// Local screen size type stored in Resolutions, separate from UnityEngine.Resolution.
    /// </summary>
    public class Resolution
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
