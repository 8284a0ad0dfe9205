// Stand-in for the game's server: its state, in memory or kept in a JSON file (users with their levels, cars,
// achievements and friends, the price table, daily rewards, messages of the day, the weekly challenge, scores, games,
// multiplayer games, the special offer).
// The per-user records are the game's own JSON records (Assets.LevelInfo, CarInfo, AchievementsInfo, PricesInfo).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Assets;

namespace GameServer
{
    /// <summary>A player as the server keeps it.</summary>
    public class ServerUser
    {
        public int Id;
        public string Guid = System.Guid.NewGuid().ToString();
        public string SteamId, FacebookId, Name, Country;
        public int Coins, Diamonds;
        public bool IsLocked, NoAds, MagnetUpgraded, NotificationsDisabled;
        public bool UseMetricSystem = true;
        public int NameChangedCount;
        /// <summary>The last day (the client's date) the profile was loaded, and the days in a row up to it.</summary>
        public DateTime LastOnlineDay = DateTime.Today;
        public int DaysOnlineInARow = 1;
        public int TotalTime, TotalDistance, TotalJumpWidth, TotalJumpHeight;
        public List<LevelInfo> Levels = new List<LevelInfo>();
        public List<CarInfo> Cars = new List<CarInfo>();
        public List<AchievementsInfo> Achievements = new List<AchievementsInfo>();
        public HashSet<int> Friends = new HashSet<int>();
        public HashSet<string> Transactions = new HashSet<string>();
        public int EloPoints = 1000;
        public int MultiplayerGamesPlayed, MultiplayerGamesWon;
        /// <summary>The Monday of the last week whose challenge prize was paid.</summary>
        public DateTime WeeklyAwardPaid;

        public LevelInfo Level(int index)
        {
            return Levels.FirstOrDefault(l => l.LevelIndex == index);
        }

        public CarInfo Car(int index)
        {
            return Cars.FirstOrDefault(c => c.CarIndex == index);
        }

        /// <summary>Opens a level (1-based) without stars; gives the existing record if it is open.</summary>
        public LevelInfo UnlockLevel(int index)
        {
            LevelInfo level = Level(index);
            if (level == null)
            {
                level = new LevelInfo { LevelIndex = index };
                Levels.Add(level);
            }
            return level;
        }

        /// <summary>Opens a car (1-based) with every component at upgrade level 1.</summary>
        public CarInfo UnlockCar(int index)
        {
            CarInfo car = Car(index);
            if (car == null)
            {
                car = new CarInfo { CarIndex = index, KWLevel = 1, FuelLevel = 1, WheelLevel = 1, NitroLevel = 1, MethaneLevel = 1, HandlingLevel = 1 };
                Cars.Add(car);
            }
            return car;
        }

        public bool IsZombie
        {
            get { return DateTime.Today - LastOnlineDay > TimeSpan.FromDays(30); }
        }
    }

    /// <summary>A single-player game from its start (Game GET) to its end (Game POST) and the wheel of fortune after it.</summary>
    public class PlayedGame
    {
        public string Guid;
        public int UserId, Level, Points, Stars, WheelPosition;
        public bool Ended, AdRewarded;
    }

    public class Score
    {
        public int UserId, Level, Points, Distance;
        public DateTime Date;
    }

    /// <summary>A race of player 1 against player 2's later run on player 1's recording. Points are null until that player ends.</summary>
    public class MultiplayerGame
    {
        public string Id = Guid.NewGuid().ToString();
        public int Player1Id, Player2Id, LevelIndex, Player1CarIndex, Player2CarIndex, PriceDiamonds;
        public int? Player1Points, Player2Points;
        public string Player1Data = string.Empty, Player2Data = string.Empty;
        public bool Player2Started, Completed;
        /// <summary>Each player's Elo points won (or lost) in this game, once it is completed.</summary>
        public int Player1EloChange, Player2EloChange;
        public DateTime Started = DateTime.Now, CompletedAt;
        /// <summary>Players who have seen the completed result; until then it is listed as new.</summary>
        public HashSet<int> SeenBy = new HashSet<int>();

        public bool Involves(int userId)
        {
            return Player1Id == userId || Player2Id == userId;
        }
    }

    public class ServerState
    {
        public const int CarCount = 14, LevelCount = 10, BonusLevel = 99, WheelItemCount = 18, MaxOpenMultiplayerGames = 10, UserNameMaxChangeCount = 3;

