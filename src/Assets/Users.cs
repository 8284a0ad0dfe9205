/*
 * Four plain serializable records of player account data with no behavior: ids, currencies,
 * progress counters and nested arrays sit in public fields that other code fills and reads
 * directly.
 */
using System;

namespace Assets
{
    [Serializable]
    public class CreateUserInfo
    {
        public int ResultValue;
        public int PlayerId;
        public string PlayerGuid;
    }

    [Serializable]
    public class FacebookUserInfo
    {
        public int PlayerId;
        public string PlayerGuid;
    }

    [Serializable]
    public class FacebookExistingUserInfo
    {
        /// <summary>
        /// The status field is named Result here but ResultValue in CreateUserInfo and UserInfo, so
        /// code checking a status must use the name of the class it holds.
        /// </summary>
        public int Result;
        public int Coins;
        public int Diamonds;
        public int PlayerId;
        public string PlayerGuid;
        public int CarCount;
        public int LevelCount;
    }

    [Serializable]
    public class UserInfo
    {
        public int ResultValue;
        public int PlayerId;
        public string PlayerGuid;
        public string FacebookId;
        public string PlayerName;
        public string Country;
        /// <summary>
        /// Both DateTime fields hold DateTime.MinValue until something assigns them.
        /// </summary>
        public DateTime DateCreated;
        public DateTime LastDateBonusReceived;
        public int DaysOnlineInARow;
        public int Coins;
        public int Diamonds;
        public int TotalTime;
        public int TotalDistance;
        public int TotalJumpWidth;
        public int TotalJumpHeight;
        public bool NoAds;
        public bool MagnetUpgraded;
        /// <summary>
        /// Reference-type fields such as these arrays and DailyRewards start as null on a new
        /// instance and stay null unless something assigns them.
        /// </summary>
        public CarInfo[] Cars;
        public LevelInfo[] Levels;
        public AchievementsInfo[] Achievements;
        public PricesInfo[] Prices; 
        public DailyRewards DailyRewards;
        public bool IsLocked;
        public int UserNameChangedCount;
        public int UserNameMaxChangeCount;
        public MessageOfTheDay[] MessagesOfTheDay;
        public MultiPlayerListEntry[] MultiPlayerGameList;
        public bool MaximumMultiplayerGamesReached;
        public int MultiplayerHighscorePos;
        public int MultiPlayerGamesPlayed;
        public int MultiPlayerGamesWon;
        public bool NotificationsDisabled;
        public bool UseMetricSystem;
        public AwardListEntry AwardEntry;
        public bool SpecialOfferExists;
        public int SpecialOfferSecondsRemaining;
    }
}
