using System;

namespace Assets
{
    /// <summary>
    /// A ranked list of players as the server sends it: the multiplayer hall of fame, and the scores
    /// of a level.
    /// </summary>
    [Serializable]
    public class MultiplayerLeaderboard
    {
        public MultiplayerLeaderboardEntry[] Entries;
    }

    [Serializable]
    public class MultiplayerLeaderboardEntry
    {
        public int Position;
        public string Name;
        public int Points;
        public int UserId;
    }
}
