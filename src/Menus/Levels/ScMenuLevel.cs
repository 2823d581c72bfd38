/*
 * Builds the level selection screen for the chapter held by the LevelManager. In Awake it aligns
 * the profile's chapter status with the chapter's level list, registers that status as the current
 * chapter in progression, and loads the chapter's background and optional foreground. Start makes
 * one LevelButton per level status, placed six per row, and OnGUI draws the chapter title, the
 * buttons, the foreground over them and the coins counter. Each button shows three stars, a
 * tutorial badge and lock details. On click it either plays a locked sound, buys a coin lock with
 * saved coins, or loads the level into ScPlayLevel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using TalreLin.Geometry.App;
using Kahoot.Profiles;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Core.Tutorials;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Menus.Intro;
using TalreLin.Geometry.Menus.Play;
using TalreLin.Geometry.Menus.Tower;
using TalreLin.Geometry.Menus.World;
using TalreLin.Geometry.Utilities;
using TalreLin.LegacyGUIElements;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Menus.Levels
{
    public class ScMenuLevel : ScBase
    {
        [Inject]
        private LevelManager levelManager;

        [InjectOptional]
        private IProfile profile => ProfileContext.Instance.Profile;
        [InjectOptional]
        private ProgressionStatusManager ProgressionManager => ProfileContext.Instance.ProgressionStatusManager;

        public static LevelBank levelBank;

        [FormerlySerializedAs("m_Size")]
        public Vector2 size = new Vector2(60, 60);
        /* Members. */
        public Vector2 m_Inter = new Vector2(40, 40);
        /// <summary>
        /// Static, so it keeps its value across scene loads; ResetSlidePos sets it back to true and
        /// InternalStart clears it.
        /// </summary>
        private static bool isFirstLaunch = true;
        private readonly int m_NbLevelPerLine = 6;


        /* Initialization method. */
        protected override void InternalAwake()
        {
            levelBank = LevelBank.Instance;

            base.InternalAwake();

            // InitStatus must run first: it fills chapterStatus, which the next line hands to the
            // progression manager and which InternalStart later turns into buttons.
            InitStatus();


            ProgressionManager.currentChapter = chapterStatus;
            ProgressionManager.InitializeDifficultyLevelCollection();

            // The background is optional; when no texture of that name exists under Resources, the
            // Fond object keeps its current texture.
            Texture2D background =
                Resources.Load("Skin/Talrelin/Background/" + LevelManager.Instance.currentChapter.backgroundName) as
                    Texture2D;
            if (background != null)
            {
                GameObject.Find("Fond").GetComponent<GUITextureReplacement>().texture = background;
            }

            // A missing foreground leaves foregroundTexture null, which InternalOnGUI checks
            // before drawing.
            foregroundTexture =
                Resources.Load("Skin/Talrelin/Foreground/" + LevelManager.Instance.currentChapter.foregroundName) as
                    Texture2D;
            if (foregroundTexture != null)
            {
                foregroundRect = new GUIRect(new Vector2(0, 0), new Vector2(foregroundTexture.width, foregroundTexture.height),
                    new Vector2(foregroundTexture.width / 2f, foregroundTexture.height / 2f));
            }
        }

        private ChapterStatus chapterStatus;

        private void InitStatus()
        {
            chapterStatus = ProgressionManager.Status.GetOrCreateChapterStatus(levelManager.currentChapter);
            UpdateLevelStatusList();

            // When the upper-cased profile nickname equals either of two fixed strings, every
            // level of the chapter is unlocked in the stored status itself, not just on this
            // screen.
            if (profile.Nickname.ToUpper() == "VALROVIA" || profile.Nickname.ToUpper() == "ALLOPEN")
            {
                for (int i = 0; i < chapterStatus.levels.Count; i++)
                {
                    chapterStatus.levels[i].locked = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds chapterStatus.levels to follow the order of the chapter's levelIds, matching by
        /// id with any subdirectory removed. Existing statuses are reused, so stars, locks and
        /// coins carry over. New ids get a fresh LevelStatus, and stored statuses whose id is no
        /// longer in the chapter are dropped. For stored [b, x] and chapter ids [a, b], the result
        /// is [new a, stored b].
        /// </summary>
        private void UpdateLevelStatusList()
        {
            List<string> levelsIds = LevelManager.Instance.currentChapter.levelIds;
            List<LevelStatus> newLevelsStatuses = new List<LevelStatus>();

            for (int i = 0; i < levelsIds.Count; i++)
            {
                bool alreadyExist = false;
                string levelId = Chapter.RemoveLevelIdSubDir(levelsIds[i]);

                // Stops at the first match, so if the stored list holds an id twice, only the
                // first entry is kept.
                for (int j = 0; j < chapterStatus.levels.Count && !alreadyExist; j++)
                {
                    if (chapterStatus.levels[j].id == levelId)
                    {
                        alreadyExist = true;
                        LevelStatus levelStatus = chapterStatus.levels[j];
                        newLevelsStatuses.Add(levelStatus);
                    }
                }

                if (!alreadyExist)
                {
                    LevelStatus levelStatus = new LevelStatus()
                    {
                        id = levelId
                    };
                    newLevelsStatuses.Add(levelStatus);
                }
            }

            // Clearing happens only after the new list is complete, because the loop above still
            // reads the old entries; the reused objects stay referenced by newLevelsStatuses.
            chapterStatus.levels.Clear();
            chapterStatus.levels.AddRange(newLevelsStatuses);
        }

        protected override void InternalStart()
        {
            // Sets shared static state for the scenes reached from here: the world map is turned
            // off and the tower loads in chapter mode.
            ScWorldMap.EnableWorldMap = false;

            ScTower.m_ModeToLoad = ScTower.Mode.Chapter;

            MouseController.m_SpecialMoveMouseInput = 2;
            MouseController.m_SpecialMoveNbrTouch = 2;

            levelButtons = new List<LevelButton>();

            // One button per status, in the order UpdateLevelStatusList produced, so button i
            // matches the chapter's i-th level id.
            for (int i = 0; i < chapterStatus.levels.Count; i++)
            {
                LevelButton levelBtn = new LevelButton(chapterStatus.levels[i], fontManager);
                levelButtons.Add(levelBtn);
            }

            Vector2 offset = new Vector2(200, 250);
            Vector2 inter = new Vector2(40, 60);
            for (int i = 0; i < levelButtons.Count; i++)
            {
                LevelButton button = levelButtons[i];
                // Grid of six per row starting at (200, 250): the column is i % 6 and the row is i
                // / 6, both integer results. With 100×100 button rects, level 7 sits at column 1,
                // row 1, which gives (200 + 140, 250 + 160) = (340, 410).
                button.PixelInset = offset + new Vector2(i % m_NbLevelPerLine * (button.GetRect().width + inter.x),
                                        Mathf.FloorToInt((float) (i / m_NbLevelPerLine)) *
                                        (button.GetRect().height + inter.y));
            }

            CreateScBackButton("ScMenuChapter");

            // Reads the first button's texture, so the chapter is expected to have at least one
            // level; size ends up at 80% of that texture.
            size = new Vector2(levelButtons[0].texture.width, levelButtons[0].texture.height);
            size *= 0.8f;

            if (isFirstLaunch)
            {
                isFirstLaunch = false;
            }

            /* Fond position. */
            GameObject lvlBack = GameObject.Find("Fond");
            if (lvlBack != null)
            {
                lvlBack.GetComponent<GUITextureReplacement>().pixelInset =
                    new Rect(-Screen.width / 2, -Screen.height / 2, Screen.width, Screen.height);
            }

            polydex.Init();
        }

        private List<LevelButton> levelButtons;

        public static void ResetSlidePos()
        {
            isFirstLaunch = true;
        }

        protected override void InternalUpdate()
        {
        }

        protected override void InternalOnGUI()
        {
            fontManager.SetStyle("Slappy");
            fontManager.GUILabel(GUIUtility.AdaptToScreenR(new Rect(262f, 50f, 500f, 160f)),
                LevelManager.Instance.currentChapter.name, Color.black, 4, TextAnchor.MiddleCenter);

            // The buttons are drawn from this loop; each one is created with selfDrawn set to
            // false.
            for (int i = 0; i < levelButtons.Count; i++)
            {
                levelButtons[i].Draw();
            }
            // Drawn after the buttons so the foreground overlays them.
            if (foregroundTexture != null)
                GUI.DrawTexture(foregroundRect.ScreenRect, foregroundTexture);


            DrawCoinsCounter();
            fontManager.SetDefaultStyle();
        }

        /// <summary>
        /// Scale applied to every texture drawn by LevelButton, shrinking it to about a third of
        /// its pixel size.
        /// </summary>
        private const float ButtonAspectRatio = 0.333f;
        private GUIRect foregroundRect;
        private Texture2D foregroundTexture;
        private class LevelButton : Button
        {
            private readonly LevelStatus status;
            private readonly FontManager fontManager;
            private readonly Texture2D onTexture;
            private readonly Texture2D offTexture;
            private readonly Texture2D tutorialTexture;
            private readonly Texture2D lockTexture;
            private readonly Texture2D lockCoinTexture;
            private readonly bool hasTutorial;
            /// <summary>
            /// Star flags are copied from the status at construction; bools are values, so later
            /// changes to the status appear only after SetStars.
            /// </summary>
            private readonly List<bool> stars = new List<bool>();
            private readonly List<Rect> starRects = new List<Rect>();

            private Rect tutorialRect = new Rect(0f, 0f, 0f, 0f);
            private Rect difficultyRect = new Rect(0f, 0f, 0f, 0f);
            private Rect lockRect = new Rect(0f, 0f, 0f, 0f);
            private Rect lockCoinRect = new Rect(0f, 0f, 0f, 0f);
            private Rect lockLabelRect = new Rect(0f, 0f, 0f, 0f);

            /// <summary>
            /// Cleared when the level has no screenshot under LD/LevelScreen, which makes Draw
            /// print the level id on the fallback texture.
            /// </summary>
            private readonly bool textureExists = true;

            public LevelButton(LevelStatus status, FontManager fontManager)
            {
                this.status = status;
                this.fontManager = fontManager;

                stars.Add(this.status.star1);
                stars.Add(this.status.star2);
                stars.Add(this.status.star3);

                starRects.Add(new Rect(0f, 0f, 0f, 0f));
                starRects.Add(new Rect(0f, 0f, 0f, 0f));
                starRects.Add(new Rect(0f, 0f, 0f, 0f));

                hasTutorial = LevelManager.Instance.currentChapter.HasLevelTutorial(status.id);

                onTexture = (Texture2D) Resources.Load("Images/Buttons/StarOk");
                offTexture = (Texture2D) Resources.Load("Images/Buttons/StarEmpty");

                string path = "Images/Badges/Badge";
                // Levels with a tutorial use that tutorial's badge path; if the texture doesn't
                // load, the default badge is used instead.
                if (hasTutorial)
                    path = TutorialBank.GetBadgeTexPath(LevelManager.Instance.currentChapter.GetTutoName(status.id));
                tutorialTexture = Resources.Load<Texture2D>(path);
                if (tutorialTexture == null)
                {
                    tutorialTexture = Resources.Load<Texture2D>("Images/Badges/Badge");
                }
                lockTexture = (Texture2D) Resources.Load("Images/Buttons/cadenas");
                lockCoinTexture = Resources.Load("Skin/Mario/piece") as Texture2D;

                // Lock icons are sized once here; their positions are set every frame in Draw.
                lockRect.width = lockTexture.width * ButtonAspectRatio;
                lockRect.height = lockTexture.height * ButtonAspectRatio;
                lockCoinRect.width = lockCoinTexture.width * ButtonAspectRatio;
                lockCoinRect.height = lockCoinTexture.height * ButtonAspectRatio;

                lockLabelRect.width = 66.6f;
                lockLabelRect.height = 16.65f;

                name = "Level" + status.id;

                Position = Vector2.zero;
                Scale = Vector2.one;
                texture = (Texture2D) Resources.Load("LD/LevelScreen/" + status.id);
                if (texture == null)
                {
                    textureExists = false;
                    texture = (Texture2D) Resources.Load("Images/Buttons/tableauLvl");
                }
                clickTexture = texture;
                // The button size follows the loaded texture; a 300×240 image gives a 99.9×79.92
                // button.
                Size = new Vector2(texture.width, texture.height) * ButtonAspectRatio;
                selfDrawn = false;

                ButtonManager.Instance.AddButton(this);

                InputUp += () =>
                {
                    if (m_ScBaseInst.IsLeavingScene())
                    {
                        return;
                    }

                    // Check lock
                    if (IsGreyed)
                    {
                        // IsGreyed and IsCoinsLocked are set in Draw from status.locked, so these
                        // branches follow the state at the last draw.
                        ScBase.PlayLockedSound();
                    }
                    // Check the coins lock
                    else if (IsCoinsLocked)
                    {
                        Debug.Log("level locked");
                        // Buys the lock only when the saved coins cover the price. A price of 5
                        // with 12 coins leaves 7 and unlocks the level, while 4 coins changes
                        // nothing.
                        if (this.status.coins <= ProgressionStatusManager.Instance.Status.Coins)
                        {
                            ProgressionStatusManager.Instance.Status.Coins -= this.status.coins;
                            this.status.locked = false;
                            IsCoinsLocked = false;
                            ScPlayLevel.SaveChapterProgress();
                        }
                    }
                    else
                    {
                        ProgressionStatusManager.Instance.LoadAndSetCurrentLevel(this.status);
                        ScBase.PlayLoadLevelSound();
                        m_ScBaseInst.LoadLevel("ScPlayLevel", true);
                    }
                };
            }

            /// <summary>
            /// Overwrites the displayed stars only; the LevelStatus is left unchanged.
            /// </summary>
            public void SetStars(bool _s1, bool _s2, bool _s3)
            {
                stars[0] = _s1;
                stars[1] = _s2;
                stars[2] = _s3;
            }

            public override void Draw()
            {
                /* Filter the display to increase performances. Check if in screen bounds using levels screen inputrect. */
                if (!GeometryUtility.RctCrossRct(GetRect(), inputRect)) return;

                /* Draw */
                if (status.locked)
                {
                    // A locked level with a positive coin price becomes buyable; one with a price
                    // of 0 or less is greyed.
                    if (status.coins > 0) IsCoinsLocked = true;
                    else IsGreyed = true;
                }

                base.Draw();

                /* Draw stars. */
                var r = GetRect();
                // Total width of the three star slots, used to centre the row under the button.
                // With a 90-pixel star texture, each slot is 29.97 wide and the row is 89.91, so
                // star i starts at center.x − 44.955 + 29.97·i, 10 units below the button.
                float globalStarSizeX = starRects.Count * offTexture.width * ButtonAspectRatio;
                // Each star rect is placed side by side under the button before being drawn
                // below.
                for (int i = 0; i < starRects.Count; i++)
                {
                    var starRect = starRects[i];
                    starRect.x = r.center.x - globalStarSizeX / 2 + i * offTexture.width * ButtonAspectRatio;
                    starRect.y = r.yMax + 10f;
                    starRect.width = offTexture.width * ButtonAspectRatio;
                    starRect.height = offTexture.height * ButtonAspectRatio;
                    starRects[i] = starRect;
                }

                /* Draw tutorial badge. */
                tutorialRect.x = r.x;
                // The badge starts at the button's bottom-left corner, then moves right by half
                // its width and up by a quarter of its height, so it overlaps the bottom edge.
                tutorialRect.y = r.y + r.height;
                tutorialRect.width = tutorialTexture.width * ButtonAspectRatio;
                tutorialRect.height = tutorialTexture.height * ButtonAspectRatio;
                tutorialRect.x += tutorialRect.width / 2f;
                tutorialRect.y -= tutorialRect.height / 4f;

                /* Draw difficulty. */
                difficultyRect = tutorialRect;
                // The difficulty rect takes the badge's size, sitting one badge height lower and
                // half a width further left.
                difficultyRect.x -= tutorialRect.width / 2f;
                difficultyRect.y += tutorialRect.height;

                GUI.DrawTexture(GUIUtility.AdaptToScreenR(starRects[0]), stars[0] ? onTexture : offTexture);
                GUI.DrawTexture(GUIUtility.AdaptToScreenR(starRects[1]), stars[1] ? onTexture : offTexture);
                GUI.DrawTexture(GUIUtility.AdaptToScreenR(starRects[2]), stars[2] ? onTexture : offTexture);

                if (status.locked)
                {
                    // Centres the padlock on the button and puts the coin icon 30 right of and 115
                    // below the padlock's corner. The price label goes right of the coin by the
                    // coin texture's unscaled width plus 8, and 8 units higher.
                    lockRect.x = r.center.x - (lockTexture.width / 2f) * ButtonAspectRatio;
                    lockRect.y = r.center.y - (lockTexture.height / 2f) * ButtonAspectRatio;

                    lockCoinRect.x = lockRect.x + 30;
                    lockCoinRect.y = lockRect.y + 115;

                    lockLabelRect.x = lockCoinRect.x + lockCoinTexture.width + 8f;
                    lockLabelRect.y = lockCoinRect.y - 8f;

                    GUI.DrawTexture(GUIUtility.AdaptToScreenR(lockRect), lockTexture);
                    GUI.DrawTexture(GUIUtility.AdaptToScreenR(lockCoinRect), lockCoinTexture);
                    fontManager.GUILabel(GUIUtility.AdaptToScreenR(lockLabelRect),
                        "x " + status.coins, Color.white, 2, TextAnchor.UpperLeft);
                }

                // The badge is drawn only for tutorial levels, though its rect is computed for
                // every level.
                if (hasTutorial)
                    GUI.DrawTexture(GUIUtility.AdaptToScreenR(tutorialRect), tutorialTexture);

                /* GUI : id level. */
                if (!AppStatusManager.m_ProdVersion || !textureExists) fontManager.GUILabel(GUIUtility.AdaptToScreenR(r), status.id, Color.black, 2, TextAnchor.MiddleCenter);
            }
        }
    }
}
