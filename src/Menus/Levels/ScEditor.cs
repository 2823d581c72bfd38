/*
 * Runs a level editor screen: it creates a LevelController in Editor mode and loads the editor
 * level, optionally seeded from the static m_Ptotoload. It also builds menus for toggling rules,
 * rule spells, combos and theorems, for editing level properties and combo goals, and for saving
 * or loading level text files under Resources/LD. TestLevel and Edit switch the same controller
 * between Play and Editor modes. TestLevel stores the elements, toggles and undo history in MTemp,
 * MTemp2 and fields, and Edit rebuilds the editor from MTemp2 and that history, so Edit depends on
 * TestLevel having run first. The save button only raises an overwrite flag when the file exists,
 * and InternalOnGUI resolves that flag with a Yes/Cancel prompt. LateUpdate applies the Test/Edit
 * button flags each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using TalreLin.Geometry.App;
using TalreLin.Geometry.Core;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Rules;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Menus.Tower;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Input;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Menus.Levels
{

    /// <summary>
    /// Editor screen built on ScBase's Internal* hooks. All widgets are registered with
    /// ButtonManager, either on the root layer "" or on the "LayerInfo" layer, which
    /// ToggleLayerInfo shows and hides.
    /// </summary>
    public class ScEditor : ScBase
    {

        /// <summary>
        /// Created in InternalStart. InternalFixedUpdate, InternalOnGUI and most other members
        /// dereference it without a check, so they assume InternalStart has run.
        /// </summary>
        private LevelController levelController;

        /// <summary>
        /// Static, so it outlives a reload of the scene. The load button sets it and reloads
        /// "ScEditor", so the new instance reads it in CreateRulesSelector and InitWithPto. Edit
        /// sets it to MTemp2, and the Back button sets it to null.
        /// </summary>
        public static Level m_Ptotoload;

        private ButtonContainer m_MainContainer;
        private ButtonMenu m_BtShowRules;
        private ButtonMenu m_MainMenuBt;
        /// <summary>
        /// Vertical menu on the left edge that holds the Info button, the Action submenu and the
        /// "Rules :" menu.
        /// </summary>
        private ButtonMenu m_Menu; // menu a droite de l'ecran

        /// <summary>
        /// Activation tables keyed by rule, spell, combo or theorem name; true means switched on
        /// (green). CreateRulesSelector fills them, the toggle buttons flip them, and the save and
        /// test buttons copy the true keys into the level's lists.
        /// </summary>
        private readonly Dictionary<string, bool> m_DActivatedRules = new();
        private readonly Dictionary<string, bool> m_DActivatedSpells = new();
        private readonly Dictionary<string, bool> m_DActivatedRuleSpells = new();
        private readonly Dictionary<string, bool> m_DActivatedCombo = new();
        private readonly Dictionary<string, bool> m_DActivatedTheorem = new();
        /// <summary>
        /// Toggle buttons by name, one table per category. Dictionary.Add throws on a repeated key,
        /// so ResetRulesSelector empties these before they are rebuilt.
        /// </summary>
        private readonly Dictionary<string, ButtonMenu> m_DButtonRule = new();
        private readonly Dictionary<string, ButtonMenu> m_DButtonSpell = new();
        private readonly Dictionary<string, ButtonMenu> m_DButtonComSpell = new();
        private readonly Dictionary<string, ButtonMenu> m_DButtonCombo = new();
        private readonly Dictionary<string, ButtonMenu> m_DButtonTheorem = new();

        private Button m_BtClearAll;
        private Button m_BtTest;
        private Button m_BtEdit;
        /// <summary>
        /// Desired active state of the Test and Edit buttons. TestLevel and Edit only change these
        /// flags, and LateUpdate copies them onto the buttons.
        /// </summary>
        private bool m_ActiveBtTest = true;
        private bool m_ActiveBtEdit = false;

        private Button m_BtChapterEdit;
        private ButtonMenu m_BtSave;
        private ButtonMenu m_BtUpdateChapter;
        private ButtonContainer m_BtInfoLayer;
        private ButtonValue<string> m_BtLevelName;
        private ButtonValue<string> m_BtTutoName;
        private ButtonValue<int> m_BtMoves1;
        private ButtonValue<int> m_BtMoves2;
        private ButtonValue<int> m_BtDifficulty;
        private ButtonValue<int> m_BtPrice;
        private ButtonValue<string> m_BtLoadLevel;
        private ButtonValue<bool> m_BtSwitchMode;
        private ButtonValue<float> m_BtZoomAngle;
        private ButtonValue<float> m_BtZoomMacaron;
        private Button m_BtShowGUIKeeper;
        private GameObject m_GOGUIKeeper;
        private bool m_ShowGUIKeeper = true;
        /// <summary>
        /// Target path chosen when Save is clicked. DoSave reads it, either at once or in a later
        /// OnGUI call once the overwrite prompt is confirmed.
        /// </summary>
        private string m_FileSavePath = "";
        /// <summary>
        /// Selects which pair of activation and button tables AddRuleButtons works on.
        /// </summary>
        private enum RuleType
        {
            Rule, Spell, CommonSpell, Combo, Theorem
        }
        private Rect m_MovesRect1;
        private Rect m_MovesRect2;
        private Rect m_TutoNameRect;
        private Rect m_DifficultyRect;
        private Rect m_PriceRect;
        private Rect m_InputModeRect;
        private Rect m_SwitchModeRect;
        private Rect m_ZoomRect;
        private Rect m_ZoomAngleRect;
        private Rect m_ZoomMacaronRect;
        /// <summary>
        /// Raised by the save button when the file already exists. While it is true, InternalOnGUI
        /// draws the Yes/Cancel prompt instead of the info-layer labels.
        /// </summary>
        private bool m_AskOverwrite = false;
        /// <summary>
        /// Mirrors the enabled state of the "LayerInfo" button layer, which ToggleLayerInfo flips.
        /// </summary>
        private bool m_LayerInfo = false;

        /// <summary>
        /// Level played during a test. It holds only the elements left after filtering.
        /// </summary>
        public Level MTemp;
        /// <summary>
        /// Copy of the test level with unfiltered elements and the same toggled lists. Edit feeds
        /// it back through m_Ptotoload to restore the editor.
        /// </summary>
        public Level MTemp2;

        private ButtonContainer m_BtZoomC;
        private ButtonValue<float> m_BtZoomValue;
        private ButtonValue<LevelController.InputMode> m_BtInputMode;
        private ButtonValue<ComboGoalManager.ComboType> m_BtGoalType;
        private ButtonValue<int> m_BtGoalColor;
        private ButtonValue<int> m_BtGoalNb;
        private Button m_BtGoalAdd;
        private Button m_BtGoalRemove;
        /// <summary>
        /// Undo position and history saved by TestLevel before the undo manager is killed. Edit
        /// loads them back.
        /// </summary>
        private int m_CurrentIndex;
        private List<List<ElementBase>> m_EditUndoHistory;

        protected override void InternalAwake()
        {
        }

        // LAYERINFO CODING AREA

        // Toggle Layer Info 
        private void ToggleLayerInfo()
        {
            // The flag and the layer change together, so m_LayerInfo always reflects whether the
            // info widgets are shown.
            m_LayerInfo = !m_LayerInfo;
            ButtonManager.Instance.SetLayerEnabled("LayerInfo", m_LayerInfo);
        }

        // PNT EDITION AREA

        private void AllPntMini()
        {
            // Minimizes every point in the graph's point list.
            List<ElementPoint> _L = levelController.elementGraphManager.GetLPoint();
            for (int i = 0; i < _L.Count; i++)
            {
                _L[i].SetMinimized(true);
            }
        }

        private void AllPntMaxi()
        {
            // Undoes AllPntMini by clearing the minimized state on every point.
            List<ElementPoint> _L = levelController.elementGraphManager.GetLPoint();
            for (int i = 0; i < _L.Count; i++)
            {
                _L[i].SetMinimized(false);
            }
        }

        private void AllToStarter()
        {

            // Puts every element returned by GetFullElements back into the Starter state.
            List<ElementBase> _L = levelController.elementGraphManager.GetFullElements();
            for (int i = 0; i < _L.Count; i++)
            {
                _L[i].SetState(ElementBase.State.Starter);
            }
        }

        /// <summary>
        /// Builds the whole screen. Order matters here: m_Menu must exist before CreateRuleButtons
        /// adds to it. CreateRulesSelector must read m_Ptotoload.tools before InitWithPto replaces
        /// that list, because InitWithPto makes m_Ptotoload the controller's level and then clears
        /// its tools. The load field is created before InitWithPto, so it shows the editor level's
        /// name. The name field is created after InitWithPto, so it shows the loaded level's name.
        /// </summary>
        protected override void InternalStart()
        {

            // Main menu that stay anywhere on the screen

            m_Menu = new ButtonMenu("Menu", new Vector2(0, 0.4f), new Vector2(130.0f, 30.0f))
            {
                PixelInset = new Vector2(65.0f, 0.0f),
                Orientation = ButtonMenu.ORIENTATION.VERTI
            };

            // Added to the root layer "", so it stays visible whatever the LayerInfo state.
            ButtonManager.Instance.AddButton(m_Menu, "");

            Button _BtInfoLayer = new Button("Info", new Vector2(0.1f, 0.30f), new Vector2(40.0f, 40.0f));
            _BtInfoLayer.InputUp += ToggleLayerInfo;
            m_Menu.AddButton(_BtInfoLayer);

            ButtonMenu _ActionMenu = new ButtonMenu("Action", Vector2.zero, Vector2.zero);
            m_Menu.AddButton(_ActionMenu);

            Button _BtPntMini = new Button("PntMini", Vector2.zero, Vector2.zero);
            _BtPntMini.InputUp += AllPntMini;
            _ActionMenu.AddButton(_BtPntMini);

            Button _BtPntMaxi = new Button("PntMaxi", Vector2.zero, Vector2.zero);
            _BtPntMaxi.InputUp += AllPntMaxi;
            _ActionMenu.AddButton(_BtPntMaxi);

            Button _BtAllStarter = new Button("AllStarter", Vector2.zero, Vector2.zero);
            _BtAllStarter.InputUp += AllToStarter;
            _ActionMenu.AddButton(_BtAllStarter);

            SkinManager.Instance.SetStyle("Night");




            // menu principal en haut de l'ecran


            m_BtZoomC = new ButtonContainer("BtZoomC", new Vector2(0.16f, 0.94f), new Vector2(50.0f, 50.0f), true)
            {
                Orientation = ButtonMenu.ORIENTATION.HORI
            };
            // The zoom field starts at the global zoom factor. onUpdate writes
            // GUIUtility.zoomFactor back into it, so it shows the zoom set by mouse or touch
            // controls.
            m_BtZoomValue = new ButtonValue<float>(GUIUtility.zoomFactor, "Zoom", new Vector2(0.16f, 0.94f), new Vector2(50.0f, 50.0f));
            m_BtZoomValue.onUpdate += delegate
            {
                m_BtZoomValue.SetValue(GUIUtility.zoomFactor);
            };

            // Needs m_Menu, created above, because the "Rules :" menu is added to it.
            CreateRuleButtons();



            // on initialise le level

            levelController = new LevelController(LevelController.Mode.Editor, fontManager, polydex);
            // CreateLevelEditor fills LevelBank.levelEditor from the rule manager, and the
            // controller then loads that level.
            LevelBank.Instance.CreateLevelEditor(levelController.ruleManager);
            levelController.Load(LevelBank.levelEditor);

            // Back button behaviour
            ScTower.m_ModeToLoad = ScTower.Mode.Start;
            // The lookup below assumes CreateScBackButton registers its button under the name
            // "Back". Clearing m_Ptotoload on press means the next visit to the editor starts from
            // an empty level.
            CreateScBackButton("Intro");
            ButtonManager.Instance.GetButton("Back").InputDown += delegate
            {
                m_Ptotoload = null;
            };

            CreateRulesSelector();

            // Save button

            CreateSaveButton();
            CreateUpdateChapterButton();
            CreateLoadLevelButton();

            // Only acts when a level was handed over through m_Ptotoload.
            InitWithPto();

            // Menu 

            m_BtClearAll = new Button("ClearAll", new Vector2(0.0f, 1.0f), new Vector2(80.0f, 80.0f));
            m_BtClearAll.PixelInset = new Vector2(40.0f, -40.0f);
            // Reset empties the element graph and the goal list.
            m_BtClearAll.InputUp += ClearLElt;
            _ActionMenu.AddButton(m_BtClearAll);

            // Test bouton
            m_BtTest = new Button("Test Level", new Vector2(1.0f, 0.85f), new Vector2(150.0f, 40.0f));
            m_BtTest.PixelInset = new Vector2(-75.0f, 0.0f);
            m_BtTest.InputUp += TestLevel;
            ButtonManager.Instance.AddButton(m_BtTest, "");

            // Edit bouton

            m_BtEdit = new Button("Edit Level", new Vector2(1.0f, 0.85f), new Vector2(150.0f, 40.0f));
            m_BtEdit.PixelInset = new Vector2(-75.0f, 0.0f);
            m_BtEdit.InputUp += Edit;
            ButtonManager.Instance.AddButton(m_BtEdit, "");
            // Starts hidden. LateUpdate then keeps it in line with m_ActiveBtEdit, which is false
            // at start.
            m_BtEdit.active = false;


            // ChapterEdition bouton

            m_BtChapterEdit = new Button("ChapterEdit", new Vector2(1.0f, 0.00f), new Vector2(90.0f, 80.0f));
            m_BtChapterEdit.PixelInset = new Vector2(-40.0f, 40.0f);
            m_BtChapterEdit.InputUp += () =>
            {
                // Asks the chapter editor to open on its level page, then switches scene.
                ScChapterEdition.m_StartOnLevelPage = true;
                Application.LoadLevel("ScChapterEdition");
            };
            ButtonManager.Instance.AddButton(m_BtChapterEdit, "");


            // container infobouton
            // Creation des differentes valeurs modifiable pour le level
            m_BtInfoLayer = new ButtonContainer("Info Layer", new Vector2(0.45f, 0.35f), new Vector2(200.0f, 30.0f), true)
            {
                Orientation = ButtonMenu.ORIENTATION.VERTI
            };

            // Added to the "LayerInfo" layer, so the Info button shows and hides it along with
            // everything inside it.
            ButtonManager.Instance.AddButton(m_BtInfoLayer, "LayerInfo");
            // Creation du bouton pour renaner le niveau
            m_BtLevelName = new ButtonValue<string>("", "LevelName", new Vector2(0.4f, 0.96f), new Vector2(200f, 30f));
            // A horizontal offset of 380 / 2.5 = 152 pixels.
            m_BtLevelName.PixelInset = new Vector2(380.0f / 2.5f, 0.0f);
            // Runs after InitWithPto, so a level passed in through m_Ptotoload shows its own name
            // here.
            m_BtLevelName.SetValue(levelController.level.name);

            ButtonManager.Instance.AddButton(m_BtLevelName, "");

            // Creation du bouton pour nommer le tuto
            m_BtTutoName = new ButtonValue<string>("", "TutoName", new Vector2(1.0f, 1.0f), new Vector2(120.0f, 30.0f));
            m_BtTutoName.PixelInset = new Vector2(-60, -25.0f);
            m_BtTutoName.SetValue(levelController.level.tutoName);
            m_BtInfoLayer.AddButton(m_BtTutoName);

            // Creation des distincos

            m_BtDifficulty = new ButtonValue<int>(0, "Difficulty", new Vector2(1.0f, 1.0f), new Vector2(30.0f, 30.0f));
            m_BtDifficulty.PixelInset = new Vector2(-15.0f, -55.0f);
            m_BtDifficulty.SetValue(levelController.level.difficulty);
            m_BtInfoLayer.AddButton(m_BtDifficulty);

            //Creation de gem

            m_BtPrice = new ButtonValue<int>(0, "Price", new Vector2(1.0f, 1.0f), new Vector2(50.0f, 25.0f));
            m_BtPrice.PixelInset = new Vector2(-20.0f, -82.0f);
            m_BtPrice.SetValue(levelController.level.coinsPrice);
            m_BtInfoLayer.AddButton(m_BtPrice);

            // Creation des nombres de déplacements

            m_BtMoves1 = new ButtonValue<int>(0, "NbMoves 1", new Vector2(1.0f, 1.0f), new Vector2(50.0f, 30.0f));
            m_BtMoves1.PixelInset = new Vector2(-230.0f, -55.0f);
            m_BtMoves1.SetValue(levelController.level.nbMovesMin1);
            m_BtInfoLayer.AddButton(m_BtMoves1);

            m_BtMoves2 = new ButtonValue<int>(0, "NbMoves 2", new Vector2(1.0f, 1.0f), new Vector2(50.0f, 30.0f));
            m_BtMoves2.PixelInset = new Vector2(-230.0f, -25.0f);
            m_BtMoves2.SetValue(levelController.level.nbMovesMin2);
            m_BtInfoLayer.AddButton(m_BtMoves2);

            m_BtInputMode = new ButtonValue<LevelController.InputMode>(levelController.level.inputMode, "BtInputMode", new Vector2(1.0f, 0.65f), new Vector2(150.0f, 40.0f));
            m_BtInputMode.PixelInset += new Vector2(-75.0f, 75.0f);
            // Writes the chosen mode to both the level and the controller. The goal widgets depend
            // on the level's mode, so their visibility is recomputed.
            m_BtInputMode.InputUp += () =>
            {
                levelController.level.inputMode = m_BtInputMode.GetValue();
                levelController.inputMode = m_BtInputMode.GetValue();
                // The undo and redo buttons belong to the Button mode, so they are made again for
                // the new mode.
                ButtonManager.Instance.RemoveButton("Undo");
                ButtonManager.Instance.RemoveButton("Redo");
                ButtonManager.Instance.ClearCache();
                levelController.undoManager.Init();
                ComputeBtGoalVisibility();
            };
            // Applies the level's stored mode to the controller once at start.
            levelController.inputMode = m_BtInputMode.GetValue();
            m_BtInfoLayer.AddButton(m_BtInputMode);

            m_BtSwitchMode = new ButtonValue<bool>(false, "Use Switch Button", new Vector2(1.0f, 1.0f), new Vector2(50.0f, 40.0f));
            m_BtSwitchMode.PixelInset = new Vector2(-230.0f, -90.0f);
            m_BtSwitchMode.SetValue(levelController.level.useSwitchModeButton);
            m_BtSwitchMode.InputUp += () =>
            {
                levelController.level.useSwitchModeButton = m_BtSwitchMode.GetValue();
            };
            m_BtInfoLayer.AddButton(m_BtSwitchMode);

            m_BtInfoLayer.AddButton(m_BtZoomValue);

            m_BtZoomAngle = new ButtonValue<float>(100, "ZoomAngle", new Vector2(1.0f, 1.0f), new Vector2(30.0f, 30.0f));
            m_BtZoomAngle.PixelInset = new Vector2(-15.0f, -55.0f);
            // Stored as a fraction and shown as a percentage: a zoomAngle of 0.75 appears as 75.
            // The save button multiplies by 0.01 to get back 0.75.
            m_BtZoomAngle.SetValue(levelController.level.zoomAngle * 100.0f);
            m_BtInfoLayer.AddButton(m_BtZoomAngle);

            m_BtZoomMacaron = new ButtonValue<float>(100, "ZoomMacaron", new Vector2(1.0f, 1.0f), new Vector2(30.0f, 30.0f));
            m_BtZoomMacaron.PixelInset = new Vector2(-15.0f, -55.0f);
            m_BtZoomMacaron.SetValue(levelController.level.zoomMacaron * 100.0f);
            m_BtInfoLayer.AddButton(m_BtZoomMacaron);

            // Goal entry fields. They default to group -1, type Length and count 1, and AddGoal
            // reads all three.
            m_BtGoalColor = new ButtonValue<int>(-1, "BtGoalColor", new Vector2(1.0f, 0.57f), new Vector2(75.0f, 25.0f));
            m_BtGoalColor.PixelInset += new Vector2(-40.0f, 75.0f);
            ButtonManager.Instance.AddButton(m_BtGoalColor, "");
            m_BtGoalType = new ButtonValue<ComboGoalManager.ComboType>(ComboGoalManager.ComboType.Length, "BtGoalType", new Vector2(1.0f, 0.57f), new Vector2(75.0f, 25.0f));
            m_BtGoalType.PixelInset += new Vector2(-115.0f, 75.0f);
            ButtonManager.Instance.AddButton(m_BtGoalType, "");
            m_BtGoalNb = new ButtonValue<int>(1, "BtGoalNb", new Vector2(1.0f, 0.57f), new Vector2(30.0f, 25.0f));
            m_BtGoalNb.PixelInset += new Vector2(-170.0f, 75.0f);
            ButtonManager.Instance.AddButton(m_BtGoalNb, "");

            m_BtGoalAdd = new Button("AddGoal", new Vector2(1.0f, 0.6f), new Vector2(75.0f, 25.0f));
            m_BtGoalAdd.PixelInset += new Vector2(-40.0f, 75.0f);
            // Appends a descriptor built from the three goal fields to the current level's goal
            // list. Nothing checks for duplicates, so the same goal can be added twice.
            m_BtGoalAdd.InputUp += () =>
            {
                ComboGoalManager.ComboDescriptor _D = new ComboGoalManager.ComboDescriptor();
                _D.m_Nb = m_BtGoalNb.GetValue();
                _D.type = m_BtGoalType.GetValue();
                _D.m_GroupID = m_BtGoalColor.GetValue();
                levelController.level.goals.Add(_D);
            };
            ButtonManager.Instance.AddButton(m_BtGoalAdd, "");

            m_BtGoalRemove = new Button("DelGoal", new Vector2(1.0f, 0.6f), new Vector2(75.0f, 25.0f));
            m_BtGoalRemove.PixelInset += new Vector2(-115.0f, 75.0f);
            // Removes the most recently added goal, and does nothing when the list is empty.
            m_BtGoalRemove.InputUp += () =>
            {
                int count = levelController.level.goals.Count;
                if (count > 0)
                    levelController.level.goals.RemoveAt(count - 1);
            };
            ButtonManager.Instance.AddButton(m_BtGoalRemove, "");

            // Goal widgets are shown only when the level uses Combo input.
            ComputeBtGoalVisibility();

            // SC
            MouseController.m_ZoomControl = true;
            MouseController.m_MoveControl = true;
            MouseController.m_SpecialMoveMouseInput = 2;
            MouseController.m_SpecialMoveNbrTouch = 2;

            // Records the starting zoom and position with the mouse controller.
            MouseController.m_ZoomFactorInitial = GUIUtility.zoomFactor;
            MouseController.m_ZoomPosInitial = GUIUtility.zoomPosition;

            // The GameObject is found by name, and the GUIKeeper button toggles its active state.
            m_GOGUIKeeper = GameObject.Find("GUI");

            m_BtShowGUIKeeper = new Button("GUIKeeper", new Vector2(0.9f, 0.95f), new Vector2(80.0f, 40.0f));
            m_BtShowGUIKeeper.InputUp += () =>
            {
                m_ShowGUIKeeper = !m_ShowGUIKeeper;
                m_GOGUIKeeper.SetActive(m_ShowGUIKeeper);
            };
            ButtonManager.Instance.AddButton(m_BtShowGUIKeeper, "");
        }

        /// <summary>
        /// Shows the five goal widgets only when the current level's input mode (not the
        /// controller's) is Combo.
        /// </summary>
        private void ComputeBtGoalVisibility()
        {
            m_BtGoalAdd.IsVisible = levelController.level.inputMode == LevelController.InputMode.Combo;
            m_BtGoalRemove.IsVisible = levelController.level.inputMode == LevelController.InputMode.Combo;
            m_BtGoalNb.IsVisible = levelController.level.inputMode == LevelController.InputMode.Combo;
            m_BtGoalType.IsVisible = levelController.level.inputMode == LevelController.InputMode.Combo;
            m_BtGoalColor.IsVisible = levelController.level.inputMode == LevelController.InputMode.Combo;
        }

        /// <summary>
        /// Makes a new "Rules :" menu inside m_Menu. Edit removes the old one by that name and then
        /// calls this again.
        /// </summary>
        private void CreateRuleButtons()
        {
            m_MainMenuBt = new ButtonMenu("Rules :", new Vector2(0f, 0.2f), new Vector2(130.0f, 30.0f))
            {
                PixelInset = new Vector2(65.0f, 0.0f),
                Orientation = ButtonMenu.ORIENTATION.HORI,
                InterBt = new Vector2(0.0f, 1.0f)
            };
            m_Menu.AddButton(m_MainMenuBt);
        }

        /// <summary>
        /// Returns from a test to editing. It tears down the play-mode UI and controller state,
        /// rebuilds the controller in Editor mode from MTemp2 and restores the undo history, so
        /// TestLevel must have run before it. The buttons TestLevel removed are created again, and
        /// the ones it hid are shown again.
        /// </summary>
        public void Edit()
        {
            levelController.selectorButton.active = true;
            levelController.inputRuleManager.modeButton.active = true;
            // The play session's undo data is discarded here. The edit history saved by TestLevel
            // is loaded back further down.
            levelController.undoManager.Kill();

            // Removes the play-mode widgets by name, both those the controller created and the
            // editor's own save, chapter and load buttons. The cache is cleared once everything
            // has been removed.
            ButtonManager.Instance.RemoveButton("BtMode");
            ButtonManager.Instance.RemoveButton("Selector");
            ButtonManager.Instance.RemoveButton("ToolBar");
            ButtonManager.Instance.RemoveButton(m_BtSave);
            ButtonManager.Instance.RemoveButton(m_BtUpdateChapter);
            ButtonManager.Instance.RemoveButton("Rules :");
            ButtonManager.Instance.RemoveButton("Load Level");
            ButtonManager.Instance.RemoveButton("LevelToLoad");
            ButtonManager.Instance.RemoveButton("BtSide");
            ButtonManager.Instance.RemoveButton("Shape");
            ButtonManager.Instance.ClearCache();
            ShapeManager.Instance.ClearAll();

            // The mode is set before Kill and Initialize so that the controller rebuilds itself as
            // an editor.
            levelController.mode = LevelController.Mode.Editor;
            levelController.Kill();


            // initialisation du level
            CreateRuleButtons();
            levelController.Initialize();

            // Rebuilds LevelBank.levelEditor, and the controller takes it as its level before
            // loading it.
            LevelBank.Instance.CreateLevelEditor(levelController.ruleManager);

            levelController.level = LevelBank.levelEditor;
            levelController.Load(levelController.level);

            // MTemp2 was filled by TestLevel with the unfiltered elements and the toggled lists, so
            // the toggles are made from it and feeding it back through InitWithPto restores the
            // scene as it was before testing. This expects TestLevel to have run first.
            m_Ptotoload = MTemp2;
            // Rebuilds the toggle tables and buttons from MTemp2's lists, which now sit in
            // m_Ptotoload. This happens before InitWithPto makes MTemp2 the level and overwrites
            // its tools.
            ResetRulesSelector();
            InitWithPto();

            // After this block and the one at the end, the level's tools equal
            // LevelBank.levelEditor.tools from the last CreateLevelEditor call, not the toggled
            // subset.
            levelController.level.tools.Clear();
            levelController.level.tools.AddRange(LevelBank.levelEditor.tools);

            // Shows again every widget that TestLevel hid.
            m_BtChapterEdit.active = true;
            m_BtShowRules.active = true;
            m_BtClearAll.active = true;
            backButton.active = true;
            m_MainContainer.active = true;
            m_BtZoomC.active = true;
            m_BtDifficulty.active = true;
            m_BtPrice.active = true;
            m_BtMoves1.active = true;
            m_BtMoves2.active = true;
            m_BtTutoName.active = true;
            m_Menu.active = true;
            // TestLevel removed these three buttons from the manager, so new instances are created
            // and the fields point to them.
            CreateSaveButton();
            CreateUpdateChapterButton();
            CreateLoadLevelButton();

            levelController.level.tools.Clear();

            LevelBank.Instance.CreateLevelEditor(levelController.ruleManager);
            levelController.level.tools.AddRange(LevelBank.levelEditor.tools);
            // Restores the history saved by TestLevel, with its index, so undo continues from
            // where editing stopped.
            levelController.undoManager.LoadHistory(m_EditUndoHistory);
            levelController.undoManager.m_CurrentIndex = m_CurrentIndex;


            m_ActiveBtTest = true;
            m_ActiveBtEdit = false;
        }




        /// <summary>
        /// Starts a playable test of the scene being edited. Current settings and toggles are
        /// copied into two new levels. MTemp gets filtered elements for play, and MTemp2 keeps them
        /// all for Edit. The undo history is saved, and the controller is rebuilt in Play mode on
        /// MTemp while the editor widgets are hidden or removed.
        /// </summary>
        public void TestLevel()
        {
            m_BtZoomC.active = false;

            ShapeManager.Instance.ClearAll();
            MTemp = new Level();
            MTemp2 = new Level();
            // The start position is the current view position, not the level's stored one.
            MTemp.zoomPos = MTemp2.zoomPos = GUIUtility.zoomPosition;
            MTemp.zoomStart = MTemp2.zoomStart = levelController.level.zoomStart;
            MTemp.zoomAngle = MTemp2.zoomAngle = levelController.level.zoomAngle;
            MTemp.zoomMacaron = MTemp2.zoomMacaron = levelController.level.zoomMacaron;
            // Uses the handed-over level's name, or "LevelX" when none was loaded.
            MTemp.name = MTemp2.name = m_Ptotoload != null ? m_Ptotoload.name : "LevelX";
            // Assigned by reference, so the editor level, MTemp and MTemp2 all share one goal
            // list.
            MTemp.goals = MTemp2.goals = levelController.level.goals;
            MTemp.inputMode = MTemp2.inputMode = levelController.level.inputMode;

            // Only toggles set to true are carried over. They are added in dictionary enumeration
            // order.
            foreach (KeyValuePair<string, bool> pair in m_DActivatedRules)
            {
                if (pair.Value)
                {
                    MTemp.tools.Add(pair.Key);
                }
            }

            foreach (KeyValuePair<string, bool> pair in m_DActivatedRuleSpells)
            {
                if (pair.Value)
                {
                    MTemp.ruleSpells.Add(pair.Key);
                }
            }

            foreach (KeyValuePair<string, bool> pair in m_DActivatedCombo)
            {
                if (pair.Value)
                {
                    MTemp.combos.Add(pair.Key);
                }
            }

            foreach (KeyValuePair<string, bool> pair in m_DActivatedTheorem)
            {
                if (pair.Value)
                {
                    MTemp.theorems.Add(pair.Key);
                }
            }


            // Each copy gets a list of its own: the graph hands out one shared list, which it
            // empties again on its next call.
            MTemp.elements = new List<ElementBase>(levelController.elementGraphManager.GetAllElementsNoCargo());
            MTemp2.elements = new List<ElementBase>(levelController.elementGraphManager.GetAllElementsNoCargo());
            // MTemp2 gets the same toggled lists as MTemp.
            MTemp2.tools.AddRange(MTemp.tools);
            MTemp2.ruleSpells.AddRange(MTemp.ruleSpells);
            MTemp2.combos.AddRange(MTemp.combos);
            MTemp2.theorems.AddRange(MTemp.theorems);

            // Drops null entries, Constructed elements and types derived from ElementCargoBase.
            // IsSubclassOf is false for ElementCargoBase itself. The i-- makes the shifted next
            // element get checked. Example: for [null, B], index 0 is removed, i becomes 0 again,
            // and B is tested.
            for (int i = 0; i < MTemp.elements.Count; i++)
            {
                if (MTemp.elements[i] == null || MTemp.elements[i].GetState() == ElementBase.State.Constructed || MTemp.elements[i].GetType().IsSubclassOf(typeof(ElementCargoBase)))
                {
                    MTemp.elements.RemoveAt(i);
                    i--;
                }
            }

            // Hides the editor's selector and mode buttons. The rule manager's main menu stays
            // visible only when AppStatusManager.m_ShowRuleSpellMenu is set.
            levelController.selectorButton.active = false;
            levelController.inputRuleManager.modeButton.active = false;
            if (!AppStatusManager.m_ShowRuleSpellMenu)
            {
                levelController.ruleManager.mainMenuButton.active = false;
            }
            levelController.ruleManager.toolbarMenuButton.active = false;

            // The history and its current index are copied before undoManager.Kill below. Element
            // list m_LLElt[0] is put at the front of the copy, and Edit loads the combined list
            // back.
            m_EditUndoHistory = new List<List<ElementBase>>();
            m_EditUndoHistory = LevelController.instance.undoManager.GetHistoryCopy();
            m_EditUndoHistory.Insert(0, LevelController.instance.undoManager.m_LLElt[0]);
            m_CurrentIndex = levelController.undoManager.m_CurrentIndex;
            levelController.undoManager.Kill();
            ButtonManager.Instance.ClearCache();
            RuleManager.instance.mainMenuButton.DestroyBt();

            // As in Edit, the mode is set before Kill and Initialize, here so the controller
            // rebuilds for play.
            levelController.mode = LevelController.Mode.Play;
            levelController.Kill();

            // initialisation du niveau
            levelController.Initialize();

            // Plays the filtered copy. MTemp2 keeps the full set for the return to editing.
            levelController.Load(MTemp);

            // Hides the editor widgets. Save, chapter update and load are removed outright, so
            // Edit must create them again.
            m_BtShowRules.active = false;
            m_BtClearAll.active = false;
            backButton.active = false;
            m_MainContainer.active = false;
            m_BtChapterEdit.active = false;
            m_BtDifficulty.active = false;
            m_BtPrice.active = false;
            m_BtMoves1.active = false;
            m_BtMoves2.active = false;
            m_BtTutoName.active = false;
            m_Menu.active = false;
            ButtonManager.Instance.RemoveButton(m_BtSave);
            ButtonManager.Instance.RemoveButton(m_BtUpdateChapter);
            ButtonManager.Instance.RemoveButton("Load Level");
            ButtonManager.Instance.RemoveButton("LevelToLoad");
            // Starts play in Draw function mode.
            LevelController.instance.inputRuleManager.SetFuncMode(Core.Input.InputRuleManager.Mode.Draw);
            ButtonManager.Instance.ClearCache();

            ComputeBtGoalVisibility();

            m_ActiveBtTest = false;
            m_ActiveBtEdit = true;
        }

        /// <summary>
        /// When a level is waiting in m_Ptotoload, copies its elements, name and input mode into
        /// LevelBank.levelEditor, adds its elements to the graph as starting elements and makes it
        /// the controller's level. It also restores its view and input mode. With m_Ptotoload null
        /// it does nothing, and the editor level stays as loaded.
        /// </summary>
        private void InitWithPto()
        {
            if (m_Ptotoload != null)
            {
                LevelBank.levelEditor.elements = m_Ptotoload.elements;
                LevelBank.levelEditor.name = m_Ptotoload.name;
                LevelBank.levelEditor.inputMode = m_Ptotoload.inputMode;
                levelController.elementGraphManager.AddStartingElt(m_Ptotoload.elements, true);
                // Runs once all starting elements have been added by the call above.
                levelController.elementGraphManager.DeserializeSecondPass();

                // From here on the controller's level and m_Ptotoload are the same object, so
                // clearing level.tools below also clears m_Ptotoload.tools.
                levelController.level = m_Ptotoload;
                LevelBank.Instance.CreateLevelEditor(levelController.ruleManager);
                // ya pas besoin de modifier le TPS du level
                GUIUtility.zoomPosition = m_Ptotoload.zoomPos;
                GUIUtility.zoomFactor = m_Ptotoload.zoomStart;
                levelController.level.tools.Clear();
                LevelBank.Instance.CreateLevelEditor(levelController.ruleManager);
                levelController.level.tools.AddRange(LevelBank.levelEditor.tools);
                levelController.SetInputMode(m_Ptotoload.inputMode);
            }
        }

        /// <summary>
        /// Dictionary.Add in CreateRulesSelector and AddRuleButtons would throw on the names
        /// already present, so all ten tables are emptied first.
        /// </summary>
        public void ResetRulesSelector()
        {
            m_DActivatedRules.Clear();
            m_DActivatedSpells.Clear();
            m_DActivatedRuleSpells.Clear();
            m_DActivatedCombo.Clear();
            m_DActivatedTheorem.Clear();

            m_DButtonRule.Clear();
            m_DButtonSpell.Clear();
            m_DButtonComSpell.Clear();
            m_DButtonCombo.Clear();
            m_DButtonTheorem.Clear();

            CreateRulesSelector();
        }

        /// <summary>
        /// Empties the element graph and the goal list. The toggles and level fields are left as
        /// they are.
        /// </summary>
        public void ClearLElt()
        {
            levelController.elementGraphManager.Reset();
            levelController.level.goals.Clear();
        }

        /// <summary>
        /// Fills the activation tables, marking a name as on when m_Ptotoload's matching list
        /// contains it, and then builds the category menus and their toggle buttons. The main
        /// container and the "Active Rules" button are made on the first call, and later calls
        /// reuse them after emptying the container.
        /// </summary>
        private void CreateRulesSelector()
        {

            for (int i = 0; i < RuleManager.instance.rules.Count; i++)
            {
                string _Name = RuleManager.instance.rules[i].m_Name;
                bool _Activated = false;
                if (m_Ptotoload != null && m_Ptotoload.tools.Contains(_Name))
                {
                    _Activated = true;
                }
                // Add throws if two rules share an m_Name.
                m_DActivatedRules.Add(_Name, _Activated);
            }
            // Combo toggles cover every ComboType value below NbType, and theorem toggles every
            // Theorem value below NbMax. Both are keyed by the enum names, which are the strings
            // stored in the level.
            for (int i = 0; i < (int)ComboGoalManager.ComboType.NbType; i++)
            {
                string _Name = ((ComboGoalManager.ComboType)i).ToString();
                bool _Activated = false;
                if (m_Ptotoload != null && m_Ptotoload.combos.Contains(_Name))
                {
                    _Activated = true;
                }
                m_DActivatedCombo.Add(_Name, _Activated);
            }
            for (int i = 0; i < (int)ComboInputManager.Theorem.NbMax; i++)
            {
                string _Name = ((ComboInputManager.Theorem)i).ToString();
                bool _Activated = false;
                if (m_Ptotoload != null && m_Ptotoload.theorems.Contains(_Name))
                {
                    _Activated = true;
                }
                m_DActivatedTheorem.Add(_Name, _Activated);
            }
            // Rule spells have no list of their own: those of the loaded level start switched on.
            if (m_Ptotoload != null)
            {
                foreach (string _Name in m_Ptotoload.ruleSpells)
                {
                    // The indexer is used, so a name repeated in the level's list is not an error.
                    // With no level loaded this table stays empty, and the "Rule Spells" menu
                    // holds only its Invert button.
                    m_DActivatedRuleSpells[_Name] = true;
                }
            }

            // Created once. On later calls its old category menus are destroyed before new ones
            // are added.
            if (m_MainContainer == null)
            {
                m_MainContainer = new ButtonContainer("Main Rules Menu", new Vector2(0.14f, 0.05f), new Vector2(180.0f, 30.0f), true)
                {
                    Orientation = ButtonMenu.ORIENTATION.HORI
                };
                ButtonManager.Instance.AddButton(m_MainContainer, "LayerInfo");
            }
            else
            {
                m_MainContainer.DestroyButtonList();
            }
            // Vertical category menus capped at 20 entries each through m_MaxElement.
            ButtonMenu CatRulesBt = new ButtonMenu("Rules", Vector2.zero, new Vector2(150.0f, 30.0f))
            {
                Orientation = ButtonMenu.ORIENTATION.VERTI,
                m_MaxElement = 20
            };
            ButtonMenu CatSpellsBt = new ButtonMenu("Spells", Vector2.zero, new Vector2(150.0f, 30.0f))
            {
                Orientation = ButtonMenu.ORIENTATION.VERTI,
                m_MaxElement = 20
            };
            ButtonMenu CatComSpellsBt = new ButtonMenu("Rule Spells", Vector2.zero, new Vector2(150.0f, 30.0f))
            {
                Orientation = ButtonMenu.ORIENTATION.VERTI,
                m_MaxElement = 20
            };
            ButtonMenu CatComboBt = new ButtonMenu("Combos", Vector2.zero, new Vector2(150.0f, 30.0f))
            {
                Orientation = ButtonMenu.ORIENTATION.VERTI,
                m_MaxElement = 20
            };
            m_MainContainer.AddButton(CatRulesBt);
            m_MainContainer.AddButton(CatSpellsBt);
            m_MainContainer.AddButton(CatComSpellsBt);
            m_MainContainer.AddButton(CatComboBt);

            AddRuleButtons(CatRulesBt, RuleType.Rule);
            AddRuleButtons(CatSpellsBt, RuleType.Spell);
            AddRuleButtons(CatComSpellsBt, RuleType.CommonSpell);
            // Combo and theorem toggles share the "Combos" menu.
            AddRuleButtons(CatComboBt, RuleType.Combo);
            AddRuleButtons(CatComboBt, RuleType.Theorem);

            if (m_BtShowRules == null)
            {
                m_BtShowRules = new ButtonMenu("Active Rules", new Vector2(0.15f, 0.05f), new Vector2(100.0f, 30.0f));
                ButtonManager.Instance.AddButton(m_BtShowRules, "LayerInfo");
            }
            else
            {
                m_BtShowRules.InputDown -= null;
            }
            // Shows or hides the four category menus made by this call together.
            m_BtShowRules.InputDown += () =>
            {
                CatRulesBt.IsVisible = !CatRulesBt.IsVisible;
                CatSpellsBt.IsVisible = !CatSpellsBt.IsVisible;
                CatComSpellsBt.IsVisible = !CatComSpellsBt.IsVisible;
                CatComboBt.IsVisible = !CatComboBt.IsVisible;
            };
        }

        /// <summary>
        /// Writes a tutorial entry for the current level into its chapter file. Nothing is saved
        /// when the tutorial name is empty, and a warning is logged when no chapter contains the
        /// level's name.
        /// </summary>
        private void CreateUpdateChapterButton()
        {
            m_BtUpdateChapter = new ButtonMenu("Save Tuto To Chapter", new Vector2(0.28f, 0.96f), new Vector2(140.0f, 30.0f));
            m_BtUpdateChapter.InputDown += () =>
            {
                if (levelController.level != null)
                {
                    string _TutoName = levelController.level.tutoName;
                    if (_TutoName != "")
                    {
                        string LevelName = levelController.level.name;
                        Chapter _C = LevelManager.Instance.GetLevelChapter(LevelName);
                        if (_C == null)
                        {
                            Debug.LogWarning("Level " + LevelName + " not found in existing chapters");
                            return;
                        }

                        LevelTutoInfo _LTI = new LevelTutoInfo();
                        _LTI.m_LvlID = LevelName;
                        _LTI.m_TutoName = _TutoName;
                        // Any existing entry for the same level is replaced, so a chapter keeps
                        // one tutorial entry per level.
                        LevelTutoInfo _LTIFound = _C.levelTutorials.Find(o => o.m_LvlID == LevelName);
                        if (_LTIFound != null)
                        {
                            _C.levelTutorials.Remove(_LTIFound);
                        }
                        _C.levelTutorials.Add(_LTI);

                        // Writes the whole chapter to Resources/LD/Chapter under the chapter's
                        // name.
                        FileUtility.SaveTxtInFile(_C.Serialize(), Application.dataPath + "/Resources/LD/Chapter/" + _C.name + ".txt", true);
                    }
                }
            };
            ButtonManager.Instance.AddButton(m_BtUpdateChapter, "");
        }


        /// <summary>
        /// Copies the toggles and the field values into the current level and sets the target path
        /// from the name field. It saves at once for a new file, or raises m_AskOverwrite so
        /// InternalOnGUI can ask first.
        /// </summary>
        private void CreateSaveButton()
        {
            m_BtSave = new ButtonMenu("Save to Pto", new Vector2(0.4f, 0.96f), new Vector2(100.0f, 30.0f));
            m_BtSave.InputDown += () =>
            {
                // Each list is cleared and refilled with only the names switched on.
                levelController.level.tools.Clear();
                foreach (KeyValuePair<string, bool> pair in m_DActivatedRules)
                {
                    if (pair.Value)
                    {
                        levelController.level.tools.Add(pair.Key);
                    }
                }

                levelController.level.ruleSpells.Clear();
                foreach (KeyValuePair<string, bool> pair in m_DActivatedRuleSpells)
                {
                    if (pair.Value)
                    {
                        levelController.level.ruleSpells.Add(pair.Key);
                    }
                }

                levelController.level.combos.Clear();
                foreach (KeyValuePair<string, bool> pair in m_DActivatedCombo)
                {
                    if (pair.Value)
                    {
                        levelController.level.combos.Add(pair.Key);
                    }
                }

                levelController.level.theorems.Clear();
                foreach (KeyValuePair<string, bool> pair in m_DActivatedTheorem)
                {
                    if (pair.Value)
                    {
                        levelController.level.theorems.Add(pair.Key);
                    }
                }

                levelController.level.name = m_BtLevelName.GetValue();
                levelController.level.difficulty = m_BtDifficulty.GetValue();
                levelController.level.coinsPrice = m_BtPrice.GetValue();
                levelController.level.nbMovesMin1 = m_BtMoves1.GetValue();
                levelController.level.nbMovesMin2 = m_BtMoves2.GetValue();
                levelController.level.tutoName = m_BtTutoName.GetValue();
                // Converts the percentage fields back to fractions: 75 becomes 0.75.
                levelController.level.zoomAngle = m_BtZoomAngle.GetValue() * 0.01f;
                levelController.level.zoomMacaron = m_BtZoomMacaron.GetValue() * 0.01f;
                // The level's starting zoom becomes whatever zoom is on screen at save time.
                levelController.level.zoomStart = GUIUtility.zoomFactor;
                // The file name comes from the name field, so saving under a new name leaves the
                // old file untouched.
                m_FileSavePath = Application.dataPath + "/Resources/LD/Level/" + m_BtLevelName.GetValue() + ".txt";
                if (System.IO.File.Exists(m_FileSavePath))
                {
                    m_AskOverwrite = true;
                }
                else
                {
                    DoSave();
                }
            };
            ButtonManager.Instance.AddButton(m_BtSave, "");
        }

        /// <summary>
        /// Creates a Load Level button and a text field for the level name. The existence check
        /// uses the absolute path under Application.dataPath/Resources, while LoadJson is given the
        /// path relative to Resources without the .txt extension.
        /// </summary>
        private void CreateLoadLevelButton()
        {
            ButtonMenu _BtMenu = new ButtonMenu("Load Level", new Vector2(0.4f, 0.92f), new Vector2(100.0f, 30.0f));
            m_BtLoadLevel = new ButtonValue<string>("", "LevelToLoad", new Vector2(0.5f, 0.92f), new Vector2(100.0f, 30.0f));
            m_BtLoadLevel.SetValue(levelController.level.name);
            _BtMenu.InputDown += () =>
            {
                string _DataPath = "LD/Level/" + m_BtLoadLevel.GetValue();
                string _Path = Application.dataPath + "/Resources/" + _DataPath + ".txt";
                if (!System.IO.File.Exists(_Path))
                {
                    Debug.LogWarning("files at path " + _Path + " doesn't exist");
                    return;
                }
                // A null result leaves the current screen unchanged.
                Level _L = FileUtility.LoadJson(new Level(), _DataPath);
                if (_L != null)
                {
                    // The info layer is switched off before the reload.
                    if (m_LayerInfo)
                    { ToggleLayerInfo(); }
                    m_Ptotoload = _L;
                    // Reloads this scene. The new instance's InternalStart picks the level up
                    // through m_Ptotoload.
                    LoadLevel("ScEditor", true);
                }
            };
            ButtonManager.Instance.AddButton(_BtMenu, "");
            ButtonManager.Instance.AddButton(m_BtLoadLevel, "");

        }

        /// <summary>
        /// Stores the graph's top elements and the current view position in the level, then writes
        /// its serialized text to m_FileSavePath. Afterwards the in-memory tool list is reset to
        /// every rule the rule manager has, so it no longer holds the toggled subset that was
        /// written.
        /// </summary>
        private void DoSave()
        {
            levelController.level.elements = levelController.elementGraphManager.GetTopElements();
            levelController.level.zoomPos = GUIUtility.zoomPosition;
            FileUtility.SaveTxtInFile(levelController.level.Serialize(), m_FileSavePath, true);

            levelController.level.tools.Clear();
            List<RlBase> _L = levelController.ruleManager.rules;
            for (int i = 0; i < _L.Count; i++)
            {
                levelController.level.tools.Add(_L[i].m_Name);
            }
        }

        /// <summary>
        /// Pan and zoom are turned back on every frame, and both graph alphas are held at 1 before
        /// the controller updates.
        /// </summary>
        protected override void InternalUpdate()
        {
            MouseController.m_MoveControl = true;
            MouseController.m_ZoomControl = true;

            if (levelController != null)
            {
                levelController.elementGraphManager.alphaBackGround = levelController.elementGraphManager.alphaForeground = 1.0f;
                levelController.Update();
            }
        }

        protected override void InternalFixedUpdate()
        {
            // Unlike InternalUpdate there is no null check, so this relies on InternalStart having
            // set levelController.
            levelController.FixedUpdate();
        }

        /// <summary>
        /// The controller draws first. Editor-only overlays follow: the ID and position of a point
        /// near the cursor, then either the overwrite prompt or the info-layer captions, and in
        /// Combo input mode the list of goals.
        /// </summary>
        protected override void InternalOnGUI()
        {
            levelController.OnGUI();

            if (levelController.mode == LevelController.Mode.Editor)
            {
                // Looks for an ElementPoint within 30 units of the cursor's real position. The
                // cast gives null when none is found.
                ElementPoint _P = levelController.snapManager.GetSnapElt(MouseController.Instance.m_CurrentEvt.m_RealPos, 30.0f, SnapManager.AcceptSnap.All, new string[] { "ElementPoint" }) as ElementPoint;
                if (_P != null)
                {
                    Vector2 _Size = new Vector2(300.0f, 50.0f);
                    fontManager.GUILabel(GUIUtility.AdaptRealToScreen(new Rect(_P.m_Pos.x, _P.m_Pos.y, _Size.x, _Size.y)), _P.m_ID + " " + _P.m_Pos.ToString(), 3);
                }
                if (m_AskOverwrite)
                {
                    GUI.color = Color.black;
                    // The prompt is placed relative to the centre of the reference IpadScreen
                    // size, then adapted to the real screen.
                    GUI.Label(GUIUtility.AdaptToScreenR(new Rect(GUIUtility.IpadScreen.x / 2.0f - 25.0f, GUIUtility.IpadScreen.y / 2.0f, 150.0f, 100.0f), false), "File already exists. Overwrite?");
                    GUI.color = Color.white;
                    bool YesBt = GUI.Button(GUIUtility.AdaptToScreenR(new Rect(GUIUtility.IpadScreen.x / 2.0f + 100, GUIUtility.IpadScreen.y / 2.0f, 50.0f, 30.0f), false), "Yes");
                    bool NoBt = GUI.Button(GUIUtility.AdaptToScreenR(new Rect(GUIUtility.IpadScreen.x / 2.0f + 150, GUIUtility.IpadScreen.y / 2.0f, 60.0f, 30.0f), false), "Cancel");
                    // Yes saves to the path chosen when Save was clicked, and Cancel closes the
                    // prompt without writing. Either way the prompt disappears on the next frame.
                    if (YesBt)
                    {
                        DoSave();
                        m_AskOverwrite = false;
                    }
                    else if (NoBt)
                    {
                        m_AskOverwrite = false;
                    }
                }
                //Pour afficher l'ici les informations de levels,
                // exemple: le tuto, le niveau du level, le nombre de déplacement minimum correspondant au niveau du level
                else if (m_LayerInfo)
                {
                    GUI.color = Color.white;
                    // Each caption sits just left of its field. For the tutorial name, the
                    // rectangle moves 70 pixels left and is 65 wide, leaving a 5-pixel gap before
                    // the field.
                    m_TutoNameRect = m_BtTutoName.GetScreenRect();
                    m_TutoNameRect.x -= 70.0f;
                    m_TutoNameRect.width = 65.0f;
                    GUI.Label(m_TutoNameRect, "Tuto Name");
                    m_DifficultyRect = m_BtDifficulty.GetScreenRect();
                    m_DifficultyRect.x -= 70.0f;
                    m_DifficultyRect.width = 65.0f;
                    GUI.Label(m_DifficultyRect, "Difficulty");

                    m_PriceRect = m_BtPrice.GetScreenRect();
                    m_PriceRect.x -= 70.0f;
                    m_PriceRect.width = 65.0f;
                    GUI.Label(m_PriceRect, "Price");

                    m_MovesRect1 = m_BtMoves1.GetScreenRect();
                    m_MovesRect1.x -= 75.0f;
                    m_MovesRect1.width = 70.0f;
                    GUI.Label(m_MovesRect1, "Nb Moves 1");
                    m_MovesRect2 = m_BtMoves2.GetScreenRect();
                    m_MovesRect2.x -= 75.0f;
                    m_MovesRect2.width = 70.0f;
                    GUI.Label(m_MovesRect2, "Nb Moves 2");

                    m_InputModeRect = m_BtInputMode.GetScreenRect();
                    m_InputModeRect.x -= 80.0f;
                    m_InputModeRect.width = 80.0f;
                    GUI.Label(m_InputModeRect, "Input mode");

                    m_SwitchModeRect = m_BtSwitchMode.GetScreenRect();
                    m_SwitchModeRect.x -= 150.0f;
                    m_SwitchModeRect.width = 150.0f;
                    GUI.Label(m_SwitchModeRect, "Use Switch Mode Button");

                    m_ZoomRect = m_BtZoomValue.GetScreenRect();
                    m_ZoomRect.x -= 100;
                    m_ZoomRect.width = 95.0f;
                    m_ZoomRect.height += 10;
                    GUI.Label(m_ZoomRect, "Zoom");

                    m_ZoomAngleRect = m_BtZoomAngle.GetScreenRect();
                    m_ZoomAngleRect.x -= 100;
                    m_ZoomAngleRect.width = 95.0f;
                    m_ZoomAngleRect.height += 10;
                    GUI.Label(m_ZoomAngleRect, "ZoomAngle");

                    m_ZoomMacaronRect = m_BtZoomMacaron.GetScreenRect();
                    m_ZoomMacaronRect.x -= 100;
                    m_ZoomMacaronRect.width = 95.0f;
                    m_ZoomMacaronRect.height += 10;
                    GUI.Label(m_ZoomMacaronRect, "ZoomMacaron");
                }

                if (levelController.level.inputMode == LevelController.InputMode.Combo)
                {
                    for (int i = 0; i < levelController.level.goals.Count; i++)
                    {
                        // Goals are drawn bottom to top from y = 470 in 20-pixel steps: goal 0 at
                        // 470, goal 1 at 450. Each line reads "count type group".
                        GUI.Label(GUIUtility.AdaptToScreenR(new Rect(GUIUtility.RefScreen.x - 160, 650 - 180 - i * 20, 200, 20), false), levelController.level.goals[i].m_Nb + " " + levelController.level.goals[i].type.ToString() + " " + levelController.level.goals[i].m_GroupID);
                    }
                }
            }
        }

        /// <summary>
        /// Adds an "Invert Activation" button and one coloured toggle per name to a category menu.
        /// The switch picks the activation and button tables for the category, and the lambdas
        /// capture those two tables.
        /// </summary>
        private void AddRuleButtons(ButtonMenu _CatBt, RuleType _RuleType)
        {

            Dictionary<string, bool> ActiveRules = null;
            Dictionary<string, ButtonMenu> DButtons = null;

            switch (_RuleType)
            {
                case RuleType.Rule:
                    ActiveRules = m_DActivatedRules;
                    DButtons = m_DButtonRule;
                    break;
                case RuleType.Spell:
                    ActiveRules = m_DActivatedSpells;
                    DButtons = m_DButtonSpell;
                    break;
                case RuleType.CommonSpell:
                    ActiveRules = m_DActivatedRuleSpells;
                    DButtons = m_DButtonComSpell;
                    break;
                case RuleType.Combo:
                    ActiveRules = m_DActivatedCombo;
                    DButtons = m_DButtonCombo;
                    break;
                case RuleType.Theorem:
                    ActiveRules = m_DActivatedTheorem;
                    DButtons = m_DButtonTheorem;
                    break;
            }

            ButtonMenu InverAllBt = new ButtonMenu("Invert Activation", Vector2.zero, new Vector2(200.0f, 30.0f));
            InverAllBt.InputDown += () =>
            {
                // The keys are copied into a list first, so the values can be changed while
                // looping.
                List<string> _L1 = new List<string>(ActiveRules.Keys);
                for (int i = 0; i < _L1.Count; i++)
                {
                    string _Key = _L1[i];
                    ActiveRules[_Key] = !ActiveRules[_Key];
                    // FindButton looks up the toggle by name in this category menu. Combos and
                    // theorems share one menu, so both of their invert buttons search the same
                    // one.
                    _CatBt.FindButton(_Key).color = ActiveRules[_Key] ? Color.green : Color.red;
                }
            };
            _CatBt.AddButton(InverAllBt);



            foreach (KeyValuePair<string, bool> pair in ActiveRules)
            {
                string Name = pair.Key;
                ButtonMenu Bt = new ButtonMenu(Name, Vector2.zero, new Vector2(200.0f, 30.0f));
                // Green marks a name that is switched on, red one that is off. Each press flips
                // the table entry and repaints its button.
                Bt.color = ActiveRules[Name] ? Color.green : Color.red;
                Bt.InputDown += () =>
                {
                    ActiveRules[Name] = !ActiveRules[Name];
                    Bt.color = ActiveRules[Name] ? Color.green : Color.red;
                };
                _CatBt.AddButton(Bt);
                // Add throws if the name is already present, which is why the tables are emptied
                // before rebuilding.
                DButtons.Add(Name, Bt);

            }
        }

        /// <summary>
        /// Defers to the base behaviour. Unless the scene is being left, it then clears the level
        /// bank and reloads it from LD/Level, so saved files are picked up.
        /// </summary>
        public override void OnButtonBackClicked(bool _PlaySound = true)
        {
            base.OnButtonBackClicked(_PlaySound);
            if (IsLeavingScene())
                return;

            LevelBank.Instance.levels.Clear();
            LevelBank.Instance.Load("LD/Level");
        }

        /// <summary>
        /// Unity calls this after every Update. It copies the two flags set by TestLevel and Edit
        /// onto the Test and Edit buttons, so only one of them shows.
        /// </summary>
        private void LateUpdate()
        {
            if (m_BtTest != null)
            {
                m_BtTest.active = m_ActiveBtTest;
            }
            if (m_BtEdit != null)
            {
                m_BtEdit.active = m_ActiveBtEdit;
            }
        }
    }
}