        public int StartCoins = 1000, StartDiamonds = 10;
        public List<ServerUser> Users = new List<ServerUser>();
        /// <summary>The price table as the codes GameSettings.LoadUserInfoAsync parses.</summary>
        public List<PricesInfo> Prices = DefaultPrices();
        /// <summary>The daily reward of day n in a row is entry (n - 1) % 5.</summary>
        public List<string> DailyRewards = new List<string> { "G_1000", "G_2000", "G_3000", "G_5000", "D_10" };
        public List<MessageOfTheDay> MessagesOfTheDay = new List<MessageOfTheDay> { new MessageOfTheDay { Message = "Welcome back to the race!" } };
        /// <summary>The weekly challenge: meters driven in the week.</summary>
        public AwardListEntry WeeklyAward = new AwardListEntry { AwardType = 1, AwardGoalValue = 10000, AwardPriceGoldValue = 50000, AwardPriceDiamondValue = 50, Text = "Drive 10,000 m this week." };
        public List<Score> Scores = new List<Score>();
        public Dictionary<string, PlayedGame> Games = new Dictionary<string, PlayedGame>();
        public List<MultiplayerGame> MultiplayerGames = new List<MultiplayerGame>();
        /// <summary>The end of the running special offer (the shop's special prices); null when none runs.</summary>
        public DateTime? SpecialOfferEnd;
        internal readonly Random Random = new Random();
        private static readonly JsonSerializerOptions JsonFileOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        private string file;

        /// <summary>The state kept in the JSON file that the setting GAME_SERVER_STATE names, loaded where the file exists;
        /// unset, a new state in memory only.</summary>
        public static ServerState FromSettings()
        {
            string file = Environment.GetEnvironmentVariable("GAME_SERVER_STATE");
            ServerState state = string.IsNullOrEmpty(file) || !File.Exists(file) ? new ServerState() : JsonSerializer.Deserialize<ServerState>(File.ReadAllText(file), JsonFileOptions);
            state.file = string.IsNullOrEmpty(file) ? null : file;
            return state;
        }

        /// <summary>Writes the state to its file, if it has one.</summary>
        internal void Save()
        {
            if (file != null)
            {
                File.WriteAllText(file, JsonSerializer.Serialize(this, JsonFileOptions));
            }
        }

        /// <summary>A new user: start money, level 1 and car 1 open; a taken name gets a number.</summary>
        public ServerUser CreateUser(string name, string steamId, string country)
        {
            name = string.IsNullOrWhiteSpace(name) ? "Player" : name.Trim();
            string unique = name;
            for (int k = 2; NameTaken(unique, 0); k++)
            {
                unique = name + k;
            }
            var user = new ServerUser { Id = Users.Select(u => u.Id).DefaultIfEmpty(0).Max() + 1, Name = unique, SteamId = steamId, Country = country ?? string.Empty, Coins = StartCoins, Diamonds = StartDiamonds };
            user.UnlockLevel(1);
            user.UnlockCar(1);
            Users.Add(user);
            return user;
        }

        public ServerUser User(int id)
        {
            return Users.FirstOrDefault(u => u.Id == id);
        }

