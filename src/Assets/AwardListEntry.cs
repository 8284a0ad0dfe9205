/*
 * Serializable record of one award entry: its type, end as seconds and date, progress, goal and
 * gold or diamond values, plus display texts.
 */
using System;

namespace Assets
{
    [Serializable]
    public class AwardListEntry
    {
        public int AwardType;
        public int AwardEndTimeSeconds;
        public DateTime AwardEndDate;
        public int WeeklyAwardReached;
        public int UserWeeklyAwardValue;
        public int AwardGoalValue;
        public int AwardPriceGoldValue;
        public int AwardPriceDiamondValue;
        public string Text;
        public string ProgressText;
    }
}
