/*
 * Loads and saves the player's progression under the storage key "progression" and tracks the
 * chapter and level currently being played. Initialize sets the static instance and loads the
 * stored PlayerStatus, or creates a new one when none is stored; Save writes it back, and nothing
 * is stored until Save is called. The current-chapter methods all read currentChapter, so it must
 * be set before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression.Legacy;
using UnityEngine;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.Geometry.Core.Progression
{
    public class ProgressionStatusManager : IInitializable, IDisposable
    {
        public const string StorageKey = "progression";
        private readonly IFullDataStorage dataStorage;
        private readonly LevelManager levelManager;

        private readonly LegacyBookStatus currentLegacyBook;

        public ChapterStatus currentChapter;
        public LevelStatus currentLevel;
        public static ProgressionStatusManager Instance { get; private set; }

        public PlayerStatus Status { get; private set; }
        private readonly List<int> currentChapterDifficultyLevels = new List<int>();

        public ProgressionStatusManager(IFullDataStorage dataStorage, LevelManager levelManager)
        {
            this.dataStorage = dataStorage;
            this.levelManager = levelManager;
        }

        public void Initialize()
        {
            // Only the first instance to initialize becomes Instance and loads data; a later one
            // returns without loading, so its Status stays null.
            if (Instance != null)
                return;

            Instance = this;
            Load();
        }

        private void Load()
        {
            Status = dataStorage.HasKey(StorageKey)
                ? dataStorage.Get<PlayerStatus>(StorageKey)
                : new PlayerStatus();
        }

        public void Save()
        {
            dataStorage.Set(StorageKey, Status);
        }

        /// <summary>
        /// Replaces Status with an empty one whose version is one higher, so version 4 becomes 5;
        /// the stored copy stays unchanged until Save.
        /// </summary>
        public void Reset()
        {
            var newVersion = Status.version + 1;
            Status = new PlayerStatus() { version = newVersion };
        }

        /// <summary>
        /// currentLevel is set before LevelManager loads the level, so it already points at the new
        /// status during that load.
        /// </summary>
        public void LoadAndSetCurrentLevel(LevelStatus status)
        {
            currentLevel = status;
            levelManager.LoadAndStoreCurrentLevel(status.id);
        }

        /// <summary>
        /// Builds the distinct difficulties of the current chapter's levels in ascending order:
        /// difficulties 2, 1, 2, 3 give [1, 2, 3].
        /// </summary>
        public void InitializeDifficultyLevelCollection()
        {
            currentChapterDifficultyLevels.Clear();

            foreach (var level in currentChapter.levels)
            {
                var currentLevelDifficulty = level.difficulty;
                if (!currentChapterDifficultyLevels.Contains(currentLevelDifficulty))
                {
                    currentChapterDifficultyLevels.Add(currentLevelDifficulty);
                }
            }

            currentChapterDifficultyLevels.Sort();
        }

        /// <summary>
        /// Replaces every current-chapter entry with a matching id; a null status is ignored, and
        /// an unknown id changes nothing.
        /// </summary>
        public void SetLevelStatus(string id, LevelStatus levelStatus)
        {
            if (levelStatus == null)
                return;

            for (var i = 0; i < currentChapter.levels.Count; i++)
            {
                if (currentChapter.levels[i].id == id)
                    currentChapter.levels[i] = levelStatus;
            }
        }

        public LevelStatus GetNextCurrentLevel()
        {
            return GetNextLevel(currentLevel);
        }

        /// <summary>
        /// The loop stops one short of the end, so the last level has no successor: with levels A,
        /// B and C, B gives C, while C or an unknown level gives null.
        /// </summary>
        private LevelStatus GetNextLevel(LevelStatus levelStatus)
        {
            if (levelStatus != null)
            {
                for (var i = 0; i < currentChapter.levels.Count - 1; i++)
                {
                    if (currentChapter.levels[i].id == levelStatus.id)
                        return currentChapter.levels[i + 1];
                }
            }

            return null;
        }


        /// <summary>
        /// Clears the static instance even when this object is not the one stored there.
        /// </summary>
        public void Dispose()
        {
            Instance = null;
        }
    }
}
