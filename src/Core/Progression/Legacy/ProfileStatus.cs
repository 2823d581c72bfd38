/*
 * Tracks a player's coins and the progress for each level design; each design holds chapter
 * statuses by index, and each chapter holds level statuses by id. Every lookup goes through the
 * design named by currentLevelDesign, so SetCurrentLevelDesign must be called first or the lookups
 * throw. The get-or-create methods add missing chapters and levels, while the plain getter returns
 * null instead. The three status getters also unlock a locked status when the current design is
 * marked fullyOpen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.Geometry.Core.Progression.Legacy
{
    [Serializable]
    public class ProfileStatus
    {
        public int coins;

        public string currentLevelDesign;

        public List<LevelDesignStatus> levelDesignStatuses;

        public int Coins
        {
            get => coins;

            // The assigned value is stored, clamped at 0. Setting Coins = -50 leaves 0.
            set
            {
                coins = value;
                coins = Mathf.Max(coins, 0);
            }
        }


        public void SetCurrentLevelDesign(string _LevelDesign)
        {
            currentLevelDesign = _LevelDesign;
        }

        /// <summary>
        /// Picks the status whose name matches currentLevelDesign; when none matches, it returns a
        /// new status with that name and default contents.
        /// </summary>
        private LevelDesignStatus CurrentLevelDesignStatus()
        {
            if (currentLevelDesign == null)
            {
                throw new Exception("No Current Level Design selected");
            }

            var levelDesign = levelDesignStatuses.FirstOrDefault(ld => ld.name == currentLevelDesign);
            if (levelDesign == null)
            {
                levelDesign = new LevelDesignStatus { name = currentLevelDesign };
            }

            return levelDesign;
        }


        private List<ChapterStatus> GetChapters()
        {
            return CurrentLevelDesignStatus().chapters;
        }

        /// <summary>
        /// Chapters are matched by their numeric index, not by their position in the list, and a
        /// newly created chapter gets that index and starts locked.
        /// </summary>
        private ChapterStatus GetOrCreateChapter(int chapterId, bool createIfNotFound)
        {
            foreach (var cs in GetChapters())
            {
                if (cs.index == chapterId)
                {
                    return cs;
                }
            }

            if (createIfNotFound)
            {
                var chapterStatus = new ChapterStatus(chapterId);
                GetChapters().Add(chapterStatus);
                return chapterStatus;
            }

            return null;
        }

        /// <summary>
        /// Matches the first level with the given id; when createIfNotFound is false, a missing
        /// level gives null.
        /// </summary>
        private LevelStatus GetOrCreateLevel(ChapterStatus chapterStatus, string levelId, bool createIfNotFound)
        {
            var levelStatus = chapterStatus.levels.FirstOrDefault(level => level.id == levelId);
            if (levelStatus != null)
                return levelStatus;

            if (createIfNotFound)
            {
                levelStatus = new LevelStatus(levelId);
                chapterStatus.levels.Add(levelStatus);
            }
            return levelStatus;
        }

        public bool IsLevelDesignFullyOpen()
        {
            return CurrentLevelDesignStatus().fullyOpen;
        }

        /// <summary>
        /// Accepts null. A status that is already opened or won is left alone, and a locked one
        /// becomes opened with its stars reset to 0.
        /// </summary>
        private void UnlockIfFullyOpen(Status status)
        {
            if (status != null && IsLevelDesignFullyOpen() && status.IsLocked)
            {
                status.Unlock();
            }
        }

        public ChapterStatus GetOrCreateChapterStatus(int chapterId)
        {
            var status = GetOrCreateChapter(chapterId, true);
            UnlockIfFullyOpen(status);
            return status;
        }

        /// <summary>
        /// Creates nothing: returns null when either the chapter or the level is missing.
        /// </summary>
        public LevelStatus GetLevelStatus(int chapterId, string levelId)
        {
            var status = GetLevelStatus(chapterId, levelId, false);
            UnlockIfFullyOpen(status);
            return status;
        }

        public LevelStatus GetOrCreateLevelStatus(int chapterId, string levelId)
        {
            var status = GetLevelStatus(chapterId, levelId, true);
            UnlockIfFullyOpen(status);
            return status;
        }

        private LevelStatus GetLevelStatus(int chapterId, string levelId, bool createIfNotFound)
        {
            var chapter = GetOrCreateChapter(chapterId, createIfNotFound);
            // When createIfNotFound is false, a missing chapter returns null before any level
            // search.
            return chapter != null ? GetOrCreateLevel(chapter, levelId, createIfNotFound) : null;
        }


        /// <summary>
        /// Lock state and stars shared by chapter and level statuses. A new status starts locked
        /// with 0 stars, and stars change only through SetStatus or Unlock.
        /// </summary>
        [Serializable]
        public class Status
        {
            [SerializeField]
            private LockState lockState = LockState.Locked;

            [SerializeField]
            private int stars;

            public int Stars => stars;

            public bool IsWon => lockState == LockState.Won;

            public bool IsLocked => lockState == LockState.Locked;

            /// <summary>
            /// Also resets stars to 0, whatever they were before.
            /// </summary>
            public void Unlock()
            {
                SetStatus(LockState.Opened, 0);
            }

            public void SetStatus(LockState lockState, int stars)
            {
                this.lockState = lockState;
                this.stars = stars;
            }


            public override string ToString()
            {
                return $"Status: {lockState} stars:{stars}";
            }
        }


        [Serializable]
        public class LevelDesignStatus
        {
            public string name;

            public bool fullyOpen;

            public List<ChapterStatus> chapters = new List<ChapterStatus>();


            /// <summary>
            /// Marks the design as not fully open and removes all of its chapter progress; the name
            /// is kept.
            /// </summary>
            public void Clear()
            {
                fullyOpen = false;
                chapters.Clear();
            }
        }

        [Serializable]
        public class ChapterStatus : Status
        {
            /// <summary>
            /// The -1 star value is stored when a chapter's state is set without stars;
            /// CountNbStars sums the levels and does not read this value.
            /// </summary>
            private const int AlwaysPrecomputedStars = -1;

            public int index = -1;
            public bool lastWonLevel;
            public List<LevelStatus> levels = new List<LevelStatus>();

            public ChapterStatus(int index)
            {
                this.index = index;
            }

            internal void SetStatus(LockState lockState)
            {
                SetStatus(lockState, AlwaysPrecomputedStars);
            }

            /// <summary>
            /// Adds up the stars of won levels only; a level that is not won but has stars is
            /// logged as an error and not counted. Won levels with 3 and 2 stars plus a locked
            /// level with 0 give 5.
            /// </summary>
            public int CountNbStars()
            {
                var nbStars = 0;
                foreach (var level in levels)
                {
                    if (level.IsWon)
                        nbStars += level.Stars;
                    else if (level.Stars > 0) Debug.LogError("st invalid state: " + level);
                }

                return nbStars;
            }

            public override string ToString()
            {
                return $"ChapterStatus : {lastWonLevel} {base.ToString()} - {CountNbStars()}";
            }
        }

        [Serializable]
        public class LevelStatus : Status
        {
            public string id;

            public LevelStatus(string id)
            {
                this.id = id;
            }

            public override string ToString()
            {
                return "LevelStatus: " + id + " " + base.ToString();
            }
        }
    }
}
