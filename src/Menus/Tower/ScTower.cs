/*
 * Runs the tower menu scene as a state machine over Mode. It moves a zoomable camera
 * (GUIUtility.zoomPosition and zoomFactor) between fixed per-mode anchors: from the start screen,
 * to a vertically scrolled tower of chapter stages, and into a door puzzle hosted by a
 * LevelController. InternalStart builds textures, buttons, stages and the puzzle controller,
 * enters Start, and then enters the static m_ModeToLoad if it differs. ChangeMode queues an
 * animated zoom and position move on the ActionManager, parks the scene in Transition, and chains
 * an ActionDelegate that calls InitMode for the target. Each mode's buttons sit on a ButtonManager
 * layer named after the mode, and ComputeScrolling adds flick scrolling with deceleration and
 * bounces to the chapter tower.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Menus.Levels;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Skins.Porte;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using Zenject;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Menus.Tower
{
    /// <summary>
    /// The ScBase hooks InternalStart, InternalUpdate and InternalOnGUI drive this class; each hook
    /// dispatches on m_Mode to a per-mode method, and several of those methods are empty.
    /// </summary>
    public class ScTower : ScBase
    {
        /// <summary>
        /// Member order here does not fix anchor indices; ModeToIndex maps them explicitly, putting
        /// Door at 3 and Transition at 4.
        /// </summary>
        public enum Mode
        {
            Start,
            Chapter,
            Level,
            Transition,
            Door,
            Demo
        };

        /// <summary>
        /// Zenject fills this field; StartGUI reads its Nickname for the label under the avatar.
        /// </summary>
        [Inject] private Kahoot.Profiles.IProfile profile;

        /// <summary>
        /// InitMode assigns this only as its last step, so during InitMode and ChangeMode it still
        /// holds the mode being left.
        /// </summary>
        public Mode m_Mode;

        private Actions.ActionManager actionManager;

        /// <summary>
        /// Static and created only when null in InitScene, so door states outlive this instance and
        /// persist across later starts of the scene. ButtonDoor instances read and write their slot
        /// by construction index.
        /// </summary>
        public static ButtonDoor.StateV[] m_BtVState;

        /// <summary>
        /// Camera position per mode, indexed through ModeToIndex. The chapter back button and
        /// Stage.Update overwrite the y of some entries at run time.
        /// </summary>
        private Vector2[] m_ModePosStartAnchor;

        /// <summary>
        /// Zoom factor per mode, indexed like m_ModePosStartAnchor.
        /// </summary>
        private float[] m_ModeZoomStartAnchor;

        private Texture2D m_FondTex;

        private Texture2D m_DoorStageTex;

        private Texture2D m_NoAvatarTex;

        private Texture2D m_CurrentAvatarTex;

        private Texture2D m_TexAboutBt;

        private Texture2D m_TexProfileBt;

        private Texture2D m_TexProfileNextBt;

        private Texture2D m_TexProfilePrevBt;

        private Texture2D m_TexPlayBt;

        private Rect m_TitleRect;

        private Rect m_PlayLabelRect;

        private Rect m_AvatarTexRect;

        private Rect m_AvatarNameRect;

        private int m_CurrentSlot;

        private Button m_BtPlay;

        private Stage[] m_AStage;

        /// <summary>
        /// True while the current mouse event is a SpecialMove drag. ComputeScrolling uses it to
        /// tell the first drag frame from later ones, and the first frame after release from idle
        /// frames.
        /// </summary>
        public bool m_IsScrolling;

        /// <summary>
        /// Scroll velocity of zoomPosition.y in units per second, because ComputeScrolling
        /// multiplies it by Time.deltaTime.
        /// </summary>
        public float m_Vy;

        public SliderController m_SldU;

        /// <summary>
        /// The targets (0 and the last stage's y) are where a flick should stop. The bounds extend
        /// 150 above and 100 below them, and zoomPosition.y is clamped to the bounds.
        /// </summary>
        public float m_TargetUp, m_TargetDown, m_BornUp, m_BornDown;

        public LevelController levelController;

        private Level mEmpty;

        public List<ButtonDoor> m_LDoorButtons;

        private Rect m_DoorStageRect = new Rect(0, 0, 0, 0);

        private Vector2 m_AvatarPos = Vector2.zero;

        public static Mode m_ModeToLoad = Mode.Start;

        /// <summary>
        /// Static because the static-free ChapterUpdate test and InitStartMode share it; it holds
        /// the 80 by 80 tap area around the door.
        /// </summary>
        public static Rect m_DoorRect = new Rect(0, 0, 0, 0);

        /// <summary>
        /// Acceleration applied against m_Vy; ComputeScrolling recomputes it at each drag release
        /// and flips it on bounces.
        /// </summary>
        public float m_DecreaseVy = 1000f;

        /// <summary>
        /// Nine tower floor positions: entry 0 is the reference floor and entries 1 to 8 place the
        /// stages. InitScene refills the array, so before that every entry is zero.
        /// </summary>
        private static Vector2[] m_APos = new Vector2[9];

        /// <summary>
        /// Read only by InitPosZoomModeAnchor, so a SetDemoZoomPos call affects the Demo anchor at
        /// the next InternalStart.
        /// </summary>
        private static Vector2 m_DemoPos = Vector2.zero;

        private static float m_DemoZoom = 1f;

        private ProgressionStatusManager ProgressionStatusManager => ProgressionStatusManager.Instance;

        private void InitStartMode()
        {
            MouseController.m_ZoomControl = false;
            MouseController.m_MoveControl = false;
            m_DoorRect = new Rect(0, 0, 80, 80);
            // The door rect is centered on (508.7, 163), next to the Door camera anchor (508,
            // 163), so the zoom into Door mode lands on the area that was tapped.
            m_DoorRect = GeometryUtility.SyncRectCenter(m_DoorRect, new Vector2(508.7f, 163));
            // LoadTexture loads only while the field is null, so re-entering Start does not reload
            // the background.
            LoadTexture(ref m_FondTex, "Images/ChapterContent/Fond");
        }


        private void InitScene()
        {
            if (m_BtVState == null)
            {
                // Twelve slots, one per ButtonDoor created in InitButtons; a door whose index
                // exceeded this length would throw in its constructor.
                m_BtVState = new ButtonDoor.StateV[12];
                for (int i = 0; i < m_BtVState.Length; i++)
                {
                    m_BtVState[i] = ButtonDoor.StateV.Locked;
                }
            }

            m_SceneToLoadBackOnReturn = "ScTower";

            m_NoAvatarTex = Resources.Load("Std/Tex/Avatars/avatarNeutre") as Texture2D;

            m_TexProfileBt = Resources.Load("Std/Tex/Button/Crayon") as Texture2D;
            m_TexAboutBt = Resources.Load("Std/Tex/Button2/About") as Texture2D;
            m_TexProfileNextBt = Resources.Load("Std/Tex/Button2/ArrowRight") as Texture2D;
            m_TexProfilePrevBt = Resources.Load("Std/Tex/Button2/ArrowLeft") as Texture2D;
            m_TexPlayBt = Resources.Load("Std/Tex/Button2/Play") as Texture2D;

            // InitButtons reads the widths of the textures loaded just above and indexes
            // m_BtVState, so it must run after both.
            InitButtons();


            // The Start layer is not touched here, so only Start buttons remain enabled until
            // InitMode switches layers.
            ButtonManager.Instance.SetLayerEnabled(Mode.Chapter.ToString(), false);
            ButtonManager.Instance.SetLayerEnabled(Mode.Level.ToString(), false);
            ButtonManager.Instance.SetLayerEnabled(Mode.Door.ToString(), false);


            m_AStage = new Stage[8];
            m_APos = new Vector2[9];

            // Each y carries the same +16. InitScene uses only the y of these entries, as offsets
            // relative to entry 0; the x values are returned only by GetStageCenterFromChapterPto.
            m_APos[0] = new Vector2(96, 255 + 16);
            m_APos[1] = new Vector2(79, 749 + 16);
            m_APos[2] = new Vector2(26, 1263 + 16);
            m_APos[3] = new Vector2(55, 1818 + 16);
            m_APos[4] = new Vector2(85, 2390 + 16);
            m_APos[5] = new Vector2(26, 2960 + 16);
            m_APos[6] = new Vector2(21, 3693 + 16);
            m_APos[7] = new Vector2(17, 4223 + 16);
            m_APos[8] = new Vector2(36, 4979 + 16);

            // The door stage rect is set here, before the floors below are placed from it.
            LoadTexture(ref m_DoorStageTex, "Images/ChapterContent/9");
            // Centers the door stage texture on (512, 384), the middle of a 1024 by 768 layout;
            // its top edge becomes the origin of the floor offsets below.
            m_DoorStageRect = new Rect(512f - m_DoorStageTex.width / 2f,
                384f - m_DoorStageTex.height / 2f, m_DoorStageTex.width, m_DoorStageTex.height);
            Vector2 v2 = m_DoorStageRect.GetPosition();
            float endTowerY = 0;

            for (int i = 0; i < 8; ++i)
            {
                // Worked example: for i = 0, y = 765 - 271 + doorTop = 494 + doorTop, and for i =
                // 7, y = 5011 - 271 + doorTop = 4740 + doorTop. The floors therefore go downward
                // from the door stage.
                Vector2 v = m_APos[i + 1];
                v.y -= m_APos[0].y;
                v.y += v2.y;

                // Texture names count down, so m_AStage[0] loads "8" and m_AStage[7] loads "1".
                Texture2D tex = Resources.Load("Images/ChapterContent/" + (8 - i).ToString()) as Texture2D;

                endTowerY = v.y;

                // The position argument becomes the Rect's x and y. The x of 512 minus half the
                // width centers the floor horizontally, and the y is its top edge. No chapter is
                // attached yet; InitChapterMode sets that.
                m_AStage[i] = new Stage(this, null, tex,
                    new Vector2(512 - tex.width / 2f, endTowerY), new Vector2(tex.width, tex.height), fontManager);
            }


            // The bottom target equals the last floor's y, so a flick downward stops with that
            // floor at the scroll position; the bounds allow an overshoot before the clamp.
            m_TargetUp = 0;
            m_TargetDown = endTowerY;
            m_BornUp = -150;
            m_BornDown = 100 + endTowerY;

            // This empty level is reused as the blank puzzle whenever the door is entered or left.
            mEmpty = GetEmptyPto();

            levelController = new LevelController(LevelController.Mode.Porte, fontManager, polydex);
            levelController.trackShape = true;

            // The level editor is built from this controller's ruleManager, so the controller must
            // exist first. Its tools are copied onto the empty level before that level is loaded.
            LevelBank.Instance.CreateLevelEditor(levelController.ruleManager);
            mEmpty.tools = LevelBank.levelEditor.tools;

            levelController.Load(mEmpty);
            // Switches the skin to Porte and keeps undo off until InitDoorMode enables it.
            SkinManager.Instance.SetStyle("Porte");
            levelController.undoManager.SetActive(false);
            SkinPorteBackGround.m_Locked = false;
        }

        private void InitButtons()
        {
            {
                Vector2 AnchorAPos = new Vector2(0.975f, 0.025f);
                Vector2 size = new Vector2(m_TexAboutBt.width, m_TexAboutBt.height);
                Button bt = new Button("About",
                    AnchorAPos,
                    size,
                    m_TexAboutBt, null,
                    m_TexAboutBt);
                // Offsets the button by half its size from the anchor so that its edge, not its
                // center, sits at the anchor point.
                bt.PixelInset = new Vector2(-size.x / 2, size.y / 2);
                bt.InputUp += OnClickLoadAboutMenu;
                ButtonManager.Instance.AddButton(bt, Mode.Start.ToString());
            }
            {
                Vector2 AnchorAPos = new Vector2(0, 1.0f);
                Vector2 size = new Vector2(m_TexOptionButtonUp.width, m_TexOptionButtonUp.height);
                Button bt = new Button("Options", AnchorAPos, size, m_TexOptionButtonUp, null,
                    m_TexOptionButtonDown);
                bt.PixelInset = new Vector2(size.x / 2 + 15, -size.y / 2 - 15);
                bt.InputUp += OnOptionBtnClicked;
                ButtonManager.Instance.AddButton(bt, Mode.Start.ToString());
            }
            {
                Vector2 AnchorAPos = new Vector2(0.5f, 0.5f);
                Vector2 size = new Vector2(m_TexPlayBt.width, m_TexPlayBt.height);
                m_BtPlay = new Button("Play", AnchorAPos, size, m_TexPlayBt, null, m_TexPlayBt);
                m_BtPlay.PixelInset = new Vector2(size.x / 2, -size.y / 2);
                m_BtPlay.InputUp += OnClickLoadChapterMenu;
                // Clears IsGreyed on every update, so the Play button never stays greyed.
                m_BtPlay.onUpdate += () => { m_BtPlay.IsGreyed = false; };
                ButtonManager.Instance.AddButton(m_BtPlay, Mode.Start.ToString());
            }

            //chapter
            {
                Vector2 AnchorAPos = new Vector2(0.02f, 0.02f);
                Vector2 size = new Vector2(100, 100);
                Button bt = new Button("BtBackToStart", AnchorAPos, size,
                    Resources.Load("Images/Buttons/Retour") as Texture2D, null,
                    Resources.Load("Images/Buttons/Retour") as Texture2D);
                bt.PixelInset = new Vector2(size.x / 2, size.y / 2);
                // Returning to Start also copies the Start anchor's y (-100) into the Chapter
                // anchor. This undoes the y that Stage.Update may have stored, so the next Play
                // moves the camera to that y.
                bt.InputUp += () =>
                {
                    ChangeMode(Mode.Start);
                    m_ModePosStartAnchor[ModeToIndex(Mode.Chapter)].y = m_ModePosStartAnchor[ModeToIndex(Mode.Start)].y;
                };
                ButtonManager.Instance.AddButton(bt, Mode.Chapter.ToString());
            }

            //level
            {
                Vector2 AnchorAPos = new Vector2(0.02f, 0.02f);
                Vector2 size = new Vector2(100, 100);
                Button bt = new Button("BtBackToChapter", AnchorAPos, size,
                    Resources.Load("Images/Buttons/Retour") as Texture2D, null,
                    Resources.Load("Images/Buttons/Retour") as Texture2D);
                bt.PixelInset = new Vector2(size.x / 2, size.y / 2);
                bt.InputUp += () => { ChangeMode(Mode.Chapter); };
                ButtonManager.Instance.AddButton(bt, Mode.Level.ToString());
            }

            //door
            {
                Vector2 AnchorAPos = new Vector2(0.02f, 0.02f);
                Vector2 size = new Vector2(100, 100);
                Button bt = new Button("BtBackToChapter2", AnchorAPos, size,
                    Resources.Load("Images/Buttons/Retour") as Texture2D, null,
                    Resources.Load("Images/Buttons/Retour") as Texture2D);
                bt.PixelInset = new Vector2(size.x / 2, size.y / 2);
                // Restores the blank puzzle and clears spawned shapes before leaving. The first
                // ChangeMode runs while m_Mode is still Door, so its series carries the 1-to-0
                // background fade. The Door anchor is then applied directly. The second ChangeMode
                // sees m_Mode as Transition, so its series has only the zoom and position moves,
                // starting from that Door anchor.
                bt.InputUp += () =>
                {
                    levelController.undoManager.SetActive(false);
                    levelController.Initialize();
                    levelController.Load(mEmpty);
                    ShapeManager.Instance.ClearObjRoot();
                    ChangeMode(Mode.Chapter);
                    ApplyZoomPosAnchorFromMode(Mode.Door);
                    ChangeMode(Mode.Chapter);
                };
                ButtonManager.Instance.AddButton(bt, Mode.Door.ToString());
            }

            m_LDoorButtons = new List<ButtonDoor>();
            // Resetting the static counter makes the twelve doors below take indices 0 to 11 in
            // m_BtVState on every start of the scene.
            ButtonDoor.m_BtIndex = 0;

            // All twelve doors load the same Door2Point level. They differ by amulet texture,
            // position and state slot, and each handler below sets the shape the controller must
            // track.
            ButtonDoor tBd =
                new ButtonDoor(LevelBank.Instance.GetLevel("Door2Point"), new Vector2(0.241f, 0.058f),
                    Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(0)) as Texture2D);
            m_LDoorButtons.Add(tBd);

            tBd = new ButtonDoor(LevelBank.Instance.GetLevel("Door2Point"), new Vector2(0.136f, 0.143f),
                Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(1)) as Texture2D);
            m_LDoorButtons.Add(tBd);

            tBd = new ButtonDoor(LevelBank.Instance.GetLevel("Door2Point"), new Vector2(0.911f, 0.704f),
                Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(2)) as Texture2D);
            m_LDoorButtons.Add(tBd);

            tBd = new ButtonDoor(LevelBank.Instance.GetLevel("Door2Point"), new Vector2(0.927f, 0.334f),
                Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(3)) as Texture2D);
            m_LDoorButtons.Add(tBd);

            tBd = new ButtonDoor(LevelBank.Instance.GetLevel("Door2Point"), new Vector2(0.866f, 0.19f),
                Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(4)) as Texture2D);
            m_LDoorButtons.Add(tBd);

            tBd = new ButtonDoor(LevelBank.Instance.GetLevel("Door2Point"), new Vector2(0.189f, 0.941f),
                Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(5)) as Texture2D);
            m_LDoorButtons.Add(tBd);

            tBd = new ButtonDoor(LevelBank.Instance.GetLevel("Door2Point"), new Vector2(0.947f, 0.513f),
                Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(6)) as Texture2D);
            m_LDoorButtons.Add(tBd);

            tBd = new ButtonDoor(LevelBank.Instance.GetLevel("Door2Point"), new Vector2(0.099f, 0.768f),
                Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(7)) as Texture2D);
            m_LDoorButtons.Add(tBd);

            tBd = new ButtonDoor(LevelBank.Instance.GetLevel("Door2Point"), new Vector2(0.139f, 0.872f),
                Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(8)) as Texture2D);
            m_LDoorButtons.Add(tBd);

            tBd = new ButtonDoor(LevelBank.Instance.GetLevel("Door2Point"), new Vector2(0.791f, 0.078f),
                Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(9)) as Texture2D);
            m_LDoorButtons.Add(tBd);

            tBd = new ButtonDoor(LevelBank.Instance.GetLevel("Door2Point"), new Vector2(0.072f, 0.308f),
                Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(10)) as Texture2D);
            m_LDoorButtons.Add(tBd);

            tBd = new ButtonDoor(LevelBank.Instance.GetLevel("Door2Point"), new Vector2(0.873f, 0.839f),
                Resources.Load("Images/ChapterContent/amulettes/" + AmuletManager.GetName(11)) as Texture2D);
            m_LDoorButtons.Add(tBd);

            // Each handler sets the tracked shape name before loading the level, reloads the
            // puzzle from scratch through LoadPto, and marks this door as the single selection;
            // ButtonDoor.onUpdate checks that selection for a win.
            m_LDoorButtons[0].InputUp += () =>
            {
                levelController.shapeToTrack = AmuletManager.GetName(0);
                LoadPto(m_LDoorButtons[0].m_Lvl);
                SelectBtDoor(m_LDoorButtons[0]);
            };
            m_LDoorButtons[1].InputUp += () =>
            {
                levelController.shapeToTrack = AmuletManager.GetName(1);
                LoadPto(m_LDoorButtons[1].m_Lvl);
                SelectBtDoor(m_LDoorButtons[1]);
            };
            m_LDoorButtons[2].InputUp += () =>
            {
                levelController.shapeToTrack = AmuletManager.GetName(2);
                LoadPto(m_LDoorButtons[2].m_Lvl);
                SelectBtDoor(m_LDoorButtons[2]);
            };
            m_LDoorButtons[3].InputUp += () =>
            {
                levelController.shapeToTrack = AmuletManager.GetName(3);
                LoadPto(m_LDoorButtons[3].m_Lvl);
                SelectBtDoor(m_LDoorButtons[3]);
            };
            m_LDoorButtons[4].InputUp += () =>
            {
                levelController.shapeToTrack = AmuletManager.GetName(4);
                LoadPto(m_LDoorButtons[4].m_Lvl);
                SelectBtDoor(m_LDoorButtons[4]);
            };
            m_LDoorButtons[5].InputUp += () =>
            {
                levelController.shapeToTrack = AmuletManager.GetName(5);
                LoadPto(m_LDoorButtons[5].m_Lvl);
                SelectBtDoor(m_LDoorButtons[5]);
            };
            m_LDoorButtons[6].InputUp += () =>
            {
                levelController.shapeToTrack = AmuletManager.GetName(6);
                LoadPto(m_LDoorButtons[6].m_Lvl);
                SelectBtDoor(m_LDoorButtons[6]);
            };
            m_LDoorButtons[7].InputUp += () =>
            {
                levelController.shapeToTrack = AmuletManager.GetName(7);
                LoadPto(m_LDoorButtons[7].m_Lvl);
                SelectBtDoor(m_LDoorButtons[7]);
            };
            m_LDoorButtons[8].InputUp += () =>
            {
                levelController.shapeToTrack = AmuletManager.GetName(8);
                LoadPto(m_LDoorButtons[8].m_Lvl);
                SelectBtDoor(m_LDoorButtons[8]);
            };
            m_LDoorButtons[9].InputUp += () =>
            {
                levelController.shapeToTrack = AmuletManager.GetName(9);
                LoadPto(m_LDoorButtons[9].m_Lvl);
                SelectBtDoor(m_LDoorButtons[9]);
            };
            m_LDoorButtons[10].InputUp += () =>
            {
                levelController.shapeToTrack = AmuletManager.GetName(10);
                LoadPto(m_LDoorButtons[10].m_Lvl);
                SelectBtDoor(m_LDoorButtons[10]);
            };
            m_LDoorButtons[11].InputUp += () =>
            {
                levelController.shapeToTrack = AmuletManager.GetName(11);
                LoadPto(m_LDoorButtons[11].m_Lvl);
                SelectBtDoor(m_LDoorButtons[11]);
            };

            // The doors go on the Door layer, so they only respond while InitMode has that layer
            // enabled.
            for (int i = 0; i < m_LDoorButtons.Count; ++i)
            {
                ButtonManager.Instance.AddButton(m_LDoorButtons[i], Mode.Door.ToString());
            }
        }

        /// <summary>
        /// Keeps exactly one door selected: every door is cleared before the chosen one is set.
        /// </summary>
        private void SelectBtDoor(ButtonDoor _bt)
        {
            for (int i = 0; i < m_LDoorButtons.Count; ++i)
            {
                m_LDoorButtons[i].m_Selected = false;
            }

            _bt.m_Selected = true;
        }


        /// <summary>
        /// Initialize runs before Load so the previous puzzle's state does not carry into the new
        /// one.
        /// </summary>
        private void LoadPto(Level prototype)
        {
            levelController.Initialize();
            levelController.Load(prototype);
        }

        private void InitChapterMode()
        {
            MouseController.m_ZoomControl = false;
            MouseController.m_MoveControl = true;
            // Move control driven by SpecialMove, here mouse input 0 or one touch, feeds the drag
            // state that ComputeScrolling watches.
            MouseController.m_SpecialMoveMouseInput = 0;
            MouseController.m_SpecialMoveNbrTouch = 1;
            if (m_AStage != null)
            {
                // Chapters are assigned in reverse: stage i gets chapterNames[7 - i], so stage 7,
                // the floor placed from m_APos[8], shows chapter 0. This indexing needs the
                // current book to hold at least eight chapter names.
                for (int i = m_AStage.Length - 1; i >= 0; i--)
                {
                    if (m_AStage[i] != null)
                    {
                        m_AStage[i].SetChapterPto(
                            ChapterBank.Instance.GetChapter(LevelManager.Instance.currentBook.chapterNames[
                                m_AStage.Length - 1 - i]));
                    }
                }
            }

            // A fresh slider is created on each entry into Chapter mode, so speed samples from a
            // previous visit are discarded.
            m_SldU = new SliderController();
        }

        private void InitLevelMode()
        {
            MouseController.m_ZoomControl = false;
            MouseController.m_MoveControl = false;
        }

        private void InitDoorMode()
        {
            // The background is set fully opaque and locked here; ChangeMode had faded it in
            // during the transition.
            SkinPorteBackGround.m_Opacite = 1f;
            SkinPorteBackGround.m_Locked = true;
            levelController.undoManager.SetActive(true);
            levelController.Initialize();
            // The door puzzle restarts blank with undo enabled. The door buttons then load a
            // concrete level into it.
            levelController.Load(mEmpty);
            MouseController.m_ZoomControl = true;
            MouseController.m_MoveControl = true;
            // In Door mode, dragging uses mouse input 2 or two touches and zoom is enabled, unlike
            // Chapter mode.
            MouseController.m_SpecialMoveMouseInput = 2;
            MouseController.m_SpecialMoveNbrTouch = 2;
            // This overrides the Door anchor the transition zoomed toward (508, 163 at zoom 9)
            // with the puzzle's own centered view at zoom 1.
            GUIUtility.zoomPosition = new Vector2(512, 384);
            GUIUtility.zoomFactor = 1;
        }

        protected override void InternalStart()
        {
            base.InternalStart();

            // Buttons from a previous scene are cleared before InitScene adds this scene's
            // buttons.
            ButtonManager.Instance.ClearAllBt();

            m_Mode = Mode.Start;


            actionManager = new Actions.ActionManager();

            // InitScene builds the buttons whose handlers read the anchors. InitPosZoomModeAnchor
            // must run before any InitMode, because InitMode applies those anchors.
            InitScene();
            InitPosZoomModeAnchor();

            // Start is entered first in every case. This loads the background texture that
            // InternalOnGUI draws and sets m_DoorRect, even when another mode is requested.
            InitMode(m_Mode);

            // The layer reset disables every mode layer and re-enables only the requested one.
            // InitMode alone disables the Start layer, but the reset guarantees that exactly one
            // layer is on.
            if (m_ModeToLoad != m_Mode)
            {
                m_Mode = m_ModeToLoad;
                InitMode(m_Mode);
                foreach (Mode mode in Enum.GetValues(typeof(Mode)))
                {
                    ButtonManager.Instance.SetLayerEnabled(mode.ToString(), false);
                }

                ButtonManager.Instance.SetLayerEnabled(m_Mode.ToString(), true);
            }
        }

        private void InitMode(Mode _mode)
        {
            // This reads m_Mode before it is reassigned at the end of the method, so it turns off
            // the layer of the mode being left. For Transition, no layer in this class holds
            // buttons, so input to these buttons pauses during a ChangeMode animation.
            ButtonManager.Instance.SetLayerEnabled(m_Mode.ToString(), false);
            ButtonManager.Instance.SetLayerEnabled(_mode.ToString(), true);

            switch (_mode)
            {
                case Mode.Start:
                    InitStartMode();
                    ApplyZoomPosAnchorFromMode(_mode);
                    break;
                case Mode.Chapter:
                    InitChapterMode();
                    ApplyZoomPosAnchorFromMode(_mode);
                    break;
                case Mode.Level:
                    InitLevelMode();
                    ApplyZoomPosAnchorFromMode(_mode);
                    break;
                case Mode.Demo:
                    ApplyZoomPosAnchorFromMode(_mode);
                    break;
                // Door does not apply its anchor here: InitDoorMode sets its own zoom view, and
                // the Door anchor serves only as the target of the transition.
                case Mode.Door:
                    InitDoorMode();
                    break;
            }

            m_Mode = _mode;
        }

        private void InitPosZoomModeAnchor()
        {
            m_ModePosStartAnchor = new Vector2[6];
            m_ModeZoomStartAnchor = new float[6];


            // Indices follow ModeToIndex: 0 Start, 1 Chapter, 2 Level, 3 Door, 4 Transition, 5
            // Demo. The Transition entry is never applied, because InitMode has no Transition case
            // and ChangeMode never targets it.
            m_ModePosStartAnchor[0] = new Vector2(480, -100); //pos
            m_ModePosStartAnchor[1] = new Vector2(512, 80);
            m_ModePosStartAnchor[2] = new Vector2(512, 0);
            m_ModePosStartAnchor[3] = new Vector2(508, 163);
            m_ModePosStartAnchor[4] = new Vector2(0, 0);
            // These are copied from the statics at this call, so a later SetDemoZoomPos does not
            // change this instance's Demo anchor.
            m_ModePosStartAnchor[5] = m_DemoPos;


            m_ModeZoomStartAnchor[0] = 2; //zoom
            m_ModeZoomStartAnchor[1] = 0.45f;
            m_ModeZoomStartAnchor[2] = 1.05f;
            m_ModeZoomStartAnchor[3] = 9f;
            m_ModeZoomStartAnchor[4] = 1;
            m_ModeZoomStartAnchor[5] = m_DemoZoom;
        }

        protected override void InternalUpdate()
        {
            // As in the editor, the door board is kept fully shown; nothing here fades it in.
            levelController.elementGraphManager.alphaForeground = 1f;

            switch (m_Mode)
            {
                case Mode.Start: StartUpdate(); break;
                case Mode.Chapter: ChapterUpdate(); break;
                case Mode.Level: LevelUpdate(); break;
                case Mode.Demo: DemoUpdate(); break;
                case Mode.Door: DoorUpdate(); break;
                case Mode.Transition: TransitionUpdate(); break;
            }

            // Runs after the mode update, so an animation step that calls InitMode takes effect
            // from the next frame's dispatch.
            actionManager.Update();
        }

        private void StartUpdate()
        {
        }

        private void ChapterUpdate()
        {
            // Pins the camera horizontally to the layout center, so only the y of the tower
            // scrolls.
            GUIUtility.zoomPosition.x = 512;

            if (m_AStage != null)
            {
                for (int i = 0; i < m_AStage.Length; i++)
                {
                    if (m_AStage[i] != null)
                    {
                        m_AStage[i].Update();
                    }
                }
            }

            // Scrolling runs after the stages' tap checks in the same frame.
            ComputeScrolling();

            // A release inside the door area counts only when GetStandardYMagnitude is below 2,
            // the same test Stage.Update uses, so the end of a scroll drag does not open the door.
            if (MouseFinger.TestButtonUp(m_DoorRect.AdaptRealToScreen()) && MouseController.Instance.GetStandardYMagnitude() < 2)
            {
                ChangeMode(Mode.Door);
            }
        }

        private void LevelUpdate()
        {
        }

        private void DoorUpdate()
        {
            levelController.Update();
        }

        private void TransitionUpdate()
        {
        }

        private void DemoUpdate()
        {
        }

        protected override void InternalOnGUI()
        {
            float scrollRatio = GUIUtility.zoomPosition.y;
            // Maps the scroll position to a background ratio: y at m_BornDown gives 0 and y at
            // m_BornUp gives 1. For example, with m_BornDown 4800 and m_BornUp -150, y = 2325
            // gives 0.5.
            scrollRatio = (m_BornDown - scrollRatio) / (m_BornDown - m_BornUp);

            // The source height is the screen aspect applied to the texture width, so the
            // background fills the width without stretching.
            Rect backgroundRct =
                new Rect(0, 0, m_FondTex.width, m_FondTex.width * Screen.height / Screen.width);
            backgroundRct.y = scrollRatio * (m_FondTex.height - backgroundRct.height);

            // Graphics.DrawTexture takes the source rect in normalized texture coordinates.
            // Example: for a 1024 by 2048 texture on a 1024 by 768 screen, the height is 768. At
            // ratio 0.5, y is 640 pixels, which normalizes to 0.3125, with a normalized height of
            // 0.375.
            backgroundRct.y /= m_FondTex.height;

            backgroundRct.width /= m_FondTex.width;
            backgroundRct.height /= m_FondTex.height;


            Graphics.DrawTexture(ScreenManager.ScreenDevice, m_FondTex, backgroundRct, 0, 0, 0, 0);

            // The door stage is drawn in every mode, before the mode's own GUI.
            GUI.DrawTexture(m_DoorStageRect.AdaptRealToScreen(), m_DoorStageTex);

            switch (m_Mode)
            {
                case Mode.Start: StartGUI(); break;
                case Mode.Chapter: ChapterGUI(); break;
                case Mode.Level: LevelGUI(); break;
                case Mode.Demo: DemoGUI(); break;
                case Mode.Door: DoorGUI(); break;
                case Mode.Transition: TransitionGUI(); break;
            }

            // Floors are drawn after the mode GUI, so they cover it, but they are hidden in Door
            // mode so the puzzle stays unobstructed.
            if (m_AStage != null && m_Mode != Mode.Door)
            {
                for (int i = 0; i < m_AStage.Length; i++)
                {
                    if (m_AStage[i] != null)
                    {
                        m_AStage[i].Draw();
                    }
                }
            }


            actionManager.OnGUI();
        }

        private void TransitionGUI()
        {
            levelController.OnGUI();
        }

        private void StartGUI()
        {
            // DRAW Avatar

            if (m_CurrentAvatarTex != null)
            {
                GUI.DrawTexture(m_AvatarTexRect.AdaptToScreenR(false), m_CurrentAvatarTex);
            }

            // The nickname box is 360 wide, starting 150 left of 70 percent of the standard width,
            // and its top sits at the bottom edge of the avatar rect.
            fontManager.GUILabel(
                new Rect(ScreenManager.ScreenStandard.width * 0.7f - 150f, m_AvatarTexRect.y + m_AvatarTexRect.height, 360f, 100)
                    .AdaptToScreenR(false), profile.Nickname, 3, TextAnchor.UpperCenter, false);
        }

        private void ChapterGUI()
        {
        }

        private void LevelGUI()
        {
        }

        private void DoorGUI()
        {
            levelController.OnGUI();
        }

        private void DemoGUI()
        {
        }


        /// <summary>
        /// Returns the position of the chapter in the current book's chapterNames by name
        /// comparison, or -1 when no name matches.
        /// </summary>
        public static int GetStageIndexFromChapterPto(Chapter proto)
        {
            for (int i = 0;i < LevelManager.Instance.currentBook.chapterNames.Count; i++)
            {
                if (proto.name == LevelManager.Instance.currentBook.chapterNames[i])
                {
                    return i;
                }
            }

            return -1;
        }

        public static Vector2 GetStageCenterFromChapterPto(Chapter proto)
        {
            // Inverts the chapter index onto the floor table: (17 - index) % 9. For example, index
            // 0 gives 8, index 7 gives 1, and -1 gives 0. The Min keeps the result within the nine
            // entries.
            int index = (2 * m_APos.Length - 1 - GetStageIndexFromChapterPto(proto)) % m_APos.Length;
            index = Mathf.Min(m_APos.Length - 1, index);
            return m_APos.Length > 0 ? m_APos[index] : Vector2.zero;
        }

        public void ChangeMode(Mode mode)
        {
            Core.Actions.ActionZoomMove act1;
            Core.Actions.ActionZoomMove act2;

            // The start values are taken from the camera now, so the move starts wherever the
            // camera is, even mid-scroll.
            act1 = new Core.Actions.ActionZoomMove(GUIUtility.zoomFactor, m_ModeZoomStartAnchor[ModeToIndex(mode)], 1);
            act2 = new Core.Actions.ActionZoomMove(GUIUtility.zoomPosition, m_ModePosStartAnchor[ModeToIndex(mode)], 1);
            ActionDelegate actDel = new ActionDelegate();

            actDel.StartActionEvent += () => { InitMode(mode); };

            ActionSerie Series = new ActionSerie();
            ActionParallel Para = new ActionParallel();

            // The background fades in only when entering Door and fades out only when leaving it.
            // For the fade-out, m_Mode must still be the old mode, which is why
            // InitMode(Transition) comes last.
            if (mode == Mode.Door)
            {
                ActionInterpolate ActInt = new ActionInterpolate(InterpolationUtility.Equations.Linear, 0f, 1f, 1f);
                ActInt.updateValueCallback += () => SkinPorteBackGround.m_Opacite = ActInt.GetValue();
                Para.AddAction(ActInt);
            }
            else if (m_Mode == Mode.Door)
            {
                // This fade runs over the same duration of 1 as the zoom and position moves, since
                // all three sit in one ActionParallel.
                ActionInterpolate ActInt = new ActionInterpolate(InterpolationUtility.Equations.Linear, 1f, 0f, 1f);
                ActInt.updateValueCallback += () => SkinPorteBackGround.m_Opacite = ActInt.GetValue();
                Para.AddAction(ActInt);
            }

            Para.AddAction(act1);
            Para.AddAction(act2);

            Series.AddAction(Para);
            // The delegate is added after the parallel move in the series, so InitMode for the
            // target is placed after the camera move.
            Series.AddAction(actDel);

            actionManager.Add(Series);
            // Switches to Transition immediately, which turns off the old mode's button layer and
            // stops per-mode updates during the animation.
            InitMode(Mode.Transition);
        }

        /// <summary>
        /// Returns -1 only for a value outside the six declared members; indexing the anchor arrays
        /// with it would throw.
        /// </summary>
        private int ModeToIndex(Mode _mode)
        {
            switch (_mode)
            {
                case Mode.Start: return 0;
                case Mode.Chapter: return 1;
                case Mode.Level: return 2;
                case Mode.Door: return 3;
                case Mode.Transition: return 4;
                case Mode.Demo: return 5;
            }

            return -1;
        }

        /// <summary>
        /// Snaps the camera with no animation, unlike ChangeMode.
        /// </summary>
        private void ApplyZoomPosAnchorFromMode(Mode _mode)
        {
            GUIUtility.zoomPosition = m_ModePosStartAnchor[ModeToIndex(_mode)];
            GUIUtility.zoomFactor = m_ModeZoomStartAnchor[ModeToIndex(_mode)];
        }


        /// <summary>
        /// Loads only into a null field, so a texture already present is kept.
        /// </summary>
        private static void LoadTexture(ref Texture2D _tex, string _path)
        {
            if (_tex == null)
            {
                _tex = Resources.Load(_path) as Texture2D;
            }
        }

        public override void OnOptionBtnClicked()
        {
            PlayClickButtonSound();
            LoadLevel("ScOption");
        }

        private void OnClickLoadAboutMenu()
        {
            PlayClickButtonSound();
            LoadLevel("ScAbout");
        }

        private void OnClickLoadChapterMenu()
        {
            PlayClickButtonSound();
            ChangeMode(Mode.Chapter);
        }


        private void ComputeScrolling()
        {
            // During a drag, the slider records the positions the camera was moved to: the first
            // frame sets the start and later frames add samples.
            if (MouseController.Instance.m_CurrentEvt.m_State == MouseController.State.SpecialMove)
            {
                if (!m_IsScrolling)
                {
                    m_SldU.SetStartingSlidePos(GUIUtility.zoomPosition.y);
                }
                else
                {
                    m_SldU.AddSlidePos(GUIUtility.zoomPosition.y);
                }

                m_IsScrolling = true;
            }
            else
            {
                if (m_IsScrolling)
                {
                    m_IsScrolling = false;

                    // On the first frame after release, the speed comes from the slider samples.
                    // The deceleration is chosen from t = |2 * distance / speed|, the time to stop
                    // exactly on the target in the direction of travel.
                    m_Vy = m_SldU.ComputeSpeed();
                    // When stopping on the target would take over 1.5 seconds, the deceleration is
                    // set to remove the speed in one second. Example: speed 1000 with the target
                    // 4000 away gives t = 8, so the deceleration is -1000, and the scroll stops
                    // after about 500 units.
                    if (Mathf.Abs(2 * ((m_Vy < 0 ? m_TargetUp : m_TargetDown) - GUIUtility.zoomPosition.y) / m_Vy) > 1.5f)
                    {
                        m_DecreaseVy = -(m_Vy / 1f);
                    }
                    else
                    {
                        // Otherwise, v squared over twice the distance makes the scroll stop at
                        // the target. Example: speed 1000 with 300 to go gives -1666.7, which
                        // stops in 0.6 seconds. The sign follows the distance, so upward flicks
                        // are slowed as well.
                        m_DecreaseVy = -(Mathf.Pow(m_Vy, 2) / 2) / ((m_Vy < 0 ? m_TargetUp : m_TargetDown) - GUIUtility.zoomPosition.y);
                    }
                }

                // Speeds of 5 or below are treated as a stop.
                if (Mathf.Abs(m_Vy) > 5)
                {
                    GUIUtility.zoomPosition.y += m_Vy * Time.deltaTime;
                    if (m_Vy > 0)
                    {
                        // The speed is clamped at zero so deceleration cannot reverse the
                        // direction.
                        m_Vy = Mathf.Max(m_Vy + m_DecreaseVy * Time.deltaTime, 0);
                    }
                    else
                    {
                        m_Vy = Mathf.Min(m_Vy + m_DecreaseVy * Time.deltaTime, 0);
                    }

                    // Past a bound while still moving outward, the scroll bounces back at half
                    // speed. The deceleration sign is flipped to oppose the new direction.
                    if (GUIUtility.zoomPosition.y > m_BornDown && m_Vy > 0)
                    {
                        m_Vy = -m_Vy / 2f;
                        m_DecreaseVy = Mathf.Abs(m_DecreaseVy);
                    }

                    if (GUIUtility.zoomPosition.y < m_BornUp && m_Vy < 0)
                    {
                        m_Vy = -m_Vy / 2f;
                        m_DecreaseVy = -Mathf.Abs(m_DecreaseVy);
                    }
                }
                else
                {
                    m_Vy = 0;
                }
            }

            // Clamped every frame, including during drags, so the camera never leaves the band
            // from m_BornUp to m_BornDown.
            GUIUtility.zoomPosition.y = Mathf.Min(GUIUtility.zoomPosition.y, m_BornDown);
            GUIUtility.zoomPosition.y = Mathf.Max(GUIUtility.zoomPosition.y, m_BornUp);
        }

        /// <summary>
        /// Builds a blank level centered at (512, 384) at zoom 1; InitScene gives it the editor
        /// tools before it is loaded.
        /// </summary>
        private Level GetEmptyPto(string _name = "Empty")
        {
            return new Level()
            {
                zoomStart = 1,
                zoomPos = new Vector2(512, 384),
                name = _name,
            };
        }

        /// <summary>
        /// A door button whose look comes from its shared state slot: it is hidden while Locked,
        /// shows the Glow variant when Unlock, and the Gold variant when Won.
        /// </summary>
        public class ButtonDoor : Button
        {
            public enum StateV
            {
                Locked,
                Unlock,
                Won
            }

            private readonly Texture2D m_TexGold;
            private readonly Texture2D m_TexGlow;
            public bool m_Selected;

            public StateV m_VState = StateV.Unlock;

            public Rect m_RctName = new Rect(0, 0, 0, 0);
            public Vector2 m_RealSize = new Vector2(40, 40);
            /// <summary>
            /// Alpha used by Draw. onUpdate overwrites it every frame, so this initial 0.25 is
            /// replaced once the button updates.
            /// </summary>
            public float m_Opacite = 0.25f;
            private readonly int m_MyIdenx;

            public Level m_Lvl;

            public int m_Index;

            public bool m_Locked;
            public static int m_BtIndex;

            public ButtonDoor(Level _Lvlpto, Vector2 _pos, Texture2D _tex)
            {
                // Takes the next index from the static counter, so construction order decides each
                // button's slot in m_BtVState.
                m_MyIdenx = m_BtIndex++;
                m_VState = m_BtVState[m_MyIdenx];
                m_Lvl = _Lvlpto;
                name = "ButtonDoor" + m_MyIdenx + _Lvlpto.name;

                // The variant textures are found by appending Glow or Gold to the base texture's
                // name in the same folder.
                m_TexGlow = Resources.Load("Images/ChapterContent/amulettes/" + _tex.name + "Glow") as Texture2D;
                m_TexGold = Resources.Load("Images/ChapterContent/amulettes/" + _tex.name + "Gold") as Texture2D;

                Size = new Vector2(_tex.width, _tex.height);
                Position = _pos;
                Scale = Vector2.one;
                texture = _tex;
                clickTexture = _tex;

                // Runs every frame. Re-reading the shared slot first makes changes through
                // SetState, or through another instance with the same index, appear here.
                onUpdate += () =>
                {
                    m_VState = m_BtVState[m_MyIdenx];

                    if (m_Selected)
                    {
                        // A win is recorded only for the selected door, and both the local and the
                        // shared state are set, so Won persists after the scene restarts.
                        if (LevelController.instance.foundShape)
                        {
                            m_VState = StateV.Won;
                            m_BtVState[m_MyIdenx] = StateV.Won;
                        }
                    }

                    if (m_Selected)
                    {
                        // The selected door pulses between 0.5 and 1.1 alpha, with a period of
                        // about 2.1 seconds, which is 2π/3.
                        m_Opacite = 0.8f + Mathf.Cos(Time.realtimeSinceStartup * 3f) * 0.3f;
                    }
                    else
                    {
                        m_Opacite = 1f;
                    }

                    switch (m_VState)
                    {
                        case StateV.Locked:
                            // A locked door is deactivated, and Draw also skips it.
                            active = false;
                            break;
                        case StateV.Unlock:
                            texture = m_TexGlow;
                            break;
                        case StateV.Won:
                            texture = m_TexGold;
                            break;
                    }
                };
            }

            /// <summary>
            /// Draws with the current alpha applied to GUI.color. Afterwards the alpha is reset to
            /// 1, not to the value it had before.
            /// </summary>
            public override void Draw()
            {
                if (m_VState != StateV.Locked)
                {
                    Color color = GUI.color;
                    color.a = m_Opacite;
                    GUI.color = color;
                    base.Draw();
                    color.a = 1f;
                    GUI.color = color;
                }
            }

            /// <summary>
            /// Writes only the shared slot; the next onUpdate copies it into m_VState.
            /// </summary>
            public void SetState(StateV _state)
            {
                m_BtVState[m_MyIdenx] = _state;
            }

            public StateV GetState()
            {
                return m_BtVState[m_MyIdenx];
            }
        }

        /// <summary>
        /// One tower floor: a texture at a fixed layout rect. When a chapter is attached, a tap on
        /// the floor opens that chapter's level menu.
        /// </summary>
        public class Stage
        {
            public Chapter chapter;
            private Rect m_Rct = new Rect(0, 0, 0, 0);
            private readonly Texture2D m_Texture;
            private readonly FontManager fontManager;

            private readonly ScTower m_ScT;

            public Stage(ScTower _scene, Chapter proto, Texture2D _tex, Vector2 _centerPos, Vector2 _size, FontManager fontManager)
            {
                m_ScT = _scene;
                chapter = proto;
                m_Texture = _tex;
                this.fontManager = fontManager;

                // The Rect uses the given position as its top-left corner, not its center.
                m_Rct = new Rect(_centerPos.x, _centerPos.y, _size.x, _size.y);
            }

            public void SetChapterPto(Chapter proto)
            {
                chapter = proto;
            }

            public void Update()
            {
                // A tap counts only when a chapter is attached, the release falls inside the
                // screen-mapped rect, and GetStandardYMagnitude is below 2.
                if (chapter != null && MouseFinger.TestButtonUp(m_Rct.AdaptRealToScreen()) && MouseController.Instance.GetStandardYMagnitude() < 2)
                {
                    LevelManager.Instance.SetCurrentChapter(chapter);
                    // Sets the Level and Chapter camera anchors to this floor's center, raised by
                    // a tenth of the texture width, so those modes frame this floor next time.
                    m_ScT.m_ModePosStartAnchor[m_ScT.ModeToIndex(Mode.Level)].y = m_Rct.center.y - m_Texture.width * 0.1f;
                    m_ScT.m_ModePosStartAnchor[m_ScT.ModeToIndex(Mode.Chapter)].y = m_Rct.center.y - m_Texture.width * 0.1f;
                    m_ScBaseInst.LoadLevel("ScMenuLevel");
                }
            }

            public void Draw()
            {
                GUI.DrawTexture(m_Rct.AdaptRealToScreen(), m_Texture);
                // The chapter name label is drawn only when AppStatusManager.m_ProdVersion is
                // false, in black, inside the rect shrunk by ZoomRect(0.5).
                if (chapter != null && !AppStatusManager.m_ProdVersion)
                {
                    fontManager.GUILabel(
                        m_Rct.ZoomRect(0.5f).AdaptRealToScreen(),
                        chapter.name,
                        Color.black, 0, TextAnchor.UpperLeft, false);
                }
            }
        }

        /// <summary>
        /// Stores values for the Demo anchor; they take effect only at the next InternalStart, when
        /// InitPosZoomModeAnchor copies them.
        /// </summary>
        public static void SetDemoZoomPos(float _Zoom, Vector2 _Pos)
        {
            m_DemoPos = _Pos;
            m_DemoZoom = _Zoom;
        }
    }
}
