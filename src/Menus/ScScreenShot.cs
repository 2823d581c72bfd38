/*
 * Batch tool that walks through books 1 and 2, loads every level of every chapter in turn and
 * saves a PNG screenshot of each. The object survives scene loads, so its Update keeps driving the
 * sequence while levels load directly through the base LoadLevel without fading. Each level gets
 * m_Delay seconds: it is captured half a second before the delay ends, and the next level is
 * loaded when the delay runs out. When the levels, chapters and books are exhausted, the
 * application quits.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Menus.Play;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Menus
{
    public class ScScreenShot : ScBase
    {
        /// <summary>
        /// Passed as ScreenCapture's superSize factor, so the saved image has twice the screen
        /// resolution per side.
        /// </summary>
        public int screenShotFactor = 2;
        public ChapterStatus chapterStatus = new ChapterStatus();
        private List<Chapter> chapters;
        private readonly List<LevelStatus> updatedLevels = new List<LevelStatus>();
        private int m_NumBook = 1;
        /// <summary>
        /// Books are numbered from 1, so with this value only books 1 and 2 are captured.
        /// </summary>
        private static readonly int LAST_NUM_BOOK = 2;

        /// <summary>
        /// Starts at -1 because ChangeChapter increments before use, which makes the first chapter
        /// index 0.
        /// </summary>
        private int m_NumChap = -1;
        private readonly float m_Delay = 3;
        private float m_StartTime;
        private bool m_ScreenDone;
        private int m_CurrentLevel;
        private bool m_AllScreenDone;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            ScPlayLevel.levelNameSize = 3;
            // The levels link their Polydex button to the profile's Polydex, which the menus
            // leading to a level initialise and this tool skips.
            polydex.Init();
            StartScreenshooting();
        }

        void StartScreenshooting()
        {
            // updatedLevels and m_CurrentLevel are reset only when a book starts. Within a book,
            // they keep growing across chapters.
            updatedLevels.Clear();
            m_CurrentLevel = 0;
            LevelManager.Instance.LoadBook(m_NumBook);
            chapters = ChapterBank.Instance.GetChapter(LevelManager.Instance.currentBook.chapterNames);
            ChangeChapter();
        }

        public void CreateEmtpyChapterStatus()
        {
            List<string> levelIds = LevelManager.Instance.currentChapter.levelIds;
            for (int i = 0; i < levelIds.Count; i++)
            {
                // Level ids are stored without their subdirectory prefix, and the screenshot file
                // names reuse that short id.
                string levelId = Chapter.RemoveLevelIdSubDir(levelIds[i]);
                LevelStatus levelStatus = new LevelStatus
                {
                    id = levelId
                };
                updatedLevels.Add(levelStatus);
            }
            chapterStatus.levels.Clear();
            // The chapter status is rebuilt from the whole accumulated list, so it includes levels
            // from earlier chapters of the same book.
            chapterStatus.levels.AddRange(updatedLevels);
        }

        void ChangeChapter()
        {
            m_NumChap++;
            // Past the last chapter this does nothing, and Update then moves on to the next book
            // or quits.
            if (m_NumChap < chapters.Count)
            {
                LevelManager.Instance.SetCurrentChapter(chapters[m_NumChap]);
                CreateEmtpyChapterStatus();
                FileUtility.CreateDirectory("Data");
                FileUtility.CreateDirectory("Data/Book" + m_NumBook);
                // Output goes to Data/Book{n}/Chap{c}. The parent folders are created first.
                FileUtility.CreateDirectory("Data/Book" + m_NumBook + "/Chap" + m_NumChap);
            }
        }

        void Update()
        {
            if (m_AllScreenDone == true) { return; }

            // This fires half a second before the delay ends, once per loaded level.
            // m_CurrentLevel was already advanced when the level loaded, so index m_CurrentLevel -
            // 1 is the level now on screen.
            if ((Time.time > m_StartTime + m_Delay - 0.5f) && m_ScreenDone == false && m_CurrentLevel > 0 && m_CurrentLevel <= updatedLevels.Count)
            {

                string stringCurrLevel = m_CurrentLevel + "";
                // Level 3 becomes "Lv03", and level 12 stays "Lv12". The file is, for example,
                // Data/Book1/Chap0/Lv03_<id>.png.
                stringCurrLevel = stringCurrLevel.PadLeft(2, '0');
                string path = "Data/Book" + m_NumBook + "/Chap" + m_NumChap + "/Lv" + stringCurrLevel + "_" + updatedLevels[m_CurrentLevel - 1].id + ".png";
                ScreenCapture.CaptureScreenshot(path, screenShotFactor);
                Debug.Log(path);
                m_ScreenDone = true;
            }

            if (Time.time > m_StartTime + m_Delay)
            {
                if (m_CurrentLevel < updatedLevels.Count)
                {
                    ProgressionStatusManager.Instance.LoadAndSetCurrentLevel(updatedLevels[m_CurrentLevel]);
                    Debug.Log("Start Level " + updatedLevels[m_CurrentLevel].id);
                    m_CurrentLevel++;
                    m_StartTime = Time.time;
                    // Cleared because the base LoadLevel ignores requests while this flag is set,
                    // and the previous load left it set.
                    m_StartLeavingScene = false;
                    LoadLevel("ScPlayLevel", false);
                    m_ScreenDone = false;
                    return;
                }

                // Once the current list is used up, the next chapter's levels are appended. The
                // next Update after another delay then continues loading from them.
                if (m_NumChap < chapters.Count - 1)
                {
                    ChangeChapter();
                    return;
                }

                if (m_NumBook < LAST_NUM_BOOK)
                {
                    m_NumBook++;
                    // Reset to -1 so StartScreenshooting's ChangeChapter begins the new book at
                    // chapter 0.
                    m_NumChap = -1;
                    StartScreenshooting();
                    return;
                }
                BatchModeUtility.Quit();
                m_AllScreenDone = true;
            }
        }

        void OnGUI()
        {
            if (m_AllScreenDone == true)
            {
                // After the run ends, the quit request repeats every GUI pass while the end label
                // is shown.
                BatchModeUtility.Quit();
                GUI.Label(new Rect(100, 100, 300, 100), "ScreenShoot END ");
            }
        }
    }
}
