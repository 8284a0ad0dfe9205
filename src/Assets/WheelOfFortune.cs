/*
 * Holds one static 18-slot array of wheel entries, each carrying coins.
 */
using UnityEngine;

namespace Assets
{
    public class WheelOfFortune
    {
        public static WheelOfFortuneItem[] Items = new WheelOfFortuneItem[18];
    }

    public class WheelOfFortuneItem
    {
        public Money Coins { get; set; }
    }
}
