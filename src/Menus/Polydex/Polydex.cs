/*
 * Runs the badge book overlay of a level screen. Init gathers badges per category from the
 * tutorial data of unlocked levels. Start turns Triangle, Quad and Power badges into BadgeButtons
 * and computes IMGUI layout. While open, each page shows one of three things: a 3D card for the
 * selected badge, a page of evolution characters, or the goal page with the shepherd model and
 * goal bubbles. Init must run before SetPolydexButton, which instantiates the card prefab Init
 * loads, and before Start, which builds buttons from the badges Init collected. SetShepherd must
 * come before any category change or Open. Open and Close swap which gameplay inputs and level
 * buttons are live, and two action queues animate card flips and goal bubbles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Core.Tutorials;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Menus.World;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
using static TalreLin.Geometry.Core.Tutorials.TutorialBank;

namespace TalreLin.Geometry.Menus.Polydex
{
    /// <summary>
    /// Not a MonoBehaviour: Update, FixedUpdate and OnGUI here are plain methods that an owner has
    /// to call every frame for anything to animate or draw.
    /// </summary>
    public class Polydex
    {
        /// <summary>
        /// One collectable badge: its BadgeInfo, the four textures loaded from Resources when it is
        /// built, an optional link to the badge on the other face of the same card, and the button
        /// that shows it.
        /// </summary>
        public class Badge
        {
            /// <summary>
            /// The side flag m_IsRecto is stored on this info object and written by
            /// SetFlippedBadge, so IsRecto reads it from here rather than from a field of Badge.
            /// </summary>
            private readonly TutorialBank.BadgeInfo info;

            /// <summary>
            /// Not readonly, unlike the card and badge textures, because SetFlippedBadge may load
            /// this one and selectedTexture again.
            /// </summary>
            private Texture2D texture;
            private Texture2D selectedTexture;
            private readonly Texture2D cardTexture;
            private readonly Texture2D badgeTexture;

            private bool isUnlocked;

            /// <summary>
            /// Badge printed on the other face of the same card, or null for a single-sided badge;
            /// the click handler in CreateBadgeButton and FlipBadge test it to decide whether a
            /// flip is possible.
            /// </summary>
            private Badge flippedBadge;

            /// <summary>
            /// Stays null until CreateBadgeButton calls SetButton; Open, SetSelectedBadge,
            /// SetHighlightedBadge and RemoveAllBadgeHighlight dereference it, so they expect every
            /// badge they reach to have a button.
            /// </summary>
            public BadgeButton button;

            public Badge(TutorialBank.BadgeInfo info)
            {
                this.info = info;
                // The same two path calls run again in SetFlippedBadge after m_IsRecto changes, so
                // these first loads are the only textures here that may later be replaced.
                texture = Resources.Load<Texture2D>(this.info.GetFullPath());
                selectedTexture = Resources.Load<Texture2D>(this.info.GetFullPathSelected());
                cardTexture = Resources.Load<Texture2D>(this.info.m_CardTexPath);
                badgeTexture = Resources.Load<Texture2D>(this.info.m_BadgeTexPath);
            }

            public TutorialBank.BadgeInfo GetInfo()
            {
                return info;
            }

            public bool IsPowerCat()
            {
                return info.m_Category == BadgeInfo.Category.Power;
            }

            public Texture2D GetTexture()
            {
                return texture;
            }
            public Texture2D GetSelTexture()
            {
                return selectedTexture;
            }
            public Texture2D GetCardTexture()
            {
                return cardTexture;
            }
            public Texture2D GetBadgeTexture()
            {
                return badgeTexture;
            }
            public string GetName()
            {
                return info.m_Name;
            }
            public string GetDescription()
            {
                return info.m_Description;
            }
            public bool IsUltimateBadge()
            {
                return info.m_IsUltimate;
            }

            public TutorialBank.BadgeInfo.Category GetCategory()
            {
                return info.m_Category;
            }

            public Vector2 GetPos()
            {
                return info.m_Pos;
            }

            public Badge GetFlippedBadge()
            {
                return flippedBadge;
            }
            /// <summary>
            /// ComputeFlippedBadge calls this in pairs: the badge that names a verso gets _IsRecto
            /// true, and the badge found under that name gets false.
            /// </summary>
            public void SetFlippedBadge(Badge _Badge, bool _IsRecto)
            {
                flippedBadge = _Badge;
                info.m_IsRecto = _IsRecto;
                // Only a verso whose partner is not a Power badge reloads its two textures and
                // asks its button, if it has one yet, to rebuild from them; recto badges and Power
                // pairs keep what the constructor loaded.
                if (info.m_IsRecto == false && (_Badge.IsPowerCat() == false))
                {
                    texture = Resources.Load<Texture2D>(info.GetFullPath());
                    selectedTexture = Resources.Load<Texture2D>(info.GetFullPathSelected());
                    button?.RecomputeTextures();
                }
            }
            public bool IsRecto()
            {
                return info.m_IsRecto;
            }

            /// <summary>
            /// A value other than "" names the badge on the other face, which ComputeFlippedBadge
            /// looks up in this badge's own category.
            /// </summary>
            public string GetVersoBadgeName()
            {
                return info.m_VersoName;
            }
            public void SetButton(BadgeButton _Bt)
            {
                button = _Bt;
            }
        }

        /// <summary>
        /// Data for one character on the evolution page: the EvoInfo plus its character and value
        /// textures, loaded once in the constructor that takes an EvoInfo.
        /// </summary>
        private class EvoDisplay
        {
            private readonly TutorialBank.EvoInfo m_Info;
            private readonly Texture2D m_CharTex;
            private readonly Texture2D m_ValueTex;
            private Texture2D m_ShieldTex;

            public string GetName()
            {
                return m_Info.m_Name;
            }
            public TutorialBank.EvoInfo GetInfo()
            {
                return m_Info;
            }
            public Texture2D GetCharTex()
            {
                return m_CharTex;
            }
            public Texture2D GetValueTex()
            {
                return m_ValueTex;
            }
            public EvoDisplay()
            {
            }
            public EvoDisplay(TutorialBank.EvoInfo _Info)
            {
                m_Info = _Info;
                m_CharTex = Resources.Load<Texture2D>(_Info.m_CharTexPath);
                m_ValueTex = Resources.Load<Texture2D>(_Info.m_ShieldValuePath);
            }
        }

        /// <summary>
        /// Read only by CreateBadgeList, to get the level statuses of each chapter.
        /// </summary>
        private readonly ProgressionStatusManager progressionStatusManager;
        private readonly FontManager fontManager;

        /// <summary>
        /// When false, Update, FixedUpdate and OnGUI return at once, so neither action queue
        /// advances or draws.
        /// </summary>
        public bool m_IsActive = true;
        /// <summary>
        /// Page currently shown; Init resets it to Goal, and it picks which badge buttons, card and
        /// extra drawing are live.
        /// </summary>
        private BadgeInfo.Category currentCategory = BadgeInfo.Category.Goal;
        private GameObject goalText;

        /// <summary>
        /// When false, Open(List) returns right after marking the opening frame and
        /// OnClickBtPolydex ignores the click.
        /// </summary>
        private bool m_IsBtOpenActive = true;
        private BT_Polydex polydexButton;
        /// <summary>
        /// Queue for card flips and flip-button moves; while it holds any action, badge clicks and
        /// FlipBadge are ignored, so a new selection cannot start mid-animation.
        /// </summary>
        private readonly ActionManager actionManager = new ActionManager();
        /// <summary>
        /// Badges per category, with all five keys created in Init; AddLevelBadge keeps names
        /// unique within each list.
        /// </summary>
        private readonly Dictionary<BadgeInfo.Category, List<Badge>> m_DBadgesPerCat = new Dictionary<BadgeInfo.Category, List<Badge>>();
        /// <summary>
        /// Characters for the evolution page, kept unique by name by AddLevelBadge.
        /// </summary>
        private readonly List<EvoDisplay> m_LEvoDisplay = new List<EvoDisplay>();

        /// <summary>
        /// Buttons per category; Start creates keys only for Triangle, Quad and Power, and
        /// CreateBadgeButton needs its badge's category to be one of them.
        /// </summary>
        private readonly Dictionary<BadgeInfo.Category, List<BadgeButton>> m_DBadgeBtPerCat = new Dictionary<BadgeInfo.Category, List<BadgeButton>>();
        /// <summary>
        /// Badges queued by AddFocusedBadge; the next Open selects the first one and plays the
        /// appear animation on all of them, and Close clears the list.
        /// </summary>
        private readonly List<Badge> m_LFocusedBadge = new List<Badge>();
        private Vector2 m_BadgeSize = new Vector2(100.0f, 100.0f);
        private Vector2 m_BadgeDisplayPos = new Vector2(100f, 180.0f);
        private Vector2 m_BadgeDisplaySpacing = new Vector2(10f, 5f);

        private bool m_IsOpened;
        /// <summary>
        /// Set whenever badge buttons are added to ButtonManager; the next Open sorts its button
        /// list once and clears the flag, so several additions cost one sort.
        /// </summary>
        private bool m_MustSortButtons;


        /// <summary>
        /// SetSelectedButton fills the card from this badge, so it must already hold the badge of
        /// the button being selected.
        /// </summary>
        private Badge m_SelectedBadge;
        private BadgeButton m_SelectedButton;

        private Texture2D closedBookTexture;
        private Texture2D openBookTexture;
        private Texture2D backgroundTexture;
        private Texture2D blackBackgroundTexture;

        private Texture2D cardRectoTexture;
        private Texture2D cardVersoTexture;
        private Texture2D cardFlipTexture;
        private Texture2D cardTriangleTexture;
        private Texture2D cardQuadTexture;
        private Texture2D powerCategoryTexture;
        private Texture2D evoCategoryTexture;

        private Texture2D evoCategoryMark;
        private Texture2D triCategoryMark;
        private Texture2D quadCategoryMark;
        private Texture2D powCategoryMark;
        private Texture2D goalCategoryMark;
        /// <summary>
        /// Mark drawn under the category label; SetCategory and OnCategoryUp switch it together
        /// with currentCategory.
        /// </summary>
        private Texture2D currentCategoryMark;

        private Texture2D categoryLabelBackgroundTexture;
        private Texture2D categoryLabelBackgroundBorderTexture;
        private Texture2D labelCategoryBackgroundRightBorderTexture;

        private Texture2D leftArrowTexture;
        private Texture2D rightArrowTexture;

        private Texture2D evoLineTexture;
        private Texture2D triangleShieldTexture;
        private Texture2D quadShieldTexture;

        private ButtonScreenRatio categoryDownButton;
        private ButtonScreenRatio categoryUpButton;

        private Rect m_RCatEvo;
        private Rect m_RCatTri;
        private Rect m_RCatQuad;
        private Rect m_RCatPow;

        private Rect m_RLabelCatBg;
        private Rect m_RLabelCatBorderL;
        private Rect m_RLabelCatBorderR;
        private readonly Color evoTriColor = new Color(0.2f, 0.34f, 0f, 1f);
        private readonly Color evoQuadColor = new Color(0.39f, 0, 0.14f, 1f);
        private readonly Color categoryLabelColor = new Color(0.91f, 0.76f, 0.54f);
        private Rect m_RLabelCat;

        private readonly float categoryLabelPosY = 90f;
        private readonly float categoryLabelWidth = 220f;
        private Rect m_RLabelTitle;

        private Rect m_RCatMark;

        private Rect m_RCatArrowL;
        private Rect m_RCatArrowR;

        private Rect m_RCardName, m_RCardDesc;

        private Rect m_RCard, m_RCardFlipBt;

        private Camera m_PolyDexCam;

        /// <summary>
        /// Local position that HideFlipButton gives both flip buttons of the card.
        /// </summary>
        public static Vector3 m_FlipBtHiddenPos = new Vector3(0.0f, -1.0f, 212.0f);
        /// <summary>
        /// Help button visibility saved by Open and restored by Close.
        /// </summary>
        private bool m_HelpActive;

        /// <summary>
        /// Covers the whole screen in raw pixels and is never adapted, so the dimming overlay
        /// always fills the screen.
        /// </summary>
        private Rect blackBorderRect;
        private Rect bookRect;
        private Rect openBookRect;

        private Rect backgroundRect;
        /// <summary>
        /// Clicks inside this rect or backgroundTitleInputRect keep the book open; a click-up
        /// outside both closes it through CheckClickOutside.
        /// </summary>
        private Rect backgroundInputRect;
        private Rect backgroundTitleInputRect;
        /// <summary>
        /// Set by Open so the next Update skips the outside-click test once, which keeps the input
        /// that opened the book from being read as a click outside it in that frame.
        /// </summary>
        private bool openingFrame;

        /// <summary>
        /// Goal bubble actions from InitBubbleGoal; updated every active frame but drawn only while
        /// the book is open on the Goal page.
        /// </summary>
        private readonly ActionManager goalActionManager = new ActionManager();
        private ActionFlipPolydexCard m_ActionFlip;

        private GameObject m_CardPrefab;
        private GameObject m_CardGO;

        private GameObject m_FlipBtRectoGO;
        private GameObject m_FlipBtVersoGO;

        private TextMeshLocalizer m_RectoDescText;
        private TextMeshLocalizer m_VersoDescText;
        private TextMeshLocalizer m_RectoNameText;
        private TextMeshLocalizer m_VersoNameText;
        private MeshRenderer m_RectoPicRenderer;
        private MeshRenderer m_VersoPicRenderer;

        /// <summary>
        /// MathCard object shown over the evolution page, null when none; the next left press, the
        /// back button, Close or leaving the evolution page destroys it.
        /// </summary>
        public GameObject m_IDCardInstance;
        private GameObject shepherd;

        /// <summary>
        /// Only stores the two services; nothing is loaded until Init and Start run.
        /// </summary>
        public Polydex(ProgressionStatusManager progressionStatusManager, FontManager fontManager)
        {
            this.progressionStatusManager = progressionStatusManager;
            this.fontManager = fontManager;
        }

        public bool IsOpened()
        {
            return m_IsOpened;
        }

        /// <summary>
        /// Rebuilds the badge and evolution lists from scratch; the button lists are left alone and
        /// are built later by Start.
        /// </summary>
        public void Init()
        {
            currentCategory = BadgeInfo.Category.Goal;

            m_LEvoDisplay.Clear();
            m_DBadgesPerCat.Clear();

            // All five keys must exist before CreateBadgeList, because AddLevelBadge indexes this
            // dictionary by each badge's category and a missing key would throw
            // KeyNotFoundException.
            m_DBadgesPerCat.Add(BadgeInfo.Category.Evolution, new List<Badge>());
            m_DBadgesPerCat.Add(BadgeInfo.Category.Triangle, new List<Badge>());
            m_DBadgesPerCat.Add(BadgeInfo.Category.Quad, new List<Badge>());
            m_DBadgesPerCat.Add(BadgeInfo.Category.Power, new List<Badge>());
            m_DBadgesPerCat.Add(BadgeInfo.Category.Goal, new List<Badge>());

            CreateBadgeList();

            // SetPolydexButton instantiates this prefab, so it needs Init to have run; a failed
            // load only logs here, and Instantiate then receives null.
            m_CardPrefab = Resources.Load<GameObject>("Prefabs/Polydex/BadgeCard");
            if (m_CardPrefab == null)
            {
                Debug.LogWarning("error loading card prefab");
            }
        }

        /// <summary>
        /// Queues one ActionBulleGoal per combo goal, all running in parallel from a point above
        /// the shepherd, so SetShepherd and Start (which finds the camera) must have run first.
        /// </summary>
        public void InitBubbleGoal()
        {
            List<ComboGoalManager.ComboGoal> goals = ComboManager.instance.goalManager.comboGoals;
            // The shared bubble counter is saved, zeroed while these bubbles are built, then put
            // back at the end, so building them starts from a count of zero and the count used
            // elsewhere is left as it was.
            int oldNbrBubble = ActionBulleGoal.m_NbrBubble;
            ActionBulleGoal.m_LGoalBubblePolydex.Clear();
            ActionBulleGoal.m_NbrBubble = 0;
            ActionParallel parallel = new ActionParallel();

            //precompute screen pos for this game object
            Vector2 vec = Vector2.zero;
            // Takes a world point 35 units above the shepherd to screen pixels, flips y because
            // WorldToScreenPoint counts from the bottom while GUI counts from the top, then
            // rescales to ScreenManager.ScreenStandard. With a 1920x1080 screen, a standard of
            // 1024x768 and a screen point of (960, 810): y becomes 270, and the result is (512,
            // 192).
            Vector3 topVec = shepherd.transform.position;
            topVec.y += 35.0f;
            topVec = m_PolyDexCam.WorldToScreenPoint(topVec);
            vec.x = topVec.x;
            vec.y = Screen.height - topVec.y;
            vec.x /= Screen.width;
            vec.x *= ScreenManager.ScreenStandard.width;
            vec.y /= Screen.height;
            vec.y *= ScreenManager.ScreenStandard.height;

            for (int i = 0; i < goals.Count; i++)
            {
                parallel.AddAction(new ActionBulleGoal(goals[i].descriptor.type, goals[i].descriptor.m_Nb, vec,
                    ActionBulleGoal.BubbleState.InGame));
            }

            goalActionManager.Add(parallel);
            ActionBulleGoal.m_NbrBubble = oldNbrBubble;
        }

        /// <summary>
        /// Scales and places the shepherd, removes its first child named UltraLaser if one exists,
        /// moves the whole hierarchy to layer 15 and hides it until the Goal page shows it.
        /// </summary>
        public void SetShepherd(GameObject go)
        {
            shepherd = go;
            shepherd.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            shepherd.transform.position = new Vector3(-60f, -64f, 0.0f);

            Object.Destroy(GetUltraLaser(shepherd));
            ChangeLayerRecurs(shepherd, 15);
            shepherd.SetActive(false);
        }

        /// <summary>
        /// Depth-first search that tests each child's name before descending into it and returns
        /// the first match; the root itself is never tested, and null comes back when nothing
        /// matches.
        /// </summary>
        private GameObject GetUltraLaser(GameObject _GO)
        {
            foreach (Transform t in _GO.transform)
            {
                if (t.gameObject.name == "UltraLaser")
                {
                    return t.gameObject;
                }

                GameObject res = GetUltraLaser(t.gameObject);
                if (res != null)
                    return res;
            }

            return null;
        }

        /// <summary>
        /// Every descendant ends up on _layer whatever its depth, because the call recurses into
        /// each child.
        /// </summary>
        private void ChangeLayerRecurs(GameObject _GO, int _layer)
        {
            _GO.layer = _layer;
            foreach (Transform t in _GO.transform)
            {
                t.gameObject.layer = _layer;
                ChangeLayerRecurs(t.gameObject, _layer);
            }
        }

        /// <summary>
        /// Keeps the book button and creates one hidden card instance whose parts are then looked
        /// up by path under CardRecto and CardVerso.
        /// </summary>
        public void SetPolydexButton(BT_Polydex _Bt)
        {
            polydexButton = _Bt;

            m_CardGO = Object.Instantiate(m_CardPrefab);
            m_CardGO.SetActive(false);

            // A missing flip button only logs a warning, but the text and renderer lookups below
            // call GetComponent on the Find result directly, so a missing child there throws
            // NullReferenceException.
            Transform bt = m_CardGO.transform.Find("CardRecto/FlipButton");
            if (bt != null)
                m_FlipBtRectoGO = bt.gameObject;
            else
                Debug.LogWarning("couldn't find CardRecto/FlipButton");

            bt = m_CardGO.transform.Find("CardVerso/FlipButton");
            if (bt != null)
                m_FlipBtVersoGO = bt.gameObject;
            else
                Debug.LogWarning("couldn't find CardVerso/FlipButton");

            m_RectoDescText = m_CardGO.transform.Find("CardRecto/CardContent").GetComponent<TextMeshLocalizer>();
            m_VersoDescText = m_CardGO.transform.Find("CardVerso/CardContent").GetComponent<TextMeshLocalizer>();

            m_RectoNameText = m_CardGO.transform.Find("CardRecto/CardName").GetComponent<TextMeshLocalizer>();
            m_VersoNameText = m_CardGO.transform.Find("CardVerso/CardName").GetComponent<TextMeshLocalizer>();

            m_RectoPicRenderer = m_CardGO.transform.Find("CardRecto/CardPic").GetComponent<MeshRenderer>();
            m_VersoPicRenderer = m_CardGO.transform.Find("CardVerso/CardPic").GetComponent<MeshRenderer>();
        }

        //called onlly in init
        private void CreateBadgeList()
        {
            // Walks every chapter of the current book and adds badges for each level whose id is
            // in BT_Level.m_DLevelState with a state other than Closed; a level missing from that
            // dictionary is skipped like a closed one.
            for (int i = 0; i < LevelManager.Instance.currentBook.chapterNames.Count; i++)
            {
                //retrieve chapter and statuses
                string chapterName = LevelManager.Instance.currentBook.chapterNames[i];
                // The chapter is looked up by name and its status is fetched or created through
                // the progression status manager.
                Chapter chapter = ChapterBank.Instance.GetChapter(chapterName);
                ChapterStatus chapterStatus = progressionStatusManager.Status.GetOrCreateChapterStatus(chapter);

                //create lists for each type of badges
                for (int j = 0; j < chapterStatus.levels.Count; j++)
                {
                    LevelStatus levelStatus = chapterStatus.levels[j];
                    if (BT_Level.m_DLevelState.ContainsKey(levelStatus.id) &&
                        BT_Level.m_DLevelState[levelStatus.id] != BT_Level.LvState.Closed)
                    {
                        AddLevelBadge(levelStatus, chapter);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the badges of the level just played, makes buttons for the new ones only, then
        /// repeats the pairing for every button, because a new badge can be the verso named by a
        /// badge that already had a button.
        /// </summary>
        public void AddCurrentLevelBadge()
        {
            LevelStatus levelStatus = ProgressionStatusManager.Instance.currentLevel;
            List<Badge> createdBadges = AddLevelBadge(levelStatus, LevelManager.Instance.currentChapter);

            if (createdBadges.Count > 0)
            {
                for (int i = 0; i < createdBadges.Count; i++)
                {
                    var badge = createdBadges[i];
                    CreateBadgeButton(badge);
                }
            }

            // Update badge "verso" status
            foreach (KeyValuePair<BadgeInfo.Category, List<BadgeButton>> pair in m_DBadgeBtPerCat)
            {
                // ComputeFlippedBadge skips badges that already have a partner, so repeating the
                // pass only links badges that are still unpaired.
                List<BadgeButton> bts_list = pair.Value;
                for (int i = 0; i < bts_list.Count; i++)
                {
                    BadgeButton bt = bts_list[i];
                    ComputeFlippedBadge(bt.m_Badge);
                }
            }

            foreach (KeyValuePair<BadgeInfo.Category, List<BadgeButton>> pair in m_DBadgeBtPerCat)
            {
                foreach (BadgeButton bt in pair.Value)
                {
                    // Every button, old and new, is passed to AddButton here, unlike
                    // ComputeAllBadgeButton, which first checks ButtonExists.
                    MonoSingleton<ButtonManager>.Instance.AddButton(bt, "");
                }
            }
            // The sort is left to the next Open.
            m_MustSortButtons = true;
        }

        /// <summary>
        /// Button names join the category and the count of buttons already in it, so the third Quad
        /// button is "BadgeBtQuad2". Buttons start inactive until UpdateDisplayedBadges shows their
        /// category.
        /// </summary>
        private BadgeButton CreateBadgeButton(Badge _Badge)
        {
            BadgeInfo.Category cat = _Badge.GetCategory();
            int nb = m_DBadgeBtPerCat[cat].Count;
            BadgeButton BadgeBt = new BadgeButton("BadgeBt" + cat + nb, _Badge);
            BadgeBt.active = false;
            _Badge.SetButton(BadgeBt);

            // Click handler: ignored while any action runs or when the clicked badge is already
            // selected; otherwise it decides whether the card flips, the flip buttons move, or
            // nothing animates before selecting the button.
            BadgeBt.InputUp += () =>
            {
                //check if another action is in progress, if it is the case just quit !
                int nbact = actionManager.GetNbAction();
                if (nbact > 0)
                {
                    return;
                }

                //check if we are not selecting the already displayed badge
                if (m_SelectedBadge == BadgeBt.m_Badge)
                {
                    return;
                }

                //assign new badge
                Badge precBadge = m_SelectedBadge;
                m_SelectedBadge = BadgeBt.m_Badge;

                //is it a double sided badge ?
                bool precIsDblSides = precBadge != null && precBadge.GetFlippedBadge() != null;
                // A badge is double-sided when it has a partner; precBadge is null on the first
                // selection after Close or an empty category.
                bool crtIsDblSides = m_SelectedBadge.GetFlippedBadge() != null;

                // Clicking the other face of the badge already shown puts the previous badge back
                // as the selection so FlipBadge can turn it to its partner with the flip
                // animation; the SetSelectedButton call at the end then returns early because
                // FlipBadge already selected this button.
                if (crtIsDblSides)
                {
                    //retrieve the corresponding sided badge
                    if (precBadge != null && precBadge.GetFlippedBadge() == m_SelectedBadge)
                    {
                        m_SelectedBadge = precBadge;
                        FlipBadge();
                    }
                    else
                    {
                        // Moving onto a double-sided badge that is not the partner of the current
                        // one plays the sound and runs ActionPolydexFlipButton with true on both
                        // flip buttons.
                        AudioManager.PlayClip2D("Sounds/Polydex/brrrlll", 0.4f, false);
                        ActionPolydexFlipButton act = new ActionPolydexFlipButton(m_FlipBtRectoGO, true);
                        actionManager.Add(act);
                        ActionPolydexFlipButton act2 = new ActionPolydexFlipButton(m_FlipBtVersoGO, true);
                        actionManager.Add(act2);
                    }
                }
                else if (precIsDblSides != crtIsDblSides)
                {
                    // Reached only when the new badge is single-sided and the previous one was
                    // double-sided; it runs the same actions with false. Between two single-sided
                    // badges no flip-button action is queued.
                    AudioManager.PlayClip2D("Sounds/Polydex/brrrlll", 0.4f, false);
                    ActionPolydexFlipButton act = new ActionPolydexFlipButton(m_FlipBtRectoGO, false);
                    actionManager.Add(act);
                    ActionPolydexFlipButton act2 = new ActionPolydexFlipButton(m_FlipBtVersoGO, false);
                    actionManager.Add(act2);
                }

                SetSelectedButton(BadgeBt);
            };

            m_DBadgeBtPerCat[cat].Add(BadgeBt);

            return BadgeBt;
        }

        private void AddUltimateBadge()
        {
            var BInfo = TutorialBank.GetUltimateBadgeInfo();
            if (m_DBadgesPerCat[BadgeInfo.Category.Power].Find((o) => { return o.GetName() == BInfo.m_Name; }) == null)
            {
                Badge b = new Badge(BInfo);
                m_DBadgesPerCat[BInfo.m_Category].Add(b);
            }
        }

        /// <summary>
        /// For a level with a tutorial, builds a Badge for each BadgeInfo its tutorial lists and an
        /// EvoDisplay for its EvoInfo if any, keeping only those whose names are new. The return
        /// value lists only the badges actually added; a level without a tutorial gives an empty
        /// list.
        /// </summary>
        private List<Badge> AddLevelBadge(LevelStatus _LvlStat, Chapter chapter)
        {
            List<Badge> createdBadges = new List<Badge>();

            if (chapter.HasLevelTutorial(_LvlStat.id))
            {
                string bddName = chapter.levelTutorialMap[_LvlStat.id];
                List<BadgeInfo> lBadgeInfo = TutorialBank.GetBadgeInfo(bddName);
                for (int i = 0; i < lBadgeInfo.Count; i++)
                {
                    var BInfo = lBadgeInfo[i];

                    // Built before the duplicate check, so its textures are loaded even when a
                    // badge with the same name in that category exists and this one is dropped.
                    Badge b = new Badge(BInfo);

                    if (m_DBadgesPerCat[BInfo.m_Category].Find((o) => { return o.GetName() == BInfo.m_Name; }) == null)
                    {
                        m_DBadgesPerCat[BInfo.m_Category].Add(b);
                        createdBadges.Add(b);
                    }
                }

                TutorialBank.EvoInfo EInfo = TutorialBank.GetEvoInfo(bddName);
                if (EInfo != null)
                {
                    // Same pattern for the evolution page: a second level naming the same
                    // evolution entry adds nothing.
                    EvoDisplay EDisplay = new EvoDisplay(EInfo);
                    if (m_LEvoDisplay.Find((o) => { return o.GetName() == EInfo.m_Name; }) == null)
                    {
                        m_LEvoDisplay.Add(EDisplay);
                    }
                }
            }

            return createdBadges;
        }

        /// <summary>
        /// Links a badge to the verso it names, and the verso back to it, both looked up in the
        /// same category. A badge that is already linked is left alone, so repeated passes are
        /// harmless, and a name that matches nothing only logs a warning.
        /// </summary>
        private void ComputeFlippedBadge(Badge _Badge)
        {
            string sVersoBadgeName = _Badge.GetVersoBadgeName();
            if (sVersoBadgeName != "")
            {
                if (_Badge.GetFlippedBadge() == null)
                {
                    var versoBadge = FindBadge(_Badge.GetCategory(), sVersoBadgeName);
                    if (versoBadge != null)
                    {
                        _Badge.SetFlippedBadge(versoBadge, true);
                        versoBadge.SetFlippedBadge(_Badge, false);
                    }
                    else
                    {
                        Debug.LogWarning("couldn't find verso badge " + sVersoBadgeName + " for " + _Badge.GetName());
                    }
                }
            }
        }

        /// <summary>
        /// Three passes in a fixed order: make a button for each badge, then pair badges, then
        /// register the buttons with ButtonManager. Pairing after the buttons exist lets
        /// SetFlippedBadge reach each verso's button when it reloads textures.
        /// </summary>
        private void ComputeAllBadgeButton()
        {
            foreach (KeyValuePair<TutorialBank.BadgeInfo.Category, List<Badge>> pair in m_DBadgesPerCat)
            {
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    Badge badge = pair.Value[i];
                    CreateBadgeButton(badge);
                }
            }
            // Update badge "verso" status
            foreach (KeyValuePair<TutorialBank.BadgeInfo.Category, List<BadgeButton>> pair in m_DBadgeBtPerCat)
            {
                List<BadgeButton> bts_list = pair.Value;
                for (int i = 0; i < bts_list.Count; i++)
                {
                    BadgeButton bt = bts_list[i];
                    ComputeFlippedBadge(bt.m_Badge);
                }
            }

            foreach (KeyValuePair<TutorialBank.BadgeInfo.Category, List<BadgeButton>> pair in m_DBadgeBtPerCat)
            {
                foreach (BadgeButton bt in pair.Value)
                {
                    // Input rects are refreshed on every pass, while AddButton runs only for
                    // buttons ButtonManager does not already hold.
                    bt.UpdateInputRect();
                    if (!MonoSingleton<ButtonManager>.Instance.ButtonExists(bt))
                    {
                        MonoSingleton<ButtonManager>.Instance.AddButton(bt, "");
                    }
                }
            }
            m_MustSortButtons = true;
        }

        /// <summary>
        /// "TRI" gets the triangle shield; any other value, null included, gets the quad shield.
        /// </summary>
        private Texture2D GetEvoShieldTex(string _FamillyStr)
        {
            if (_FamillyStr == "TRI")
                return triangleShieldTexture;
            return quadShieldTexture;
        }

        /// <summary>
        /// Finds the goal text and book camera in the scene by name, loads every texture, builds
        /// layout rects in reference units and adapts them to the screen, then creates badge and
        /// category buttons and starts both action queues. It depends on Init having filled the
        /// badge lists.
        /// </summary>
        public void Start()
        {
            goalText = GameObject.Find("PolydexGoaText");
            goalText.GetComponent<TextMesh>().text = TextManager.Get("Polydex.Goal");
            m_PolyDexCam = GameObject.Find("CamPolyDex").GetComponent<Camera>();

            //flag to handle open/close beehaviours
            m_IsOpened = false;
            // Selection starts empty, so the first Open picks the first badge of the current
            // category.
            m_SelectedBadge = null;
            m_SelectedButton = null;

            //load all textures
            cardRectoTexture = Resources.Load<Texture2D>("Images/Polydex/cardRecto");
            cardVersoTexture = Resources.Load<Texture2D>("Images/Polydex/cardVerso");
            cardFlipTexture = Resources.Load<Texture2D>("Images/Polydex/flipButton");
            backgroundTexture = Resources.Load<Texture2D>("Images/Polydex/background");
            blackBackgroundTexture = Resources.Load<Texture2D>("Std/Tex/Simple/Black64");
            closedBookTexture = Resources.Load<Texture2D>("Images/Polydex/BookButtonClosed");
            openBookTexture = Resources.Load<Texture2D>("Images/Polydex/BookButtonOpen");

            evoCategoryTexture = Resources.Load<Texture2D>("Images/Polydex/evoBg");
            cardTriangleTexture = Resources.Load<Texture2D>("Images/Polydex/triBg");
            cardQuadTexture = Resources.Load<Texture2D>("Images/Polydex/quadBg");
            powerCategoryTexture = Resources.Load<Texture2D>("Images/Polydex/powBg");

            goalCategoryMark = Resources.Load<Texture2D>("Images/Polydex/Cat01");
            evoCategoryMark = Resources.Load<Texture2D>("Images/Polydex/Cat02");
            triCategoryMark = Resources.Load<Texture2D>("Images/Polydex/Cat03");
            quadCategoryMark = Resources.Load<Texture2D>("Images/Polydex/Cat04");
            powCategoryMark = Resources.Load<Texture2D>("Images/Polydex/Cat05");
            currentCategoryMark = goalCategoryMark;

            categoryLabelBackgroundTexture = Resources.Load<Texture2D>("Images/Polydex/cadreM");
            categoryLabelBackgroundBorderTexture = Resources.Load<Texture2D>("Images/Polydex/cadreG");
            labelCategoryBackgroundRightBorderTexture = Resources.Load<Texture2D>("Images/Polydex/cadreD");

            leftArrowTexture = Resources.Load<Texture2D>("Images/Polydex/LeftArrow");
            rightArrowTexture = Resources.Load<Texture2D>("Images/Polydex/RightArrow");

            evoLineTexture = Resources.Load<Texture2D>("Images/Polydex/Evolution/DottedLine");
            triangleShieldTexture = Resources.Load<Texture2D>("Images/Polydex/Evolution/Shield_TRI");
            quadShieldTexture = Resources.Load<Texture2D>("Images/Polydex/Evolution/Shield_QUA");

            //blackborder
            blackBorderRect = new Rect(0, 0, Screen.width, Screen.height);

            //category rects
            m_RCatEvo = new Rect(0, 0, evoCategoryTexture.width, evoCategoryTexture.height).AdaptToScreenRKeepRatio();
            // Category page backgrounds keep their texture size; every one but Evolution is placed
            // at (57, 81) in reference units before being adapted to the screen.
            m_RCatTri = new Rect(57, 81, cardTriangleTexture.width, cardTriangleTexture.height).AdaptToScreenRKeepRatio();
            m_RCatQuad = new Rect(57, 81, cardQuadTexture.width, cardQuadTexture.height).AdaptToScreenRKeepRatio();
            m_RCatPow = new Rect(57, 81, powerCategoryTexture.width, powerCategoryTexture.height).AdaptToScreenRKeepRatio();

            float labelCatHeight = categoryLabelBackgroundTexture.height;
            // Label background and label text share one rect, centred on the reference width: with
            // a reference width of 1024, x = 512 - 110 = 402.
            m_RLabelCatBg = new Rect(GUIUtility.RefScreen.x / 2 - categoryLabelWidth / 2, categoryLabelPosY, categoryLabelWidth, labelCatHeight);
            m_RLabelCat = new Rect(GUIUtility.RefScreen.x / 2 - categoryLabelWidth / 2, categoryLabelPosY, categoryLabelWidth, labelCatHeight);
            // Borders sit flush against the left and right edges of the label background; each
            // arrow sits 5 units outside its border and is centred on the border's height.
            m_RLabelCatBorderL = new Rect(m_RLabelCatBg.GetPosition().x - categoryLabelBackgroundBorderTexture.width, categoryLabelPosY,
                categoryLabelBackgroundBorderTexture.width, categoryLabelBackgroundBorderTexture.height);
            m_RLabelCatBorderR = new Rect(m_RLabelCatBg.GetPosition().x + categoryLabelWidth, categoryLabelPosY,
                labelCategoryBackgroundRightBorderTexture.width, labelCategoryBackgroundRightBorderTexture.height);
            m_RCatArrowL = new Rect(m_RLabelCatBorderL.GetPosition().x - leftArrowTexture.width - 5, m_RLabelCatBorderL.GetPosition().y + m_RLabelCatBorderL.height / 2 - leftArrowTexture.height / 2,
                leftArrowTexture.width, leftArrowTexture.height);
            m_RCatArrowR = new Rect(m_RLabelCatBorderR.GetPosition().x + m_RLabelCatBorderR.width + 5, m_RLabelCatBorderR.GetPosition().y + m_RLabelCatBorderR.height / 2 - rightArrowTexture.height / 2,
                rightArrowTexture.width, rightArrowTexture.height);

            // The extra 20 units are added while the rects are still in reference units, before
            // the adaptation just below, so the spacing scales with the rest.
            m_RCatArrowL.x -= 20f;
            m_RCatArrowR.x += 20f;

            m_RLabelCatBg = m_RLabelCatBg.AdaptToScreenRKeepRatio();
            m_RLabelCat = m_RLabelCat.AdaptToScreenRKeepRatio();
            m_RLabelCatBorderL = m_RLabelCatBorderL.AdaptToScreenRKeepRatio();
            m_RLabelCatBorderR = m_RLabelCatBorderR.AdaptToScreenRKeepRatio();

            m_RCatArrowR = m_RCatArrowR.AdaptToScreenRKeepRatio();
            m_RCatArrowL = m_RCatArrowL.AdaptToScreenRKeepRatio();

            // The rect takes the triangle mark's size and serves all five marks.
            m_RCatMark = new Rect(GUIUtility.RefScreen.x / 2 - triCategoryMark.width / 2, 135, triCategoryMark.width, triCategoryMark.height);
            m_RCatMark = m_RCatMark.AdaptToScreenRKeepRatio();

            float titleWidth = 300;
            float titleHeight = 50;
            m_RLabelTitle = new Rect(GUIUtility.RefScreen.x / 2 - titleWidth / 2, 32, titleWidth, titleHeight).AdaptToScreenRKeepRatio();

            //compute polydex bg size
            Rect polydexBg = new Rect(0, 0, backgroundTexture.width, backgroundTexture.height);
            // All other background-based rects derive from this adapted one, so they are already
            // in screen units.
            backgroundRect = polydexBg.AdaptToScreenRKeepRatio();

            //compute closed book size
            bookRect = new Rect(0, 0, closedBookTexture.width, closedBookTexture.height);

            //init input rect
            backgroundInputRect = backgroundRect;
            // Shrinks the height by 15% and the width by 10%, recentres, then shifts down by 15%
            // of that height cut. A 1000x800 background gives a 900x680 rect on the same centre,
            // moved down 18.
            backgroundInputRect.height -= backgroundRect.height * 0.15f;
            backgroundInputRect.width -= backgroundRect.width * 0.1f;
            backgroundInputRect = backgroundInputRect.SyncRectCenter(backgroundRect.center);
            backgroundInputRect.y += (backgroundRect.height * 0.15f) * 0.15f;

            // Title strip 40% as wide and 8.5% as tall as the input rect, centred and placed
            // directly above it; from the 900x680 example it is 360x57.8.
            backgroundTitleInputRect = new Rect(0, 0, backgroundInputRect.width * 0.4f, backgroundInputRect.height * 0.085f);
            backgroundTitleInputRect.x = backgroundInputRect.center.x - backgroundTitleInputRect.width / 2f;
            backgroundTitleInputRect.y = backgroundInputRect.y - backgroundTitleInputRect.height;

            //card rects
            m_RCard = new Rect(GUIUtility.RefScreen.x / 2 + 90, 165, cardRectoTexture.width, cardRectoTexture.height);
            // Card and flip-button rects are in reference units and are not adapted here.
            m_RCardFlipBt = new Rect(m_RCard.x + m_RCard.width / 2 - 5.0f, m_RCard.y + cardRectoTexture.height + 40,
                cardFlipTexture.width, cardFlipTexture.height);

            Vector2 descSize = new Vector2(cardRectoTexture.width * 0.666f, 40);
            Vector2 nameSize = new Vector2(cardRectoTexture.width * 0.666f, 100);
            // Both text rects are two thirds of the card width and centred on the card with a
            // small left shift; the first is 35 units below the card top, the second 290 units
            // plus the first rect's height below it.
            m_RCardName = new Rect(m_RCard.center.x - descSize.x / 2 - 10f,
                m_RCard.GetPosition().y + 35,
                descSize.x, descSize.y);
            m_RCardDesc = new Rect(m_RCard.center.x - nameSize.x / 2 - 8f, m_RCard.GetPosition().y + 290 + m_RCardName.height,
                nameSize.x, nameSize.y);

            m_RCardName = m_RCardName.AdaptToScreenRKeepRatio();
            m_RCardDesc = m_RCardDesc.AdaptToScreenRKeepRatio();

            // Only these three categories get button lists, so only the Triangle, Quad and Power
            // pages show badge buttons.
            m_DBadgeBtPerCat.Clear();
            m_DBadgeBtPerCat.Add(BadgeInfo.Category.Triangle, new List<BadgeButton>());
            m_DBadgeBtPerCat.Add(BadgeInfo.Category.Quad, new List<BadgeButton>());
            m_DBadgeBtPerCat.Add(BadgeInfo.Category.Power, new List<BadgeButton>());

            ComputeAllBadgeButton();

            //init cat buttons
            Texture2D catBtTex = Resources.Load<Texture2D>("Std/Tex/TextureCleaner");
            // Two 80x80 buttons placed at 35.5% and 64.5% of the screen width and 14% of its
            // height; both fire on press rather than release.
            categoryDownButton = new ButtonScreenRatio("CatDown", new Vector2(0.355f, 0.14f), new Vector2(80, 80), catBtTex);
            categoryDownButton.InputDown += () =>
            {
                OnCategoryDown();
            };
            MonoSingleton<ButtonManager>.Instance.AddButton(categoryDownButton, "");

            categoryUpButton = new ButtonScreenRatio("CatUp", new Vector2(0.645f, 0.14f), new Vector2(80, 80), catBtTex);
            categoryUpButton.InputDown += () =>
            {
                OnCategoryUp();
            };
            MonoSingleton<ButtonManager>.Instance.AddButton(categoryUpButton, "");

            //init bt visibility
            categoryDownButton.active = false;
            // Registered now but kept hidden until Open.
            categoryUpButton.active = false;

            actionManager.Start();
            goalActionManager.Start();
        }

        /// <summary>
        /// Linear search by name within one category that returns the first match or null, and
        /// throws if _Cat is not a key of the dictionary.
        /// </summary>
        private Badge FindBadge(TutorialBank.BadgeInfo.Category _Cat, string _BadgeName)
        {
            for (int i = 0; i < m_DBadgesPerCat[_Cat].Count; i++)
            {
                Badge badge = m_DBadgesPerCat[_Cat][i];
                if (badge.GetName() == _BadgeName)
                {
                    return badge;
                }
            }

            return null;
        }

        /// <summary>
        /// Touches only categories that have button lists, which Start limits to Triangle, Quad and
        /// Power.
        /// </summary>
        private void SetActiveAllBadgeButton(bool _active)
        {
            foreach (KeyValuePair<TutorialBank.BadgeInfo.Category, List<BadgeButton>> pair in m_DBadgeBtPerCat)
            {
                List<BadgeButton> bts_list = pair.Value;
                for (int i = 0; i < bts_list.Count; i++)
                {
                    bts_list[i].active = _active;
                }
            }
        }

        /// <summary>
        /// True only on a frame where MouseController emits a click-up whose position lies outside
        /// both the background input rect and the title strip above it.
        /// </summary>
        private bool CheckClickOutside()
        {
            var mouseInput = MouseController.Instance.m_DoEmit && MouseController.Instance.m_CurrentEvt.m_Type == MouseController.Type.ClicUp &&
                             !backgroundInputRect.Contains(MouseController.Instance.m_CurrentEvt.m_MousePos) &&
                             !backgroundTitleInputRect.Contains(MouseController.Instance.m_CurrentEvt.m_MousePos);

            return mouseInput;
        }

        /// <summary>
        /// Both action queues advance whenever the book is active, even while it is closed, so
        /// animations still finish after Close; the outside-click and evolution-page input run only
        /// while it is open.
        /// </summary>
        public void Update()
        {
            if (!m_IsActive)
                return;

            actionManager.Update();
            goalActionManager.Update();

            if (m_IsOpened == false)
                return;

            if (!openingFrame)
            {
                if (CheckClickOutside())
                {
                    Close();
                    return;
                }
            }
            else
                openingFrame = false;

            if (currentCategory == BadgeInfo.Category.Evolution)
            {
                ComputeInputEvoPage();
            }
        }

        /// <summary>
        /// Subscribed in Open and removed in Close. A swipe needs a drag distance of at least 100
        /// and a horizontal travel of at least 100; from (500, 300) to (380, 320) the x travel is
        /// -120, which goes to the next category through OnCategoryUp.
        /// </summary>
        private void OnSwipePage()
        {
            if (MouseController.Instance.m_DragDist < 100)
                return;

            Vector2 vecDist = MouseController.Instance.m_CurrentEvt.m_MousePos - MouseController.Instance.m_CurrentEvt.m_MouseStartPos;
            if (Mathf.Abs(vecDist.x) < 100)
                return;

            if (vecDist.x > 0)
            {
                OnCategoryDown();
            }
            else
            {
                OnCategoryUp();
            }
        }

        /// <summary>
        /// Only the card action queue advances here; the goal bubble queue advances only in Update.
        /// </summary>
        public void FixedUpdate()
        {
            if (!m_IsActive)
                return;

            actionManager.FixedUpdate();
        }

        /// <summary>
        /// While open, draws a 50% black overlay, the book background, the category header, the
        /// evolution page when it is current, and the title. The book camera is rendered on every
        /// call, open or closed, and goal bubbles are drawn only on the Goal page.
        /// </summary>
        public void OnGUI()
        {
            if (!m_IsActive)
                return;

            if (m_IsOpened)
            {
                //draw background filter
                Color colorSav = GUI.color;
                // Saving and restoring GUI.color keeps the black tint from reaching the textures
                // drawn after the overlay.
                GUI.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
                GUI.DrawTexture(blackBorderRect, blackBackgroundTexture);
                GUI.color = colorSav;

                GUI.DrawTexture(backgroundRect, backgroundTexture);

                DrawCategory();

                if (currentCategory == BadgeInfo.Category.Evolution)
                {
                    DrawEvoPage();
                }

                //draw title
                int fheight = 3;

                // The title size scales with the reference ratio: a base of 3 at a ratio of 2
                // gives 6.
                float ratio = GUIUtility.GetScreenRefRatio();
                fheight = Mathf.RoundToInt(fheight * ratio);

                fontManager.GUILabel(m_RLabelTitle, "Polydex.Title", fheight, TextAnchor.MiddleCenter, true, true);
            }

            m_PolyDexCam.Render();

            actionManager.OnGUI();
            if (m_IsOpened && currentCategory == BadgeInfo.Category.Goal)
            {
                goalActionManager.OnGUI();
            }
        }

        private void DrawCategory()
        {
            //switch
            switch (currentCategory)
            {
                // The Goal page has no case, so it draws no page background of its own.
                case BadgeInfo.Category.Evolution:
                    GUI.DrawTexture(m_RCatEvo, evoCategoryTexture);
                    break;
                case BadgeInfo.Category.Triangle:
                    GUI.DrawTexture(m_RCatTri, cardTriangleTexture);
                    break;
                case BadgeInfo.Category.Quad:
                    GUI.DrawTexture(m_RCatQuad, cardQuadTexture);
                    break;
                case BadgeInfo.Category.Power:
                    GUI.DrawTexture(m_RCatPow, powerCategoryTexture);
                    break;
            }

            //draw left label side
            GUI.DrawTexture(m_RLabelCatBg, categoryLabelBackgroundTexture);
            GUI.DrawTexture(m_RLabelCatBorderL, categoryLabelBackgroundBorderTexture);
            GUI.DrawTexture(m_RLabelCatBorderR, labelCategoryBackgroundRightBorderTexture);
            GUI.DrawTexture(m_RCatArrowL, leftArrowTexture);
            GUI.DrawTexture(m_RCatArrowR, rightArrowTexture);

            // The label gets the enum name itself, such as "Triangle".
            fontManager.GUILabel(m_RLabelCat, "" + currentCategory.ToString(), categoryLabelColor, 2, TextAnchor.MiddleCenter, false, true);

            //draw marks
            GUI.DrawTexture(m_RCatMark, currentCategoryMark);
        }

        /// <summary>
        /// A left press first dismisses an open ID card and is consumed. Otherwise a press inside a
        /// character's rect spawns a MathCard at half scale for that character; after the first
        /// spawn m_IDCardInstance is no longer null, so later characters in the loop cannot spawn a
        /// second card.
        /// </summary>
        private void ComputeInputEvoPage()
        {
            bool consumedClick = false;

            if (UnityEngine.Input.GetMouseButtonDown(0) && m_IDCardInstance != null)
            {
                Object.Destroy(m_IDCardInstance);
                m_IDCardInstance = null;
                consumedClick = true;
            }

            if (!consumedClick)
            {
                for (int i = 0; i < m_LEvoDisplay.Count; i++)
                {
                    EvoDisplay evoDisplay = m_LEvoDisplay[i];
                    var evoInfo = evoDisplay.GetInfo();
                    Texture2D textureChar = evoDisplay.GetCharTex();

                    // The rect is centred on m_CenterPos exactly as in DrawEvoPage, so the area
                    // that reacts to a press matches the drawn character.
                    Vector2 charPos = evoInfo.m_CenterPos - new Vector2(textureChar.width / 2.0f, textureChar.height / 2.0f);
                    Rect rect = new Rect(charPos.x, charPos.y, textureChar.width, textureChar.height);
                    Vector3 mousePos = UnityEngine.Input.mousePosition;
                    // Input.mousePosition counts y from the bottom of the screen, so it is flipped
                    // to the top-down space the adapted rect uses.
                    mousePos.y = Screen.height - mousePos.y;

                    if (UnityEngine.Input.GetMouseButtonDown(0) && m_IDCardInstance == null)
                    {
                        if (rect.AdaptToScreenRKeepRatio().Contains(mousePos))
                        {
                            m_IDCardInstance = Object.Instantiate(BT_Polydex.Instance.m_IDCardPrefab);
                            m_IDCardInstance.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                            var comp = m_IDCardInstance.GetComponent<MathCard>();
                            comp.SetInfo(evoInfo);
                        }
                    }
                }
            }
        }

        private void DrawEvoPage()
        {
            //Draw characters and shields
            for (int i = 0; i < m_LEvoDisplay.Count; i++)
            {
                // For each character, the shield's top-left is the centre plus m_ShieldOffPos and
                // the dotted line's is the shield position plus m_LineOffPos. Drawing goes line,
                // character, shield, value, so each later texture covers the earlier ones.
                EvoDisplay evoDisplay = m_LEvoDisplay[i];
                var evoInfo = evoDisplay.GetInfo();
                Texture2D textureChar = evoDisplay.GetCharTex();

                Vector2 centerPos = evoInfo.m_CenterPos;
                Vector2 charPos = centerPos - new Vector2(textureChar.width / 2.0f, textureChar.height / 2.0f);
                Rect rect = new Rect(charPos.x, charPos.y, textureChar.width, textureChar.height);

                //draw shield
                Texture2D textureShield = GetEvoShieldTex(evoInfo.m_FamillyStr);
                Vector2 shieldPos = centerPos + evoInfo.m_ShieldOffPos;
                Rect rectShield = new Rect(shieldPos.x, shieldPos.y, textureShield.width, textureShield.height);

                //draw held value
                Texture2D textureValue = evoDisplay.GetValueTex();
                // The value texture is centred on the point 43% across and 37% down the shield: a
                // shield at (200, 100) sized 80x90 gives (234.4, 133.3), and a 20x20 value then
                // starts at (224.4, 123.3).
                Vector2 valuePos = new Vector2(rectShield.x + rectShield.width * 0.43f, rectShield.y + rectShield.height * 0.37f);
                valuePos.x -= textureValue.width / 2f;
                valuePos.y -= textureValue.height / 2f;
                Rect rectValue = new Rect(valuePos.x, valuePos.y, textureValue.width, textureValue.height);

                //draw line
                Texture2D textureLine = evoLineTexture;
                Vector2 linePos = shieldPos + evoInfo.m_LineOffPos;
                Rect rectLine = new Rect(linePos.x, linePos.y, textureLine.width, textureLine.height);

                GUI.DrawTexture(rectLine.AdaptToScreenRKeepRatio(), textureLine);
                GUI.DrawTexture(rect.AdaptToScreenRKeepRatio(), textureChar);
                GUI.DrawTexture(rectShield.AdaptToScreenRKeepRatio(), textureShield);
                GUI.DrawTexture(rectValue.AdaptToScreenRKeepRatio(), textureValue);

                string sName = evoDisplay.GetName();

                //draw name
                Rect rectName = new Rect(rectLine);
                // The name rect starts from the line rect, drops two line heights, and moves right
                // by 80% of the triangle shield width when m_IsNameOnRight is set, whichever
                // shield is drawn; its width is doubled and its height fixed at 30.
                rectName.y += rectLine.height * 2.0f;
                if (evoInfo.m_IsNameOnRight)
                {
                    rectName.x += triangleShieldTexture.width * 0.8f;
                }

                rectName.width *= 2;
                rectName.height = 30;

                int fontSize = 16;

                float ratio = GUIUtility.GetScreenRefRatio();
                // Both labels scale with the reference ratio: 16 at a ratio of 1.5 rounds to 24,
                // and 12 becomes 18.
                fontSize = Mathf.RoundToInt(fontSize * ratio);

                fontManager.GUILabel(GUIUtility.AdaptToScreenRKeepRatio(rectName),
                    TextManager.Get(sName), Color.black, fontSize, TextAnchor.UpperLeft, true, false);

                //draw famillystr
                string sFamillyStr = TextManager.Get("Polydex.Familly") + " : " + TextManager.Get(evoInfo.m_FamillyStr);
                // The family line sits 30 units above the line rect with the same right shift and
                // size rules as the name, coloured with evoTriColor for "TRI" and evoQuadColor
                // otherwise.
                Rect rectFamillyStr = new Rect(rectLine);
                rectFamillyStr.y -= 30;
                if (evoInfo.m_IsNameOnRight)
                {
                    rectFamillyStr.x += triangleShieldTexture.width * 0.8f;
                }

                rectFamillyStr.width *= 2;
                rectFamillyStr.height = 30;

                fontSize = 12;

                fontSize = Mathf.RoundToInt(fontSize * ratio);

                Color famillyColor = (evoInfo.m_FamillyStr == "TRI") ? evoTriColor : evoQuadColor;
                fontManager.GUILabel(rectFamillyStr.AdaptToScreenRKeepRatio(), sFamillyStr, famillyColor, fontSize,
                    TextAnchor.LowerLeft, false, false);
            }
        }

        /// <summary>
        /// Deactivating hides every badge button and both category buttons but leaves m_IsOpened
        /// unchanged; reactivating only sets the flag, and buttons come back through Open or a
        /// category change.
        /// </summary>
        public void SetActive(bool _Active)
        {
            m_IsActive = _Active;
            if (!_Active)
            {
                SetActiveAllBadgeButton(false);

                categoryDownButton.active = _Active;
                categoryUpButton.active = _Active;
            }
        }

        public bool IsBtOpenActive()
        {
            return m_IsBtOpenActive;
        }

        public void SetBtOpenActive(bool _Active)
        {
            m_IsBtOpenActive = _Active;
        }

        /// <summary>
        /// A non-empty rule name becomes a one-item list for highlighting; "" passes null, which
        /// makes Open keep or pick a default selection instead. The shepherd and the PlayNext
        /// button are hidden first.
        /// </summary>
        public void Open(string _RuleName = "")
        {
            List<string> _LRuleName = null;
            if (_RuleName != "")
            {
                _LRuleName = new List<string>();
                _LRuleName.Add(_RuleName);
            }

            if (shepherd != null)
                shepherd.SetActive(false);

            var pnButt = MonoSingleton<ButtonManager>.Instance.GetButton("PlayNext");
            if (pnButt != null) pnButt.active = false;

            Open(_LRuleName);
        }

        public void Open(List<string> _LRuleName)
        {
            // Marked before the availability check, so it is set even when Open returns early.
            openingFrame = true;
            if (m_IsBtOpenActive == false)
                return;

            //we have badges focused for special goal mechanics
            if (m_LFocusedBadge.Count > 0)
            {
                // Focused badges take priority: the first one is selected and its category becomes
                // current before the rule-based selection below runs.
                SetSelectedBadge(m_LFocusedBadge[0]);
                SetCategory(m_SelectedBadge.GetCategory());

                foreach (Badge badge in m_LFocusedBadge)
                {
                    badge.button.m_StartAppearAnim = true;
                }
            }

            if (LevelController.instance.helpManager != null)
                LevelController.instance.helpManager.SetBadgeVisible(false);

            // These two buttons are fetched without a null check, so both must be registered;
            // Close shows them again.
            MonoSingleton<ButtonManager>.Instance.GetButton("Replay").active = false;
            MonoSingleton<ButtonManager>.Instance.GetButton("Back").active = false;

            //if this function is called from the BT_Polydex click event, then we don't need to forcibly select badge, because the active one in polydex is displayed
            if (_LRuleName == null)
            {
                //overrides openning of highlighted badge
                if (m_SelectedBadge == null)
                    SetCrtCatDefaultBadge();
            }
            else
            {
                //we have badges that needs to be highlighted
                SetHighlightedBadge(_LRuleName);
            }

            // Shows only the current category's buttons and the card when that page has one.
            UpdateDisplayedBadges();

            //make the spawn cat buttons appear
            categoryDownButton.active = true;
            categoryUpButton.active = true;

            m_IsOpened = true;

            // The sort runs once after any batch of button additions from AddCurrentLevelBadge or
            // ComputeAllBadgeButton.
            if (m_MustSortButtons)
            {
                m_MustSortButtons = false;
                MonoSingleton<ButtonManager>.Instance.buttons.Sort(new ButtonComparer());
            }

            Button bt = MonoSingleton<ButtonManager>.Instance.GetButton("HelpOpenClose");
            if (bt != null)
            {
                // The help button's visibility is saved for Close; an open help panel is closed
                // through a simulated click-up before the button is hidden.
                m_HelpActive = bt.active;
                if (LevelController.instance.helpManager.GetIsOpen())
                {
                    bt.SimulateClickedUp();
                }

                bt.active = false;
            }

            MouseController.Instance.m_OnSwipe += OnSwipePage;

            // Pen, shape, combo, zoom and camera-move input are turned off while the book is open,
            // and Close turns each back on.
            TouchPenManager.Instance.SetActive(false);
            LevelController.instance.inputShapeManager.isActive = false;
            ComboManager.instance.inputManager.blockInput = true;

            MouseController.m_ZoomControl = false;
            MouseController.m_MoveControl = false;

            if (polydexButton != null) polydexButton.SetOpenTexture();
        }

        /// <summary>
        /// The first back press only dismisses an open ID card; the next one closes the book.
        /// </summary>
        public void OnBackButton()
        {
            if (m_IDCardInstance != null)
            {
                Object.Destroy(m_IDCardInstance);
                m_IDCardInstance = null;
                return;
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Undoes what Open changed and hides the card and both flip buttons. m_SelectedBadge is
        /// cleared but m_SelectedButton is kept, so reopening onto the same badge makes
        /// SetSelectedButton return early and leaves the card as it was.
        /// </summary>
        public void Close()
        {
            if (m_IDCardInstance != null)
            {
                Object.Destroy(m_IDCardInstance);
                m_IDCardInstance = null;
            }

            if (LevelController.instance.helpManager != null)
                LevelController.instance.helpManager.SetBadgeVisible(true);

            MonoSingleton<ButtonManager>.Instance.GetButton("Replay").active = true;
            MonoSingleton<ButtonManager>.Instance.GetButton("Back").active = true;
            // Dereferences the button of every badge in every category, so every badge must have a
            // button by now.
            RemoveAllBadgeHighlight();
            SetActiveAllBadgeButton(false);
            categoryDownButton.active = false;
            categoryUpButton.active = false;

            m_IsOpened = false;
            m_SelectedBadge = null;
            HideFlipButton();

            TouchPenManager.Instance.SetActive(true);
            LevelController.instance.inputShapeManager.isActive = true;
            ComboManager.instance.inputManager.blockInput = false;

            MouseController.m_ZoomControl = true;
            MouseController.m_MoveControl = true;

            var bt = MonoSingleton<ButtonManager>.Instance.GetButton("HelpOpenClose");
            if (bt != null)
            {
                bt.active = m_HelpActive;
            }

            MouseController.Instance.m_OnSwipe -= OnSwipePage;

            if (polydexButton != null) polydexButton.SetCloseTexture();

            m_CardGO.SetActive(false);

            m_LFocusedBadge.Clear();

            if (shepherd != null)
                shepherd.SetActive(false);

            var pnButt = MonoSingleton<ButtonManager>.Instance.GetButton("PlayNext");
            if (pnButt != null) pnButt.active = true;

            goalText.GetComponent<Renderer>().enabled = false;
        }

        /// <summary>
        /// Finds the first button, across categories, whose badge name matches, queues that badge
        /// and starts its appear animation, then stops; when no button matches, only a warning is
        /// logged.
        /// </summary>
        public void AddFocusedBadge(TutorialBank.BadgeInfo _BadgeInfo)
        {
            foreach (KeyValuePair<TutorialBank.BadgeInfo.Category, List<BadgeButton>> pair in m_DBadgeBtPerCat)
            {
                List<BadgeButton> bts_list = pair.Value;
                for (int i = 0; i < bts_list.Count; i++)
                {
                    BadgeButton bt = bts_list[i];
                    if (bt.m_Badge.GetName() == _BadgeInfo.m_Name)
                    {
                        m_LFocusedBadge.Add(bt.m_Badge);
                        bt.m_StartAppearAnim = true;
                        return;
                    }
                }
            }

            Debug.LogWarning("couldnt find matching badge for " + _BadgeInfo.m_Name);
        }

        /// <summary>
        /// Toggles the book, unless opening has been turned off through SetBtOpenActive.
        /// </summary>
        public void OnClickBtPolydex()
        {
            if (IsBtOpenActive() == false)
                return;

            if (IsOpened())
                Close();
            else
                Open();
        }

        public void HideFlipButton()
        {
            m_FlipBtVersoGO.transform.localPosition = m_FlipBtHiddenPos;
            m_FlipBtRectoGO.transform.localPosition = m_FlipBtHiddenPos;
        }

        /// <summary>
        /// Ignored while any card action runs; otherwise switches the selection to the partner of
        /// the current badge and selects its button with the flip animation. A single-sided badge
        /// or an empty selection leaves everything as it was.
        /// </summary>
        public void FlipBadge()
        {
            int nbact = actionManager.GetNbAction();
            if (nbact != 0)
            {
                return;
            }

            if (m_SelectedBadge != null)
            {
                var badge = m_SelectedBadge.GetFlippedBadge();
                if (badge != null)
                {
                    m_SelectedBadge = badge;
                    SetSelectedButton(m_SelectedBadge.button, true);
                }
            }
        }

        /// <summary>
        /// Returns at once for the button already selected, without refreshing the card. Otherwise
        /// it deselects the old button, then fills the face matching the badge's IsRecto from the
        /// current m_SelectedBadge, so that field must already hold this button's badge.
        /// </summary>
        private void SetSelectedButton(BadgeButton _Bt, bool _PlayAnim = false)
        {
            if (m_SelectedButton == _Bt) return;

            // Deselect previous
            if (m_SelectedButton != null)
            {
                m_SelectedButton.SetSelected(false);
            }
            m_SelectedButton = _Bt;
            m_SelectedButton.SetSelected(true);

            Vector3 target = Vector3.zero;

            // Update card
            var cardTexture = m_SelectedBadge.GetCardTexture();
            if (m_SelectedBadge.IsRecto())
            {
                m_RectoPicRenderer.enabled = true;
                // The picture quad is scaled from its texture size: a 300x400 texture gives a
                // local scale of (30, 1, 40).
                m_RectoPicRenderer.transform.localScale = new Vector3(cardTexture.width / 10f, 1f, cardTexture.height / 10f);
                m_RectoPicRenderer.material.mainTexture = cardTexture;

                m_RectoNameText.SetText(TextManager.Get(m_SelectedBadge.GetName()));
                m_RectoDescText.SetText(TextManager.Get(m_SelectedBadge.GetDescription()));

                target = new Vector3(90, 0, 0);
            }
            else
            {
                m_VersoPicRenderer.transform.localScale = new Vector3(cardTexture.width / 10f, 1f, cardTexture.height / 10f);
                m_VersoPicRenderer.material.mainTexture = cardTexture;

                m_VersoNameText.SetText(TextManager.Get(m_SelectedBadge.GetName()));
                m_VersoDescText.SetText(TextManager.Get(m_SelectedBadge.GetDescription()));

                target = new Vector3(90, 0, 180);
            }

            // With animation, ActionFlipPolydexCard turns the card toward the shown face; without
            // it, the card snaps to (90, 0, 0) for the recto or (90, 0, 180) for the verso.
            if (_PlayAnim)
            {
                m_ActionFlip = new ActionFlipPolydexCard(m_CardGO, m_SelectedBadge.IsRecto());
                actionManager.Add(m_ActionFlip);
            }
            else
            {
                m_CardGO.transform.rotation = Quaternion.Euler(target);
            }
        }

        /// <summary>
        /// Sets the page and its matching mark; it does not change the selection or the shepherd,
        /// which SetCrtCatDefaultBadge handles.
        /// </summary>
        private void SetCategory(BadgeInfo.Category _Cat)
        {
            currentCategory = _Cat;
            if (currentCategory == BadgeInfo.Category.Evolution)
            {
                currentCategoryMark = evoCategoryMark;
            }

            if (currentCategory == BadgeInfo.Category.Triangle)
            {
                currentCategoryMark = triCategoryMark;
            }

            if (currentCategory == BadgeInfo.Category.Quad)
            {
                currentCategoryMark = quadCategoryMark;
            }

            if (currentCategory == BadgeInfo.Category.Power)
            {
                currentCategoryMark = powCategoryMark;
            }

            if (currentCategory == BadgeInfo.Category.Goal)
            {
                currentCategoryMark = goalCategoryMark;
            }
        }

        /// <summary>
        /// Steps backward through the cycle Goal, Power, Quad, Triangle, Evolution and back to
        /// Goal, then selects the page's first badge, refreshes visible buttons and hides the flip
        /// buttons.
        /// </summary>
        private void OnCategoryDown()
        {
            if (currentCategory == BadgeInfo.Category.Goal)
            {
                SetCategory(BadgeInfo.Category.Power);
            }
            else if (currentCategory == BadgeInfo.Category.Evolution)
            {
                SetCategory(BadgeInfo.Category.Goal);
            }
            else if (currentCategory == BadgeInfo.Category.Triangle)
            {
                SetCategory(BadgeInfo.Category.Evolution);
            }
            else if (currentCategory == BadgeInfo.Category.Quad)
            {
                SetCategory(BadgeInfo.Category.Triangle);
            }
            else if (currentCategory == BadgeInfo.Category.Power)
            {
                SetCategory(BadgeInfo.Category.Quad);
            }

            SetCrtCatDefaultBadge();
            UpdateDisplayedBadges();
            HideFlipButton();
        }

        /// <summary>
        /// Steps forward through the reverse cycle Evolution, Triangle, Quad, Power, Goal and back
        /// to Evolution, assigning the same marks that SetCategory would, then does the same
        /// refresh as OnCategoryDown.
        /// </summary>
        private void OnCategoryUp()
        {
            if (currentCategory == BadgeInfo.Category.Evolution)
            {
                currentCategory = BadgeInfo.Category.Triangle;
                currentCategoryMark = triCategoryMark;
            }
            else if (currentCategory == BadgeInfo.Category.Triangle)
            {
                currentCategory = BadgeInfo.Category.Quad;
                currentCategoryMark = quadCategoryMark;
            }
            else if (currentCategory == BadgeInfo.Category.Quad)
            {
                currentCategory = BadgeInfo.Category.Power;
                currentCategoryMark = powCategoryMark;
            }
            else if (currentCategory == BadgeInfo.Category.Power)
            {
                currentCategory = BadgeInfo.Category.Goal;
                currentCategoryMark = goalCategoryMark;
            }
            else if (currentCategory == BadgeInfo.Category.Goal)
            {
                currentCategory = BadgeInfo.Category.Evolution;
                currentCategoryMark = evoCategoryMark;
            }

            SetCrtCatDefaultBadge();
            UpdateDisplayedBadges();
            HideFlipButton();
        }

        /// <summary>
        /// Dereferences every badge's button, so it needs buttons for all badges in all categories.
        /// </summary>
        private void RemoveAllBadgeHighlight()
        {
            foreach (KeyValuePair<TutorialBank.BadgeInfo.Category, List<Badge>> pair in m_DBadgesPerCat)
            {
                foreach (Badge badge in pair.Value)
                {
                    badge.button.m_IsHighlighted = false;
                }
            }
        }

        /// <summary>
        /// Highlights each badge whose first or second rule matches a rule name; the first match
        /// found becomes the selection and its category becomes current. With a single rule it
        /// stops at that first match, so only one badge is highlighted even if more would match.
        /// </summary>
        private void SetHighlightedBadge(List<string> _LRuleName)
        {
            bool bUniqueRule = _LRuleName.Count == 1;
            bool bFoundBadge = false;

            for (int i = 0; i < _LRuleName.Count; i++)
            {
                string sRuleName = _LRuleName[i];

                foreach (KeyValuePair<TutorialBank.BadgeInfo.Category, List<Badge>> pair in m_DBadgesPerCat)
                {
                    foreach (Badge badge in pair.Value)
                    {
                        if (badge.GetInfo().m_Rule1 == sRuleName || badge.GetInfo().m_Rule2 == sRuleName)
                        {
                            badge.button.m_IsHighlighted = true;
                            if (bFoundBadge == false)
                            {
                                bFoundBadge = true;
                                currentCategory = badge.GetCategory();
                                m_SelectedBadge = badge;
                                SetSelectedButton(badge.button);
                            }

                            if (bUniqueRule)
                                return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The badge is stored before SetSelectedButton reads it to fill the card.
        /// </summary>
        private void SetSelectedBadge(Badge _Badge)
        {
            m_SelectedBadge = _Badge;
            SetSelectedButton(m_SelectedBadge.button);
        }

        /// <summary>
        /// Selects the first badge of the current page, or clears both selection fields when the
        /// page is empty. It destroys any ID card when the page is not Evolution, and shows the
        /// shepherd and goal text only on Goal, so SetShepherd must have run.
        /// </summary>
        private void SetCrtCatDefaultBadge()
        {
            if (m_DBadgesPerCat[currentCategory].Count > 0)
            {
                SetSelectedBadge(m_DBadgesPerCat[currentCategory][0]);
            }
            else
            {
                m_SelectedBadge = null;
                m_SelectedButton = null;
            }

            //handle instance displayed
            if (currentCategory != BadgeInfo.Category.Evolution)
            {
                if (m_IDCardInstance != null)
                {
                    Object.Destroy(m_IDCardInstance);
                    m_IDCardInstance = null;
                }
            }

            if (currentCategory == TutorialBank.BadgeInfo.Category.Goal)
            {
                shepherd.SetActive(true);
                goalText.GetComponent<Renderer>().enabled = true;
                goalText.GetComponent<TextMesh>().text = TextManager.Get("Polydex.Goal");
            }
            else
            {
                shepherd.SetActive(false);
                goalText.GetComponent<Renderer>().enabled = false;
            }
        }

        /// <summary>
        /// The card shows only on Triangle, Quad or Power pages with at least one badge; an empty
        /// Quad page hides it. Buttons are active only for the current category.
        /// </summary>
        private void UpdateDisplayedBadges()
        {
            bool bCardVisible = currentCategory != BadgeInfo.Category.Evolution
                                && currentCategory != BadgeInfo.Category.Goal
                                && m_DBadgesPerCat[currentCategory].Count > 0;

            m_CardGO.SetActive(bCardVisible);

            foreach (KeyValuePair<TutorialBank.BadgeInfo.Category, List<BadgeButton>> pair in m_DBadgeBtPerCat)
            {
                List<BadgeButton> bts_list = pair.Value;
                for (int i = 0; i < bts_list.Count; i++)
                {
                    bts_list[i].active = (pair.Key == currentCategory);
                }
            }
        }
    }
}
