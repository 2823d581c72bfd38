/*
 * Runs one geometry puzzle level. Construction loads the move-counter textures, builds every
 * manager in Initialize and registers the controller as the static instance. Load then copies a
 * Level's elements into the element graph, seeds the undo history, sets zoom and input mode, and
 * adds buttons. Each frame, Update drives rule or combo input depending on inputMode, then the
 * snap, selector, action, graph, undo, shape, character and help managers, polls for a win outside
 * the editor and spawns rain effects. OnGUI draws the same managers back to front during Repaint,
 * and Kill releases the input-rule, shape and undo managers.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Coins;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Help;
using TalreLin.Geometry.Core.Input;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Core.Rules;
using TalreLin.Geometry.Core.Tutorials;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Skins.Mario;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using Event = UnityEngine.Event;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Levels
{
    /// <summary>
    /// One controller is live at a time through the static instance field, which the most recently
    /// constructed controller overwrites.
    /// </summary>
    public class LevelController
    {
        /// <summary>
        /// Play and Porte get the delayed win check after animations and the every-frame win poll.
        /// Editor skips the poll, drops the Polydex, always shows night elements and shows the
        /// selector and switch buttons. Only Play updates the wallet and draws the moves counter.
        /// </summary>
        public enum Mode
        {
            Play,
            Editor,
            Porte
        }

        /// <summary>
        /// Load sets Started and ComputeLevelFinished sets Won; nothing in this class sets Lost.
        /// </summary>
        public enum State
        {
            Started,
            Won,
            Lost
        }

        /// <summary>
        /// Rule drives the rule and input-rule managers under the Day style, and Combo drives the
        /// combo manager under the Night style. The switch button toggles only between Rule and
        /// Combo.
        /// </summary>
        public enum InputMode
        {
            Rule,
            Combo,
            Button
        }

        /// <summary>
        /// Set in PreInit and read by the static getters, IsInEditorMode and several lambdas.
        /// Before any controller is constructed, the getters throw NullReferenceException.
        /// </summary>
        public static LevelController instance;
        /// <summary>
        /// When true, OnGUI draws the mouse manager's debug info on every GUI event, not only
        /// Repaint.
        /// </summary>
        public static bool m_ShowMouseinfo;
        public LevelController.State state;
        /// <summary>
        /// Time.time at the last state change, recorded in Load and when the level is won.
        /// </summary>
        public float stateTime;

        /// <summary>
        /// Makes ComputeLevelFinished declare a win regardless of open targets or the combo goal;
        /// it is cleared once the win is recorded.
        /// </summary>
        public bool forceWinState;

        public LevelController.Mode mode;

        private readonly ProgressionStatusManager progressionStatusManager;
        public TalreLin.Geometry.Menus.Polydex.Polydex Polydex { get; private set; }
        private readonly FontManager fontManager;

        /// <summary>
        /// Initialize assigns a new RuleManager here, so the instance from this initializer is
        /// replaced.
        /// </summary>
        public TalreLin.Geometry.Core.Rules.RuleManager ruleManager = new TalreLin.Geometry.Core.Rules.RuleManager();
        public readonly ComboManager comboManager = new ComboManager();

        public LevelController.InputMode inputMode;

        public Level level;
        public TalreLin.Geometry.Core.Elements.ElementShapeDetector2 shapeDetector;

        // Moves counter stuff
        public int moveCounter = 0;

        private Texture2D moveTextureBackground1;

        private Texture2D moveTextureBackground2;

        private Texture2D moveTextureBackground3;

        private Rect movesBackgroundRect;

        /// <summary>
        /// Keeps its 110 by 25 size; PreInit only moves it to the center of the moves background.
        /// </summary>
        private Rect movesLabelRect = new Rect(0f, 0f, 110f, 25f);
        private SkinManager skinManager;

        public TalreLin.Geometry.Core.Elements.ElementGraphManager elementGraphManager;
        public UndoManager undoManager;
        /// <summary>
        /// Read once when the controller is built, so it keeps whatever MouseController.Instance
        /// was at that moment.
        /// </summary>
        public readonly TalreLin.Geometry.Input.MouseController mouseManager = TalreLin.Geometry.Input.MouseController.Instance;

        public TalreLin.Geometry.Core.Display.SnapManager snapManager;
        private TalreLin.Geometry.Core.Display.SelectorManager selectorManager;
        public TalreLin.Geometry.Display.Buttons.ButtonSelector selectorButton;

        /// <summary>
        /// General queue for delayed steps, such as the post-animation win check and the night-mode
        /// collision bump.
        /// </summary>
        public TalreLin.Geometry.Actions.ActionManager actionManager;
        /// <summary>
        /// While this manager holds any action, ComputeLevelFinished postpones the win.
        /// </summary>
        public TalreLin.Geometry.Actions.ActionManager actionManagerBadge;
        /// <summary>
        /// Its ActionShapeThunder actions are aborted on each Load.
        /// </summary>
        public TalreLin.Geometry.Actions.ActionManager actionManagerThunder;
        /// <summary>
        /// Receives the splash effects and sounds queued by UpdateRainEffect. It is drawn before
        /// the rules, so splashes appear beneath them.
        /// </summary>
        private TalreLin.Geometry.Actions.ActionManager actionManagerRain;

        public TalreLin.Geometry.Core.Input.InputRuleManager inputRuleManager;
        public TalreLin.Geometry.Core.Display.AnimationManager animationManager;
        public TalreLin.Geometry.Core.Input.InputShapeManager inputShapeManager;

        private TutoBookManager tutoBookManager;
        public HelpManager helpManager;
        public ElementLayerManager elementLayerManager;

        public CoinsWallet wallet;


        public bool trackShape; // track the specified shape

        /// <summary>
        /// Shape name handed to shapeDetector.DetectShape after each element is added while
        /// trackShape is set.
        /// </summary>
        public string shapeToTrack = "";

        /// <summary>
        /// Initialize resets it to false, and the element-added handler only ever sets it to true.
        /// </summary>
        public bool foundShape; // Set to true if the shape is found by detector


        private TalreLin.Geometry.Display.Buttons.Button switchModeButton;

        private Texture2D switchModeComboTexture;

        private Texture2D switchModeRuleTexture;

        private UnityEngine.Camera foreground;

        /// <summary>
        /// Three splash sound paths; one is picked at random for each rain splash.
        /// </summary>
        private string[] tabSounds = new string[3];


        // Start!
        public LevelController(ProgressionStatusManager progressionStatusManager, FontManager fontManager, Menus.Polydex.Polydex polydex)
        {
            // mode is never assigned in this constructor, so it keeps its default value, Play.
            this.progressionStatusManager = progressionStatusManager;
            this.fontManager = fontManager;
            Polydex = polydex;

            /* Creating sounds names */
            tabSounds[0] = "Sounds/Event/RND_drop_00";
            tabSounds[1] = "Sounds/Event/RND_drop_01";
            tabSounds[2] = "Sounds/Event/RND_drop_02";

            // PreInit must come after these assignments, because Initialize reads mode and Polydex
            // and builds the HelpManager from progressionStatusManager.
            PreInit();
        }

        /// <summary>
        /// The mode is stored before PreInit so that Initialize can drop the Polydex when in the
        /// editor.
        /// </summary>
        public LevelController(LevelController.Mode mode, FontManager fontManager, Menus.Polydex.Polydex polydex)
        {
            this.mode = mode;
            this.fontManager = fontManager;
            Polydex = polydex;
            // These modes are not handed a progression; the help manager reads the profile's.
            progressionStatusManager = ProgressionStatusManager.Instance;

            PreInit();
        }

        private void PreInit()
        {
            // Registered before Initialize, whose element-added handler reaches the graph through
            // instance.
            instance = this;

            // Moves counter stuff
            moveTextureBackground1 = Resources.Load("Images/Buttons/CartoucheVert") as Texture2D;
            moveTextureBackground2 = Resources.Load("Images/Buttons/CartoucheOrange") as Texture2D;
            moveTextureBackground3 = Resources.Load("Images/Buttons/CartoucheRouge") as Texture2D;
            moveCounter = 0;
            // Centers the first background horizontally on the reference screen, 10 units from the
            // top. All three backgrounds are drawn into this rect, so its size comes from the
            // first texture.
            movesBackgroundRect = new Rect(GUIUtility.RefScreen.x / 2f - moveTextureBackground1.width / 2f, 10, moveTextureBackground1.width, moveTextureBackground1.height);
            // Example: a 200-wide background gives x = RefScreen.x/2 - 100, and the 110-wide label
            // starts 55 left of that rect's center.
            movesLabelRect.x = movesBackgroundRect.center.x - movesLabelRect.width / 2;
            movesLabelRect.y = movesBackgroundRect.center.y - movesLabelRect.height / 2;

            wallet = new CoinsWallet();

            Initialize();

            // The foreground camera is optional; without a CamForeground object, OnGUI skips
            // rendering it.
            GameObject camForegroundGameObject = GameObject.Find("CamForeground");
            if (camForegroundGameObject != null)
            {
                foreground = camForegroundGameObject.GetComponent<Camera>();
            }

            // Replay font pos
            replayFontRect.x = ScreenManager.ScreenStandard.width;
            replayFontRect.width = 250f;
            replayFontRect.height = 40f;
            // Right-aligns the 250-wide replay label against the standard screen width; for
            // example, a width of 1024 gives x = 774.
            replayFontRect.x = replayFontRect.x - replayFontRect.width;

            Texture2D texRestart = (Texture2D)Resources.Load("Images/Buttons/BtnRestart");
            if (texRestart != null)
            {
                // Places the label at 85% of the restart button texture's height; if that texture
                // fails to load, y stays 0.
                replayFontRect.y = texRestart.height * 0.85f;
            }
        }

        /// <summary>
        /// Builds a fresh instance of every owned manager, so calling it again discards the
        /// previous ones. Shared managers are reset in place through their Init and InitScene
        /// calls.
        /// </summary>
        public void Initialize()
        {
            inputShapeManager = new TalreLin.Geometry.Core.Input.InputShapeManager(this);
            animationManager = new TalreLin.Geometry.Core.Display.AnimationManager(this);
            ruleManager = new TalreLin.Geometry.Core.Rules.RuleManager();
            elementGraphManager = new TalreLin.Geometry.Core.Elements.ElementGraphManager(fontManager);
            actionManager = new TalreLin.Geometry.Actions.ActionManager();
            actionManagerBadge = new TalreLin.Geometry.Actions.ActionManager();
            actionManagerThunder = new TalreLin.Geometry.Actions.ActionManager();
            actionManagerRain = new TalreLin.Geometry.Actions.ActionManager();
            snapManager = new TalreLin.Geometry.Core.Display.SnapManager(this);
            selectorManager = new TalreLin.Geometry.Core.Display.SelectorManager(this);
            skinManager = SkinManager.Instance;
            undoManager = new UndoManager(this);
            ShapeManager.Instance.InitScene();
            inputRuleManager = new TalreLin.Geometry.Core.Input.InputRuleManager(this);
            shapeDetector = new ElementShapeDetector2(this);
            elementLayerManager = new ElementLayerManager();
            tutoBookManager = new TutoBookManager();
            ElementCharacterManager.Instance.Init();
            ColorManager.Init(); // Init must be call before Load()

            foundShape = false;

            // Each time an element joins the graph while trackShape is set, the detector returns
            // every occurrence of shapeToTrack. Each element of each group is looked up as an
            // existing line, and every line found is set to Target.
            elementGraphManager.onElementAdded += () =>
            {
                if (trackShape)
                {
                    List<List<ElementBase>> elementListToHighlight = shapeDetector.DetectShape(shapeToTrack);

                    if (elementListToHighlight.Count > 0)
                    {
                        foundShape = true;

                        Debug.Log("Well Done -> " + shapeToTrack);

                        for (int listIdx = 0; listIdx < elementListToHighlight.Count; listIdx++)
                        {
                            for (int eltIdx = 0; eltIdx < elementListToHighlight[listIdx].Count; eltIdx++)
                            {
                                // A non-line element becomes null through the as cast, and a null
                                // result from the lookup is skipped.
                                List<ElementLineBase> eltToHighlight = instance.elementGraphManager.FindIfElementLineAlreadyExistAndGetElementLine(elementListToHighlight[listIdx][eltIdx] as ElementLineBase);

                                if (eltToHighlight != null)
                                {
                                    for (int idx = 0; idx < eltToHighlight.Count; idx++)
                                    {
                                        eltToHighlight[idx].SetState(ElementBase.State.Target, true);
                                    }
                                }
                            }
                        }
                    }
                }
            };

            // The editor runs without a Polydex. Other modes fall back to the profile's Polydex
            // when none was passed in.
            if (mode == Mode.Editor)
            {
                Polydex = null;
            }
            else if (Polydex == null)
            {
                Polydex = TalreLin.Geometry.App.ProfileContext.Polydex;
            }

            // Only constructed here; its Init runs at the end of Load.
            helpManager = new HelpManager(progressionStatusManager, this, HelpManager.HelpManagerMode.HpPlay);
        }

        public static SnapManager GetSnapMgr()
        {
            return LevelController.instance.snapManager;
        }

        public static ElementLengthManager GetEltLengthMgr()
        {
            return LevelController.instance.elementGraphManager.elementLengthManager;
        }

        public static ElementGraphManager GetGraphMgr()
        {
            return LevelController.instance.elementGraphManager;
        }

        /// <summary>
        /// Adds to the current element graph without clearing it, so it depends on Initialize
        /// having built a fresh graph.
        /// </summary>
        public void Load(Level level)
        {
            ColorManager.Init(); // Init must be call before load

            // Angle color assignment restarts from index 0 for each loaded level.
            ElementAngleBase.CurrentIndexColor = 0;
            ElementAngleBase.m_AssignedColor.Clear();

            this.level = level;

            state = LevelController.State.Started;
            moveCounter = 0;
            // Resets the level state to Started, with no move made, and timestamps it with Time.time.
            stateTime = Time.time;
            // Rules are started before the active set is chosen from the level's tools and rule
            // spells.
            ruleManager.Start(mouseManager);
            ruleManager.SetActiveRules(this.level.tools, this.level.ruleSpells);

            selectorButton = new ButtonSelector(selectorManager, new Vector2(0f, 0.35f), new Vector2(150f, 30f));
            selectorButton.PixelInset += new Vector2(75f, 0f);
            // The selector button is built in every mode but added to the ButtonManager only in
            // the editor.
            if (mode == LevelController.Mode.Editor)
            {
                MonoSingleton<ButtonManager>.Instance.AddButton(selectorButton);
            }
            // load elements
            for (int i = 0; i < level.elements.Count; i++)
            {
                // Each element is cloned, so play leaves the level's own list unchanged.
                ElementBase elt = level.elements[i].Clone();

                ElementBase.State state = elt.GetState();

                if (state != ElementBase.State.Constructed)
                {
                    elementGraphManager.AddElt(elt, 0, null, false, false);
                }

                // A target stored as TargetComplete is reset to Target and must be built again;
                // Target2 is reapplied unchanged.
                if (state == ElementBase.State.TargetComplete || state == ElementBase.State.Target)
                {
                    elt.SetState(ElementBase.State.Target);
                }

                if (state == ElementBase.State.Target2)
                {
                    elt.SetState(ElementBase.State.Target2);
                }
            }

            // Thunder effects queued before this Load are aborted.
            var thundersAction = instance.actionManagerThunder.GetLActFromType<ActionShapeThunder>();
            for (int i = 0; i < thundersAction.Count; i++)
            {
                thundersAction[i].Abort();
            }

            // The second deserialization pass runs only after every element is added. The
            // resulting graph is then cloned as the first entry of the undo history.
            elementGraphManager.DeserializeSecondPass();
            List<ElementBase> lElement = undoManager.CloneLEltFromGraph(elementGraphManager);
            undoManager.m_LLElt.Add(lElement);

            if (this.mode == Mode.Play || this.mode == Mode.Porte)
            {
                // Every finished animation queues a 0.4 s wait followed by a win check.
                this.animationManager.onAnimationEnd += (() =>
                {
                    ActionSerie actionSerie = new ActionSerie();
                    actionSerie.AddAction(new ActionWait(0.4f));
                    ActionDelegate actionDelegate = new ActionDelegate();
                    actionDelegate.StartActionEvent += ComputeLevelFinished;
                    actionSerie.AddAction(actionDelegate);
                    this.actionManager.Add(actionSerie);
                });
            }

			/* Adapt level scale for 16/9 */
			float aspectRatio = (float)Screen.height / (float)Screen.width;
			// Scales zoom by screen aspect relative to 4:3. For 1920 by 1080, 1080/1920 = 0.5625,
			// and times 1.3333 gives 0.75, so a zoomStart of 2 becomes 1.5; a 4:3 screen keeps
			// zoomStart unchanged.
			float factor = 1.3333333f * aspectRatio;
			// The same zoom and position are also stored as the mouse controller's initial values.
			TalreLin.Geometry.Input.MouseController.m_ZoomFactorInitial = GUIUtility.zoomFactor = this.level.zoomStart * factor;
			TalreLin.Geometry.Input.MouseController.m_ZoomPosInitial = GUIUtility.zoomPosition = this.level.zoomPos;
			// Applies the Day or Night style before the undo and combo managers are initialized.
			SetInputMode(this.level.inputMode);
            undoManager.Init();
            ComboManager.instance.Init(this.level);

            List<ElementBase> elements = elementGraphManager.GetFullElements();
            for (int i = 0; i < elements.Count; i++)
            {
                // Every element in the full element list gets a color generated from its ID.
                elementGraphManager.elementColorCollisionManager.GenerateColorFromID(elements[i]);
            }

            // switch mode button
            switchModeComboTexture = Resources.Load("Images/Buttons/BtChangeMode") as Texture2D;
            switchModeRuleTexture = Resources.Load("Images/Buttons/BtChangeMode") as Texture2D;
            // Starts with the combo texture; SetBtSwitchModeTexture swaps in the rule texture
            // while in Combo mode.
            this.switchModeButton = new TalreLin.Geometry.Display.Buttons.Button("SwitchMode", new Rect(73f, 210f, 85f, 87f), switchModeComboTexture, null, null);
            this.switchModeButton.InputUp += new TalreLin.Geometry.Display.Buttons.Button.BtEvent(() =>
            {
                // Each press toggles between Rule and Combo and then refreshes the button texture.
                SetInputMode((instance.inputMode == LevelController.InputMode.Rule) ? LevelController.InputMode.Combo : LevelController.InputMode.Rule);
                SetBtSwitchModeTexture();
            });
            SetBtSwitchModeTexture();
            // Shown in the editor, or when the level sets useSwitchModeButton.
            if (this.mode == Mode.Editor || this.level.useSwitchModeButton)
            {
                MonoSingleton<ButtonManager>.Instance.AddButton(switchModeButton);
            }
            // Night elements are visible in the editor or in Combo mode; SetInputMode reapplies
            // the same condition whenever the mode changes.
            elementGraphManager.ShowNightElt(mode == Mode.Editor || inputMode == InputMode.Combo);

            if (Polydex != null)
            {
                Polydex.Start();
            }

            // Help starts last, once the level, rules and Polydex are in place.
            helpManager.Init();
        }

        private void SetBtSwitchModeTexture()
        {
            switchModeButton.texture = (instance.inputMode == LevelController.InputMode.Combo) ? switchModeRuleTexture : switchModeComboTexture;
        }

        /// <summary>
        /// Switching to Combo also schedules a step that adds 3 to the collision manager's
        /// m_ComputeCollision one second later; switching to Rule schedules nothing.
        /// </summary>
        public void SetInputMode(LevelController.InputMode inputMode)
        {
            this.inputMode = inputMode;
            if (this.inputMode == InputMode.Rule)
            {
                TalreLin.Geometry.Skins.SkinManager.Instance.SetStyle("Day");
            }
            else
            {
                TalreLin.Geometry.Skins.SkinManager.Instance.SetStyle("Night");
                ActionSerie actionSerie = new ActionSerie();
                actionSerie.AddAction(new ActionWait(1f));
                ActionDelegate actionDelegate = new ActionDelegate();
                actionDelegate.StartActionEvent += () => { this.elementGraphManager.elementColorCollisionManager.m_ComputeCollision += 3; };
                actionSerie.AddAction(actionDelegate);
                this.actionManager.Add(actionSerie);
            }
            elementGraphManager.ShowNightElt(mode == Mode.Editor || this.inputMode == InputMode.Combo);
        }

        public void Update()
        {
            // Rule or combo input is processed only while alphaForeground is above 0.5 and
            // elements are drawn; all other managers update every frame regardless.
            if (this.elementGraphManager.alphaForeground > 0.5f && this.elementGraphManager.drawElement)
            {
                if (this.inputMode == InputMode.Rule)
                {
                    this.ruleManager.Update();
                    this.inputRuleManager.Update();
                }
                else
                {
                    this.comboManager.Update();
                }
            }
            snapManager.Update();
            selectorManager.Update();
            actionManager.Update();
            actionManagerBadge.Update();
            actionManagerThunder.Update();
            actionManagerRain.Update();
            elementGraphManager.Update();
            undoManager.Update();
            ShapeManager.Instance.Update();
            inputShapeManager.Update();
            ElementCharacterManager.Instance.Update();
            helpManager.Update();

            MaterialManager.Instance.UpdateMat();
            if (Polydex != null)
            {
                Polydex.Update();
            }

            // The win is polled every frame outside the editor, where a level being built is not
            // played, besides the delayed check after animations.
            if (this.mode != Mode.Editor)
                this.ComputeLevelFinished();

            // Only Play updates the wallet, and OnGUI draws it only in Play with Rule input.
            if (this.mode == Mode.Play)
            {
                wallet.Update();
            }

            UpdateRainEffect();
        }

        /// <summary>
        /// Only the rule manager receives the fixed-timestep update.
        /// </summary>
        public void FixedUpdate()
        {
            ruleManager.FixedUpdate();
        }

        public void OnGUI()
        {
            // All drawing happens in Repaint, back to front: background, elements, characters,
            // background mask, rain, rules, thunder, combo input, tutorial book and foreground
            // camera, then the HUD layers. Later calls paint over earlier ones.
            if (Event.current.type == EventType.Repaint)
            {
                skinManager.GetSkinBackGround().DrawBackGround();

                // SkinMarioPnt.m_ForceMinimized follows Combo mode on every repaint.
                SkinMarioPnt.m_ForceMinimized = inputMode == InputMode.Combo;

                this.elementGraphManager.Draw();
                ElementCharacterManager.Instance.Draw();

                skinManager.GetSkinBackGround().DrawBackGroundMask();

                actionManagerRain.OnGUI();
                ruleManager.OnGUI();
                actionManagerThunder.OnGUI();
                comboManager.inputManager.Draw();
                tutoBookManager.Draw();

                if (foreground != null)
                {
                    foreground.Render();
                }

                ElementCharacterManager.Instance.DrawHUD();
                comboManager.goalManager.Draw();
                comboManager.inputManager.FrontDraw();
                selectorManager.Draw();

                // The wallet and moves counter appear only when playing with Rule input.
                if (mode == LevelController.Mode.Play && inputMode == InputMode.Rule)
                {
                    wallet.OnGUI();
                    this.DrawMovesCounter();
                }

                if (replayValue != "")
                {
                    fontManager.GUILabel(GUIUtility.AdaptToScreenR(replayFontRect), replayValue, 2, TextAnchor.MiddleRight, true);
                }

                actionManager.OnGUI();
                actionManagerBadge.OnGUI();

                if (Polydex != null)
                {
                    Polydex.OnGUI();
                }
                this.inputRuleManager.Draw();
            }

            MonoSingleton<AudioAmbientManager>.Instance.GetAmbientMeteoTimeline.GetCurrentState();

            // Runs on every GUI event, not only Repaint, so it also sees input events.
            this.inputShapeManager.OnGUI();

            if (m_ShowMouseinfo)
            {
                this.mouseManager.Draw();
            }
        }

        /// <summary>
        /// Called every frame outside the editor and after each animation in Play and Porte. The
        /// Won guard stops OnLevelComplete from firing more than once.
        /// </summary>
        public void ComputeLevelFinished()
        {
            // Already won : useless
            if (state == TalreLin.Geometry.Core.Levels.LevelController.State.Won)
            {
                return;
            }

            // True only when no element is left in Target or Target2 state; for example, two open
            // targets give a count of 2 and block the win.
            bool elementsToTargetComplete = elementGraphManager.GetElementsForState(ElementBase.State.Target, ElementBase.State.Target2).Count == 0;
            // Combo goal complete
            bool isGameWon = comboManager.goalManager.IsGameWon();

            // && binds tighter than ||, so forceWinState alone triggers a win even with targets
            // open or the combo goal unmet.
            if (elementsToTargetComplete && isGameWon || this.forceWinState)
            {
                // While a badge animation runs, the win is postponed rather than dropped; the next
                // poll or animation-end check retries it.
                if (IsAnimBadgeToPolydexPlaying())
                {
                    return;
                }

                state = LevelController.State.Won;
                forceWinState = false;
                stateTime = Time.time;

                // Completion is reported through Menus.ScBase.m_ScBaseInst.
                Menus.ScBase.m_ScBaseInst.OnLevelComplete();
            }
        }

        private bool IsAnimBadgeToPolydexPlaying()
        {
            // Any pending action in the badge manager counts as the animation playing.
            return actionManagerBadge.GetNbAction() > 0;
        }

        public void Kill()
        {
            inputRuleManager.Kill();
            ShapeManager.Instance.Kill();
            // The undo manager is released only if it was created.
            if (undoManager != null)
            {
                undoManager.Kill();
            }
        }

        public static bool IsInEditorMode()
        {
            // Returns false when no controller has been constructed.
            return instance != null && instance.mode == LevelController.Mode.Editor;
        }

        /// <summary>
        /// Picks the background and the shown limit from the level's two move thresholds. With
        /// nbMovesMin1 = 5 and nbMovesMin2 = 8, 4 moves shows the first background and "4 / 5", 6
        /// moves shows the second and "6 / 8", and 10 moves shows the third and "10 / 8".
        /// </summary>
        private void DrawMovesCounter()
        {
            int maxMove = 0;
            Texture2D moveTextureBackground = null;

            if (moveCounter <= level.nbMovesMin1)
            {
                maxMove = level.nbMovesMin1;
                moveTextureBackground = moveTextureBackground1;
            }
            else if (moveCounter <= level.nbMovesMin2)
            {
                maxMove = level.nbMovesMin2;
                moveTextureBackground = moveTextureBackground2;
            }
            else
            {
                maxMove = level.nbMovesMin2;
                moveTextureBackground = moveTextureBackground3;
            }

            GUI.DrawTexture(GUIUtility.AdaptToScreenR(movesBackgroundRect), moveTextureBackground);
            // Slappy is set only for this label, and the default style is restored afterwards so
            // other labels are unaffected.
            fontManager.SetStyle("Slappy");
            fontManager.GUILabel(GUIUtility.AdaptToScreenR(movesLabelRect), moveCounter.ToString() + " / " + maxMove.ToString(), Color.black, 2, TextAnchor.MiddleCenter);
            fontManager.SetDefaultStyle();
        }

        /// <summary>
        /// Update the events playing for the rain
        /// </summary>
        private const float delayBetweenRain = 2f; // In seconds
        private float lastRainTime = 0f;
        private float currentDelayBetweenRain = 1f;
        /// <summary>
        /// During Rain weather, each time the current delay elapses it queues one splash effect at
        /// a random point in the central 70% of the standard screen and one random drop sound.
        /// Outside Rain nothing is spawned and lastRainTime stays unchanged.
        /// </summary>
        private void UpdateRainEffect()
        {
            if (MonoSingleton<AudioAmbientManager>.Instance.GetAmbientMeteoTimeline.GetCurrentState() == AmbientMeteoTimeline.MeteoState.Rain)
            {
                if (Time.time - lastRainTime > currentDelayBetweenRain)
                {
                    // The next delay is 2 plus a random value in [-2, 0], so between 0 and 2
                    // seconds; for example, -0.5 gives 1.5 s. Because lastRainTime starts at 0,
                    // the first splash waits only until Time.time passes 1 s.
                    currentDelayBetweenRain = delayBetweenRain + Random.Range(-delayBetweenRain, 0f);
                    lastRainTime = Time.time;

                    // Playing FX with random position
                    Vector2 interpolatedPosition = Vector2.zero;
                    interpolatedPosition.x = ScreenManager.ScreenStandard.width * Random.Range(0.15f, 0.85f);
                    interpolatedPosition.y = ScreenManager.ScreenStandard.height * Random.Range(0.15f, 0.85f);
                    actionManagerRain.Add(new ActionLvlRain(interpolatedPosition));

                    // Playing sound
                    int soundIdx = UnityEngine.Random.Range(0, tabSounds.Length);
                    ActionPlaySound currentSoundSplash = new ActionPlaySound(tabSounds[soundIdx], 1f, 0f);
                    actionManagerRain.Add(currentSoundSplash);
                }
            }
        }

        #region FontReplay

        /// <summary>
        /// Set in PreInit to the top-right corner, just below the restart button's height.
        /// </summary>
        private Rect replayFontRect = new Rect(0, 0, 0, 0);

        public string replayValue = "";

        #endregion FontReplay
    }
}
