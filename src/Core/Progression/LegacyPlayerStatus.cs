/*
 * Older serialized shape of a player's save, kept so it can be compared field by field and turned
 * into the current PlayerStatus. The conversion copies coins, difficulty, handedness, completion
 * and last chapter, and turns each legacy chapter into a ChapterStatus through its own
 * ToChapterStatus.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Core.Progression.Legacy;
using System.Linq;
using UnityEngine;

namespace TalreLin.Geometry.Core.Progression
{
    [Serializable]
    public class LegacyPlayerStatus
    {
        public List<LegacyChapterStatus> chapters;
        public string name;
        public int slot;
        public int slotTextNum;

        public bool m_UnlockedPractice;
        public int m_NbCoins;
        /// <summary>
        /// Negative values are clamped, so setting -5 stores 0; a value written straight into the
        /// public m_NbCoins field skips this clamp.
        /// </summary>
        public int Coins
        {
            get { return m_NbCoins; }
            set
            {
                m_NbCoins = value;
                m_NbCoins = Mathf.Max(0, m_NbCoins);
            }
        }

        public Difficulty m_ChoiceDifficultyEnum = Difficulty.Normal;
        public string m_ChoiceDifficulty;
        public bool m_ChoiceRightHanded = true;

        public bool m_IsGameFinished;
        public int m_LastChapterPlayed;


        public bool Equals(LegacyPlayerStatus other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // The chapter lists go through object.Equals, which List<T> leaves as reference
            // equality, so their contents are not compared element by element.
            return Equals(chapters, other.chapters) &&
                name == other.name &&
                slot == other.slot &&
                slotTextNum == other.slotTextNum &&
                m_UnlockedPractice == other.m_UnlockedPractice &&
                m_NbCoins == other.m_NbCoins &&
                m_ChoiceDifficultyEnum == other.m_ChoiceDifficultyEnum &&
                m_ChoiceDifficulty == other.m_ChoiceDifficulty &&
                m_ChoiceRightHanded == other.m_ChoiceRightHanded &&
                m_IsGameFinished == other.m_IsGameFinished &&
                m_LastChapterPlayed == other.m_LastChapterPlayed;
        }

        public PlayerStatus ToPlayerStatus()
        {
            // name, slot, slotTextNum, m_UnlockedPractice and the m_ChoiceDifficulty string have
            // no counterpart here and are dropped; a null chapters list makes Select throw.
            return new PlayerStatus
            {
                Coins = Coins,
                Difficulty = m_ChoiceDifficultyEnum,
                IsRightHanded = m_ChoiceRightHanded,
                IsGameFinished = m_IsGameFinished,
                LastChapterPlayed = m_LastChapterPlayed,
                chapters = chapters.Select(c => c.ToChapterStatus()).ToList()
            };
        }
    }
}
