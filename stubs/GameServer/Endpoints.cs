// Stand-in for the game's server: the endpoints the game calls, with the request fields its code sends, the hash it
// signs them with, and replies in the shapes its code reads (the JSON records of src/Assets or plain text).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assets;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The endpoint's method is named &lt;Endpoint&gt;&lt;HTTP method&gt;, e.g. GamePost, FriendsDelete.</summary>
        private Reply Dispatch(string endpoint, string method, Request r)
        {
            MethodInfo handler = typeof(Server).GetMethod(endpoint + method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase, new[] { typeof(Request) });
            return handler == null || handler.ReturnType != typeof(Reply) ? new Reply(404, string.Empty) : (Reply)handler.Invoke(this, new object[] { r });
        }

        // ---- Profile and user ----

        /// <summary>The profile by Steam id (a new id makes a user), encoded by ProfileCodec; a new day pays its daily reward.</summary>
        private Reply UserSteamGet(Request r)
        {
            if (!r.Signed("SteamId"))
                return ProfileCodec.Reply(Json(new UserInfo { ResultValue = -1 }));
            DateTime day;
            if (!DateTime.TryParseExact(r["ClientDate"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
                day = DateTime.Today;
            ServerUser user = State.Users.FirstOrDefault(u => u.SteamId == r["SteamId"]);
            if (user == null)
            {
                user = State.CreateUser(r["PlayerName"], r["SteamId"], r["Country"]);
                user.LastOnlineDay = day;
            }
            int rewardDay = 0;
            if (day > user.LastOnlineDay)
            {
                user.DaysOnlineInARow = day == user.LastOnlineDay.AddDays(1) ? user.DaysOnlineInARow + 1 : 1;
                user.LastOnlineDay = day;
                rewardDay = user.DaysOnlineInARow;
                ServerState.Credit(user, State.DailyReward(rewardDay));
            }
            State.UnlockEarnedLevels(user);
            int firstDay = rewardDay > 0 ? rewardDay : user.DaysOnlineInARow + 1;
            TimeSpan untilTomorrow = DateTime.Today.AddDays(1) - DateTime.Now;
            AwardListEntry award = State.WeeklyAward;
            int offerSeconds = (int)((State.SpecialOfferEnd ?? DateTime.Now) - DateTime.Now).TotalSeconds;
            return ProfileCodec.Reply(Json(new UserInfo
            {
                PlayerId = user.Id, PlayerGuid = user.Guid, FacebookId = user.FacebookId, PlayerName = user.Name, Country = user.Country,
                DaysOnlineInARow = user.DaysOnlineInARow, Coins = user.Coins, Diamonds = user.Diamonds, TotalTime = user.TotalTime,
                TotalDistance = user.TotalDistance, TotalJumpWidth = user.TotalJumpWidth, TotalJumpHeight = user.TotalJumpHeight,
                NoAds = user.NoAds, MagnetUpgraded = user.MagnetUpgraded, IsLocked = user.IsLocked,
                Cars = user.Cars.ToArray(), Levels = user.Levels.ToArray(), Achievements = user.Achievements.ToArray(), Prices = State.Prices.ToArray(),
                DailyRewards = new DailyRewards
                {
                    DaysOnlineInARow = rewardDay, HoursLeft = untilTomorrow.Hours, MinutesLeft = untilTomorrow.Minutes,
                    RewardDay1 = State.DailyReward(firstDay), RewardDay2 = State.DailyReward(firstDay + 1), RewardDay3 = State.DailyReward(firstDay + 2),
                    RewardDay4 = State.DailyReward(firstDay + 3), RewardDay5 = State.DailyReward(firstDay + 4)
                },
                UserNameChangedCount = user.NameChangedCount, UserNameMaxChangeCount = ServerState.UserNameMaxChangeCount,
                MessagesOfTheDay = State.MessagesOfTheDay.ToArray(), MultiPlayerGameList = MultiplayerList(user),
                MaximumMultiplayerGamesReached = State.OpenGamesStartedBy(user) >= ServerState.MaxOpenMultiplayerGames,
                MultiplayerHighscorePos = State.EloPosition(user), MultiPlayerGamesPlayed = user.MultiplayerGamesPlayed, MultiPlayerGamesWon = user.MultiplayerGamesWon,
                NotificationsDisabled = user.NotificationsDisabled, UseMetricSystem = user.UseMetricSystem,
                SpecialOfferExists = offerSeconds > 0, SpecialOfferSecondsRemaining = Math.Max(offerSeconds, 0),
                AwardEntry = new AwardListEntry
                {
                    AwardType = award.AwardType, AwardEndTimeSeconds = (int)(ServerState.ThisWeek.AddDays(7) - DateTime.Now).TotalSeconds,
                    WeeklyAwardReached = user.WeeklyAwardPaid == ServerState.ThisWeek ? 1 : 0, UserWeeklyAwardValue = State.WeeklyValue(user), AwardGoalValue = award.AwardGoalValue,
                    AwardPriceGoldValue = award.AwardPriceGoldValue, AwardPriceDiamondValue = award.AwardPriceDiamondValue, Text = award.Text,
                    ProgressText = string.Format(CultureInfo.InvariantCulture, "{0:N0} / {1:N0} m", State.WeeklyValue(user), award.AwardGoalValue)
                }
            }));
        }

        private Reply UserMinimalGet(Request r)
        {
            ServerUser user = User(r, "userId", "userId", "userGuid");
            return Json(user == null || user.Guid != r["userGuid"] ? new UserMinimalInfo { ResultValue = -1 } : new UserMinimalInfo { Coins = user.Coins, Diamonds = user.Diamonds });
        }

        /// <summary>Registers a player by name: ResultValue 0 with id and guid, -2 name taken, -1 otherwise.</summary>
        private Reply UserPost(Request r)
        {
            string name = r["UserName"].Trim();
            if (!r.Signed("UserName", "Country") || name.Length == 0 || State.NameTaken(name, 0))
                return Json(new CreateUserInfo { ResultValue = name.Length > 0 && State.NameTaken(name, 0) ? -2 : -1 });
            ServerUser user = State.CreateUser(name, null, r["Country"]);
            user.FacebookId = r.Fields.ContainsKey("FacebookId") ? r["FacebookId"] : null;
            return Json(new CreateUserInfo { PlayerId = user.Id, PlayerGuid = user.Guid });
        }

        /// <summary>Renames: "0" done, "-1" name taken, "-2" no name changes left, "-3" bad request.</summary>
        private Reply UserNamePost(Request r)
        {
            ServerUser user = User(r, "UserId", "UserId", "UserName", "Country");
            string name = r["UserName"].Trim();
            if (user == null || name.Length == 0)
                return "-3";
            if (State.NameTaken(name, user.Id))
                return "-1";
            if (name != user.Name)
            {
                if (user.NameChangedCount >= ServerState.UserNameMaxChangeCount)
                    return "-2";
                user.Name = name;
                user.NameChangedCount++;
            }
            user.Country = r["Country"];
            return "0";
        }

        // ---- Buying: "0" only when paid for; "1" already owned, "-2" not enough money, "-3" not allowed yet,
        // "-4" not sold for money, "-5" fully upgraded, "-1" bad request ----

        /// <summary>Opens a level (after a star on the one before) or a car for its price L&lt;n&gt; or C&lt;n&gt;.</summary>
        private string Buy(ServerUser user, int index, int count, string price, Func<int, object> owned, Action<int> unlock)
        {
            if (user == null || index < 1 || index > count)
                return "-1";
            if (owned(index) != null)
                return "1";
            if (price == "L" && (index == 1 || user.Level(index - 1) == null || user.Level(index - 1).Stars == 0))
                return "-3";
            string paid = State.Pay(user, State.Price(price + index));
            if (paid == "0")
                unlock(index);
            return paid;
        }

        private Reply UserLevelPost(Request r)
        {
            ServerUser user = User(r, "userid", "userid", "levelindex");
            return Buy(user, r.Int("levelindex"), ServerState.LevelCount, "L", i => user.Level(i), i => user.UnlockLevel(i));
        }

        private Reply UserCarPost(Request r)
        {
            ServerUser user = User(r, "UserId", "UserId", "CarIndex");
            return Buy(user, r.Int("CarIndex"), ServerState.CarCount, "C", i => user.Car(i), i => user.UnlockCar(i));
        }

        /// <summary>CarParameter 1 motor (K), 2 fuel (F), 3 wheels (W), 4 nitro (N), 5 methane (M): the next level's price.</summary>
        private Reply UserCarUpgradePost(Request r)
        {
            ServerUser user = User(r, "UserId", "UserId", "CarIndex", "CarParameter");
            int component = r.Int("CarParameter");
            if (user == null || component < 1 || component > 5)
                return "-1";
            CarInfo car = user.Car(r.Int("CarIndex"));
            if (car == null)
                return "-3";
            int level = new[] { car.KWLevel, car.FuelLevel, car.WheelLevel, car.NitroLevel, car.MethaneLevel }[component - 1];
            if (level >= 10)
                return "-5";
            string paid = State.Pay(user, State.Price(string.Format("C{0}_{1}_{2}", car.CarIndex, "KFWNM"[component - 1], level + 1)));
            if (paid == "0")
            {
                switch (component)
                {
                    case 1: car.KWLevel++; break;
                    case 2: car.FuelLevel++; break;
                    case 3: car.WheelLevel++; break;
                    case 4: car.NitroLevel++; break;
                    default: car.MethaneLevel++; break;
                }
            }
            return paid;
        }

        /// <summary>A store purchase of one of the game's IAP packs, paid (with the store's receipt): its coins, diamonds, magnet, no ads; once per transaction.</summary>
        private Reply UserPurchasesPost(Request r)
        {
            ServerUser user = User(r, "userid", "userid", "transactionId", "productid");
            IAPItem item = IAP.Items.FirstOrDefault(i => string.Equals(i.Id, r["productid"], StringComparison.OrdinalIgnoreCase) || string.Equals(i.IdSpecial, r["productid"], StringComparison.OrdinalIgnoreCase));
            if (user == null || item == null || r["transactionId"].Length == 0 || r["ReceiptToken"].Length == 0)
                return "-1";
            if (user.Transactions.Add(r["transactionId"]))
            {
                user.Coins += item.Coins;
                user.Diamonds += item.Diamonds;
                user.MagnetUpgraded |= item.Magnet;
                user.NoAds = true;
            }
            return "0";
        }

        private Reply UserPrefsPost(Request r)
        {
            ServerUser user = User(r, "UserId", "UserId", "NotificationsDisabled");
            if (user == null)
                return "-1";
            user.NotificationsDisabled = r.Int("NotificationsDisabled") == 1;
            user.UseMetricSystem = r.Int("UseMetricSystem") == 1;
            return "0";
        }

        /// <summary>Marks an achievement ("A_&lt;AchievementType&gt;") and pays its reward the first time: "0", again "1".</summary>
        private Reply UserAchievementsPost(Request r)
        {
            ServerUser user = User(r, "UserId", "UserId", "CarIndex", "AchievementCode");
            string code = r["AchievementCode"];
            PricesInfo reward = State.Price(code);
            if (user == null || !code.StartsWith("A_") || reward == null)
                return "-1";
            if (user.Achievements.Any(a => a.AchievementCode == code))
                return "1";
            user.Achievements.Add(new AchievementsInfo { AchievementsId = user.Achievements.Count + 1, UserId = user.Id, AchievementCode = code, AchievementReached = DateTime.Now, CarIndex = r.Int("CarIndex") });
            ServerState.Credit(user, reward.W, reward.P);
            return "0";
        }

        // ---- Single-player games, scores, wheel of fortune, ads ----

        /// <summary>Starts a game on an open level (or the bonus level 99): StartGame with the high scores and a GameGuid.</summary>
        private Reply GameGet(Request r)
        {
            ServerUser user = User(r, "UserId", "UserId", "Level");
            int level = r.Int("Level");
            if (user == null || user.IsLocked || (level != ServerState.BonusLevel && user.Level(level) == null))
                return Json(new StartGame { IsLocked = user != null && user.IsLocked });
            var game = new PlayedGame { Guid = Guid.NewGuid().ToString(), UserId = user.Id, Level = level };
            State.Games[game.Guid] = game;
            return Json(new StartGame
            {
                MaxPointsSoFar = State.Scores.Where(s => s.UserId == user.Id && s.Level == level).Select(s => s.Points).DefaultIfEmpty(0).Max(),
                HighScoreToday = HighScores(level, Today), HighScoreMonth = HighScores(level, ThisMonth), HighScoreOverall = HighScores(level, s => true),
                GameGuid = game.Guid
            });
        }

        private static bool Today(Score s)
        {
            return s.Date.Date == DateTime.Today;
        }

        private static bool ThisMonth(Score s)
        {
            return s.Date.Year == DateTime.Today.Year && s.Date.Month == DateTime.Today.Month;
        }

        /// <summary>Each user's best points on the level in the period, best first.</summary>
        private List<KeyValuePair<int, int>> Best(int level, Func<Score, bool> period)
        {
            return State.Scores.Where(s => s.Level == level && period(s)).GroupBy(s => s.UserId)
                .Select(g => new KeyValuePair<int, int>(g.Key, g.Max(s => s.Points))).OrderByDescending(p => p.Value).ToList();
        }

        /// <summary>The top 20: N the rank, P the points.</summary>
        private HighScoreInGameEntry[] HighScores(int level, Func<Score, bool> period)
        {
            List<KeyValuePair<int, int>> best = Best(level, period);
            return best.Take(20).Select(b => new HighScoreInGameEntry { N = 1 + best.Count(o => o.Value > b.Value), P = b.Value }).ToArray();
        }

        private int Position(ServerUser user, int level, Func<Score, bool> period)
        {
            List<KeyValuePair<int, int>> best = Best(level, period);
            int mine = best.FirstOrDefault(b => b.Key == user.Id).Value;
            return 1 + best.Count(b => b.Value > mine);
        }

        /// <summary>Ends a game: score, coins, diamonds, stars, chest, totals, weekly challenge; with a star the wheel turns
        /// (its prize paid after the balance reported). A hacked run (ChestFound 2) or a locked user: Result -1.</summary>
        private Reply GamePost(Request r)
        {
            string[] signed = { "UserId", "UserGuid", "Level", "GameGuid", "LevelPoints", "CollectedCoins", "CarIndex", "CollectedDiamonds", "ChestFound", "Time", "Distance", "SumJumpWidth", "SumJumpHeight" };
            string chest = r["ChestFound"];
            bool hacked = chest == "2";
            ServerUser user = (hacked ? new[] { "0", "1" }.Any(c => { r.Fields["ChestFound"] = c; return r.Signed(signed); }) : r.Signed(signed)) ? State.User(r.Int("UserId")) : null;
            if (user == null || user.Guid != r["UserGuid"])
                return string.Empty;
            PlayedGame game;
            State.Games.TryGetValue(r["GameGuid"], out game);
            int level = r.Int("Level");
            if (hacked || user.IsLocked || game == null || game.UserId != user.Id || game.Level != level || game.Ended)
                return Json(new GameEndResult { Result = -1, Coins = user.Coins, Diamonds = user.Diamonds });
            game.Ended = true;
            game.Points = r.Int("LevelPoints");
            user.Coins += r.Int("CollectedCoins");
            user.Diamonds += r.Int("CollectedDiamonds");
            user.TotalTime += r.Int("Time");
            user.TotalDistance += r.Int("Distance");
            user.TotalJumpWidth += r.Int("SumJumpWidth");
            user.TotalJumpHeight += r.Int("SumJumpHeight");
            State.Scores.Add(new Score { UserId = user.Id, Level = level, Points = game.Points, Distance = r.Int("Distance"), Date = DateTime.Now });
            LevelInfo info = user.Level(level);
            if (level != ServerState.BonusLevel && info != null)
            {
                game.Stars = State.Stars(level, game.Points);
                info.Stars = Math.Max(info.Stars, game.Stars);
                info.MaxPoints = Math.Max(info.MaxPoints, game.Points);
                info.ChestFound = chest == "1" ? 1 : info.ChestFound;
            }
            if (user.WeeklyAwardPaid != ServerState.ThisWeek && State.WeeklyValue(user) >= State.WeeklyAward.AwardGoalValue)
            {
                user.WeeklyAwardPaid = ServerState.ThisWeek;
                user.Coins += State.WeeklyAward.AwardPriceGoldValue;
                user.Diamonds += State.WeeklyAward.AwardPriceDiamondValue;
            }
            var result = new GameEndResult
            {
                TodayPosition = Position(user, level, Today), ThisMonthPosition = Position(user, level, ThisMonth), OverallPosition = Position(user, level, s => true),
                Coins = user.Coins, Diamonds = user.Diamonds
            };
            result.TurnWheelPosition = game.Stars > 0 ? TurnWheel(user, game) : 0;
            return Json(result);
        }

        /// <summary>Picks the wheel's slot (1..18) and pays it as GameController shows it: 0 try again, negative points x
        /// -value coins, the bonus level nothing, else value x level factor x stars.</summary>
        private int TurnWheel(ServerUser user, PlayedGame game)
        {
            game.WheelPosition = State.Random.Next(1, ServerState.WheelItemCount + 1);
            PricesInfo item = State.Price("W" + game.WheelPosition);
            Func<string, int> goal = suffix => State.Price("L" + game.Level + suffix)?.P ?? int.MaxValue;
            bool bonusLevel = (game.Points >= goal("_3S") && item.P < 1000 || game.Points >= goal("_2S") && item.P < 100 || game.Points >= goal("_1S") && item.P < 50)
                && item.W == "G" && game.Level > 4;
            if (item.P < 0)
                user.Coins += game.Points * -item.P;
            else if (item.P > 0 && !bonusLevel)
                ServerState.Credit(user, item.W, (int)Math.Round(item.P * (1 + (game.Level - 1) / 5d) * game.Stars, MidpointRounding.AwayFromZero));
            return game.WheelPosition;
        }

        /// <summary>After a "try again" slot: the new slot as plain text; an empty reply when no turn is due.</summary>
        private Reply WheelOfFortunePost(Request r)
        {
            PlayedGame game = OwnGame(r);
            if (game == null || game.WheelPosition == 0 || State.Price("W" + game.WheelPosition).P != 0)
                return new Reply(400, string.Empty);
            return TurnWheel(State.User(game.UserId), game).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The reward for watching an ad after a game, once: 1 diamond, or 2, 3, 5 for one, two, three stars.</summary>
        private Reply AdPost(Request r)
        {
            PlayedGame game = OwnGame(r);
            if (game == null || !game.Ended || game.AdRewarded)
                return "-1";
            game.AdRewarded = true;
            State.User(game.UserId).Diamonds += new[] { 1, 2, 3, 5 }[Math.Min(game.Stars, 3)];
            return "0";
        }

        /// <summary>The game GameId of the user UserId, signed over both.</summary>
        private PlayedGame OwnGame(Request r)
        {
            ServerUser user = User(r, "UserId", "UserId", "GameId");
            PlayedGame game;
            return user != null && State.Games.TryGetValue(r["GameId"], out game) && game.UserId == user.Id ? game : null;
        }

        // ---- Multiplayer ----

        /// <summary>Games waiting for the user's run and completed results not seen yet; name and car are the opponent's.</summary>
        private MultiPlayerListEntry[] MultiplayerList(ServerUser user)
        {
            return State.MultiplayerGames
                .Where(g => g.Player1Points != null && (g.Completed ? g.Involves(user.Id) && !g.SeenBy.Contains(user.Id) : g.Player2Id == user.Id && !g.Player2Started))
                .Select(g => new MultiPlayerListEntry
                {
                    GameId = g.Id, Player2Name = State.User(g.Player1Id == user.Id ? g.Player2Id : g.Player1Id)?.Name, LevelIndex = g.LevelIndex,
                    CarIndex = g.Player1Id == user.Id ? g.Player2CarIndex : g.Player1CarIndex, SecondsSinceStart = (int)(DateTime.Now - g.Started).TotalSeconds, IsGameCompleted = g.Completed
                }).ToArray();
        }

        private Reply MultiplayerGamesGet(Request r)
        {
            ServerUser user = User(r, "playerId", "playerId", "appVersion");
            return Json(user == null ? new MultiplayerGamesResult { Result = -1 } : new MultiplayerGamesResult { MultiPlayerGameList = MultiplayerList(user) });
        }

        private Reply MultiplayerGamesCompletedGet(Request r)
        {
            ServerUser user = User(r, "PlayerId", "PlayerId");
            if (user == null)
                return Json(new MultiPlayerGamesCompleted { Result = -1 });
            return Json(new MultiPlayerGamesCompleted
            {
                GamesCompletedList = State.MultiplayerGames.Where(g => g.Completed && g.Involves(user.Id)).OrderByDescending(g => g.CompletedAt).Take(50)
                    .Select(g => new MultiPlayerGamesCompletedEntry
                    {
                        GameId = g.Id, LevelIndex = g.LevelIndex, Player1Name = State.User(g.Player1Id)?.Name, Player2Name = State.User(g.Player2Id)?.Name,
                        Player1Points = g.Player1Points ?? 0, Player2Points = g.Player2Points ?? 0, Player1CarIndex = g.Player1CarIndex, Player2CarIndex = g.Player2CarIndex,
                        SecondsSinceCompleted = (int)(DateTime.Now - g.CompletedAt).TotalSeconds
                    }).ToArray()
            });
        }

        private MultiplayerGame FindGame(Request r)
        {
            return State.MultiplayerGames.FirstOrDefault(m => m.Id == r["GameId"]);
        }

        /// <summary>One game: Result 0 player 1 has raced, 1 both have (then seen), -1 none; the recordings with Details=1.</summary>
        private Reply MultiplayerGameGet(Request r)
        {
            ServerUser user = User(r, "PlayerId", "PlayerId", "GameId");
            MultiplayerGame g = FindGame(r);
            if (user == null || g == null || !g.Involves(user.Id) || g.Player1Points == null)
                return Json(new MultiPlayerGameResult { Result = -1 });
            if (g.Completed)
                g.SeenBy.Add(user.Id);
            bool details = r["Details"] == "1";
            ServerUser player1 = State.User(g.Player1Id), player2 = State.User(g.Player2Id);
            return Json(new MultiPlayerGameResult
            {
                Result = g.Completed ? 1 : 0, GameId = g.Id, Player1Id = g.Player1Id, Player2Id = g.Player2Id, Player1Name = player1?.Name, Player2Name = player2?.Name,
                Player1Points = g.Player1Points ?? 0, Player2Points = g.Player2Points ?? 0, Player1CarIndex = g.Player1CarIndex, Player2CarIndex = g.Player2CarIndex,
                Player1Data = details ? g.Player1Data : string.Empty, Player2Data = details ? g.Player2Data : string.Empty, LevelIndex = g.LevelIndex,
                IsFriend = user.Friends.Contains(g.Player1Id == user.Id ? g.Player2Id : g.Player1Id), PriceDiamonds = g.PriceDiamonds,
                EloPointsPlayer1 = g.Player1EloChange, EloPointsPlayer2 = g.Player2EloChange
            });
        }

        /// <summary>Before a challenge: Result 1 a game between the two is running, 2 player 1 has the most open games allowed,
        /// -1 no opponent; else 0 with the opponent (Player2Id -1 picks one) and the levels both have open.</summary>
        private Reply MultiplayerGameInit2Get(Request r)
        {
            ServerUser player1 = User(r, "Player1Id", "Player1Id", "Player2Id");
            ServerUser player2 = player1 == null ? null : r.Int("Player2Id") > 0 ? State.User(r.Int("Player2Id"))
                : State.Users.Where(u => u != player1 && !u.IsLocked && State.OpenGameBetween(player1.Id, u.Id) == null).OrderBy(u => State.Random.Next()).FirstOrDefault();
            if (player2 == null || player2 == player1)
                return Json(new MultiplayerGameInitResult2 { Result = -1 });
            int result = State.OpenGameBetween(player1.Id, player2.Id) != null ? 1 : State.OpenGamesStartedBy(player1) >= ServerState.MaxOpenMultiplayerGames ? 2 : 0;
            return Json(new MultiplayerGameInitResult2
            {
                Result = result, Player2Id = player2.Id,
                LevelIndexList = result != 0 ? new int[0] : player1.Levels.Select(l => l.LevelIndex).Where(i => i <= ServerState.LevelCount && player2.Level(i) != null).OrderBy(i => i).ToArray()
            });
        }

        /// <summary>Player 1 starts a race: Result 0 with the GameId, 1 a game between the two is running, -1 bad request.</summary>
        private Reply MultiplayerGameStartPlayer1Post(Request r)
        {
            ServerUser player1 = User(r, "User1Id", "User1Id", "User2Id", "LevelIndex", "CarIndex");
            ServerUser player2 = State.User(r.Int("User2Id"));
            if (player1 == null || player2 == null || player1 == player2 || State.OpenGameBetween(player1.Id, player2.Id) != null)
                return Json(new StartMultiPlayerGamePlayer1Result { Result = player1 == null || player2 == null || player1 == player2 ? -1 : 1 });
            State.MultiplayerGames.RemoveAll(g => g.Player1Id == player1.Id && g.Player2Id == player2.Id && g.Player1Points == null);
            var game = new MultiplayerGame { Player1Id = player1.Id, Player2Id = player2.Id, LevelIndex = r.Int("LevelIndex"), Player1CarIndex = r.Int("CarIndex") };
            State.MultiplayerGames.Add(game);
            return Json(new StartMultiPlayerGamePlayer1Result { GameId = game.Id });
        }

        /// <summary>Player 2 starts the revenge: Result 0 with player 1's recording, -2 already started, -1 bad request.</summary>
        private Reply MultiplayerGameStartPlayer2Post(Request r)
        {
            ServerUser player2 = User(r, "UserId", "UserId", "GameId", "CarIndex");
            MultiplayerGame g = FindGame(r);
            if (player2 == null || g == null || g.Player2Id != player2.Id || g.Player1Points == null)
                return Json(new StartMultiPlayerGamePlayer2Result { Result = -1 });
            if (g.Player2Started || g.Completed)
                return Json(new StartMultiPlayerGamePlayer2Result { Result = -2 });
            g.Player2Started = true;
            g.Player2CarIndex = r.Int("CarIndex");
            return Json(new StartMultiPlayerGamePlayer2Result { GameData = g.Player1Data });
        }

        private Reply MultiplayerGameEndPlayer1Post(Request r)
        {
            ServerUser player1 = User(r, "UserId", "GameId", "UserId", "Points");
            MultiplayerGame g = FindGame(r);
            if (player1 == null || g == null || g.Player1Id != player1.Id || g.Player1Points != null)
                return Json(new MultiPlayerGameEndPlayer1Result { Result = -1 });
            g.Player1Points = r.Int("Points");
            g.Player1Data = r["GameData"];
            player1.MultiplayerGamesPlayed++;
            return Json(new MultiPlayerGameEndPlayer1Result { IsFriend = player1.Friends.Contains(g.Player2Id) });
        }

        /// <summary>Player 2's run completes the game: the winner gets the level's multiplayer diamonds (L&lt;n&gt;_M_min_max), Elo points move.</summary>
        private Reply MultiplayerGameEndPlayer2Post(Request r)
        {
            ServerUser player2 = User(r, "UserId", "GameId", "UserId", "Points");
            MultiplayerGame g = FindGame(r);
            ServerUser player1 = g == null ? null : State.User(g.Player1Id);
            if (player2 == null || player1 == null || g.Player2Id != player2.Id || g.Player1Points == null || g.Completed)
                return Json(new MultiPlayerGameEndPlayer2Result { Result = -1 });
            g.Player2Points = r.Int("Points");
            g.Player2Data = r["GameData"];
            g.Completed = true;
            g.CompletedAt = DateTime.Now;
            player2.MultiplayerGamesPlayed++;
            double score1 = g.Player1Points > g.Player2Points ? 1 : g.Player1Points < g.Player2Points ? 0 : 0.5;
            ServerUser winner = score1 == 1 ? player1 : score1 == 0 ? player2 : null;
            if (winner != null)
            {
                PricesInfo range = State.Prices.FirstOrDefault(p => p.C.StartsWith("L" + g.LevelIndex + "_M_"));
                string[] parts = range == null ? new[] { "L", "M", "0", "0" } : range.C.Split('_');
                g.PriceDiamonds = State.Random.Next(int.Parse(parts[2]), int.Parse(parts[3]) + 1);
                winner.Diamonds += g.PriceDiamonds;
                winner.MultiplayerGamesWon++;
            }
            int change = (int)Math.Round(32 * (score1 - 1 / (1 + Math.Pow(10, (player2.EloPoints - player1.EloPoints) / 400d))));
            g.Player1EloChange = change;
            g.Player2EloChange = -change;
            player1.EloPoints += change;
            player2.EloPoints -= change;
            return Json(new MultiPlayerGameEndPlayer2Result
            {
                Player1Id = player1.Id, Player2Id = player2.Id, Player1Name = player1.Name, Player2Name = player2.Name, LevelIndex = g.LevelIndex,
                Player1CarIndex = g.Player1CarIndex, Player2CarIndex = g.Player2CarIndex, Player1Points = g.Player1Points ?? 0, Player2Points = g.Player2Points ?? 0,
                IsFriend = player2.Friends.Contains(player1.Id), PriceDiamonds = g.PriceDiamonds
            });
        }

        /// <summary>A ranked list as EloHighscore and PlayerScoreList read it (the fields of MultiplayerLeaderboard).</summary>
        [Serializable]
        private class LeaderboardReply
        {
            public LeaderboardEntry[] Entries;
        }

        [Serializable]
        private class LeaderboardEntry
        {
            public int Position;
            public string Name;
            public int Points;
            public int UserId;
        }

        private Reply MultiplayerLeaderboardGet(Request r)
        {
            return Board(User(r, "UserId", "UserId"), State.EloRanking().Select(u => new KeyValuePair<int, int>(u.Id, u.EloPoints)).ToList());
        }

        /// <summary>Ranked rows (user id, points; best first): the top 100 and the user's own row below them.</summary>
        private Reply Board(ServerUser user, List<KeyValuePair<int, int>> ranked)
        {
            List<LeaderboardEntry> entries = user == null ? new List<LeaderboardEntry>() : ranked
                .Select(p => new LeaderboardEntry { Position = 1 + ranked.Count(o => o.Value > p.Value), Name = State.User(p.Key)?.Name, Points = p.Value, UserId = p.Key }).ToList();
            return Json(new LeaderboardReply { Entries = entries.Take(100).Concat(entries.Skip(100).Where(e => e.UserId == user.Id)).ToArray() });
        }

        /// <summary>A level's best scores per player (PlayerScoreList): DateRange 0 overall, 1 this month, 2 this week, 3 today.</summary>
        private Reply ScoresGet(Request r)
        {
            int range = r.Int("DateRange");
            Func<Score, bool> period = s => range == 1 ? ThisMonth(s) : range == 2 ? s.Date >= ServerState.ThisWeek : range == 3 ? Today(s) : true;
            return Board(User(r, "UserId", "UserId", "LevelIndex", "DateRange"), Best(r.Int("LevelIndex"), period));
        }

        // ---- Friends, search, Facebook ----

        private Reply FriendsGet(Request r)
        {
            ServerUser user = User(r, "PlayerId", "PlayerId");
            return Json(new FriendsListResult
            {
                FriendList = (user == null ? new ServerUser[0] : user.Friends.Select(State.User).Where(u => u != null))
                    .Select(u => new FriendsListEntry { PlayerId = u.Id, PlayerName = u.Name, IsZombie = u.IsZombie }).ToArray()
            });
        }

        private Reply FriendsPost(Request r)
        {
            ServerUser user = User(r, "PlayerId", "PlayerId", "FriendId");
            ServerUser friend = State.User(r.Int("FriendId"));
            if (user == null || friend == null || friend == user)
                return "-1";
            user.Friends.Add(friend.Id);
            return "0";
        }

        /// <summary>The caller checks for HTTP 200; 404 when the two are not friends.</summary>
        private Reply FriendsDelete(Request r)
        {
            ServerUser user = User(r, "playerId", "playerId", "friendId");
            return user != null && user.Friends.Remove(r.Int("friendId")) ? "0" : new Reply(404, "-1");
        }

        private Reply UserSearchGet(Request r)
        {
            string search = r["SearchString"].Trim();
            return Json(new UserSearchResult
            {
                UserList = State.Users.Where(u => search.Length > 0 && u.Id != r.Int("UserId") && u.Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
                    .Take(20).Select(u => new UserSearchResultItem { Id = u.Id, Name = u.Name, IsZombie = u.IsZombie }).ToArray()
            });
        }

        private ServerUser FacebookUser(Request r, string field)
        {
            return r.Signed(field) && r[field].Length > 0 ? State.Users.FirstOrDefault(u => u.FacebookId == r[field]) : null;
        }

        /// <summary>The user a Facebook id is connected to; PlayerId 0 when none.</summary>
        private Reply FacebookPost(Request r)
        {
            ServerUser user = FacebookUser(r, "facebookId");
            return Json(user == null ? new FacebookUserInfo() : new FacebookUserInfo { PlayerId = user.Id, PlayerGuid = user.Guid });
        }

        /// <summary>The profile a Facebook id is connected to, to compare with the local one; an empty PlayerGuid when none.</summary>
        private Reply FacebookConnectGet(Request r)
        {
            ServerUser user = FacebookUser(r, "FacebookId");
            return Json(user == null ? new FacebookExistingUserInfo { Result = -1 } : new FacebookExistingUserInfo
            {
                Coins = user.Coins, Diamonds = user.Diamonds, PlayerId = user.Id, PlayerGuid = user.Guid, CarCount = user.Cars.Count, LevelCount = user.Levels.Count
            });
        }

        /// <summary>Connects the Facebook id to the user with UserGuid (and from any other user).</summary>
        private Reply FacebookConnectPost(Request r)
        {
            ServerUser user = r.Signed("UserGuid", "FacebookId") ? State.Users.FirstOrDefault(u => u.Guid == r["UserGuid"]) : null;
            if (user == null || r["FacebookId"].Length == 0)
                return "-1";
            State.Users.Where(u => u.FacebookId == r["FacebookId"]).ToList().ForEach(u => u.FacebookId = null);
            user.FacebookId = r["FacebookId"];
            return "0";
        }
    }
}
