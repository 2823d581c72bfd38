/*
 * Builds the chapter selection screen for the current book. InternalStart makes one ChapterButton
 * per chapter of the LevelManager's current book, labels each with its won and total level counts
 * from the profile's progression status, and lays the buttons out in one or two columns.
 * InternalUpdate keeps each button's vertical inset tied to the shared zoom position, and
 * InternalOnGUI draws the title and the coins counter. Clicking a button stores that chapter in
 * the LevelManager and loads the level menu scene, unless the scene is already being left.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using Zenject;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Menus.Levels
{
    public class ScMenuChapter : ScBase
    {
        [Inject]
        private LevelManager levelManager;
        [Inject]
        private ChapterBank chapterBank;
        private List<ChapterButton> buttons;
        private ProgressionStatusManager ProgressionStatusManager => ProfileContext.Instance.ProgressionStatusManager;
        protected override void InternalStart()
        {
            // Centres the shared zoom on the standard screen and resets its factor, so
            // InternalUpdate starts with a vertical offset of zero.
            GUIUtility.zoomPosition = ScreenManager.ScreenStandard.center;
            GUIUtility.zoomFactor = 1f;

            CreateScBackButton("Intro");

            buttons = new List<ChapterButton>();

            var chapters = chapterBank.GetChapter(levelManager.currentBook.chapterNames);

            for (var i = 0; i < chapters.Count; i++)
            {
                var chapterStatus = ProgressionStatusManager.Status.GetOrCreateChapterStatus(chapters[i]);

                // Up to nine chapters stack in one centred column, 0.07 apart starting at 0.25;
                // with more, they alternate between columns at 0.4 and 0.6, two per row. With 10
                // chapters, index 3 lands at (0.6, 0.32); with 9, it lands at (0.5, 0.46).
                var button = new ChapterButton(chapterStatus, chapters[i], levelManager)
                {
                    fontSize = 20,
                    Position =
                        chapters.Count <= 9
                            ? new Vector2(0.5f, 0.25f + 0.07f * i)
                            : new Vector2(0.4f + 0.2f * (i % 2), 0.25f + 0.07f * (i / 2))
                };
                buttons.Add(button);
                ButtonManager.Instance.AddButton(button);
            }

            /* Fond position. */
            GameObject lvlBack = GameObject.Find("Fond");
            if (lvlBack != null)
            {
                lvlBack.GetComponent<LegacyGUIElements.GUITextureReplacement>().pixelInset =
                    new Rect(-Screen.width / 2, -Screen.height / 2, Screen.width, Screen.height);
            }

            polydex.Init();
        }

        protected override void InternalUpdate()
        {
            foreach (var cb in buttons)
            {
                var pi = cb.PixelInset;
                // Recomputed every frame, so moving GUIUtility.zoomPosition vertically shifts all
                // chapter buttons by the same amount.
                pi.y = ScreenManager.ScreenStandard.center.y - GUIUtility.zoomPosition.y;
                cb.PixelInset = pi;
            }
        }

        protected override void InternalOnGUI()
        {
            fontManager.SetStyle("Slappy");
            fontManager.GUILabel(
                GUIUtility.AdaptToScreenR(new Rect(40f, 5f, 300, 50f)),
                "CHAPTERS", Color.black, 3, TextAnchor.MiddleCenter);

            fontManager.SetDefaultStyle();

            DrawCoinsCounter();
        }
        
        private class ChapterButton : Button
        {
            private readonly Chapter chapter;
            private Rect nameRect = new Rect(0f, 0f, 0f, 0f);

            public ChapterButton(ChapterStatus chapterStatus, Chapter chapter, LevelManager levelManager)
            {
                this.chapter = chapter;
                var nLevels = chapterStatus.levels.Count;
                // Counts won levels among the status entries; 3 won out of 8 gives a label ending
                // in "3/8".
                var nWon = chapterStatus.levels.Count(level => level.isWon);

                name = $"{chapter.name}   {nWon}/{nLevels}";

                Size = new Vector2(240, 50);
                Position = Vector2.zero;
                Scale = Vector2.one;
                texture = null;
                clickTexture = null;

                ButtonManager.Instance.AddButton(this);

                InputUp += () =>
                {
                    // Ignores clicks once a scene change has begun, so a second click can't start
                    // another load.
                    if (m_ScBaseInst.IsLeavingScene())
                    {
                        return;
                    }

                    // The chapter must be set before loading ScMenuLevel, whose Awake reads the
                    // LevelManager's current chapter.
                    levelManager.SetCurrentChapter(chapter);
                    PlayClickButtonSound();
                    m_ScBaseInst.LoadLevel("ScMenuLevel", true);
                };
            }


            public override void Draw()
            {
                base.Draw();

                // Keeps the rect the button was just drawn in, enlarged by ZoomRect, as nameRect.
                nameRect = GetRect();

                /* Zoom rect. */
                nameRect = GeometryUtility.ZoomRect(nameRect, 5f, 1.5f);
            }
        }

    }
}
