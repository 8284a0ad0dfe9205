/*
 * Serializable record of one level's progress: stars, best points, status and a chest flag.
 */
using System;

namespace Assets
{
    [Serializable]
    public class LevelInfo
    {
        public int UsersLevelId;
        public int LevelIndex;
        public int Stars;
        public int MaxPoints;
        public int Status;
        public int ChestFound;
    }
}
