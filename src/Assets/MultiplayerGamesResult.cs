/*
 * Serializable records for multiplayer game responses, friend lists and user search results. Most
 * carry a Result code next to their payload; list results hold arrays of the entry records defined
 * alongside them, and player-specific values come in Player1/Player2 pairs.
 */
using System;
using UnityEngine;

namespace Assets
{
    /// <summary>
    /// A Result code with an array of multiplayer game entries.
    /// </summary>
    public class MultiplayerGamesResult
    {
        public int Result;
        public MultiPlayerListEntry[] MultiPlayerGameList;
    }

    /// <summary>
    /// A Result code with a single GameData string.
    /// </summary>
    [Serializable]
    public class StartMultiPlayerGamePlayer2Result
    {
        public int Result;
        public string GameData;
    }

    [Serializable]
    public class MultiPlayerGamesCompleted
    {
        public int Result;
        public MultiPlayerGamesCompletedEntry[] GamesCompletedList;
    }

    /// <summary>
    /// One finished game in a list: level, both names, points and cars, and its age in seconds.
    /// </summary>
    [Serializable]
    public class MultiPlayerGamesCompletedEntry
    {
        public string GameId;
        public int LevelIndex;
        public string Player1Name;
        public string Player2Name;
        public int Player1Points;
        public int Player2Points;
        public int Player1CarIndex;
        public int Player2CarIndex;
        public int SecondsSinceCompleted;
    }

    /// <summary>
    /// One entry of a game list: the second player's name, level, car, seconds since start and a
    /// completion flag.
    /// </summary>
    [Serializable]
    public class MultiPlayerListEntry
    {
        public string GameId;
        public string Player2Name;
        public int LevelIndex;
        public int CarIndex;
        public int SecondsSinceStart;
        public bool IsGameCompleted;
        /// <summary>
        /// Excluded from serialization, so it is never filled from or written to the serialized
        /// data; it stays default until set in code.
        /// </summary>
        [NonSerialized]
        public DateTime LevelStarted;
    }

    /// <summary>
    /// Full state of one game: ids, names, points, cars and data strings for both players, the
    /// level, a friendship flag, a diamond price and Elo points per player.
    /// </summary>
    [Serializable]
    public class MultiPlayerGameResult
    {
        public int Result;
        public string GameId;
        public int Player1Id;
        public int Player2Id;
        public string Player1Name;
        public string Player2Name;
        public int Player1Points;
        public int Player2Points;
        public int Player1CarIndex;
        public int Player2CarIndex;
        public string Player1Data;
        public string Player2Data;
        public int LevelIndex;
        public bool IsFriend;
        public int PriceDiamonds;
        public int EloPointsPlayer1;
        public int EloPointsPlayer2;
    }


    /// <summary>
    /// Search results and friend lists each wrap an array of entries with an id, a name and an
    /// IsZombie flag.
    /// </summary>
    [Serializable]
    public class UserSearchResult
    {
        public UserSearchResultItem[] UserList;
    }

    [Serializable]
    public class UserSearchResultItem
    {
        public int Id;
        public string Name;
        public bool IsZombie;
    }

    [Serializable]
    public class FriendsListResult
    {
        public FriendsListEntry[] FriendList;
    }

    [Serializable]
    public class FriendsListEntry
    {
        public int PlayerId;
        public string PlayerName;
        public bool IsZombie;
    }

    [Serializable]
    public class StartMultiPlayerGamePlayer1Result
    {
        public int Result;
        public string GameId;
    }

    /// <summary>
    /// A Result code with a friendship flag.
    /// </summary>
    [Serializable]
    public class MultiPlayerGameEndPlayer1Result
    {
        public int Result;
        public bool IsFriend;
    }

    /// <summary>
    /// Most of MultiPlayerGameResult's fields, without GameId or Elo points.
    /// </summary>
    [Serializable]
    public class MultiPlayerGameEndPlayer2Result
    {
        public int Result;
        public int Player1Id;
        public int Player2Id;
        public string Player1Name;
        public string Player2Name;
        public int LevelIndex;
        public int Player1CarIndex;
        public int Player2CarIndex;
        public int Player1Points;
        public int Player2Points;
        public int Player1Data;
        public int Player2Data;
        public bool IsFriend;
        public int PriceDiamonds;
    }

    /// <summary>
    /// A Result code, the second player's id and that player's highest level.
    /// </summary>
    [Serializable]
    public class MultiplayerGameInitResult
    {
        public int Result;
        public int Player2Id;
        public int Player2MaxLevel;
    }

    /// <summary>
    /// Like MultiplayerGameInitResult, but with a list of level indices instead of a maximum level.
    /// </summary>
    [Serializable]
    public class MultiplayerGameInitResult2
    {
        public int Result;
        public int Player2Id;
        public int[] LevelIndexList;
    }
}
