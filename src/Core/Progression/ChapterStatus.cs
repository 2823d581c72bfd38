/*
 * Serializable progress record for one chapter, keyed by id, whose equality ignores the order of
 * its levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalreLin.Geometry.Core.Progression
{
    [Serializable]
    public class ChapterStatus : IEquatable<ChapterStatus>
    {
        public string id;
        public List<LevelStatus> levels;

        public bool Equals(ChapterStatus other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // Equal level counts plus every level here having an equal level in the other list,
            // found by a nested scan over both lists.
            return id == other.id && levels.Count == other.levels.Count && levels.All(l1 => other.levels.Any(l2 => l2.Equals(l1)));
        }
    }
}
