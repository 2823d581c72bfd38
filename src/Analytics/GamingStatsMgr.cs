/*
 * Sends gameplay analytics through AnalyticsHelper from one persistent MonoBehaviour that is
 * created on first use. Level start and level completion each log an event with the level name,
 * index and difficulty, and completion first updates the user properties. Help and reset requests
 * are routed, with a book, chapter and level identifier, to a per-level counter. SingleStat is a
 * read-only name and value pair.
 */
namespace TalreLin.Geometry.Analytics
{
    using UnityEngine;
    using TalreLin.Analytics;
    using TalreLin.Geometry.Core.Progression;
    using TalreLin.Geometry.Menus.Play;
    using TalreLin.Geometry.Core.Levels;
    using Kahoot.Profiles;
    using Kahoot.Profiles.Session;
    using System.Collections.Generic;

    public class GamingStatsMgr : MonoBehaviour
    {
        static GamingStatsMgr m_Instance = null;

        GamingStatsMgr() { }

        /// <summary>
        /// A MonoBehaviour cannot be constructed directly, so this creates a GameObject that is
        /// kept across scene loads and attaches the component to it.
        /// </summary>
        static void Instantiate()
        {
            var gm = new GameObject("gamingStatsMgr");
            GameObject.DontDestroyOnLoad(gm);
            m_Instance = gm.AddComponent<GamingStatsMgr>();
        }

        /// <summary>
        /// Creates the instance lazily; later calls return the same component, and a destroyed one
        /// compares equal to null and is recreated.
        /// </summary>
        public static GamingStatsMgr GetInstance()
        {
            if (m_Instance == null)
            {
                Instantiate();
            }

            return (m_Instance);
        }

        private int m_levelIndex = -1;
        private LevelController m_CurrentLevel;
        private static bool isKahootFamilyProduct = false;
        public void NotifyLevelStart(LevelController currentLevel, int currentLevelIndex)
        {
            m_CurrentLevel = currentLevel;
            string eventName = "Start Level";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // Uses the level asset's name, while the completion event uses the status id, so the
            // two level_name values may not match.
            parameters.Add("level_name", m_CurrentLevel.level.name);
            parameters.Add("level_index", currentLevelIndex);
            // Difficulty is read from the progression status at the moment the event is logged.
            parameters.Add("level_difficulty", ProgressionStatusManager.Instance.Status.Difficulty.ToString());
            AnalyticsHelper.LogEvent(eventName, parameters);
        }



        public void NotifyLevelHelp()
        {
            LogLevelHelpCounter("Help");
        }

        public void NotifyLevelReset(LevelController _Result)
        {
            LogLevelHelpCounter("Reset");
        }

        public void NotifyLevelEnd(LevelStatus finishedLegacyLevel, ScPlayLevel.LevelProgress levelProgress)
        {
            Dictionary<string, object> userProperties = new Dictionary<string, object>();
            userProperties.Add("game_completion_percentage", levelProgress.gameCompletionPercentage);
            userProperties.Add("levels_completed", levelProgress.levelsCompletedCount);
            // User properties are sent before the completion event is logged.
            AnalyticsHelper.SetUserProperties(userProperties);

            string eventName = "Complete Level";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("level_name", finishedLegacyLevel.id);
            parameters.Add("level_index", levelProgress.currentLevelIndex);
            parameters.Add("level_difficulty", ProgressionStatusManager.Instance.Status.Difficulty.ToString());
            AnalyticsHelper.LogEvent(eventName, parameters);
        }
        void LogLevelCounter(string _Name, string _LevelId, bool unique)
        {
          
        }

        void LogLevelHelpCounter(string _Action)
        {
            LogLevelCounter(_Action, GetLevelId(), true);
        }

        /// <summary>
        /// Builds "book : chapter : level" from LevelManager's current selection, and returns an
        /// empty string if any of the three is null.
        /// </summary>
        string GetLevelId()
        {
            if (LevelManager.Instance.currentBook == null ||
            LevelManager.Instance.currentChapter == null)
                return "";

            if (LevelManager.Instance.currentLevel == null)
                return "";

            return LevelManager.Instance.currentBook.name + " : " +
            LevelManager.Instance.currentChapter.name + " : " +
            LevelManager.Instance.currentLevel.name;
        }
    }



    public class SingleStat
    {
        private int m_Value = 0;
        private string m_Name = "";

        public SingleStat(string _name, int _value)
        {
            m_Name = _name;
            m_Value = _value;
        }

        public int GetValue()
        {
            return m_Value;
        }

        public string GetName()
        {
            return m_Name;
        }

    }
}
