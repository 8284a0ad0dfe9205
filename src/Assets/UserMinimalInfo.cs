/*
 * Serializable record of coin and diamond totals with a result value.
 */
using System;

namespace Assets
{
    [Serializable]
    public class UserMinimalInfo
    {
        public int Coins;
        public int Diamonds;
        public int ResultValue;
    }
}
