/*
 * Serializable per-level progress: lock and win state, three star flags, coins and a difficulty
 * number, looked up by id.
 */
using System;

namespace TalreLin.Geometry.Core.Progression
{
    [Serializable]
    public class LevelStatus
    {
        public string id;

        public int difficulty;
        public int coins;
        public bool locked;
        public bool isWon;

        public bool star1;
        public bool star2;
        public bool star3;

        public bool Equals(LevelStatus other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Equal only when the id and every progress field match; a null argument is never
            // equal.
            return id == other.id && difficulty == other.difficulty && coins == other.coins && locked == other.locked && isWon == other.isWon && star1 == other.star1 && star2 == other.star2 && star3 == other.star3;
        }
    }
}
