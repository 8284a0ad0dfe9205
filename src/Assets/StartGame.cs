/*
 * Serializable records exchanged around a single game: start data with the best score so far,
 * three high-score lists, a game id and a lock flag; the end result with today, month and overall
 * positions and rewards; and the daily reward status.
 */
using System;

namespace Assets
{
    [Serializable]
    public class StartGame
    {
        public int MaxPointsSoFar;
        public HighScoreInGameEntry[] HighScoreToday;
        public HighScoreInGameEntry[] HighScoreMonth;
        public HighScoreInGameEntry[] HighScoreOverall;
        public string GameGuid;
        public bool IsLocked;
    }

    [Serializable]
    public class HighScoreInGameEntry
    {
        public int N;
        public int P;

    }


    [Serializable]
    public class GameEndResult
    {
        public int Result;
        public int TodayPosition;
        public int ThisMonthPosition;
        public int OverallPosition;
        public int Coins;
        public int Diamonds;
        public int TurnWheelPosition;
    }

    /// <summary>
    /// Rewards for five consecutive days are kept as five separate strings, one per day.
    /// </summary>
    [Serializable]
    public class DailyRewards
    {
        public int DaysOnlineInARow;
        public int HoursLeft;
        public int MinutesLeft;

        public string RewardDay1;
        public string RewardDay2;
        public string RewardDay3;
        public string RewardDay4;
        public string RewardDay5;
    }
}
