/*
 * Runs the screen where one level is played. On start it loads the current level into a
 * LevelController, builds the back, replay and mode-switch buttons, wires the back and restart
 * popups, and queues action series that fade in the scene, show the goal bubbles and play each
 * shape once before input is unblocked. The Unity update, fixed-update and GUI hooks forward each
 * frame to the LevelController and the tutorial manager; once the controller's state is Won, the
 * star slots are drawn and the end-of-level action is queued. OnLevelComplete records stars, coins
 * and the next level's unlock into the progression status, saves it and starts the characters' win
 * jump. The next-level button then loads the following level, returns to the level or world map
 * menu, or requests an app rating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Analytics;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Actions.ActCombo;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Core.Tutorials;
using TalreLin.Geometry.Menus.Levels;
using TalreLin.Geometry.Menus.Popups;
using TalreLin.Geometry.Menus.World;
using TalreLin.Geometry.Utilities;
using Kahoot.Family;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using InputType = TalreLin.Geometry.Input.MouseController.Type;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;
using TalreLin.Geometry.Menus.Loading;
using TalreLin.Geometry.Input;
using TalreLin.AccountServices.Storage;
using Zenject;

namespace TalreLin.Geometry.Menus.Play
{
	/// <summary>
	/// Most work is driven through the ScBase hooks: InternalStart, InternalUpdate,
	/// InternalFixedUpdate and InternalOnGUI.
	/// </summary>
	public class ScPlayLevel : ScBase
	{
		[Inject] private IAppContextServiceLayer appContextServiceLayer;
		[Inject] private DataStorageManager dataStorageManager;

		/// <summary>
		/// Resolves the manager lazily. It uses the injected instance when there is one; otherwise
		/// it takes the one from ProfileContext on first access and caches it in the backing field.
		/// </summary>
		private ProgressionStatusManager ProgressionStatusManager
		{
			get { return progressionStatusManager ?? (progressionStatusManager = ProfileContext.Instance.ProgressionStatusManager); }
		}

		/// <summary>
		/// Seconds after the controller enters Won before InternalOnGUI starts calling DrawMenuWin.
		/// InternalStart sets it to 0 when UseSimplifiedMenuWin is true.
		/// </summary>
		[SerializeField] private float waitForEndOfLevel = 1.2f;

		/// <summary>
		/// Seconds after Won before InternalUpdate creates the next-level buttons and starts the
		/// wallet animation. It is also zeroed for the simplified win menu.
		/// </summary>
		[FormerlySerializedAs("m_WaitForEndOfLevelButtons")] [SerializeField]
		public float waitForEndOfLevelButtons = 2.9f;

		/// <summary>
		/// Optional injection: when the container supplies nothing, the ProgressionStatusManager
		/// property falls back to ProfileContext.
		/// </summary>
		[Inject(
         Optional = true)]
		private ProgressionStatusManager progressionStatusManager;

		//********************* ELT GRAPH *************************
		public TutorialManager tutorialManager = null;

		//**************** POP ******************
		[FormerlySerializedAs("m_PopReStart")]
		public Popup restartPopup;

		[FormerlySerializedAs("m_PopBack")]
		public Popup backPopup;

		/// <summary>
		/// Read in the null check in InternalUpdate that decides whether to create the end-of-level
		/// buttons.
		/// </summary>
		private Button nextLevelSameButton;
		private readonly Button nextLevelEasierButton;
		private readonly Button nextLevelHarderButton;
		/// <summary>
		/// Assigned by CreateReplayLevelButton only when no button named "Replay" is registered
		/// yet. InternalStart uses its position to place the restart popup.
		/// </summary>
		private Button replayLevelButton;
		/// <summary>
		/// Toggles the level controller between Combo and Rule input. Its texture is chosen by
		/// SetSwitchModeButtonTexture from the current mode.
		/// </summary>
		private Button switchModeButton;

		[FormerlySerializedAs("m_BtPolydex")]
		public GameObject polydexButton = null;

		//**************** CAM ******************
		[FormerlySerializedAs("m_CamPopup")]
		public Camera popupCamera;

		[FormerlySerializedAs("m_UltraLaser")]
		public GameObject ultraLaser = null;

		private Rect winRect = new Rect(0, 0, 0, 0);
		private Rect loseRect = new Rect(0, 0, 0, 0);

		//**************** PROG ******************
		private LevelStatus levelStatus = null;
		private Texture2D switchModeComboTexture;

		[FormerlySerializedAs("m_SwitchModeRuleTex")]
		public Texture2D switchModeRuleTexture;

		[FormerlySerializedAs("m_TexReplayButtonUp")]
		public Texture2D replayButtonUpTexture;

		private LevelController levelController;
		private Level chosenLevel;

		[FormerlySerializedAs("m_ChosenPtoID")]
		public string chosenLevelId;

		[FormerlySerializedAs("m_Mouse")]
		public MouseController mouseController;

		public LevelInfo m_LvlInfo;
		public ButtonFunEval2 m_BtFun;

		/// <summary>
		/// Size of the level label drawn in InternalOnGUI outside the production build. With 0 the
		/// label is not drawn; with 1 it is drawn only while the help panel is open; with a value
		/// above 1 it is always drawn.
		/// </summary>
		public static int levelNameSize = 1;
		/// <summary>
		/// Tutorial started by InternalStart only when there is no current level status and this
		/// name is set.
		/// </summary>
		public string m_DebugTutoName = "";
		/// <summary>
		/// Set true by OnLevelComplete and reset in InternalStart. It decides whether back and
		/// replay save progress, whether the end-chapter laser check runs, and whether the intro's
		/// goal-decrease steps still act.
		/// </summary>
		private bool isLevelComplete = false;
		private const float tempo = 0.3f;
		/// <summary>
		/// Time.time when the win menu was first drawn. Zero means it has not been drawn yet, so
		/// DrawMenuWin stamps it on its first call and every slot animation is timed from it.
		/// </summary>
		private float startMenuWinTime = 0;
		/// <summary>
		/// Seconds between win-menu animation stages. Each slot slides in after one delay, and each
		/// star starts one delay per slot index later, then animates after one more delay.
		/// </summary>
		private const float delayBetweenStars = 0.3f;

		/// <summary>
		/// The three layout lists below are filled once in InternalStart, one entry per slot,
		/// indexed 0 to starCount - 1 by DrawMenuWinSlot.
		/// </summary>
		private readonly List<Rect> winStarRects = new List<Rect>();
		private readonly List<Rect> winSlotRects = new List<Rect>();
		private readonly List<Rect> winLabelRects = new List<Rect>();
		/// <summary>
		/// One flag per slot. DrawMenuWinSlot plays starSound for a slot only while its flag is
		/// false, then sets it to true.
		/// </summary>
		private readonly List<bool> hasStarSoundPlayed = new List<bool>();
		private Texture2D winStarTexture;
		private Texture2D winSlotTexture;
		private AudioClip starSound;
		private Texture2D playHarderButtonTexture;
		private readonly int starCount = 3;
		/// <summary>
		/// Stars earned in this play. Index 0 is completion, 1 is meeting nbMovesMin2 and 2 is
		/// meeting nbMovesMin1. OnLevelComplete fills the list and DrawMenuWin reads all three
		/// entries.
		/// </summary>
		private readonly LevelResult levelResult = new LevelResult();
		private string levelNumber = "";
		private string chapterNumber = "";
		/// <summary>
		/// Won-level count taken at start; CheckIsTimeToShowRateApp compares against it and
		/// refreshes it.
		/// </summary>
		private int lastLevelsCompleteCount;
		private ActionEndLevel endLevelAction;
		private Polydex.Polydex polydex;
		/// <summary>
		/// Replay button hit area, computed in CreateReplayLevelButton as a shrunken and shifted
		/// copy of the button rect.
		/// </summary>
		[FormerlySerializedAs("m_InputableRct")] public Rect inputRect = new Rect(0f, 0f, 0f, 0f);

		class LevelResult
		{
			public readonly List<bool> stars = new List<bool>();
		}

		/// <summary>
		/// Snapshot sent to GamingStatsMgr at level end. It holds the current level's position
		/// across the whole book, how many levels are done, and that count as a fraction of all
		/// levels.
		/// </summary>
		public class LevelProgress
		{
			public int currentLevelIndex;
			public int levelsCompletedCount;
			public float gameCompletionPercentage;
		}

		/// <summary>
		/// Must run after chosenLevel is set. It loads the level into the controller, then clears
		/// the element graph's shape actions.
		/// </summary>
		private void InitializeChosenLevel()
		{
			levelController.Load(chosenLevel);
			levelController.elementGraphManager.ClearShapeActions();
		}

		/// <summary>
		/// Step order matters here. levelController is created before InitShepherd, which hands a
		/// shepherd to its Polydex, and before the level is loaded. The back button is created
		/// before its handlers are swapped, and the popups are placed only after both buttons
		/// exist.
		/// </summary>
		protected override void InternalStart()
		{
			// chapterNo is the zero-based index of the current chapter in the book, so
			// InitShepherd receives 1 for the first chapter.
			string chapterName = LevelManager.Instance.currentChapter.name;
			int chapterNo = LevelManager.Instance.currentBook.GetIndex(chapterName);

			isLevelComplete = false;
			FadeLevelManager.Instance.gameObject.GetComponent<FadeLevelAnim>().texture = (Texture2D)Resources.Load("Skin/Picmin/Fond/fond");
			base.InternalStart();

			levelController = new LevelController(ProgressionStatusManager, fontManager, ProfileContext.Polydex);
			InitShepherd(chapterNo + 1);
			levelStatus = ProgressionStatusManager.Instance.currentLevel;
			string id = levelStatus.id;
			chosenLevelId = id;

			// When the level menu's bank is set, the level comes straight from LevelBank.
			// Otherwise it is also stored in BT_Level.ToLoad before being used.
			if (ScMenuLevel.levelBank != null)
			{
				chosenLevel = LevelBank.Instance.GetLevel(chosenLevelId);
			}
			else
			{
				World.BT_Level.ToLoad = LevelBank.Instance.GetLevel(chosenLevelId);
				chosenLevel = World.BT_Level.ToLoad;
			}

			InitializeChosenLevel();
			// Enables camera zoom and pan, which OnOpenPopup turns off and OnClosePopup turns back
			// on. Both special-move settings are set to 2.
			MouseController.m_ZoomControl = true;
			MouseController.m_MoveControl = true;
			MouseController.m_SpecialMoveMouseInput = 2;
			MouseController.m_SpecialMoveNbrTouch = 2;

			// The level's own tutorial is started later, by the intro series built in
			// InitBubbleGoal. Only the debug tutorial name is started here.
			tutorialManager = new TutorialManager();

			if (levelStatus == null && m_DebugTutoName != "")
			{
				tutorialManager.StartTutorial(m_DebugTutoName);
			}

			mouseController = MouseController.Instance;

			// The back button returns to the world map when it is enabled, otherwise to the level
			// menu.
			if (ScWorldMap.EnableWorldMap)
			{
				CreateScBackButton("ScWorldMap");
			}
			else
			{
				CreateScBackButton("ScMenuLevel");
			}

			// Places the back button in the top-left corner with the menu texture for all three
			// states. The pixel inset offsets it by half its size, plus 22 pixels vertically.
			if (backButton != null)
			{
				backButton.Position = new Vector2(0, 0);
				backButton.texture = backButton.clickTexture = backButton.greyedTexture = (Texture2D)Resources.Load("Images/Buttons/BtnMenu");
				backButton.Size = new Vector2(backButton.texture.width, backButton.texture.height);
				backButton.PixelInset = new Vector2(backButton.Size.x / 2, 22 + backButton.Size.y / 2);
			}

			CreateReplayLevelButton();
			switchModeComboTexture = Resources.Load("Images/Buttons/BtChangeMode") as Texture2D;
			switchModeRuleTexture = Resources.Load("Images/Buttons/BtChangeMode") as Texture2D;
			switchModeButton = new Button("SwitchMode", new Rect(73, 210, 85, 87), switchModeComboTexture, null, null);
			SetSwitchModeButtonTexture();
			// Each click flips the controller between Combo and Rule input, then refreshes the
			// texture so it matches the new mode.
			switchModeButton.InputUp += delegate
			{
				levelController.SetInputMode((levelController.inputMode != LevelController.InputMode.Combo) ? LevelController.InputMode.Combo : LevelController.InputMode.Rule);
				SetSwitchModeButtonTexture();
			};

			//start menu win
			winRect.x = 200;
			winRect.y = 200;
			winRect.width = 200;
			winRect.height = 80;

			loseRect.x = 600;
			loseRect.y = 200;
			loseRect.width = 200;
			loseRect.height = 80;

			// init rays fx
			godRaysFx1 = GameObject.Find("FxGodRay");
			godRaysFx2 = GameObject.Find("FxGodRayPrecis");

			CheckGodRaysFx();

			winStarTexture = Resources.Load("Images/MenuWin/Star") as Texture2D;
			winSlotTexture = Resources.Load("Images/MenuWin/VictorySlot") as Texture2D;
			playHarderButtonTexture = (Texture2D)Resources.Load("Images/MenuWin/Next");
			starSound = Resources.Load("Sounds/Menu/Win_scale") as AudioClip;

			// Adjacent slots overlap by 20% of a slot's width. For a 200-pixel slot and 3 slots:
			// 600 - 200 * 0.2 * 2 = 520, which is the span from the first slot's left edge to the
			// last slot's right edge.
			float totalSlotWidth = winSlotTexture.width * starCount - winSlotTexture.width * 0.19999999f * (starCount - 1);

			for (int i = 0; i < starCount; i++)
			{
				// Slots are centred horizontally on the reference screen and spaced 0.8 widths
				// apart, 265 units above its bottom. With a 200-pixel slot they start 260 left of
				// centre, at offsets 0, 160 and 320.
				Rect slotRect = new Rect(GUIUtility.RefScreen.x / 2 - totalSlotWidth / 2 + i * winSlotTexture.width * 0.8f, GUIUtility.RefScreen.y - 265f, winSlotTexture.width, winSlotTexture.height);
				winSlotRects.Add(slotRect);

				// The star keeps the slot's origin but uses the star texture's size, shifted 19
				// right and 135 down inside the slot.
				Rect starRect = new Rect(slotRect)
				{
					width = winStarTexture.width,
					height = winStarTexture.height
				};
				starRect.x += 19f;
				starRect.y += 135f;
				winStarRects.Add(starRect);

				// The label is a square 60% of the slot's width, centred horizontally on the slot
				// and 25 below its top.
				Rect labelRect = new Rect(slotRect);
				labelRect.width *= 0.6f;
				labelRect.height = labelRect.width;
				labelRect.x = slotRect.center.x - labelRect.width / 2;
				labelRect.y += 25f;
				winLabelRects.Add(labelRect);
				hasStarSoundPlayed.Add(true);
			}

			// The simplified win menu shows no star slots, so both delays are dropped and the end
			// buttons appear as soon as the level is won.
			if (this.UseSimplifiedMenuWin())
			{
				this.waitForEndOfLevel = 0;
				this.waitForEndOfLevelButtons = 0;
			}

			GoalIntro();
			SetActivePolydex(true);

			//name Level
			levelNumber = getNumberOfLevel().ToString();
			chapterNumber = getNumberOfChapter().ToString();

			//events register
			backButton.InputUp -= CallOnButtonBackPopupButtonClicked;
			backButton.InputUp += delegate
			{
				if (backPopup.GetIsopen() || restartPopup.GetIsopen())
				{
					return;
				}

				backPopup.Open();
			};

			// On open, input and camera control are blocked. If the current tutorial cannot be
			// interrupted, the back action runs, the popup is closed again and the tutorial is
			// forced into game mode. The scale-in animation is then queued.
			backPopup.m_EvtOpen += OnOpenPopup;
			backPopup.m_EvtOpen += delegate
			{
				if (tutorialManager.currentTutorial != null && !tutorialManager.currentTutorial.CanBeInterrupted())
				{
					OnButtonBackClicked();
					backPopup.Close();
					tutorialManager.currentTutorial.ForceInGameMode();
				}
			};
			backPopup.m_EvtOpen += OpenBackPopup;
			backPopup.m_EvtClose += OnClosePopup;
			// Confirming leaves through the base back handler; cancelling just closes the popup,
			// which triggers OnClosePopup through m_EvtClose.
			backPopup.m_EvtOnClickPositiv += CallOnButtonBackPopupButtonClicked;
			backPopup.m_EvtOnClickNegativ += delegate { backPopup.Close(); };

			// The restart popup follows the same open and close pattern as the back popup.
			// Confirming reloads the level and reports the reset to GamingStatsMgr.
			restartPopup.m_EvtOpen += OnOpenPopup;
			restartPopup.m_EvtOpen += OnOpenRestart;
			restartPopup.m_EvtClose += OnClosePopup;
			restartPopup.m_EvtOnClickPositiv += OnButtonReplayClicked;
			restartPopup.m_EvtOnClickPositiv += delegate { GamingStatsMgr.GetInstance().NotifyLevelReset(levelController); };
			restartPopup.m_EvtOnClickNegativ += delegate { restartPopup.Close(); };

			// Each popup is moved to the world position of the button that opens it, keeping its
			// own z so its depth is unchanged.
			Vector3 poppos = Vector3.zero;
			poppos = GetWorldPosFromBt(backButton);
			poppos.z = backPopup.transform.position.z;
			backPopup.transform.position = poppos;

			Vector3 poppos2 = Vector3.zero;
			poppos2 = GetWorldPosFromBt(replayLevelButton);
			poppos2.z = restartPopup.transform.position.z;
			restartPopup.transform.position = poppos2;

			// Cached for HandleOnScBackButton, which checks and closes it before any popup.
			polydex = LevelController.instance.Polydex;

			// Baseline for CheckIsTimeToShowRateApp, taken before this level can be won.
			this.lastLevelsCompleteCount = this.UpdateLevelsCompleteCount();

			// The start event carries the level's index across all chapters of the current book,
			// as computed by GetLevelIndexInCurrentDifficulty.
			GamingStatsMgr.GetInstance().NotifyLevelStart(this.levelController, this.GetLevelIndexInCurrentDifficulty(this.levelController.level.name));
		}


		/// <summary>
		/// Walks every level of every chapter in book order. It counts all levels, records the
		/// running index where the current level's id appears, and counts levels won here or done
		/// at another difficulty. Example: two chapters of 5 levels with the current level third in
		/// the second chapter gives currentLevelIndex 7; with 4 levels done, the percentage is 4 /
		/// 10 = 0.4. The index stays -1 if the id is never found.
		/// </summary>
		private LevelProgress CalculateLevelProgress()
		{
			var levelProgress = new LevelProgress
			{
				levelsCompletedCount = 0,
				currentLevelIndex = -1
			};

			int totalLevelCount = 0;
			List<string> chapterNames = LevelManager.Instance.currentBook.chapterNames;
			List<Chapter> chapters = ChapterBank.Instance.GetChapter(chapterNames);
			for (int iChapter = 0, chapterCount = chapters.Count; iChapter < chapterCount; iChapter++)
			{
				ChapterStatus chapterStatus = ProgressionStatusManager.Status.GetOrCreateChapterStatus(chapters[iChapter]);
				// In this loop iLevel holds the chapter's level count and lveCnt is the index
				// being read.
				for (int iLevel = chapterStatus.levels.Count, lveCnt = 0; lveCnt < iLevel; lveCnt++)
				{
					if (chapterStatus.levels[lveCnt].id == levelStatus.id)
					{
						levelProgress.currentLevelIndex = totalLevelCount;
					}

					totalLevelCount++;
					if (chapterStatus.levels[lveCnt].isWon || LevelManager.Instance.LevelIsDoneWithOtherDifficulty(chapterStatus.levels[lveCnt].id))
					{
						levelProgress.levelsCompletedCount++;
					}
				}
			}

			// The count is cast to float before dividing, so the result is a fraction rather than
			// integer division truncated to 0.
			levelProgress.gameCompletionPercentage = (float) levelProgress.levelsCompletedCount / totalLevelCount;

			return levelProgress;
		}

		/// <summary>
		/// Uses the same book-order walk as CalculateLevelProgress but returns the zero-based
		/// position of the given id as soon as it is found. It logs an error and returns -1 when
		/// the id is in no chapter.
		/// </summary>
		private int GetLevelIndexInCurrentDifficulty(string currentLevelId)
		{
			int totalLevelCount = 0;

			List<string> chapterNames = LevelManager.Instance.currentBook.chapterNames;
			List<Chapter> chapters = ChapterBank.Instance.GetChapter(chapterNames);
			for (int iChapter = 0, chapterCount = chapters.Count; iChapter < chapterCount; iChapter++)
			{
				ChapterStatus chapterStatus = ProgressionStatusManager.Status.GetOrCreateChapterStatus(chapters[iChapter]);

				for (int iLevel = 0; iLevel < chapterStatus.levels.Count; iLevel++)
				{
					if (chapterStatus.levels[iLevel].id == currentLevelId)
					{
						return totalLevelCount;
					}

					totalLevelCount++;
				}
			}

			Debug.LogError("CurrentLevelIndexForCurrentDifficulty level not found");

			return -1;
		}

		/// <summary>
		/// Counts only levels flagged isWon in this difficulty's status; levels done at another
		/// difficulty are not included here, unlike CalculateLevelProgress.
		/// </summary>
		private int UpdateLevelsCompleteCount()
		{
			var levelsCompleted = 0;
			List<string> chapterNames = LevelManager.Instance.currentBook.chapterNames;
			List<Chapter> chapters = ChapterBank.Instance.GetChapter(chapterNames);

			for (int iChapter = 0, chapterCount = chapters.Count; iChapter < chapterCount; iChapter++)
			{
				ChapterStatus chapterStatus = ProgressionStatusManager.Status.GetOrCreateChapterStatus(chapters[iChapter]);

				for (int iLevel = 0; iLevel < chapterStatus.levels.Count; iLevel++)
				{
					if (chapterStatus.levels[iLevel].isWon == true)
					{
						levelsCompleted++;

					}
				}
			}

			return levelsCompleted;
		}

		/// <summary>
		/// Returns true only on the call where the won count goes from 4 or fewer to more than 4.
		/// Example: 4 won at start and this win makes 5, so the result is true and the cache
		/// becomes 5. Any later call then returns false without recounting, and a start with 5 or
		/// more always gives false.
		/// </summary>
		private bool CheckIsTimeToShowRateApp()
		{
			if (this.lastLevelsCompleteCount > 4)
			{
				return false;
			}

			this.lastLevelsCompleteCount = this.UpdateLevelsCompleteCount();

			return this.lastLevelsCompleteCount > 4;
		}

		/// <summary>
		/// Device back is handled in priority order: Polydex, help panel, back popup, restart
		/// popup, and only then leaving the screen. It returns true whenever the press was consumed
		/// or the scene is already leaving.
		/// </summary>
		protected override bool HandleOnScBackButton()
		{
			if (IsLeavingScene())
			{
				return true;
			}

			if (IsUserTriggersBack())
			{
				if (polydex.IsOpened())
				{
					polydex.OnBackButton();
				}
				else if (LevelController.instance.helpManager.GetIsOpen())
				{
					LevelController.instance.helpManager.Close();
				}
				else if (backPopup.GetIsopen())
				{
					OnClosePopup();
					backPopup.Close();
				}
				else if (restartPopup.GetIsopen())
				{
					OnClosePopup();
					restartPopup.Close();
				}
				else
				{
					this.OnButtonBackClicked();
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Converts the button's GUI rect centre to a world point. y is flipped against the
		/// standard screen height because GUI and screen origins differ, the point is scaled to the
		/// real screen, and it is projected through "Main Camera" at depth 0.
		/// </summary>
		private Vector3 GetWorldPosFromBt(Button _bt)
		{
			GameObject o = GameObject.Find("Main Camera");
			Vector2 pos = _bt.GetRect().center;
			pos.y = ScreenManager.ScreenStandard.height - pos.y;
			pos = GUIUtility.AdaptToScreen(pos);
			return o.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0));
		}

		// Intro Goal
		void GoalIntro()
		{
			// Builds a single series. In Combo mode the foreground fades in, 1 second passes, and
			// the background fades in. The series then restores the points, adds 2 to the
			// collision counter and, in Combo mode, starts the goal bubbles; its last step
			// initialises shape properties.
			if (ComboManager.instance.goalManager.comboGoals.Count >= 0)
			{
				// Test intro.
				if (levelController.level.inputMode == LevelController.InputMode.Combo)
				{
					// In Combo mode both layers start at alpha 0, so the fades queued below bring
					// them in. Other modes start fully visible and queue no fade.
					levelController.elementGraphManager.alphaForeground = 0;
					levelController.elementGraphManager.alphaBackGround = 0;
				}
				else
				{
					levelController.elementGraphManager.alphaForeground = 1f;
					levelController.elementGraphManager.alphaBackGround = 1f;
				}

				// Points stay minimized for the whole intro; the first delegate in the series sets
				// them back to normal.
				levelController.elementGraphManager.SetAllPntMinimizedValue(true);

				ActionSerie Serie = new ActionSerie();
				ActionParallel Parallel = new ActionParallel();
				ActionDelegate actionDelegate = new ActionDelegate();

				actionDelegate.StartActionEvent += delegate
				{
					levelController.elementGraphManager.SetAllPntMinimizedValue(false);

					levelController.elementGraphManager.elementColorCollisionManager.m_ComputeCollision += 2;

					if (levelController.level.inputMode == LevelController.InputMode.Combo)
					{
						InitBubbleGoal();
						levelController.Polydex.InitBubbleGoal();
					}
                };

				// Foreground and background each fade from 0 to 1 over 0.7s. They are only added
				// to the series in Combo mode, where their alpha starts at 0 (set above); in other
				// modes alpha is 1 from the start.
				ActionInterpolate ActInt0 = new ActionInterpolate(InterpolationUtility.Equations.Linear, 0f, 1f, 0.7f);
				ActInt0.updateValueCallback += delegate
				{
					levelController.elementGraphManager.alphaForeground = ActInt0.GetValue();
				};
				ActionInterpolate ActInt = new ActionInterpolate(InterpolationUtility.Equations.Linear, 0f, 1f, 0.7f);
				ActInt.updateValueCallback += delegate
				{
					levelController.elementGraphManager.alphaBackGround = ActInt.GetValue();
				};

				if (levelController.level.inputMode == LevelController.InputMode.Combo)
				{
					Serie.AddAction(ActInt0);
					Serie.AddAction(new ActionWait(1f));
				}

				Serie.AddAction(Parallel);

				if (levelController.level.inputMode == LevelController.InputMode.Combo)
				{
					Serie.AddAction(ActInt);
				}

				Serie.AddAction(actionDelegate);

				ActionDelegate actionDelegate2 = new ActionDelegate();
				actionDelegate2.StartActionEvent += delegate {
					levelController.elementGraphManager.InitShapeProperties();
                };
				Serie.AddAction(actionDelegate2);

				// The action manager runs the series, so nothing above takes effect until it is
				// added here.
				levelController.actionManager.Add(Serie);
			}
		}

		private bool LevelHasTutorial()
		{
			return this.chosenLevel.tutoName != "";
		}

		/// <summary>
		/// Tallies the level's shapes into goals. Each existing goal takes every shape of its type
		/// into m_Nb; the shapes left over are grouped by type into new goals that use the group id
		/// of the first shape in the group. Example: goals [Triangle] and shapes T, T, S, S, C give
		/// Triangle +2, a new Square goal of 2 and a Circle goal of 1.
		/// </summary>
		private void InitBubbleGoal()
		{
			// Combo input stays blocked until the delegate near the end of the ActS series clears
			// it.
			ComboManager.instance.inputManager.blockInput = true;
			List<ComboGoalManager.ComboGoal> Goals = ComboManager.instance.goalManager.comboGoals;

			// Resets the static bubble count and list before this level's bubbles are created.
			ActionBulleGoal.m_NbrBubble = 0;
			ActionBulleGoal.m_LGoalBubble.Clear();
			ActionParallel ActP = new ActionParallel();

			// Parsing Goals
			List<ElementShapeBase> ShapeList = levelController.elementGraphManager.GetElementFromType<ElementShapeBase>();
			for (int i = 0; i < Goals.Count; i++)
			{
				for (int iShapeList = 0; iShapeList < ShapeList.Count; iShapeList++)
				{
					ComboGoalManager.ComboType t = ComboGoalManager.ComboTypeFromElementName(ShapeList[iShapeList].m_NameElt);
					if (Goals[i].descriptor.type == t)
					{
						Goals[i].descriptor.m_Nb++;
						ShapeList.RemoveAt(iShapeList);
						// Step back after RemoveAt so the shape that slides into this index is not
						// skipped.
						iShapeList--;
					}
				}
			}
			while (ShapeList.Count > 0)
			{
				ComboGoalManager.ComboType t = ComboGoalManager.ComboTypeFromElementName(ShapeList[0].m_NameElt);
				ComboGoalManager.ComboGoal CG = new ComboGoalManager.ComboGoal(new ComboGoalManager.ComboDescriptor(t, 1, ShapeList[0].m_GroupID));
				ShapeList.RemoveAt(0);
				for (int j = 0; j < ShapeList.Count; j++)
				{
					if (ComboGoalManager.ComboTypeFromElementName(ShapeList[j].m_NameElt) == t)
					{
						CG.descriptor.m_Nb++;
						ShapeList.RemoveAt(j);
						j--;
					}
				}
				Goals.Add(CG);
			}

			List<ComboGoalManager.ComboDescriptor> LDesc = new List<ComboGoalManager.ComboDescriptor>();
			for (int i = 0; i < Goals.Count; i++)
			{
				LDesc.Add(Goals[i].descriptor);
			}
			// The goal manager receives every descriptor, including the goals just created for
			// leftover shapes.
			ComboManager.instance.goalManager.InitGoal(LDesc);

			for (int i = 0; i < Goals.Count; i++)
			{
				ActP.AddAction(new ActionBulleGoal(Goals[i].descriptor.type, Goals[i].descriptor.m_Nb, ActionBulleGoal.BubbleState.Intro));
			}

			levelController.actionManager.Add(ActP);
            ActionSerie ActS = new ActionSerie();

			// Init Combo
			int ChapterNumber = ScWorldMap.CurrentChapterNumber;
			// Fetched again because the earlier list was emptied while tallying.
			ShapeList = levelController.elementGraphManager.GetElementFromType<ElementShapeBase>();

			float DelayBeforeStart = 0f;
			// Spreads 1 second across the shapes, or 2 seconds in chapter 0. Example: 4 shapes
			// gives 0.25 s between shapes, or 0.5 s in chapter 0. With no shapes the value is
			// never used, because every wait that uses it sits inside the shape loop or the count
			// check.
			float combodelay = 1f / ShapeList.Count;

			// Chapter 0 also adds a 2-second initial wait before the bubbles switch to game state.
			if (ChapterNumber == 0)
			{
				DelayBeforeStart = 2f;
				combodelay = 2f / ShapeList.Count;
			}

			// Runs the wait and a check side by side. As soon as the player touches something, or
			// the delay has passed, the check sets the wait's length to 0, so a touch cuts the
			// initial pause short.
			ActionParallel ActionPCheckFinger = new ActionParallel();

			ActionWait ActW = new ActionWait(DelayBeforeStart);

			ActionDelegate ActDel = new ActionDelegate();
			ActDel.DoActionEvent += delegate
			{
				bool returnVar = true;
				if (MouseFinger.IsTouchingSomething() || Time.time - ActW.startTime > DelayBeforeStart)
				{
					returnVar = false;
					ActW.waitLength = 0;
				}

				return returnVar;
			};

			ActionPCheckFinger.AddAction(ActW);
			ActionPCheckFinger.AddAction(ActDel);

			ActS.AddAction(ActionPCheckFinger);

			// Switches each bubble from Intro to InGame state, one step per bubble. The bubble is
			// copied to a loop-local variable so each delegate keeps its own bubble.
			for (int i = 0; i < ActionBulleGoal.m_LGoalBubble.Count; i++)
			{
				ActionBulleGoal ACtBG = ActionBulleGoal.m_LGoalBubble[i];
				ActionDelegate ActD = new ActionDelegate();
				ActD.StartActionEvent += delegate
				{
					ACtBG.ChangeState(ActionBulleGoal.BubbleState.InGame);
				};
				ActS.AddAction(ActD);
			}

			ActS.AddAction(new ActionWait(1f));

			// After a 1-second pause, input is unblocked and the level's tutorial starts, if it
			// has one.
			ActionDelegate actionDelegate2 = new ActionDelegate();
			actionDelegate2.StartActionEvent += delegate {
				ComboManager.instance.inputManager.blockInput = false;

				if (this.LevelHasTutorial())
				{
					this.tutorialManager.StartTutorial(this.chosenLevel.tutoName);
				}
			};
			ActS.AddAction(actionDelegate2);

			// For levels with a tutorial, adds a step that looks up the running screen through
			// ScBase.m_ScBaseInst. The step returns true while that screen's current tutorial
			// cannot be interrupted.
			if (this.LevelHasTutorial())
			{
				ActionDelegate actionDelegate3 = new ActionDelegate();
				actionDelegate3.DoActionEvent += delegate
				{
					if (ScBase.m_ScBaseInst as ScPlayLevel != null && (ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager.currentTutorial != null && !(ScBase.m_ScBaseInst as ScPlayLevel).tutorialManager.currentTutorial.CanBeInterrupted())
					{
						return true;
					}

					return false;
				};
				ActS.AddAction(actionDelegate3);
			}

			// Plays each shape once: its goal progress is computed and a combo context is opened
			// on it, with combodelay between shapes. One more wait follows before the context is
			// cancelled.
			for (int i = 0; i < ShapeList.Count; i++)
			{
				ElementBase e = ShapeList[i];
				ActionDelegate ActD = new ActionDelegate();
				ActD.StartActionEvent += delegate
				{
					ComboManager.instance.goalManager.ComputeGoalComplete(e, 1, false);
					ComboManager.instance.contextManager.InitNewContext(new [] { e });
				};
				ActS.AddAction(ActD);
				if (i + 1 < ShapeList.Count)
				{
					ActS.AddAction(new ActionWait(combodelay));
				}
			}

			if (ShapeList.Count > 0)
			{
				ActS.AddAction(new ActionWait(combodelay));
				ActionDelegate actionDelegate = new ActionDelegate();
				actionDelegate.StartActionEvent += delegate
				{
					ComboManager.instance.contextManager.CancelCurrentContext();
				};
				ActS.AddAction(actionDelegate);
			}
			ActS.AddAction(new ActionWait(1f));

			// Update Goal
			for (int i = 0; i < this.chosenLevel.goals.Count; i++)
			{
				// For each level goal, decreases both its bubble and its Polydex bubble. The step
				// does nothing once the level is complete, and a type without a bubble is skipped.
				ComboGoalManager.ComboDescriptor Desc = this.chosenLevel.goals[i];
				ActionDelegate ActD = new ActionDelegate();
				ActD.StartActionEvent += delegate
				{
					if (!this.isLevelComplete)
					{
						ActionBulleGoal Act = ActionBulleGoal.GetActGoalFromType(Desc.type);

						if (Act != null)
						{
							Act.ComputeActionDecrease(true);
						}

						ActionBulleGoal ActB = ActionBulleGoal.GetActPolydexGoalFromType(Desc.type);

						if (ActB != null)
						{
							ActB.ComputeActionDecrease(true);
						}
                    }
				};
				ActS.AddAction(ActD);
			}

			levelController.actionManager.Add(ActS);
		}

		/// <summary>
		/// Once the level is complete, every HUD character is in the jump-win state, and there is
		/// no next level, this activates the ultra laser and queues the end buttons. The
		/// activeInHierarchy check makes this happen once.
		/// </summary>
		void CheckForEndChapterFX()
		{
			if (this.isLevelComplete)
			{
				// if all characters are jump, check for ultraLaser
				List<ElementCharacterBase> lCharHud = ElementCharacterManager.Instance.GetLHUDCharacter();
				if (lCharHud.Count > 0)
				{
					bool b = true;
					for (int i = 0; i < lCharHud.Count; i++)
					{
						if (!(lCharHud[i].GetBehavior().GetCurrentState() is CharacterBehaviourStateJumpWin))
						{
							b = false;
							break;
						}
					}

					if (b && !this.ultraLaser.activeInHierarchy && ProgressionStatusManager.Instance.GetNextCurrentLevel() == null)
					{
						this.ultraLaser.SetActive(true);
						this.CreateNextLevelButtons();
					}
				}
			}
		}

		/// <summary>
		/// Advances the level first, so the state checks below see this frame's result.
		/// </summary>
		protected override void InternalUpdate()
		{
            levelController.Update();

			this.CheckForEndChapterFX();

			if (this.tutorialManager != null)
			{
				// The tutorial advances only while it blocks input or on a drag-end mouse event.
				if (this.tutorialManager.IsBlocking() || (this.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragEnd))
				{
					this.tutorialManager.Update();
				}
			}

			// After the button delay following a win, the end buttons are created if there is a
			// next level, and the wallet animation starts. CreateNextLevelButtons queues its
			// action only once.
			if (this.levelController.state == LevelController.State.Won && Time.time > this.levelController.stateTime + this.waitForEndOfLevelButtons)
			{
				if (this.nextLevelEasierButton == null || this.nextLevelSameButton == null || this.nextLevelHarderButton == null)
				{
					if (ProgressionStatusManager.Instance.GetNextCurrentLevel() != null)
					{
						this.CreateNextLevelButtons();
					}

					this.levelController.wallet.StartAnimation();
				}

				// Show Fun Button Here !
				if (AppStatusManager.m_ShowFunFactorMenu)
				{
					// With the fun-factor flag on, a rating button is built and registered. Its
					// update callback copies the slider value into m_LvlInfo.
					m_LvlInfo = new LevelInfo();
					m_LvlInfo.levelId = LevelManager.Instance.currentBook.name + " " + LevelManager.Instance.currentChapter.name + " " + LevelManager.Instance.currentLevel.name;

					m_BtFun = new ButtonFunEval2(new Vector2(0.5f, 0.925f), OnButtonFunClicked);

					m_BtFun.Position = new Vector2(0.5f, 0.925f);
					m_BtFun.PixelInset += new Vector2(-165, 0f);
					m_BtFun.onUpdate += delegate
					{
						m_LvlInfo.funFactor = m_BtFun.GetValue();
					};

					ButtonManager.Instance.AddButton(m_BtFun, "");
				}
			}

			// While a tutorial runs, the back button is active only if that tutorial can be
			// interrupted.
			if (this.backButton != null && this.tutorialManager.currentTutorial != null)
			{
				this.backButton.active = this.tutorialManager.currentTutorial.CanBeInterrupted();
			}
		}

		/// <summary>
		/// Physics-rate updates go to the base screen, then the level, then the tutorial.
		/// </summary>
		protected override void InternalFixedUpdate()
		{
			base.InternalFixedUpdate();

			levelController.FixedUpdate();

			if (tutorialManager != null)
			{
				tutorialManager.FixedUpdate();
			}
		}

		/// <summary>
		/// Returns the 1-based position of the chosen level's name in the current chapter's id
		/// list, or -1 when it is absent.
		/// </summary>
		int getNumberOfLevel()
		{
			for (int i = 0; i < LevelManager.Instance.currentChapter.levelIds.Count; i++)
			{
				if (LevelManager.Instance.currentChapter.levelIds[i] == this.chosenLevel.name)
				{
					return i + 1;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the 1-based position of the current chapter in the book, or -1 when it is
		/// absent.
		/// </summary>
		int getNumberOfChapter()
		{
			for (int i = 0; i < LevelManager.Instance.currentBook.chapterNames.Count; i++)
			{
				if (LevelManager.Instance.currentBook.chapterNames[i] == LevelManager.Instance.currentChapter.name)
				{
					return i + 1;
				}
			}
			return -1;
		}

		protected override void InternalOnGUI()
		{
            levelController.OnGUI();

			if (tutorialManager != null)
			{
				tutorialManager.OnGUI();
			}

			// Takes the first character of the difficulty's name. Example: with initial D, chapter
			// 2 and level 3, the short label reads "D2.3".
			string diffTxt = ProgressionStatusManager.Status.Difficulty.ToString().Substring(0, 1);
			//draw Level name
			if (AppStatusManager.m_ProdVersion == false && levelNameSize > 0)
			{
				if ((levelController.helpManager != null && levelController.helpManager.GetIsOpen()) || levelNameSize > 1)
				{
					fontManager.GUILabel(GUIUtility.AdaptToScreenR(new Rect(120, 0f, Screen.width - 120, 100)), "Chap : " + diffTxt + chapterNumber + " (" + LevelManager.Instance.currentChapter.name + ")" + ", Lvl : " + levelNumber + " (" + chosenLevel.name + ")", levelNameSize, TextAnchor.UpperLeft, false);
				}
			}
			else if (levelController.helpManager != null && levelController.helpManager.GetIsOpen())
			{
				fontManager.GUILabel(GUIUtility.AdaptToScreenR(new Rect(120, 0f, Screen.width - 120, 100)), "" + diffTxt + chapterNumber + "." + levelNumber, levelNameSize, TextAnchor.UpperLeft, false);
			}

			//menu win
			if (this.levelController.state == LevelController.State.Won && Time.time > levelController.stateTime + waitForEndOfLevel)
			{
				DrawMenuWin();
			}

			// OnGUI runs once per GUI event, so collision drawing and the popup camera render are
			// limited to Repaint to happen once per frame.
			if (Event.current.type == EventType.Repaint)
			{
				if (levelController != null)
				{
					if (levelController.elementGraphManager != null)
					{
						if (levelController.elementGraphManager.elementColorCollisionManager != null)
						{
							levelController.elementGraphManager.elementColorCollisionManager.Draw();
						}
					}
				}

				popupCamera.Render();
			}
		}

		/// <summary>
		/// Writes the in-memory status back under its id before saving, so the saved data includes
		/// this play's stars and win.
		/// </summary>
		void SaveProgress()
		{
			this.ProgressionStatusManager.SetLevelStatus(this.levelStatus.id, this.levelStatus);
			SaveChapterProgress();
		}

		public static void SaveChapterProgress()
		{
			ProgressionStatusManager.Instance.Save();
		}

		/// <summary>
		/// Ignored while the scene is already leaving. It points the world map at the current
		/// chapter, lets the base class go back, saves if the level was won and hides the Polydex.
		/// </summary>
		public override void OnButtonBackClicked(bool _PlaySound = true)
		{
			if (this.IsLeavingScene())
			{
				return;
			}

			ScWorldMap.GoToChapter = ScWorldMap.CurrentChapterNumber;
			base.OnButtonBackClicked(_PlaySound);
			if (isLevelComplete)
			{
				SaveProgress();
			}

			SetActivePolydex(false);
		}

		/// <summary>
		/// Reloads this same scene, which runs InternalStart again; a won level is saved first so
		/// the result is kept.
		/// </summary>
		void OnButtonReplayClicked()
		{
			AudioManager.PlayClip2D("Sounds/Menu/Restart", 1f, false);
			if (isLevelComplete)
			{
				SaveProgress();
			}
			LoadLevel("ScPlayLevel");
		}

		private void SetSwitchModeButtonTexture()
		{
			// In Combo mode the button shows the Rule texture, and otherwise the Combo texture.
			this.switchModeButton.texture = (this.levelController.inputMode == LevelController.InputMode.Combo) ? this.switchModeRuleTexture : this.switchModeComboTexture;
		}

		/// <summary>
		/// Creates the button only if none named "Replay" exists. It anchors the button at the
		/// top-right, with an inset of half its size, and hides it while a tutorial is running.
		/// </summary>
		protected void CreateReplayLevelButton()
		{
			replayButtonUpTexture = (Texture2D)Resources.Load("Images/Buttons/BtnRestart");
			int width = replayButtonUpTexture.width;
			int height = replayButtonUpTexture.height;

			if (ButtonManager.Instance.GetButton("Replay") == null)
			{
				Vector2 position = new Vector2(1, 0.01f);
				Vector2 size = new Vector2(width, height);

				replayLevelButton = new Button("Replay", position, size, replayButtonUpTexture);
				replayLevelButton.PixelInset = new Vector2(-size.x / 2f, size.y / 2);

				replayLevelButton.InputUp += delegate
				{
					if (backPopup.GetIsopen() || restartPopup.GetIsopen())
					{
						return;
					}
					restartPopup.Open();
				};
				ButtonManager.Instance.AddButton(replayLevelButton);

				if (this.tutorialManager.currentTutorial != null)
				{
					replayLevelButton.IsVisible = false;
				}

				// The hit area is zoomed to 0.6 and moved 1/16 of the button size right and up.
				// Example: a 128-pixel button shifts by 8.
				inputRect = replayLevelButton.GetRect();
				inputRect = GeometryUtility.ZoomRect(inputRect, 0.6f);
				inputRect.x += replayLevelButton.Size.x / 16;
				inputRect.y -= replayLevelButton.Size.y / 16;
				replayLevelButton.inputRect = inputRect;
				replayLevelButton.useInputRect = true;
			}
		}

		/// <summary>
		/// Draws one slot, its star if won, and its label.
		/// </summary>
		void DrawMenuWinSlot(int _i, bool _IsWon, string _Str = "")
		{
			// The slot slides up from 600 below during the second delay after the menu opens.
			// Example: 0.45 s after opening, t is 0.5 and the offset is 300.
			float t = (Time.time - startMenuWinTime - delayBetweenStars) / delayBetweenStars;

			Rect slotRect = new Rect(winSlotRects[_i]);
			Rect labelRect = new Rect(winLabelRects[_i]);

			if (t < 1)
			{
				slotRect.y += (1 - t) * 600f;
				labelRect.y += (1 - t) * 600f;
			}

			GUI.DrawTexture(GUIUtility.AdaptToScreenR(slotRect), winSlotTexture);
			if (_IsWon == true)
			{
				// Slot i's star starts at (i + 1) delays and lands one delay later, sliding from
				// 200 right and 600 below. Example: star 0 lands 0.9 s after the menu opens. The
				// sound is played once, after landing.
				float startTimeSlot = startMenuWinTime + (_i + 1) * delayBetweenStars;

				if (Time.time >= startTimeSlot)
				{
					t = ((Time.time - startTimeSlot) - delayBetweenStars) / delayBetweenStars;

					Rect starRect = new Rect(winStarRects[_i]);

					if (t < 1)
					{
						starRect.x += (1 - t) * 200f;
						starRect.y += (1 - t) * 600f;
					}
					else if (hasStarSoundPlayed[_i] == false && starSound != null)
					{
						AudioManager.PlayClip2D(starSound, 1f, false);

						hasStarSoundPlayed[_i] = true;
					}

					GUI.DrawTexture(GUIUtility.AdaptToScreenR(starRect), winStarTexture);
				}
			}

			// The label is drawn in the "Slappy" style, then the default style is restored for
			// later GUI calls.
			fontManager.SetStyle("Slappy");
			fontManager.GUILabel(GUIUtility.AdaptToScreenR(labelRect), _Str, 2, TextAnchor.MiddleCenter, false);
			fontManager.SetDefaultStyle();
		}

		/// <summary>
		/// Combo-mode levels and levels with the switch-mode button skip the star slots and the win
		/// delays.
		/// </summary>
		private bool UseSimplifiedMenuWin()
		{
			return this.levelController.level.inputMode == LevelController.InputMode.Combo || this.levelController.level.useSwitchModeButton;
		}

		/// <summary>
		/// Three slots: completion, the nbMovesMin2 target and the nbMovesMin1 target. The slot
		/// calls read levelResult.stars, which OnLevelComplete fills with three entries. Example: a
		/// target of 1 reads "1 move".
		/// </summary>
		void DrawMenuWin()
		{
			if (startMenuWinTime == 0)
			{
                startMenuWinTime = Time.time;
            }

			if (this.UseSimplifiedMenuWin())
			{
				return;
			}

			int slotCount = 0;
			DrawMenuWinSlot(slotCount, levelResult.stars[slotCount], "Level complete");

			slotCount++;

			int moves = chosenLevel.nbMovesMin2;
			string moveTxt = moves == 1 ? " move" : " moves";
			string Strmoves = moves.ToString() + moveTxt;
			DrawMenuWinSlot(slotCount, levelResult.stars[slotCount], Strmoves);

			slotCount++;

			moves = chosenLevel.nbMovesMin1;
			moveTxt = moves == 1 ? " move" : " moves";
			Strmoves = moves.ToString() + moveTxt;
			DrawMenuWinSlot(slotCount, levelResult.stars[slotCount], Strmoves);

			slotCount++;
		}

		public enum WantedDifficulty
		{
			Same,
			Easier,
			Harder,
		}

		/// <summary>
		/// Queues ActionEndLevel only when no button named PlayNext is registered. Its delegate
		/// continues with the Same difficulty.
		/// </summary>
		protected void CreateNextLevelButtons()
		{
			if (ButtonManager.Instance.GetButton("PlayNext") == null)
			{
				ActionDelegate actionDelegate = new ActionDelegate();
				actionDelegate.StartActionEvent += delegate {
					OnButtonPlayNextClicked(WantedDifficulty.Same);
				};

				this.endLevelAction = new ActionEndLevel(this.starSound, this.playHarderButtonTexture, this.UseSimplifiedMenuWin(), actionDelegate);
				LevelController.instance.actionManager.Add(this.endLevelAction);
			}
		}

		void OnButtonFunClicked()
		{
			float value = m_BtFun.GetValue();
		}

		/// <summary>
		/// Stops the combo actions and contexts and blocks input. Each shape's character is moved
		/// into the HUD at its current rect, then jumps to a row slot after a random 0.1 to 0.25 s
		/// wait.
		/// </summary>
		private void CreateCharacterWinAnim()
		{
			// Create Character in the HUD
			Vector2 screenStand = ScreenManager.ScreenStandard.GetSize();
			Vector2 posLast = Vector2.zero;

			// The row is centred 180 from the left when right-handed and mirrored for left-handed
			// players, 30 above the bottom.
			if (ProgressionStatusManager.Status.IsRightHanded)
			{
				posLast = new Vector2(180f, screenStand.y - 30f);
			}
			else
			{
				posLast = new Vector2(screenStand.x - 180f, screenStand.y - 30f);
			}

			float size = 300f;
			float RandomMin = 0.1f;
			float RandomMax = 0.25f;

			List<ActCbSelectBase> LActionCoin = LevelController.instance.actionManager.GetLActFromType<ActCbSelectBase>();
			for (int i = 0; i < LActionCoin.Count; i++)
			{
				LActionCoin[i].Abort();
			}
			ComboDefinitionBank.KillAllActThLFromLAngle();
			ComboDefinitionBank.KillAllActionThunderFromLength();
			ComboManager.instance.contextManager.CancelCurrentContext();
			ComboManager.instance.inputManager.blockInput = true;

			List<ElementShapeBase> L = levelController.elementGraphManager.GetElementFromType<ElementShapeBase>();
			List<ElementCharacterBase> LChar = new List<ElementCharacterBase>();
			for (int i = 0; i < L.Count; i++)
			{
				levelController.elementGraphManager.RemoveShapeActProper(L[i]);

				ElementCharacterBase CharCur = L[i].GetCharacter();
				LChar.Add(L[i].GetCharacter());

				Rect rct = GUIUtility.AdaptRealToStd(CharCur.m_RBody);
				CharCur.InitHUD(rct);
			}
			// Spreads the characters over 300 units. Example: 3 characters give xPad 75, at -75, 0
			// and +75 from the row centre.
			float xPad = size / (LChar.Count + 1);

			ActionSerie ActS = new ActionSerie();

			List<Vector2> LPos = new List<Vector2>();
			for (int i = 0; i < LChar.Count; i++)
			{
				Vector2 posTmp = new Vector2(posLast.x - size / 2 + (i + 1) * xPad, posLast.y);
				LPos.Add(posTmp);
			}

			for (int i = 0; i < LChar.Count; i++)
			{
				Vector2 posTmp = LPos[i];
				ArrayList Params = new ArrayList();
				Params.Add(posTmp);

				ElementCharacterBase Char = LChar[i];
				ActionDelegate actionDelegate = new ActionDelegate();
				actionDelegate.StartActionEvent += delegate
				{
					Char.GetBehavior().SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnJumpToPos), Params);
				};

				float Delay = UnityEngine.Random.Range(RandomMin, RandomMax);
				ActS.AddAction(new ActionWait(Delay));
				ActS.AddAction(actionDelegate);
			}

			LevelController.instance.actionManager.Add(ActS);
		}

		/// <summary>
		/// Records the win and updates the saved status.
		/// </summary>
		public override void OnLevelComplete()
		{
			var bouche = GameObject.Find("Bouche");
			if (bouche != null)
			{
				bouche.GetComponent<Renderer>().enabled = true;
			}

			isLevelComplete = true;
			// Read before isWon is set, so coins are granted only the first time this level is
			// won.
			bool levelWasAlreadyWon = levelStatus.isWon;

			// Example: with nbMovesMin2 = 10, nbMovesMin1 = 7 and 8 moves, the stars are true,
			// true, false.
			levelResult.stars.Add(true);
			levelResult.stars.Add(levelController.moveCounter <= chosenLevel.nbMovesMin2);
			levelResult.stars.Add(levelController.moveCounter <= chosenLevel.nbMovesMin1);

			levelStatus.isWon = true;
			levelStatus.star1 = true;
			// OR with the stored value keeps the best result, so a worse replay never removes a
			// star.
			levelStatus.star2 = levelStatus.star2 || levelResult.stars[1];
			levelStatus.star3 = levelStatus.star3 || levelResult.stars[2];

			if (!levelWasAlreadyWon)
			{
				levelController.wallet.AddCoinsToPlayer();
			}

			// Unlock next level status
			if (ProgressionStatusManager.Instance.GetNextCurrentLevel() != null)
			{
				// This local shadows the field and refers to the next level. It is unlocked here
				// only when it costs no coins.
				LevelStatus levelStatus = ProgressionStatusManager.Instance.GetNextCurrentLevel();
				if (levelStatus.coins == 0)
				{
					levelStatus.locked = false;
				}
			}

			// Saved before the stats report and the win animation.
			SaveProgress();

			GamingStatsMgr.GetInstance().NotifyLevelEnd(this.levelStatus, this.CalculateLevelProgress());

			this.CreateCharacterWinAnim();

			if (levelController.Polydex != null && levelController.Polydex.IsOpened())
			{
				levelController.Polydex.Close();
			}
			if (levelController.helpManager != null)
			{
				if (levelController.helpManager.GetIsOpen())
				{
					levelController.helpManager.m_BtHpOpCl.SimulateClickedUp();
				}
				levelController.helpManager.m_BtHpOpCl.active = false;
			}

			Debug.Log(string.Format("Level Complete : {0}, Total completed levels : {1}", levelStatus.id, ProgressionStatusManager.Instance.Status.TotalCompletedLevels));

			// Persists the changes after the progression save above.
			dataStorageManager.PersistChanges();
		}

		/// <summary>
		/// Handles the next-level button: three outcomes depending on whether a next level exists
		/// and can be played.
		/// </summary>
		void OnButtonPlayNextClicked(WantedDifficulty _Difficulty)
		{
			PlayClickButtonSound();

			if (ProgressionStatusManager.Instance.GetNextCurrentLevel() != null)
			{
				LevelStatus levelStatus = ProgressionStatusManager.Instance.GetNextCurrentLevel();
				// A next level that is free or unlocked is played; otherwise the player returns to
				// the level menu. With no next level the chapter is done, so the world map opens
				// on the current chapter.
				if (levelStatus.coins == 0 || levelStatus.locked == false)
				{
					if (this.appContextServiceLayer.IsRequestRateAppEnabled && this.CheckIsTimeToShowRateApp())
					{
						// Before the rating request, the replay, back and next buttons and the
						// slot rect are set to zero size. This branch itself loads nothing.
						ButtonManager.Instance.GetButton("Replay").Size = Vector2.zero;
						this.backButton.Size = Vector2.zero;
						this.endLevelAction.SlotRect = new Rect(0, 0, 0, 0);
						this.endLevelAction.m_BtNextLvlSame.Size = Vector2.zero;

						// Logs the review result or wraps the error. The subscription is tied to
						// the manager instance passed to AddTo.
						this.appContextServiceLayer.RequestRateApp().Subscribe(x =>
						{
							Debug.Log("requesting review result:" + x);
						}, ex => { Debug.LogException(new Exception("exception requesting review", ex)); }).AddTo(KahootFamilyManager.Instance);
					}
					else
					{
						PlayNextLevel();
					}
					
				}
				else
				{
					LoadLevel("ScMenuLevel");
				}
			}
			else
			{
				ScWorldMap.GoToChapter = ScWorldMap.CurrentChapterNumber;
				ScWorldMap.JustFinishChapter = true;
				LoadLevel("ScWorldMap");
			}
		}

		/// <summary>
		/// Makes the next level current, then reloads this scene so InternalStart picks it up.
		/// </summary>
		private void PlayNextLevel()
		{
			LevelStatus levelStatus = ProgressionStatusManager.Instance.GetNextCurrentLevel();
			ProgressionStatusManager.Instance.LoadAndSetCurrentLevel(levelStatus);
			LoadLevel("ScPlayLevel");
		}

		/// <summary>
		/// Clamps the index to 1–8 for the prefab. Example: 0 gives Shepherd1 and 11 gives
		/// Shepherd8. The side textures use the unclamped index.
		/// </summary>
		void InitShepherd(int _Index)
		{
			GameObject GoSS = GameObject.Find("ShepGo");
			// One instance is placed under ShepGo and a second, separate instance is given to the
			// Polydex.
			GameObject GoS = (GameObject)Resources.Load("Prefabs/Shepherd/Shepherd" + Mathf.Max(1, Mathf.Min(_Index, 8)).ToString());
			GameObject Shep = GameObject.Instantiate(GoS);
			this.levelController.Polydex.SetShepherd(GameObject.Instantiate(GoS));

			// Setting transform.parent keeps the world scale by changing localScale, so the
			// prefab's local scale is restored afterwards.
			Vector3 scale = Shep.transform.localScale;
			Shep.transform.parent = GoSS.transform;
			Shep.transform.localScale = scale;
			Shep.transform.localPosition = Vector3.zero;

			ultraLaser = GameObject.Find("UltraLaser");
			ultraLaser.SetActive(false);

			GameObject GoSD = GameObject.Find("DR");
			GameObject GoSG = GameObject.Find("DL");
			GoSD.GetComponent<Renderer>().material.mainTexture = (Texture2D)Resources.Load("Images/" + _Index.ToString() + "D");
			GoSG.GetComponent<Renderer>().material.mainTexture = (Texture2D)Resources.Load("Images/" + _Index.ToString() + "G");
			GoSD.GetComponent<GUIResize>().Init();
			GoSG.GetComponent<GUIResize>().Init();

			// Left-handed players get the shepherd turned 180° around Y, with every child's z
			// mirrored to keep depth order.
			if (ProgressionStatusManager.Status.IsRightHanded == false)
			{
				Shep.transform.rotation = Quaternion.AngleAxis(180, new Vector3(0f, 1f, 0f));
				ReverseZ(Shep);
			}
		}

		/// <summary>
		/// Negates local z for every descendant, recursing through the whole hierarchy.
		/// </summary>
		void ReverseZ(GameObject _Go)
		{
			foreach (Transform child in _Go.transform)
			{
				Vector3 pos = child.localPosition;
				pos.z *= -1;
				child.localPosition = pos;
				ReverseZ(child.gameObject);
			}
		}

		void OnOpenRestart()
		{
			ComputePopupScale(restartPopup.gameObject);
		}

		void OpenBackPopup()
		{
			ComputePopupScale(backPopup.gameObject);
		}

		/// <summary>
		/// Hides the popup, then queues a parallel action. It reactivates the popup and scales it
		/// from 0 to its scale at call time with an elastic ease over 0.55 s.
		/// </summary>
		public static void ComputePopupScale(GameObject _GO)
		{
			_GO.SetActive(false);
			Vector3 Scl = _GO.transform.localScale;
			ActionInterpolate ActInt = new ActionInterpolate(InterpolationUtility.Equations.ElasticEaseOut, 0, 1, 0.55f);
			ActInt.updateValueCallback += delegate
			{
				_GO.transform.localScale = Scl * ActInt.GetValue();
			};

			ActionDelegate ActD = new ActionDelegate();
			ActD.StartActionEvent += delegate
			{
				_GO.SetActive(true);
			};

			ActionParallel ActP = new ActionParallel();
			ActP.AddAction(ActInt);
			ActP.AddAction(ActD);

			LevelController.instance.actionManager.Add(ActP);
		}

		/// <summary>
		/// While a popup is open, combo input, zoom and pan are blocked. The help panel and Polydex
		/// are closed and their buttons disabled.
		/// </summary>
		void OnOpenPopup()
		{
			ComboManager.instance.inputManager.blockInput = true;
			MouseController.m_ZoomControl = false;
			MouseController.m_MoveControl = false;

			if (levelController.helpManager.GetIsOpen())
			{
				levelController.helpManager.m_BtHpOpCl.SimulateClickedUp();
			}
			if (levelController.Polydex.IsOpened())
			{
				levelController.Polydex.Close();
			}
			
			levelController.helpManager.m_BtHpOpCl.active = false;
			polydexButton.SetActive(false);
		}

		/// <summary>
		/// The help button comes back only if the level is not complete and no tutorial is running
		/// without its bravo. The Polydex button, zoom and pan are always restored.
		/// </summary>
		void OnClosePopup()
		{
			ComboManager.instance.inputManager.blockInput = false;
			bool flag = !isLevelComplete;

			if (this.tutorialManager != null)
			{
				if (this.tutorialManager.currentTutorial != null && !this.tutorialManager.currentTutorial.m_ShowBravo)
				{
					flag = false;
				}
			}

			if (flag)
			{
				this.levelController.helpManager.m_BtHpOpCl.active = true;
			}
			polydexButton.SetActive(true);
			MouseController.m_ZoomControl = true;
			MouseController.m_MoveControl = true;
		}

		/// <summary>
		/// levelController is created in InternalStart, so each link is checked before the
		/// collision manager's late update runs.
		/// </summary>
		private void LateUpdate()
		{
			if (levelController != null &&
				 levelController.elementGraphManager != null &&
				 levelController.elementGraphManager.elementColorCollisionManager != null)
			{
				levelController.elementGraphManager.elementColorCollisionManager.LateUpdate();
			}
		}
	}
}
