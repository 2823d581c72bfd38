/*
 * Ties the level's help features together. It owns a HelpPlayer, which follows a rule list loaded
 * for the current level, and a HelpRecorder, which captures rules while the level is played in
 * record mode. Init must run before the other members are used: it builds the open/close button,
 * resets the recorder and loads the record, and it runs again whenever the debug mode button
 * changes mode. Game code reports each executed rule through the static NotifyRuleExecuted
 * overloads. These send the rule to the recorder or the player of
 * LevelController.instance.helpManager, unless a tutorial that cannot be interrupted is running.
 * The static active flag is shared by every instance and decides whether the help buttons are
 * shown.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Core.Tutorials;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Menus;
using TalreLin.Geometry.Menus.Play;
using TalreLin.Geometry.Menus.Polydex;
using TalreLin.Geometry.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Help
{
    public class HelpManager
    {
        #region enum
        /// <summary>
        /// HpPlay follows the loaded record to give hints. HpRecord sends executed rules to the
        /// recorder and makes LoadRecord return null.
        /// </summary>
        public enum HelpManagerMode
        {
            HpPlay,
            HpRecord
        }
        #endregion

        #region variables
        /// <summary>
        /// Not assigned in this class, yet Open and Close call it, so the owner has to set it
        /// before the button is pressed.
        /// </summary>
        public Menus.Help.HelpPopup helpPopup;

        readonly HelpRecorder recorder;
        public readonly HelpPlayer player;

        readonly ProgressionStatusManager progressionStatusManager;
        readonly LevelController levelController;
        public HelpManagerMode mode;

        public Button m_BtHpOpCl;
        bool isOpen;
        /// <summary>
        /// Static, so it is shared by all instances and keeps its value from one level to the next.
        /// It starts true and only SetActive changes it.
        /// </summary>
        static bool active = true;

        /// <summary>
        /// The prefab is cached statically and loaded only on the first Init. badgeStart and book
        /// are looked up again on every Init.
        /// </summary>
        static GameObject badgeGameObject = null;
        /// <summary>
        /// Caps the slot index used to place a new badge, so badges past this count all get the
        /// same slot before the row is re-spaced.
        /// </summary>
        const int maxBadges = 20;
        static GameObject badgeStart = null;
        static GameObject book = null;
        readonly List<BadgeView> badges = new List<BadgeView>();
        /// <summary>
        /// +1 lays badges out in the positive x direction from BadgeStart and -1 in the negative
        /// direction. Init sets it from the handedness setting.
        /// </summary>
        float badgeIncrement = 1;
        /// <summary>
        /// Grows by 0.05 for each badge and is used as a negative local z, so each new badge gets
        /// its own depth.
        /// </summary>
        float badgeZ;
        #endregion

        /// <summary>
        /// Stores the collaborators and creates the player and recorder. Nothing is loaded or shown
        /// until Init runs.
        /// </summary>
        public HelpManager(ProgressionStatusManager progressionStatusManager, LevelController levelController, HelpManagerMode mode = HelpManagerMode.HpPlay)
        {
            this.progressionStatusManager = progressionStatusManager;
            this.levelController = levelController;
            this.mode = mode;

            player = new HelpPlayer();
            recorder = new HelpRecorder();
        }

        //------------------------------------------------------------------------------------------------------------------------------------
        #region static functions
        public static void SetActive(bool _value)
        {
            // Sets the shared flag and toggles both help buttons if ButtonManager currently holds
            // them. Buttons created later read the flag in Init.
            active = _value;

            Button bt = ButtonManager.Instance.GetButton("HelpOpenClose");
            if (bt != null) { bt.active = active; }

            bt = ButtonManager.Instance.GetButton("HelpMode");
            if (bt != null) { bt.active = active; }
        }

        public static bool GetActive()
        {
            return active;
        }
        #endregion

        #region functions
        public bool GetIsOpen()
        {
            return isOpen;
        }

        public void Init()
        {
            // Mode change button
            if (UnityEngine.Application.isEditor && !AppStatusManager.m_ProdVersion && levelController.mode == LevelController.Mode.Play && active)
            {
                // Only in the editor, in a non-production build, while a level is being played and
                // help is active. Picking a value switches the mode and reruns Init, so the record
                // is reloaded for that mode.
                ButtonValue<HelpManagerMode> buttonMode = new ButtonValue<HelpManagerMode>(mode, "HelpMode", new Vector2(0.9f, 0.9f), new Vector2(80, 80), true, false);
                buttonMode.InputUp += () =>
                {
                    mode = buttonMode.GetValue();
                    Init();
                };
                ButtonManager.Instance.AddButton(buttonMode);
            }

            // Right-handed players get badgeIncrement -1; all other players get +1.
            if (progressionStatusManager.Status.IsRightHanded) { badgeIncrement = -1; } else { badgeIncrement = 1; }

            if (badgeGameObject == null) { badgeGameObject = Resources.Load("Prefabs/Badge") as GameObject; }
            badgeStart = GameObject.Find("BadgeStart");
            book = GameObject.Find("Polydex");

            // Every Init resets the open state and the recorder before the record is reloaded.
            isOpen = false;
            recorder.Init();

            // In record mode LoadRecord returns null, so the player keeps whatever rules it
            // already held.
            HelpData load = LoadRecord();
            if (load != null)
            {
                player.Init(load.m_LHpRule);
            }

            // Open close bt
            var icon = Resources.Load("Images/solution") as Texture2D;
            // Anchored near the bottom centre at the icon's pixel size. The handler uses isOpen to
            // choose between Open and Close.
            this.m_BtHpOpCl = new Button("HelpOpenClose", new Vector2(0.5f, 0.05f), new Vector2(icon.width, icon.height), icon, icon);
            m_BtHpOpCl.InputUp += () =>
            {
                if (isOpen) { Close(); } else { Open(); }
            };
            // The button object is created even when help is inactive, so m_BtHpOpCl is set after
            // every Init. It is only registered with ButtonManager while active is true.
            if (active)
            {
                ButtonManager.Instance.AddButton(m_BtHpOpCl);
            }

            // Levels that name a tutorial keep the button inactive.
            if (levelController.level.tutoName != string.Empty)
            {
                m_BtHpOpCl.active = false;
            }
        }

        void Open()
        {
            // Combo input is blocked while the popup is open; Close lifts the block. After
            // opening, the popup's GameObject is set inactive and its scale is computed by
            // ScPlayLevel.
            isOpen = true;
            ComboManager.instance.inputManager.blockInput = true;
            helpPopup.Open();
            helpPopup.gameObject.SetActive(false);
            ScPlayLevel.ComputePopupScale(helpPopup.gameObject);
        }

        public void Close()
        {
            isOpen = false;
            ComboManager.instance.inputManager.blockInput = false;
            helpPopup.Close();
        }

        /// <summary>
        /// Opens the Polydex on the first unfinished rule whose start elements are present now. The
        /// player may instead return a status text such as "Level Done", and that text is passed on
        /// as it is.
        /// </summary>
        public void OnGetNextRule()
        {
            string nextRule = player.GetNextRuleName();
            LevelController.instance.Polydex.Open(nextRule);
        }

        /// <summary>
        /// Opens the Polydex on the distinct rule names of the whole record, in record order,
        /// including rules already done.
        /// </summary>
        public void OnGetLRuleUsed()
        {
            List<string> lrule = player.GetLRuleUsedToResolveLevel();

            LevelController.instance.Polydex.Open(lrule);
        }

        public void SetBadgeVisible(bool _Visible)
        {
            foreach (BadgeView Bdge in badges)
            {
                Bdge.gameObject.SetActive(_Visible);
            }
        }

        public void Update()
        {
        }

        /// <summary>
        /// The resource path is "LD/HelpRecords/Hp" followed by the level name, so a level named
        /// "A3" gives "LD/HelpRecords/HpA3". If no such resource exists, an empty HelpData is
        /// returned, so play mode does not return null.
        /// </summary>
        public HelpData LoadRecord()
        {
            if (mode == HelpManagerMode.HpPlay)
            {
                HelpData helpData = new HelpData();

                string hpFilePath = "LD/HelpRecords/Hp" + levelController.level.name;
                if (Resources.Load(hpFilePath) != null)
                {
                    helpData = FileUtility.LoadJson(helpData, hpFilePath);
                }

                return helpData;
            }
            else
            {
                return null;
            }
        }

        #endregion

        //------------------------------------------------------------------------------------------------------------------------------------
        #region static functions rule notify
        public static void NotifyRuleExecuted(string _rule, List<ElementBase> _startElt, List<ElementBase> _lElt)
        {
            // Every overload follows the same shape. It returns early during a non-interruptible
            // tutorial. Otherwise it records the rule with its start and result elements in record
            // mode, or re-checks the rule flags in play mode. Then it looks up the rule's badge
            // and lets the current tutorial test its completion.
            if (TutoActive()) { return; }

            // Reaches the manager through LevelController.instance, so a level with a help manager
            // has to be loaded when a rule is reported.
            if (LevelController.instance.helpManager.mode == HelpManagerMode.HpRecord)
            {
                LevelController.instance.helpManager.recorder.AddNewRule(_rule, _startElt, _lElt);
            }
            else
            {
                LevelController.instance.helpManager.player.UpdateRuleDone();
            }

            ComputeRuleUsed(_rule);
            PatchTestTutoDone();
        }

        /// <summary>
        /// Variant without result elements; in record mode the recorder receives only the start
        /// elements.
        /// </summary>
        public static void NotifyRuleExecuted(string _rule, List<ElementBase> _startElt)
        {
            if (TutoActive()) { return; }

            if (LevelController.instance.helpManager.mode == HelpManagerMode.HpRecord)
            {
                LevelController.instance.helpManager.recorder.AddNewRule(_rule, _startElt);
            }
            else
            {
                LevelController.instance.helpManager.player.UpdateRuleDone();
            }

            ComputeRuleUsed(_rule);
            PatchTestTutoDone();
        }

        public static void NotifyRuleExecuted(string _rule, ElementBase startElement, List<ElementBase> _lElt)
        {
            if (TutoActive()) { return; }

            if (LevelController.instance.helpManager.mode == HelpManagerMode.HpRecord)
            {
                // Single elements are wrapped in one-item lists, so the recorder gets lists from
                // every overload.
                List<ElementBase> startElts = new List<ElementBase>() { startElement };
                LevelController.instance.helpManager.recorder.AddNewRule(_rule, startElts, _lElt);
            }
            else
            {
                LevelController.instance.helpManager.player.UpdateRuleDone();
            }

            ComputeRuleUsed(_rule);
            PatchTestTutoDone();
        }

        public static void NotifyRuleExecuted(string _rule, ElementBase startElement)
        {
            if (TutoActive()) { return; }

            if (LevelController.instance.helpManager.mode == HelpManagerMode.HpRecord)
            {
                List<ElementBase> startElts = new List<ElementBase>() { startElement };
                LevelController.instance.helpManager.recorder.AddNewRule(_rule, startElts);
            }
            else
            {
                LevelController.instance.helpManager.player.UpdateRuleDone();
            }

            ComputeRuleUsed(_rule);
            PatchTestTutoDone();
        }

        public static void NotifyRuleExecuted(string _rule, ElementBase startElement, ElementBase element)
        {
            if (TutoActive()) { return; }

            if (LevelController.instance.helpManager.mode == HelpManagerMode.HpRecord)
            {
                List<ElementBase> startElts = new List<ElementBase>() { startElement };
                List<ElementBase> elements = new List<ElementBase>() { element };
                LevelController.instance.helpManager.recorder.AddNewRule(_rule, startElts, elements);
            }
            else
            {
                LevelController.instance.helpManager.player.UpdateRuleDone();
            }

            ComputeRuleUsed(_rule);
            PatchTestTutoDone();
        }

        public static void NotifyRuleExecuted(string _rule, List<ElementBase> _startElt, ElementBase element)
        {
            if (TutoActive()) { return; }

            if (LevelController.instance.helpManager.mode == HelpManagerMode.HpRecord)
            {
                List<ElementBase> elements = new List<ElementBase>() { element };
                LevelController.instance.helpManager.recorder.AddNewRule(_rule, _startElt, elements);
            }
            else
            {
                LevelController.instance.helpManager.player.UpdateRuleDone();
            }

            ComputeRuleUsed(_rule);
            PatchTestTutoDone();
        }

        #endregion

        #region badge
        /// <summary>
        /// Creates a badge for the given info under BadgeStart and places it in the next slot. It
        /// then animates the badge from the Polydex book to that slot while the book pulses. Null
        /// info does nothing.
        /// </summary>
        void AddNewBade(TutorialBank.BadgeInfo _BdgInf)
        {
            if (_BdgInf != null)
            {
                Vector3 NewPos = Vector3.zero;

                GameObject obj = UnityEngine.Object.Instantiate(badgeGameObject);

                var Bdge = obj.GetComponent<BadgeView>();
                Bdge.info = _BdgInf;

                Bdge.transform.parent = badgeStart.transform;
                int Id = Mathf.Min(badges.Count, maxBadges);
                // Slot x equals 5 times the badge's own x scale times the slot index times the
                // direction. With scale 1, three existing badges and direction -1, x is 5*1*3*-1 =
                // -15. z is -badgeZ.
                Bdge.transform.localPosition = Vector3.zero + new Vector3(5.0f * Bdge.transform.localScale.x * (float)Id * badgeIncrement, 0.0f, -badgeZ);
                NewPos = Bdge.transform.position;
                // Offset to prevent Z fight (yes, it's a dirty way to prevent to use an actual structure to sort)
                badgeZ += 0.05f;

                Vector2 start = new Vector2(book.transform.position.x, book.transform.position.y);
                Vector2 end = new Vector2(NewPos.x, NewPos.y);

                // Once more than maxBadges exist, the existing row is squeezed so it spans from
                // BadgeStart to the new badge's position.
                if (LevelController.instance.helpManager.badges.Count > maxBadges)
                {
                    // First, update badges positions
                    Vector3 fromPos = badgeStart.transform.position;
                    Vector3 toPos = NewPos;
                    toPos.z = fromPos.z;
                    float length = (fromPos - toPos).magnitude;
                    // Worked example with length 42 and 21 badges: debadged is 2, prebadged is 2+1
                    // = 3, and the next line subtracts |2-3| = 1, giving 2. Each existing badge
                    // then moves to id*2 along the row.
                    float singleDebadgedLength = length / (float)badges.Count;
                    float singlePrebadgedLength = length / (float)badges.Count + 1.0f;
                    // Avoid undeberged last badge to reach the new badge position
                    singlePrebadgedLength = singlePrebadgedLength - Mathf.Abs(singleDebadgedLength - singlePrebadgedLength);

                    for (int id = 0; id < badges.Count; ++id)
                    {
                        Vector3 newPos = badgeStart.transform.position + new Vector3(singlePrebadgedLength * (float)id * badgeIncrement, 0.0f, 0.0f);
                        // Each badge keeps its own depth so the z offsets survive the re-spacing.
                        newPos.z = badges[id].transform.position.z;
                        badges[id].transform.position = newPos;
                    }
                }

                // Added after the re-spacing loop, so the new badge keeps the slot computed above.
                badges.Add(Bdge);

                // Moves the badge in x and y from the book to its slot with a bounce over a
                // duration of 0.5. The callback holds the slot's z fixed.
                ActionInterpolateVec ActInt = new ActionInterpolateVec(Utilities.InterpolationUtility.Equations.BounceEaseOut, start, end, 0.5f);
                Bdge.transform.position = book.transform.position;
                ActInt.m_UpdateValue += () =>
                {
                    Vector2 pos = ActInt.GetValue();
                    Bdge.transform.position = new Vector3(pos.x, pos.y, NewPos.z);
                };

                // The book's scale is captured first, so both steps scale from the original size:
                // up to 1.2 times and back to 1, two steps of 0.125 run in series.
                Vector3 SclStart = book.transform.localScale;

                ActionInterpolate ActIntScaleS = new ActionInterpolate(Utilities.InterpolationUtility.Equations.CubicEaseOut, 1.0f, 1.2f, 0.125f);
                ActionInterpolate ActIntScaleE = new ActionInterpolate(Utilities.InterpolationUtility.Equations.CubicEaseOut, 1.2f, 1.0f, 0.125f);
                ActIntScaleS.updateValueCallback += () =>
                {
                    book.transform.localScale = SclStart * ActIntScaleS.GetValue();
                };
                ActIntScaleE.updateValueCallback += () =>
                {
                    book.transform.localScale = SclStart * ActIntScaleE.GetValue();
                };

                ActionSerie ActSrsScale = new ActionSerie();
                ActSrsScale.AddAction(ActIntScaleS);
                ActSrsScale.AddAction(ActIntScaleE);

                // The flight and the pulse run in parallel, and the level's action manager drives
                // them.
                ActionParallel ActPar = new ActionParallel();
                ActPar.AddAction(ActInt);
                ActPar.AddAction(ActSrsScale);

                LevelController.instance.actionManager.Add(ActPar);
            }
        }
        #endregion

        #region help manager
        static void PatchTestTutoDone()
        {
            // After a rule is reported, the running tutorial on the current ScPlayLevel screen
            // gets a chance to check its success via TestBravo. Any missing link in the chain
            // skips the call.
            if (ScBase.m_ScBaseInst != null && ScBase.m_ScBaseInst is ScPlayLevel && (ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager != null && (ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager.currentTutorial != null)
            {
                (ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager.currentTutorial.TestBravo();
            }
        }

        static void ComputeRuleUsed(string _ruleName)
        {
            // Skipped during a non-interruptible tutorial; otherwise TutorialBank is asked for the
            // badge tied to the rule name.
            if (TutoActive()) { return; }

            TutorialBank.GetBadgeFromRuleName(_ruleName);
        }

        static bool TutoActive()
        {
            // True only when the current screen is a ScPlayLevel whose tutorial manager has a
            // current tutorial that cannot be interrupted. If any link in that chain is missing,
            // the result is false.
            if (ScBase.m_ScBaseInst != null && ScBase.m_ScBaseInst is ScPlayLevel && (ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager != null && (ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager.currentTutorial != null && !(ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager.currentTutorial.CanBeInterrupted())
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
