/*
 * Serializable record of one reached achievement: its code, time reached, user and car index.
 */
using System;

namespace Assets
{
    [Serializable]
    public class AchievementsInfo
    {
        public int AchievementsId;
        public int UserId;
        public string AchievementCode;
        public DateTime AchievementReached;
        public int CarIndex;
    }
}
