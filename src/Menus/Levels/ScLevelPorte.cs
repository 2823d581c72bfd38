/*
 * Runs a menu screen with two modes: a vertically scrolled list of chapter panels (Chapter) and a
 * board of twelve amulet buttons that load levels into a LevelController (Door). InternalAwake
 * builds the stages, the placeholder level, the controller and the buttons, and derives the scroll
 * limits from the stage count. InternalStart then queues either an intro camera sequence or, when
 * a GameObject named "Amulette" exists, an end-of-chapter sequence. Each frame, InternalUpdate
 * scrolls the chapters with inertia or updates the board, starts the zoom-in on a vortex tap, and
 * advances MActManager, which also runs the zoom transitions that switch modes while m_Zooming
 * holds off other updates.
 */
using System.Collections.Generic;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Skins.Porte;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Menus.Levels
{
    public class ScLevelPorte : ScBase
    {
        #region fields

        /// <summary>
        /// Becomes GUIUtility.zoomFactor at the start of InternalStart; the Chapter intro
        /// overwrites it with 20, so it only lasts on the ChapterEnd path.
        /// </summary>
        [SerializeField] public float m_ZoomChapter = 1f;
        [SerializeField] public float m_ZoomDoor = 1f;

        private Texture2D m_TexFond;

        /// <summary>
        /// Set in InternalAwake to a 30x30 rect at (475,672), so its center is (490,687); it is
        /// both the tap target that starts the zoom-in and the point both transitions zoom around.
        /// </summary>
        private Rect m_RctVortex = new Rect(0.0f, 0.0f, 0.0f, 0.0f);

        /// <summary>
        /// Filled by InitStages and drawn every OnGUI with the ChapterContent/9 texture, directly
        /// above the first generated stage.
        /// </summary>
        private Rect m_RctLastStage = new Rect(0.0f, 0.0f, 0.0f, 0.0f);

        private LevelController levelController;

        /// <summary>
        /// Holds the series built by the most recent StartZoomIn or StartZoomOut; each call
        /// replaces it.
        /// </summary>
        private ActionSerie m_ActS;

        /// <summary>
        /// While true, UpdateChapters returns at once, so neither scrolling nor stage taps work
        /// during the intro sequence.
        /// </summary>
        public bool m_Intro = true;

        /// <summary>
        /// True from the start of a zoom transition until its closing delegate runs; it blocks
        /// per-frame mode updates and further vortex taps.
        /// </summary>
        private bool m_Zooming;

        public Mode m_Mode;

        public ActionManager MActManager;

        /// <summary>
        /// Placeholder loaded into the controller whenever no door level is active: at awake and at
        /// both transitions.
        /// </summary>
        private Level mEmpty;

        #endregion

        #region method

        /// <summary>
        /// Zoom 1 centered on (512,384), the same center InternalStart uses as the default
        /// GUIUtility zoom position.
        /// </summary>
        private Level GetEmptyPto(string _name = "Empty") => new Level
        {
            zoomStart = 1f,
            zoomPos = new Vector2(512f, 384f),
            name = _name
        };

        /// <summary>
        /// Order matters: InitStages must run before the scroll limits are computed from
        /// m_LStages.Count, and the level editor must exist before its tools are copied into
        /// mEmpty. The limits use whatever GUIUtility.zoomFactor holds at this point, since
        /// InternalStart sets it later; with 5 chapters and zoom 1, m_TargetDown is 230*7 = 1610
        /// and m_BornDown is 2010.
        /// </summary>
        protected override void InternalAwake()
        {
            base.InternalAwake();
            m_Intro = true;
            var VVortex = new Vector2(475.0f, 672f);
            var VSize = new Vector2(30f, 30f);
            m_RctVortex = new Rect(VVortex.x, VVortex.y, VSize.x, VSize.y);
            // One-input, one-touch dragging for the Chapter list; the door board and Kill switch
            // this to 2 and 2.
            MouseController.m_SpecialMoveMouseInput = 0;
            MouseController.m_SpecialMoveNbrTouch = 1;
            m_SldU = new SliderController();

            m_TexFond = (Texture2D)Resources.Load("Images/ChapterContent/Fond");

            InitStages();
            mEmpty = GetEmptyPto();

            levelController = new LevelController(LevelController.Mode.Porte, fontManager, polydex);
            // The editor has to be created here because mEmpty.tools is read from
            // LevelBank.levelEditor on the next line.
            LevelBank.Instance.CreateLevelEditor(levelController.ruleManager);
            mEmpty.tools = LevelBank.levelEditor.tools;
            levelController.Load(mEmpty);
            SkinManager.Instance.SetStyle("Porte");
            CreateScBackButton("Intro");
            m_Mode = Mode.Chapter;
            // Undo stays off in Chapter mode and is only enabled when the zoom-in finishes.
            levelController.undoManager.SetActive(false);
            m_Zooming = false;
            MActManager = new ActionManager();
            SkinPorteBackGround.m_Locked = false;

            // The list must exist before InitBT adds the door buttons to it.
            m_LDoorButtons = new List<ButtonDoor>();
            InitBT();
            m_TargetUp = 384f;
            m_TargetDown = 230f * GUIUtility.zoomFactor * (m_LStages.Count + 2);
            m_BornUp = 200f;
            m_BornDown = 230f * GUIUtility.zoomFactor * (m_LStages.Count + 2) + 400f;
            ButtonManager.Instance.RemoveButton("Undo");
        }

        /// <summary>
        /// Builds the exit button, which runs StartZoomOut, and twelve door buttons bound to
        /// LevelBank.Instance.levels[0] to [11] at fixed normalized positions, each textured by
        /// AmuletManager.GetName for its index; at least twelve levels must exist.
        /// </summary>
        private void InitBT()
        {
            m_ExitDoor = new Button("ExitDoor",
                new Vector2(0.0f, 1f),
                new Vector2(64f, 64f),
                (Texture2D)Resources.Load("Images/Buttons/Retour"),
                (Texture2D)Resources.Load("Images/Buttons/Retour"),
                null,
                null)
            {
                PixelInset = new Vector2(32f, -32f)
            };
            m_ExitDoor.InputUp += StartZoomOut;
            var butt = new ButtonDoor(LevelBank.Instance.levels[0], new Vector2(0.136f, 0.143f),
                (Texture2D)Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(0)));
            m_LDoorButtons.Add(butt);
            butt = new ButtonDoor(LevelBank.Instance.levels[1], new Vector2(0.866f, 0.19f),
                (Texture2D)Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(1)));
            m_LDoorButtons.Add(butt);
            butt = new ButtonDoor(LevelBank.Instance.levels[2], new Vector2(0.791f, 0.078f),
                (Texture2D)Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(2)));
            m_LDoorButtons.Add(butt);
            butt = new ButtonDoor(LevelBank.Instance.levels[3], new Vector2(0.927f, 0.334f),
                (Texture2D)Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(3)));
            m_LDoorButtons.Add(butt);
            butt = new ButtonDoor(LevelBank.Instance.levels[4], new Vector2(0.947f, 0.513f),
                (Texture2D)Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(4)));
            m_LDoorButtons.Add(butt);
            butt = new ButtonDoor(LevelBank.Instance.levels[5], new Vector2(0.911f, 0.704f),
                (Texture2D)Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(5)));
            m_LDoorButtons.Add(butt);
            butt = new ButtonDoor(LevelBank.Instance.levels[6], new Vector2(0.873f, 0.839f),
                (Texture2D)Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(6)));
            m_LDoorButtons.Add(butt);
            butt = new ButtonDoor(LevelBank.Instance.levels[7], new Vector2(0.189f, 0.941f),
                (Texture2D)Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(7)));
            m_LDoorButtons.Add(butt);
            butt = new ButtonDoor(LevelBank.Instance.levels[8], new Vector2(0.139f, 0.872f),
                (Texture2D)Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(8)));
            m_LDoorButtons.Add(butt);
            butt = new ButtonDoor(LevelBank.Instance.levels[9], new Vector2(0.099f, 0.768f),
                (Texture2D)Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(9)));
            m_LDoorButtons.Add(butt);
            butt = new ButtonDoor(LevelBank.Instance.levels[10], new Vector2(0.072f, 0.308f),
                (Texture2D)Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(10)));
            m_LDoorButtons.Add(butt);
            butt = new ButtonDoor(LevelBank.Instance.levels[11], new Vector2(0.241f, 0.058f),
                (Texture2D)Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(11)));
            m_LDoorButtons.Add(butt);
            // Each handler ignores the click unless the mode is Door, so clicks on the chapter
            // list or during a transition load nothing; m_Lvl is read at click time.
            this.m_LDoorButtons[0].InputUp += () =>
            {
                if (m_Mode != Mode.Door)
                    return;
                Load(this.m_LDoorButtons[0].m_Lvl);
            };
            this.m_LDoorButtons[1].InputUp += () =>
            {
                if (m_Mode != Mode.Door)
                    return;
                Load(this.m_LDoorButtons[1].m_Lvl);
            };
            this.m_LDoorButtons[2].InputUp += () =>
            {
                if (m_Mode != Mode.Door)
                    return;
                Load(this.m_LDoorButtons[2].m_Lvl);
            };
            this.m_LDoorButtons[3].InputUp += () =>
            {
                if (m_Mode != Mode.Door)
                    return;
                Load(this.m_LDoorButtons[3].m_Lvl);
            };
            this.m_LDoorButtons[4].InputUp += () =>
            {
                if (m_Mode != Mode.Door)
                    return;
                Load(this.m_LDoorButtons[4].m_Lvl);
            };
            this.m_LDoorButtons[5].InputUp += () =>
            {
                if (m_Mode != Mode.Door)
                    return;
                Load(this.m_LDoorButtons[5].m_Lvl);
            };
            this.m_LDoorButtons[6].InputUp += () =>
            {
                if (m_Mode != Mode.Door)
                    return;
                Load(this.m_LDoorButtons[6].m_Lvl);
            };
            this.m_LDoorButtons[7].InputUp += () =>
            {
                if (m_Mode != Mode.Door)
                    return;
                Load(this.m_LDoorButtons[7].m_Lvl);
            };
            this.m_LDoorButtons[8].InputUp += () =>
            {
                if (m_Mode != Mode.Door)
                    return;
                Load(this.m_LDoorButtons[8].m_Lvl);
            };
            this.m_LDoorButtons[9].InputUp += () =>
            {
                if (m_Mode != Mode.Door)
                    return;
                Load(this.m_LDoorButtons[9].m_Lvl);
            };
            this.m_LDoorButtons[10].InputUp += () =>
            {
                if (m_Mode != Mode.Door)
                    return;
                Load(this.m_LDoorButtons[10].m_Lvl);
            };
            this.m_LDoorButtons[11].InputUp += () =>
            {
                if (m_Mode != Mode.Door)
                    return;
                Load(this.m_LDoorButtons[11].m_Lvl);
            };
        }

        /// <summary>
        /// Drives ButtonDoor's onUpdate: true makes every door button pulse, false sets its opacity
        /// to 0.
        /// </summary>
        private void SetButtonDoorLockedValue(bool _value)
        {
            for (int index = 0; index < m_LDoorButtons.Count; ++index)
                m_LDoorButtons[index].m_Locked = _value;
        }

        /// <summary>
        /// A surviving "Amulette" object marks a return after a win, so ChapterEnd is chosen before
        /// the common camera setup below.
        /// </summary>
        protected override void InternalStart()
        {
            if ((bool) GameObject.Find("Amulette"))
            {
                m_Mode = Mode.ChapterEnd;
                levelController.undoManager.SetActive(false);
            }

            GUIUtility.zoomPosition = new Vector2(512f, 384f);
            GUIUtility.zoomFactor = m_ZoomChapter;
            // Zoom and drag stay disabled until a sequence or transition turns them back on.
            MouseController.m_ZoomControl = false;
            MouseController.m_MoveControl = false;
            // The intro starts at zoom 20 around (488,800), zooms to 1 in 0.3 s, waits, pans to
            // (512, m_TargetDown+300) (1910 when the target is 1610), waits, zooms to 1.5, then
            // ends the intro and enables dragging.
            if (m_Mode == Mode.Chapter)
            {
                GUIUtility.zoomFactor = 20f;
                GUIUtility.zoomPosition = new Vector2(488f, 800f);
                var mActS = new ActionSerie();
                ActionZoomMove action1 = new ActionZoomMove(GUIUtility.zoomFactor, 1f, 0.3f);
                ActionZoomMove action2 =
                    new ActionZoomMove(GUIUtility.zoomPosition, new Vector2(512f, this.m_TargetDown + 300f), 0.5f);
                ActionZoomMove action3 = new ActionZoomMove(1f, 1.5f, 0.2f);
                mActS.AddAction(action1);
                mActS.AddAction(new ActionWait(0.5f));
                mActS.AddAction(action2);
                mActS.AddAction(new ActionWait(0.25f));
                mActS.AddAction(action3);
                var actionDelegate = new ActionDelegate();
                actionDelegate.StartActionEvent += () =>
                {
                    m_Intro = false;
                    MouseController.m_MoveControl = true;
                };
                mActS.AddAction(actionDelegate);
                this.MActManager.Add(mActS);
            }
            else
            {
                // Only ChapterEnd has its own sequence here; any other mode just keeps the
                // defaults set above.
                if (m_Mode != Mode.ChapterEnd)
                    return;
                // Switches straight to Chapter with dragging on, then waits 3 s, pans to the
                // vortex center over 4 s, waits 3 s more and calls FinishAnim on the AmuletVictory
                // component.
                GUIUtility.zoomPosition = new Vector2(512f, 5630f);
                m_Mode = Mode.Chapter;
                levelController.undoManager.SetActive(false);
                m_Intro = false;
                MouseController.m_MoveControl = true;
                var mActS = new ActionSerie();
                mActS.AddAction(new ActionWait(3f));
                var action = new ActionZoomMove(GUIUtility.zoomPosition, this.m_RctVortex.center, 4f);
                mActS.AddAction(action);
                var actionDelegate = new ActionDelegate();
                actionDelegate.StartActionEvent += () =>
                {
                    GameObject.Find("Amulette").GetComponent<AmuletVictory>().FinishAnim();
                };
                mActS.AddAction(new ActionWait(3f));
                mActS.AddAction(actionDelegate);
                this.MActManager.Add(mActS);
            }
        }

        /// <summary>
        /// Pins x to 512 so the camera only moves vertically, then lets each stage check for a tap.
        /// </summary>
        private void UpdateChapters()
        {
            if (m_Intro)
                return;
            ComputeScrolling();
            GUIUtility.zoomPosition.x = 512f;
            for (int index = 0; index < m_LStages.Count; ++index)
                m_LStages[index].Update();
        }

        /// <summary>
        /// Inertial scrolling. While the special move is active, zoomPosition.y is fed to the
        /// slider. On release, the slider speed is kept and the code works out a deceleration, and
        /// each later frame moves the camera by the current speed, slowing it down.
        /// </summary>
        private void ComputeScrolling()
        {
            if (MouseController.Instance.m_CurrentEvt.m_State == MouseController.State.SpecialMove)
            {
                if (!m_IsScrolling)
                    m_SldU.SetStartingSlidePos(GUIUtility.zoomPosition.y);
                else
                    m_SldU.AddSlidePos(GUIUtility.zoomPosition.y);
                m_IsScrolling = true;
            }
            else
            {
                if (m_IsScrolling)
                {
                    m_IsScrolling = false;
                    m_Vy = m_SldU.ComputeSpeed();
                    // The aim point is m_TargetUp when moving up (negative speed), else
                    // m_TargetDown; v is the time to reach it under uniform deceleration.
                    var dSpeed = ((m_Vy < 0.0 ? m_TargetUp : m_TargetDown) - GUIUtility.zoomPosition.y);
                    var v = Mathf.Abs(2f * dSpeed / m_Vy);
                    // If reaching the target would take over 1.5 s, the speed drops to zero in
                    // about 1 s; otherwise it stops exactly on target. Example: speed 1000 with
                    // 500 to go gives v = 1 and a deceleration of -(1000²/2)/500 = -1000, stopping
                    // 500 units later. Speed 200 with 500 to go gives v = 5, so the deceleration
                    // is -200.
                    m_DecreaseVy =
                        v > 1.5f
                            ? -(m_Vy / 1f)
                            : -(Mathf.Pow(m_Vy, 2f) / 2f) / dSpeed;
                }

                // Speeds below 5 units/s snap to zero; the Max/Min keep a frame's deceleration
                // from flipping the direction.
                if (Mathf.Abs(m_Vy) > 5.0)
                {
                    GUIUtility.zoomPosition.y += m_Vy * Time.deltaTime;
                    m_Vy = m_Vy > 0.0 ? Mathf.Max(this.m_Vy + this.m_DecreaseVy * Time.deltaTime, 0.0f) : Mathf.Min(this.m_Vy + this.m_DecreaseVy * Time.deltaTime, 0.0f);
                    // Past a limit, the motion reverses at half speed, and the deceleration sign
                    // flips so it still opposes the new direction.
                    if ((GUIUtility.zoomPosition.y > this.m_BornDown && m_Vy > 0.0))
                    {
                        m_Vy = -this.m_Vy / 2f;
                        m_DecreaseVy = Mathf.Abs(m_DecreaseVy);
                    }

                    if ((GUIUtility.zoomPosition.y < this.m_BornUp && m_Vy < 0.0))
                    {
                        m_Vy = -this.m_Vy / 2f;
                        m_DecreaseVy = -Mathf.Abs(m_DecreaseVy);
                    }
                }
                else
                    m_Vy = 0.0f;
            }

            // A hard clamp to [m_BornUp, m_BornDown] every frame, including while dragging.
            GUIUtility.zoomPosition.y = Mathf.Min(GUIUtility.zoomPosition.y, this.m_BornDown);
            GUIUtility.zoomPosition.y = Mathf.Max(GUIUtility.zoomPosition.y, this.m_BornUp);
        }

        private void UpdateDoor()
        {
            levelController.Update();
            this.m_ExitDoor.Update();
        }

        protected override void InternalUpdate()
        {
            // As in the editor, the door board is kept fully shown; nothing here fades it in.
            levelController.elementGraphManager.alphaForeground = 1f;

            // During a transition neither the chapter list nor the door board updates; the
            // transition is driven by MActManager below.
            if (!m_Zooming)
            {
                if (m_Mode == Mode.Chapter)
                    UpdateChapters();
                else
                    UpdateDoor();
            }

            // A vortex tap counts only with little vertical mouse movement (so a scroll ending on
            // it doesn't trigger), outside a transition and in Chapter mode.
            if (MouseFinger.TestButtonUp(GUIUtility.AdaptRealToScreen(m_RctVortex)) &&
                (MouseController.Instance.GetStandardYMagnitude() < 2.0 && !m_Zooming) && m_Mode == Mode.Chapter)
                StartZoomIn();
            MActManager.Update();
        }

        /// <summary>
        /// The draw order sets the layering: background, running actions, fixed last stage, chapter
        /// stages, then the level board; the exit button is skipped in Chapter mode.
        /// </summary>
        protected override void InternalOnGUI()
        {
            GUI.DrawTexture(GUIUtility.AdaptToScreenR(new Rect(0.0f, 0.0f, 1024f, 768f)), this.m_TexFond);
            MActManager.OnGUI();
            GUI.DrawTexture(GUIUtility.AdaptRealToScreen(m_RctLastStage),
                (Texture2D)Resources.Load("Images/ChapterContent/9"));
            for (int index = 0; index < m_LStages.Count; ++index)
                m_LStages[index].Draw();
            levelController.OnGUI();
            if (m_Mode == Mode.Chapter)
                return;
            m_ExitDoor.Draw();
        }

        /// <summary>
        /// Pans from the current y to the vortex center, taking a time proportional to distance
        /// (from y 1610 to 687, that is 0.923 s), unless y is already 384. Then it zooms to 20
        /// while the background opacity rises 0 to 1 over 1 s. The closing delegate enters Door
        /// mode.
        /// </summary>
        private void StartZoomIn()
        {
            m_Zooming = true;
            m_ActS = new ActionSerie();
            if (GUIUtility.zoomPosition.y != 384.0)
                m_ActS.AddAction(new ActionZoomMove(GUIUtility.zoomPosition, this.m_RctVortex.center,
                    Mathf.Abs(GUIUtility.zoomPosition.y - this.m_RctVortex.center.y) / 1000f));
            ActionParallel actionParallel = new ActionParallel();
            actionParallel.AddAction(new ActionZoomMove(GUIUtility.zoomFactor, 20f, 1f));
            var ActIn = new ActionInterpolate(InterpolationUtility.Equations.Linear, 0.0f, 1f, 1f, null);
            ActIn.updateValueCallback += () =>
            {
                SkinPorteBackGround.m_Opacite = ActIn.GetValue();
            };
            actionParallel.AddAction(ActIn);
            m_ActS.AddAction(actionParallel);
            var actionDelegate = new ActionDelegate();
            // Door setup: undo on, board reset to the placeholder, zoom and drag on, buttons
            // pulsing, two-input special move, and the camera reset to zoom 1 around (513,384).
            actionDelegate.StartActionEvent += () =>
            {
                m_Zooming = false;
                SkinPorteBackGround.m_Locked = true;
                m_Mode = Mode.Door;
                levelController.undoManager.SetActive(true);
                levelController.Initialize();
                levelController.Load(mEmpty);
                MouseController.m_ZoomControl = true;
                MouseController.m_MoveControl = true;
                SetButtonDoorLockedValue(true);
                MouseController.m_SpecialMoveMouseInput = 2;
                MouseController.m_SpecialMoveNbrTouch = 2;
                GUIUtility.zoomPosition = new Vector2(513f, 384f);
                GUIUtility.zoomFactor = 1f;
            };
            m_ActS.AddAction(actionDelegate);
            MActManager.Add(m_ActS);
        }

        /// <summary>
        /// Unlike the zoom-in, its setup runs immediately: the buttons hide, zoom control stops,
        /// the board clears, and the camera jumps to the vortex at zoom 20. It then zooms to 1.5
        /// while the opacity fades from 1 to 0, and the delegate restores Chapter mode and
        /// one-touch dragging; move control stays on.
        /// </summary>
        private void StartZoomOut()
        {
            SetButtonDoorLockedValue(false);
            MouseController.m_ZoomControl = false;
            levelController.Initialize();
            levelController.Load(mEmpty);
            GUIUtility.zoomPosition = m_RctVortex.center;
            GUIUtility.zoomFactor = 20f;
            SkinPorteBackGround.m_Locked = false;
            m_Zooming = true;
            m_ActS = new ActionSerie();
            var actionParallel = new ActionParallel();
            actionParallel.AddAction(new ActionZoomMove(20f, 1.5f, 1f));
            var ActIn = new ActionInterpolate(InterpolationUtility.Equations.Linear, 1f, 0.0f, 1f, null);
            ActIn.updateValueCallback += () =>
            {
                SkinPorteBackGround.m_Opacite = ActIn.GetValue();
            };
            actionParallel.AddAction(ActIn);
            m_ActS.AddAction(actionParallel);
            var actionDelegate = new ActionDelegate();
            actionDelegate.StartActionEvent += () =>
            {
                m_Zooming = false;
                m_Mode = Mode.Chapter;
                levelController.undoManager.SetActive(false);
                MouseController.m_SpecialMoveMouseInput = 0;
                MouseController.m_SpecialMoveNbrTouch = 1;
            };
            m_ActS.AddAction(actionDelegate);
            MActManager.Add(m_ActS);
        }

        /// <summary>
        /// The same Initialize-then-Load pair used by the transitions, so a door level never loads
        /// over a previous board.
        /// </summary>
        private void Load(Level level)
        {
            levelController.Initialize();
            levelController.Load(level);
        }

        /// <summary>
        /// Stages are stacked from y 844 down in steps of 230, in reverse chapter order, so index 0
        /// shows the last chapter. Textures cycle through (index+4)%8+1: index 0 uses 5, index 3
        /// uses 8, index 4 uses 1. The fixed last-stage rect sits at y 614, one step above index 0.
        /// </summary>
        private void InitStages()
        {
            this.m_LStages = new List<Stage>();
            var chapters = ChapterBank.Instance.GetChapter(LevelManager.Instance.currentBook.chapterNames);
            for (int index = 0; index < chapters.Count; ++index)
            {
                var stage = new Stage(chapters[chapters.Count - 1 - index],
                    (Texture2D) Resources.Load("Images/ChapterContent/" + ((index + 4) % 8 + 1)),
                    new Vector2(256f, (float)(384 + (index + 2) * 230)), new Vector2(512f, 384f), fontManager);
                m_LStages.Add(stage);
            }

            var VLastStage = new Vector2(256f, 614f);
            var VSizeStage = new Vector2(512f, 384f);
            m_RctLastStage = new Rect(VLastStage.x, VLastStage.y, VSizeStage.x, VSizeStage.y);
        }

        /// <summary>
        /// Restores the two-input, two-touch special move that Chapter mode replaced, before the
        /// base teardown.
        /// </summary>
        protected override void Kill()
        {
            MouseController.m_SpecialMoveMouseInput = 2;
            MouseController.m_SpecialMoveNbrTouch = 2;
            base.Kill();
        }

        #endregion

        #region ButtonDoor

        /// <summary>
        /// Self-drawn button that registers with ButtonManager on construction; its size comes from
        /// the texture's pixel dimensions.
        /// </summary>
        public class ButtonDoor : Button
        {
            public Level m_Lvl;
            public int m_Index;
            public StateV m_VState = StateV.Unlock;
            public bool m_Locked;
            public Rect m_RctName = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
            public Vector2 m_RealSize;
            public float m_Opacite;

            public ButtonDoor(Level _Lvlpto, Vector2 _pos, Texture2D _tex)
            {
                // Only an initial value; the first onUpdate replaces it with either the pulse or
                // 0.
                m_Opacite = 0.25f;
                m_RealSize = new Vector2(40f, 40f);
                m_Lvl = _Lvlpto;
                // The name is derived from the level name, so two levels with the same name give
                // buttons with the same name.
                this.name = "ButtonDoor" + _Lvlpto.name;
                this.Size = new Vector2((float)_tex.width, (float)_tex.height);
                this.Position = _pos;
                this.Scale = Vector2.one;
                this.texture = _tex;
                this.clickTexture = _tex;
                this.selfDrawn = true;
                ButtonManager.Instance.AddButton(this);
                // While locked, opacity pulses between 0.5 and 1.1 around 0.8; otherwise the
                // button is drawn fully transparent.
                onUpdate += () =>
                {
                    if (this.m_Locked)
                        m_Opacite = 0.8f + Mathf.Cos(Time.realtimeSinceStartup * 3f) * 0.3f;
                    else
                        m_Opacite = 0.0f;
                };
            }

            /// <summary>
            /// The button's opacity goes into GUI.color alpha for the base draw, and the alpha is
            /// then set to 1 rather than restored to its earlier value.
            /// </summary>
            public override void Draw()
            {
                Color color = GUI.color;
                color.a = m_Opacite;
                GUI.color = color;
                base.Draw();
                color.a = 1f;
                GUI.color = color;
            }

            public enum StateV
            {
                Locked,
                Unlock,
                Selected,
                Won,
            }
        }

        #endregion

        #region Bouttons

        /// <summary>
        /// Collects drag positions during the special move and supplies the release speed used by
        /// ComputeScrolling.
        /// </summary>
        public SliderController m_SldU;
        private List<ButtonDoor> m_LDoorButtons;
        private List<ScLevelPorte.Stage> m_LStages;
        public bool m_IsScrolling;
        public float m_Vy;
        /// <summary>
        /// The targets are where the fling deceleration aims; the Born values are the hard clamp
        /// limits, with m_BornDown 400 beyond m_TargetDown.
        /// </summary>
        public float m_TargetUp;
        public float m_TargetDown;
        public float m_BornUp;
        public float m_BornDown;
        public Button m_ExitDoor;
        /// <summary>
        /// The starting value only matters until the first release, when ComputeScrolling
        /// recomputes it.
        /// </summary>
        public float m_DecreaseVy = 1000f;

        #endregion

        #region Zones

        /// <summary>
        /// One chapter panel; its position vector becomes the rect's top-left corner, not its
        /// center.
        /// </summary>
        private class Stage
        {
            private readonly Chapter chapter;
            private readonly Texture2D m_Texture;
            private readonly Rect m_Rct = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
            private readonly FontManager fontManager;

            public Stage(Chapter proto, Texture2D _tex, Vector2 _centerPos, Vector2 _size, FontManager fontManager)
            {
                chapter = proto;
                m_Texture = _tex;
                this.fontManager = fontManager;
                m_Rct = new Rect(_centerPos.x, _centerPos.y, _size.x, _size.y);
            }

            /// <summary>
            /// On a tap with little vertical movement, it sets the current chapter and loads the
            /// ScMenuLevel scene.
            /// </summary>
            public void Update()
            {
                if (!MouseFinger.TestButtonUp(GUIUtility.AdaptRealToScreen(m_Rct)) ||
                    MouseController.Instance.GetStandardYMagnitude() >= 2.0)
                    return;
                LevelManager.Instance.SetCurrentChapter(chapter);
                ScBase.m_ScBaseInst.LoadLevel("ScMenuLevel");
            }

            /// <summary>
            /// Outside the production build, the chapter name is also drawn in black inside a rect
            /// zoomed by 0.5 from the panel.
            /// </summary>
            public void Draw()
            {
                GUI.DrawTexture(GUIUtility.AdaptRealToScreen(m_Rct), m_Texture);
                if (AppStatusManager.m_ProdVersion)
                    return;
                fontManager.GUILabel(GUIUtility.AdaptRealToScreen(GeometryUtility.ZoomRect(m_Rct, 0.5f)),
                    chapter.name, Color.black, 0, TextAnchor.UpperLeft, false, true);
            }
        }

        #endregion

        #region Modes

        /// <summary>
        /// ChapterEnd is only set in InternalStart and is turned back into Chapter in the same
        /// call.
        /// </summary>
        public enum Mode
        {
            Chapter,
            Door,
            ChapterEnd,
        }

        #endregion
    }
}
