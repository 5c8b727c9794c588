using System.Collections.Generic;

namespace Com.AlnoDex.Hole
{
    /// <summary>
    /// The holes of the current match; the player is the first.
    /// </summary>
    public static class PlayerPool
    {
        private static readonly List<BaseHole> Players = new List<BaseHole>();

        public static List<BaseHole> GetPlayers()
        {
            return Players;
        }

        public static void Add(BaseHole hole)
        {
            Players.Add(hole);
        }

        public static void Clear()
        {
            Players.Clear();
        }
    }
}