        public bool NameTaken(string name, int exceptUserId)
        {
            return Users.Any(u => u.Id != exceptUserId && string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public PricesInfo Price(string code)
        {
            return Prices.FirstOrDefault(p => p.C == code);
        }

        /// <summary>Takes a coin or diamond price: "0" paid, "-2" not enough money, "-4" not sold for money.</summary>
        internal string Pay(ServerUser user, PricesInfo price)
        {
            if (price == null || (price.W != "G" && price.W != "D"))
            {
                return "-4";
            }
            if ((price.W == "G" ? user.Coins : user.Diamonds) < price.P)
            {
                return "-2";
            }
            Credit(user, price.W, -price.P);
            return "0";
        }

        internal static void Credit(ServerUser user, string currency, int value)
        {
            if (currency == "G")
            {
                user.Coins += value;
            }
            else if (currency == "D")
            {
                user.Diamonds += value;
            }
        }

        /// <summary>Credits a reward written as "G_1000" or "D_10".</summary>
        internal static void Credit(ServerUser user, string reward)
        {
            string[] parts = reward.Split('_');
            Credit(user, parts[0], int.Parse(parts[1]));
        }

        internal string DailyReward(int day)
        {
            return DailyRewards[(day - 1) % DailyRewards.Count];
        }

        /// <summary>Stars of a level run: one per goal (L&lt;n&gt;_1S, _2S, _3S) reached.</summary>
        internal int Stars(int level, int points)
        {
            return new[] { "_1S", "_2S", "_3S" }.Count(goal => Price("L" + level + goal) != null && points >= Price("L" + level + goal).P);
        }

        /// <summary>Opens the levels priced in stars, treasure chests or multiplayer games once the user has them.</summary>
        internal void UnlockEarnedLevels(ServerUser user)
        {
            for (int n = 2; n <= LevelCount; n++)
            {
                PricesInfo price = Price("L" + n);
                int have = price == null ? -1 : price.W == "S" ? user.Levels.Sum(l => l.Stars) : price.W == "T" ? user.Levels.Count(l => l.ChestFound == 1) : price.W == "M" ? user.MultiplayerGamesPlayed : -1;
                if (have >= price?.P)
                {
                    user.UnlockLevel(n);
                }
            }
        }

        /// <summary>A multiplayer game between the two that player 1 has raced and player 2 not yet.</summary>
        internal MultiplayerGame OpenGameBetween(int userId1, int userId2)
        {
            return MultiplayerGames.FirstOrDefault(g => !g.Completed && g.Player1Points != null && g.Involves(userId1) && g.Involves(userId2));
        }

        internal int OpenGamesStartedBy(ServerUser user)
        {
            return MultiplayerGames.Count(g => !g.Completed && g.Player1Points != null && g.Player1Id == user.Id);
        }

        /// <summary>Hall of fame: the players of multiplayer games by Elo points; equal points share a position.</summary>
        internal List<ServerUser> EloRanking()
        {
            return Users.Where(u => u.MultiplayerGamesPlayed > 0).OrderByDescending(u => u.EloPoints).ToList();
        }

        internal int EloPosition(ServerUser user)
        {
            return user.MultiplayerGamesPlayed == 0 ? 0 : 1 + EloRanking().Count(u => u.EloPoints > user.EloPoints);
        }

        internal static DateTime ThisWeek
        {
            get { return DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7)); }
        }

        /// <summary>The weekly challenge's progress: the meters the user drove this week.</summary>
        internal int WeeklyValue(ServerUser user)
        {
            return Scores.Where(s => s.UserId == user.Id && s.Date >= ThisWeek).Sum(s => s.Distance);
        }

        /// <summary>Cars C1..C14 with upgrade levels 1..10 per component, levels L1..L10 (priced in G, D, S stars, T chests,
        /// M multiplayer games) with star goals and multiplayer diamonds, 18 wheel items, every achievement's reward.</summary>
        public static List<PricesInfo> DefaultPrices()
        {
            var prices = new List<PricesInfo>();
            Action<string, int, string> add = (code, value, currency) => prices.Add(new PricesInfo { C = code, P = value, W = currency });
            for (int n = 1; n <= CarCount; n++)
            {
                add("C" + n, n <= 10 ? (n - 1) * (n - 1) * 5000 : (n - 10) * 250, n <= 10 ? "G" : "D");
                foreach (string component in new[] { "K", "F", "W", "M", "N" })
                {
                    for (int level = 1; level <= 10; level++)
                    {
                        add(string.Format("C{0}_{1}_{2}", n, component, level), level == 10 ? 5 * n : (level - 1) * (200 + 100 * n), level == 10 ? "D" : "G");
                    }
                }
            }
            string[] levelPrices = { "G_0", "G_2000", "G_5000", "S_6", "G_15000", "D_50", "T_3", "G_40000", "M_10", "D_150" };
            for (int n = 1; n <= LevelCount; n++)
            {
                string[] price = levelPrices[n - 1].Split('_');
                add("L" + n, int.Parse(price[1]), price[0]);
                add("L" + n + "_1S", 500 * n, "G");
                add("L" + n + "_2S", 1000 * n, "G");
                add("L" + n + "_3S", 2000 * n, "G");
                add(string.Format("L{0}_M_{0}_{1}", n, 3 * n), 0, "D");
            }
            string[] wheel = { "G_10", "G_0", "G_20", "D_1", "G_50", "G_-2", "G_100", "G_0", "G_200", "D_2", "G_500", "G_1000", "G_0", "G_20", "D_5", "G_50", "G_-3", "G_100" };
            for (int n = 1; n <= WheelItemCount; n++)
            {
                string[] item = wheel[n - 1].Split('_');
                add("W" + n, int.Parse(item[1]), item[0]);
            }
            foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
            {
                if (type != AchievementType.Unknown)
                {
                    add("A_" + type, (int)type % 4 == 0 ? 10 : 1000 * (1 + (int)type % 5), (int)type % 4 == 0 ? "D" : "G");
                }
            }
            return prices;
        }
    }
}
