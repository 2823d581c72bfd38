/*
 * Current save shape for a player: settings, coins and a list of chapter records, each holding
 * level records. Lookups match Chapter.name and level id with a linear scan. The public
 * GetOrCreate methods add missing records, while GetLevelStatus only reads and returns null when
 * the chapter or level is absent. Creating a chapter also creates a record for every level id that
 * the Chapter lists.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.Geometry.Core.Levels;
using UnityEngine;

namespace TalreLin.Geometry.Core.Progression
{
    [System.Serializable]
    public class PlayerStatus
    {

        public List<ChapterStatus> chapters = new List<ChapterStatus>();

        [SerializeField]
        private int coins;

        public int version;

        public int Coins
        {
            get { return coins; }
            set { coins = value; }
        }

        [SerializeField]
        private Difficulty difficulty = Difficulty.Normal;
        public Difficulty Difficulty
        {
            get { return difficulty; }
            set { difficulty = value; }
        }

        [SerializeField]
        private bool isRightHanded = true;
        public bool IsRightHanded
        {
            get { return isRightHanded; }
            set { isRightHanded = value; }
        }

        [SerializeField]
        private bool isGameFinished;
        public bool IsGameFinished
        {
            get { return isGameFinished; }
            set { isGameFinished = value; }
        }

        [SerializeField]
        private int lastChapterPlayed;
        public int LastChapterPlayed
        {
            get { return lastChapterPlayed; }
            set { lastChapterPlayed = value; }
        }

        public int TotalCompletedLevels
        {
            get
            {
                // Counts won levels across all chapters; for example, chapters with 3 and 1 won
                // levels give 4.
                return this.chapters.Sum((ChapterStatus c)=>c.levels.Count((LevelStatus l) => l.isWon));
            }
        }

        private List<ChapterStatus> GetChapters()
        {
            return chapters;
        }

        /// <summary>
        /// Returns the first record whose id equals chapter.name, so if two records share an id,
        /// the later one is never reached.
        /// </summary>
        private ChapterStatus GetOrCreateChapter(Chapter chapter, bool createIfNotFound)
        {
            foreach(ChapterStatus chapterStatus in GetChapters())
            {
                if(chapterStatus.id == chapter.name)
                {
                    return chapterStatus;
                }
            }

            if (createIfNotFound)
            {
                ChapterStatus chapterStatus = new ChapterStatus
                {
                    id = chapter.name,
                    levels = new List<LevelStatus>()
                };

                // The new record must be in the list before the loop: each GetOrCreateLevelStatus
                // call goes back through GetOrCreateChapter, which has to find this record rather
                // than create another and recurse again.
                GetChapters().Add(chapterStatus);

                // A level id listed twice yields one record, because the second pass finds the
                // first.
                foreach (var levelId in chapter.levelIds)
                {
                    GetOrCreateLevelStatus(chapter, levelId);
                }

                return chapterStatus;
            }
            return null;
        }

        /// <summary>
        /// With createIfNotFound false a missing level yields null; otherwise a record with only
        /// its id set, and every flag false and every count zero, is appended.
        /// </summary>
        private LevelStatus GetOrCreateLevel(ChapterStatus chapterStatus, string levelId, bool createIfNotFound)
        {
            LevelStatus levelStatus = chapterStatus.levels.FirstOrDefault(level => level.id == levelId);
            if (levelStatus != null)
            {
                return levelStatus;
            }
            if (!createIfNotFound)
            {
                return levelStatus;
            }

            levelStatus = new LevelStatus
            {
                id = levelId
            };

            chapterStatus.levels.Add(levelStatus);

            return levelStatus;
        }

        public ChapterStatus GetOrCreateChapterStatus(Chapter chapter)
        {
            return GetOrCreateChapter(chapter, true);
        }

        public LevelStatus GetLevelStatus(Chapter chapter, string levelId)
        {
            return GetLevelStatus(chapter, levelId, false);
        }

        public LevelStatus GetOrCreateLevelStatus(Chapter chapter, string levelId)
        {
            return GetLevelStatus(chapter, levelId, true);
        }

        /// <summary>
        /// Chapter and level share one flag, so a read never creates a chapter, and a create makes
        /// both when needed.
        /// </summary>
        private LevelStatus GetLevelStatus(Chapter chapter, string levelId, bool createIfNotFound)
        {
            ChapterStatus chapterStatus = GetOrCreateChapter(chapter, createIfNotFound);
            if (chapterStatus != null)
            {
                return GetOrCreateLevel(chapterStatus, levelId, createIfNotFound);
            }

            return null;
        }
    }
}
