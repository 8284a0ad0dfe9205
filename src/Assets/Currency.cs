namespace Assets
{
    /// <summary>
    /// What a price or reward is paid in. Only coins and diamonds are money the player holds; the
    /// others are counts that unlock levels.
    /// </summary>
    public enum Currency
    {
        Coins,
        Diamonds,
        Stars,
        Treasures,
        MultiplayerGames
    }
}
