/*
 * Builds the world map screen from the profile's progression and the loaded level book. On start
 * it records which levels count as done in another difficulty book. It then either hands control
 * to the intro cinematic, or lays out each chapter's level buttons, lasers, clouds and curves.
 * Every button goes into LAllMapLevel, where fade sequences run by the static ActionManager dim or
 * restore them as chapters scroll; Update ticks that manager each frame. Static fields such as
 * counter, PreviousButtonState, GoToChapter and JustFinishChapter are shared between the placement
 * methods and outside code. Placement order therefore matters, because each button's state depends
 * on the one placed before it.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Utilities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace TalreLin.Geometry.Menus.World
{
	public class ScWorldMap : ScBase
	{
		private Kahoot.Profiles.IProfile profile => ProfileContext.Instance.Profile;
		
		private ProgressionStatusManager ProgressionStatusManager => ProfileContext.Instance.ProgressionStatusManager;
		
		[Inject] private LevelManager levelManager;
		[Inject] private ChapterBank chapterBank;
		
		public GameObject m_Prefab_BTLevel;
		public ChapterSelect m_ChapterSelect;
		public GameObject Prefab_Cloud;
		
		public GameObject ChapterPlane;
		
		public float m_SceneStartTime;
		
		string m_LevelsStatsPath;
		
		/// <summary>
		/// Reset to true for each chapter in SetupMap and cleared by ComputeAllLevelOfChapter once
		/// a button that is not Closed is placed; while it is true, the chapter is blackened and
		/// clouded and its buttons are destroyed.
		/// </summary>
		private bool m_ShowCloud = true;
		/// <summary>
		/// Set only in the just-unlocked laser branch of SetupMap, where it makes InitCloud send
		/// its cloud pieces toward the Spread_ marker.
		/// </summary>
		private bool m_Spread = false;
		/// <summary>
		/// Passed to CreateLevelIcon as lockAll; it holds whether the level placed just before was
		/// won, and starts at true in SetupMap and ActivateChapter.
		/// </summary>
		private bool m_Lastlevelisfinish = true;
		
		/// <summary>
		/// Holds every button created, across all chapters, in placement order, including buttons
		/// later destroyed for hidden chapters.
		/// </summary>
		private readonly List<BT_Level> LAllMapLevel = new List<BT_Level>();
		
		public static bool JustFinishChapter = false;
		
		/// <summary>
		/// -1 means no chapter requested; Update clears both back to -1 after it has acted on
		/// GoToChapter.
		/// </summary>
		public static int GoToChapter = -1, CurrentChapterNumber = -1;
		public static bool EnableWorldMap = true;
		
		public GameObject m_FakeScreen;
		
		/// <summary>
		/// Number shown on the next button; SetupMap sets it back to 1 for each chapter.
		/// </summary>
		public static int counter = 1;
		
		public GameObject LvlPosEasy, LvlPosNormal, LvlPosHard;
		public GameObject m_Maelstrom;
		public GameObject m_Boss;
		public static ActionManager MActManager;
		
		public GameObject m_DifficultyChoice;
		
		private Texture2D m_TexTuto;
		/// <summary>
		/// Chapters below this index (at or below it in CreateLevelIcon) count as completed; -1
		/// turns this off and lets the intro check run.
		/// </summary>
		public static int m_ChapMinHack = -1;
		
		/// <summary>
		/// One flag per chapter, true when every button of that chapter was Closed;
		/// ComputeAficionados reads it.
		/// </summary>
		readonly bool[] m_ShowAficionados = new bool[7];
		public GameObject TopTowerWithFlower;
		
		ActionSerie m_ActLevels;
		
		/// <summary>
		/// State of the last button created, carried into the next CreateLevelIcon call, even
		/// across a chapter boundary.
		/// </summary>
		public static BT_Level.LvState PreviousButtonState = BT_Level.LvState.Finished;
		
		/// <summary>
		/// Button objects of the chapter currently being placed, rebuilt by each
		/// ComputeAllLevelOfChapter call.
		/// </summary>
		List<GameObject> Lgo;
		
		/// <summary>
		/// Collects ids won in book 3 (or in chapters below m_ChapMinHack), adds new ids from a
		/// second book (3 for Normal, 2 for Easy and Hard), then maps each id to its root. It
		/// leaves that second book loaded, so callers must reload the book they need, as
		/// InternalStart does.
		/// </summary>
		public List<string> GetListOfLevelDoneInOtherBook()
		{
			List<string> l = new List<string>();
			
			// Easy & other book
			switch (ProgressionStatusManager.Status.Difficulty)
			{
				case Difficulty.Easy:
				case Difficulty.Hard:
					LevelManager.Instance.LoadBook(1);
					break;
				case Difficulty.Normal:
					LevelManager.Instance.LoadBook(3);
					break;
			}
			
			
			levelManager.LoadBook(3);
			var chapterNames = levelManager.currentBook.chapterNames;
			var chapters = chapterBank.GetChapter(levelManager.currentBook.chapterNames);
			
			for (var chapterIndex = 0; chapterIndex < chapterNames.Count; ++chapterIndex)
			{
				// GetChapterStatus also instantiates a chapter plane for each index that has a
				// scroll target, so this pass creates planes as well.
				var chapter = GetChapterStatus(chapterIndex, chapters);
				
				foreach (var levelStatus in chapter.levels)
				{
					if (levelStatus.isWon || chapterIndex < m_ChapMinHack)
					{
						l.Add(levelStatus.id);
					}
				}
			}
			
			// Current difficulty
			{
				switch (ProgressionStatusManager.Status.Difficulty)
				{
					case Difficulty.Normal:
						LevelManager.Instance.LoadBook(3);
						break;
					case Difficulty.Easy:
					case Difficulty.Hard:
						LevelManager.Instance.LoadBook(2);
						break;
				}
				chapterNames = levelManager.currentBook.chapterNames;
				chapters = chapterBank.GetChapter(levelManager.currentBook.chapterNames);
				
				for (var chapterIndex = 0; chapterIndex < chapterNames.Count; ++chapterIndex)
				{
					var chapter = GetChapterStatus(chapterIndex, chapters);
					
					for (var levelIndex = 0; levelIndex < chapter.levels.Count; ++levelIndex)
					{
						if (false == l.Contains(chapter.levels[levelIndex].id))
						{
							if (chapter.levels[levelIndex].isWon || chapterIndex < m_ChapMinHack)
							{
								l.Add(chapter.levels[levelIndex].id);
							}
						}
					}
				}
				
				// Roots are computed after the duplicate check, so two ids sharing one root each
				// keep an entry.
				for (int i = 0; i < l.Count; i++)
				{
					l[i] = LevelManager.GetLevelRoot(l[i]);
				}
				
				return l;
			}
		}
		
		protected override void InternalStart()
		{
			// Init Actions
			m_ActLevels = new ActionSerie();
			
			// School builds hide the difficulty choice.
			if (appStatusManager.IsSchoolVersion())
			{
				m_DifficultyChoice.SetActive(false);
			}
			
			// Init ActionManager
			MActManager = new ActionManager();
			
			base.InternalStart();
			
			// Sizes and enables the full-screen plane while the just-finished sequence runs;
			// Update enables its collider again.
			if (JustFinishChapter)
			{
				SetFullScreen();
			}
			
			m_TexTuto = Resources.Load<Texture2D>("Images/Badges/Badge");
			
			m_SceneToLoadBackOnReturn = "ScWorldMap";
			
			// Init Level Done List
			levelManager.levelsCompletedInAnotherDifficultyLevel = GetListOfLevelDoneInOtherBook();
			
			GameObject data		= GameObject.Find("Data");
			GameObject Position	= Instantiate(LvlPosNormal);
			// The call above leaves another book loaded, so book 1 is loaded here before chapter
			// data is read.
			levelManager.LoadBook(1);
			Position.name		= "LevelPosition";
			Position.transform.parent = data.transform;
			
			var chapterNames = levelManager.currentBook.chapterNames;
			var chapters = chapterBank.GetChapter(levelManager.currentBook.chapterNames);
			
			var chapter0 = GetChapterStatus(0, chapters);
			
			// Either special nickname, compared in upper case, counts as a full-access profile.
			bool isGm = profile.Nickname.ToUpper() == "ALLOPEN" ||
				profile.Nickname.ToUpper() == "VALROVIA";
			
			// The intro plays when no chapter minimum is set, autoplay is on, and the first level
			// of chapter 0 is neither won nor done in another difficulty.
			bool isSkipped = (m_ChapMinHack == -1) &&
				Cinematic_Intro.AutoPlay && !chapter0.levels[0].isWon &&
				false == levelManager.LevelIsDoneWithOtherDifficulty(chapter0.levels[0].id);
			
			if (Cinematic_Intro.Force || (!isGm && isSkipped))
			{
				// FORCE Intro Cinematic
				Cinematic_Intro.Instance = GameObject.Find("Cinematic_Intro").
					GetComponent<Cinematic_Intro>();
				Cinematic_Intro.Instance.Init();
				// When the intro runs, the map, fades and subscriptions below are not set up in
				// this call.
				return;
			}
			
			// No Intro
			Cinematic_Intro.Instance = GameObject.Find("Cinematic_Intro").
				GetComponent<Cinematic_Intro>();
			Cinematic_Intro.Instance.gameObject.SetActive(false);
			Cinematic_Intro.AutoPlay = true;
			EnableWorldMap = true;
			
			// SetupMap must run before ComputeAficionados, which reads the per-chapter hidden
			// flags it fills.
			SetupMap();
			ComputeAficionados();
			
			polydex.Init();
			
			m_SceneStartTime = Time.time;
			
			// Jumps the camera straight to the requested chapter; Update later handles the scroll
			// and clears the request.
			if (GoToChapter != -1)
			{
				m_ChapterSelect.Target = GoToChapter;
				Camera.main.transform.position =
					m_ChapterSelect.LTarget[GoToChapter].transform.position;
			}
			
			if (MonoSingleton<AudioAmbientManager>.Instance != null)
			{
				MonoSingleton<AudioAmbientManager>.Instance.OnStartTower(
					m_ChapterSelect.Target);
			}
			
			// Game is finished !
			if (ProgressionStatusManager.Status.IsGameFinished && !JustFinishChapter)
			{
				m_Boss.SetActive(false);
				m_Maelstrom.SetActive(false);
				TopTowerWithFlower.SetActive(true);
			}
			
			// Subscriptions
			m_ChapterSelect.m_ActStartScrolling += StartScrolling;
			m_ChapterSelect.m_ActEndScrolling += EndScrolling;
			
			InitLevelsFade();
		}
		
		/// <summary>
		/// Dims every button outside the last chapter played from alpha 1.0 to 0.5 over 0.25
		/// seconds and makes them unclickable, so only that chapter starts fully shown.
		/// </summary>
		void InitLevelsFade()
		{
			List<BT_Level> LBt = new List<BT_Level>();
			LBt.AddRange(LAllMapLevel);
			LBt.RemoveAll(_bt => _bt.m_CurrentChapterNumber ==
				ProgressionStatusManager.Status.LastChapterPlayed);
			
			m_ActLevels.AddAction(ComputeLevelsFadeAction(LBt, false, 1.0f, 0.5f, 0.25f));
			
			MActManager.Add(m_ActLevels);
		}
		
		/// <summary>
		/// When scrolling starts, dims the current target's open buttons to 0.5 and blocks clicks
		/// on them.
		/// </summary>
		void StartScrolling()
		{
			m_ActLevels.AddAction(ComputeLevelsFadeAction(GetLevels(m_ChapterSelect.Target), false, 1.0f, 0.5f, 0.25f));
			
			MActManager.Add(m_ActLevels);
		}
		
		/// <summary>
		/// When scrolling ends, restores the new target's buttons from 0.5 to 1.0 and makes them
		/// clickable again.
		/// </summary>
		void EndScrolling()
		{
			m_ActLevels.AddAction(ComputeLevelsFadeAction(GetLevels(m_ChapterSelect.Target), true, 0.5f, 1.0f, 0.25f));
			
			MActManager.Add(m_ActLevels);
		}
		
		/// <summary>
		/// Returns a two-step series: a delegate that sets clickability once, then a linear
		/// interpolation from _start to _end over _time, applied as alpha to each button on every
		/// update. The null checks matter because LAllMapLevel keeps buttons destroyed for hidden
		/// chapters, and destroyed Unity objects compare equal to null.
		/// </summary>
		public ActionBase ComputeLevelsFadeAction(List<BT_Level> _LBt, 
			bool _clickable, float _start, float _end, float _time)
		{
			ActionInterpolate ActI = new ActionInterpolate(
				InterpolationUtility.Equations.Linear, _start, _end, _time);
			
			ActionSerie Process = new ActionSerie();
			
			ActionDelegate aDeleg = new ActionDelegate();
			
			aDeleg.StartActionEvent += () =>
			{
				foreach (BT_Level bt in _LBt)
				{
					if (bt != null)
					{
						bt.m_Clickable = _clickable;
					}
				}
			};
			
			ActI.updateValueCallback += () =>
			{
				foreach (BT_Level bt in _LBt)
				{
					if (bt != null)
					{
						bt.SetAlpha(ActI.GetValue());
					}
				}
			};
			
			Process.AddAction(aDeleg);
			Process.AddAction(ActI);
			
			return Process;
		}
		
		/// <summary>
		/// Copies all buttons and drops those whose chapter is listed; called with no arguments, it
		/// returns every button.
		/// </summary>
		public List<BT_Level> GetLevelsWithout(params int[] _chapters)
		{
			List<int> LChapToRemove = _chapters.ToList();
			List<BT_Level> LBt = new List<BT_Level>();
			LBt.AddRange(LAllMapLevel);
			LBt.RemoveAll(_bt => LChapToRemove.Contains(_bt.m_CurrentChapterNumber));
			
			return LBt;
		}
		
		public List<BT_Level> GetLevels(int _chapter)
		{
			List<BT_Level> LBt = new List<BT_Level>();
			foreach (BT_Level bt in LAllMapLevel)
			{
				// Closed buttons are left out, so fades never touch them.
				if (bt != null && bt.m_State != BT_Level.LvState.Closed &&
					bt.m_CurrentChapterNumber == _chapter)
				{
					LBt.Add(bt);
				}
			}
			
			return LBt;
		}
		
		public void SetFullScreen()
		{
			// Orthographic size is half the view height; for example, size 5 on a 1920×1080 screen
			// gives a scale of (1.78, 1, 1), stretching x by the aspect ratio.
			float _ratio = (float)Screen.width / Screen.height;
			m_FakeScreen.transform.localScale = new Vector3(
				Camera.main.orthographicSize * 0.2f * _ratio, 1,
				Camera.main.orthographicSize * 0.2f);
			
			m_FakeScreen.GetComponent<Collider>().enabled = true;
		}
		
		// <summary>
		// Force Chapter to be black
		// </summary>
		void ForceChapterToBlack(int c)
		{
			// Object names are 1-based, so chapter index 0 uses C1 and B1.
			GameObject go = GameObject.Find("BackGround").transform.
				Find("C" + (c + 1)).gameObject;
			
			go.GetComponent<HSVEffect>().enabled = false;
			// Replaces the HSV effect with a fixed near-black tint at half alpha.
			go.GetComponent<Renderer>().material.
				SetColor("_TintColor", new Color(0.05f, 0.05f, 0.05f, 0.5f));
			
			GameObject backgroundCloud = GameObject.Find("B" + (c + 1));
			
			if (backgroundCloud != null)
			{
				backgroundCloud.SetActive(false);
			}
		}
		
		// <summary>
		// Setup Map for next level
		// </summary>
		void SetupMap()
		{
			// Reads book 1, which InternalStart loaded just before.
			var chapterNames = LevelManager.Instance.currentBook.chapterNames;
			var chapters = ChapterBank.Instance.GetChapter(LevelManager.Instance.currentBook.chapterNames);
			
			// Used to know if the last chapter has finished or not
			m_Lastlevelisfinish = true;
			
			// For each level finished.
			int lastChapterShow = 0;
			for (int chapterIndex = 0; chapterIndex < chapterNames.Count; chapterIndex++)
			{
				// Button numbering restarts at 1 for every chapter.
				counter = 1;
				
				var chapterStatus = GetChapterStatus(chapterIndex, chapters);
				
				// Force to everyone to know the story.
				m_ShowCloud = true;
				m_Spread = false;
				
				// Continue to go forward.
				if (GameObject.Find("Chapter_" + chapterIndex) == null)
				{
					continue; // pass to the next chapter
				}
				
				// First place
				ComputeAllLevelOfChapter(chapterStatus, chapterIndex, chapters);
				
				// m_ShowCloud is read after the buttons are placed: it stays true only if every
				// button was Closed.
				m_ShowAficionados[chapterIndex] = m_ShowCloud;
				
				// Chapter Show
				bool needCurve = true;
				if (m_ShowCloud)
				{
					// Force black
					ForceChapterToBlack(chapterIndex);
					needCurve = false;
				}
				else
				{
					// Don't go beyond the 7th chapter
					lastChapterShow = Mathf.Min(ProgressionStatusManager.Status.LastChapterPlayed, 6);
				}
				
				// Next level show
				if (m_ChapterSelect.LTarget.Count >= chapterIndex)
				{
					// B{chapterIndex} is the name ForceChapterToBlack uses for chapter
					// chapterIndex - 1, so this laser sits on the previous chapter's object.
					GameObject go = GameObject.Find("B" + chapterIndex);
					
					if (go)
					{
						Transform laser = go.transform.Find("Cross_Pivot").Find("UltraLaser");
						
						// Fires for the chapter right after the one just finished. For example,
						// GoToChapter 2 lights chapter 3's laser, blackens it and spreads its
						// cloud; GoToChapter 6 uses index 6 itself.
						if (GoToChapter != -1 && JustFinishChapter &&
							(GoToChapter + 1 == chapterIndex || GoToChapter + 1 == 7 && chapterIndex == 6))
						{
							laser.gameObject.SetActive(true);
							laser.GetComponent<AudioSource>().Play();
							
							m_ShowCloud = true;
							m_Spread = true;
							
							// Force black
							ForceChapterToBlack(chapterIndex);
							needCurve = false;
						}
						else
						{
							laser.gameObject.SetActive(false);
						}
					}
				}
				
				// The last chapter never gets a cloud.
				if (chapterIndex == chapterNames.Count - 1)
				{
					m_ShowCloud = false;
				}
				
				// Init Cloud
				InitCloud(chapterIndex, m_ShowCloud, m_Spread);
				
				// draw curve
				if (needCurve)
				{
					InitCurve(chapterIndex);
				}
				else
				{
					// In the laser branch, the chapter's buttons were placed as visible, so they
					// are destroyed here.
					int decounter = 0;
					while (Lgo.Count != 0)
					{
						DestroyImmediate(Lgo[0]);
						Lgo.Remove(Lgo[0]);
						decounter++;
					}
				}
			}
			
			// Force finished
			bool allfinish = false;
			// Walks from the last button back toward the start; once a Finished button is seen,
			// every earlier button visited is also forced to Finished.
			for (int i = LAllMapLevel.Count - 1; i != 0; i--)
			{
				if (LAllMapLevel[i].m_State == BT_Level.LvState.Finished)
				{
					allfinish = true;
				}
				
				if (allfinish && LAllMapLevel[i] != null)
				{
					LAllMapLevel[i].UpdateState(BT_Level.LvState.Finished, false,
						LAllMapLevel[i].m_minimized);
				}
			}
			// Stays 0 when every chapter was hidden.
			m_ChapterSelect.Target = lastChapterShow;
			
			// Set camera in the correct target place
			Camera.main.transform.position = m_ChapterSelect.LTarget[lastChapterShow].transform.position;
		}
		
		private void Update()
		{
			if (MActManager != null)
			{
				// Runs the fade series queued by the scrolling callbacks.
				MActManager.Update();
			}
			
			// Animation if just finish chapter
			if (Time.time > m_SceneStartTime + 2 || !JustFinishChapter)
			{
				// Go to the chapter by default
				if (GoToChapter != -1)
				{
					
					m_ChapterSelect.Target = GoToChapter;
					Camera.main.transform.position = m_ChapterSelect.LTarget[GoToChapter].transform.position;
					// The camera is snapped to the requested chapter first, so the slower speed
					// set below only affects the animated scroll that follows.
					m_ChapterSelect.ScrollSpeed = 100;
					
					
					// animation
					if (JustFinishChapter)
					{
						m_ChapterSelect.ScrollSpeed	= 25f;
						// For example, with GoToChapter 2 the map scrolls to chapter 3 at speed 25
						// and the party game starts for chapter 3.
						m_ChapterSelect.Target		= GoToChapter + 1;
						
						MonoSingleton<AudioAmbientManager>.Instance.
							OnFloorChanged(m_ChapterSelect.Target);
						
						m_FakeScreen.GetComponent<Collider>().enabled = true;
						
						PartyGame.Instance.StartGame(GoToChapter + 1);
					}
					// Clearing these statics makes this block run only once per request.
					CurrentChapterNumber	= -1;
					GoToChapter				= -1;
					JustFinishChapter		= false;
				}
			}
		}
		
		public void ActivateChapter(int _c)
		{
			// Only indices 0 to 6 are handled.
			if (_c >= 7)
			{
				return;
			}
			
			m_Lastlevelisfinish = true;
			
			var chapters = ChapterBank.Instance.GetChapter(LevelManager.Instance.currentBook.chapterNames);
			var chapterNames = LevelManager.Instance.currentBook.chapterNames;
			
			var chapterStatus = GetChapterStatus(_c, chapters);
			
			// Held true only while buttons are created, so CreateLevelIcon plays its numbered pop
			// animation (while GoToChapter is -1).
			JustFinishChapter = true;
			
			// First place
			ComputeAllLevelOfChapter(chapterStatus, _c, chapters);
			
			JustFinishChapter = false;
			
			// draw curve
			InitCurve(_c);
		}
		
		private BT_Level CreateLevelIcon(
			string LevelName,
			float x, float y,
			LevelStatus levelStatus,
			Chapter chapter,
			ChapterStatus chapterStatus,
			bool lockAll,
			int chapterNumber,
			bool minimized)
		{
			
			minimized = false;
			
			GameObject button = Instantiate(m_Prefab_BTLevel);
			// Buttons are parented under the Levels object at the computed world position.
			button.transform.parent = GameObject.Find("Levels").transform;
			button.transform.position = new Vector3(x, y, 0);
			
			// Pass to button informations
			button.GetComponent<BT_Level>().m_ChapStatus		= chapterStatus;
			button.GetComponent<BT_Level>().m_ChapStat			= chapter;
			button.GetComponent<BT_Level>().m_LvlStat			= levelStatus;
			button.GetComponent<BT_Level>().m_CurrentChapterNumber = chapterNumber;
			
			bool haveTutorial	= chapter.HasLevelTutorial(levelStatus.id);
			Renderer r			= button.transform.Find("PictoTuto").transform.
				GetComponent<Renderer>();
			
			// The tutorial picto is shown only for levels the chapter marks as tutorials.
			r.enabled = haveTutorial;
			if (haveTutorial)
			{
				r.materials[0].SetTexture("_MainTex", m_TexTuto);
			}
			
			button.GetComponent<BT_Level>().Counter = counter.ToString();
			
			string nickname			= profile.Nickname;
			
			// Level is done ?
			if (LevelManager.Instance.LevelIsDoneWithOtherDifficulty(levelStatus.id)
				|| levelStatus.isWon || nickname.ToUpper() == "ALLOPEN"
				|| nickname.ToUpper() == "VALROVIA" || chapterNumber <= m_ChapMinHack)
			{
				button.GetComponent<BT_Level>().UpdateState(BT_Level.LvState.Finished,
					false, minimized);
			}
			else
			{
				// level is not finished
				if (PreviousButtonState != BT_Level.LvState.Finished &&
					(levelStatus.locked || (!lockAll && !levelStatus.isWon)))
				{
					button.GetComponent<BT_Level>().UpdateState(BT_Level.LvState.Closed,
						false, minimized);
				}
				else
				{
					button.GetComponent<BT_Level>().UpdateState(BT_Level.LvState.Open,
						false, minimized);
				}
			}
			
			// Passes counter so the popping animation can use the button's number.
			if (JustFinishChapter && GoToChapter == -1)
				button.GetComponent<BT_Level>().gameObject.
					GetComponent<BT_Level_Popping>().Pop(true, counter);
			else
				button.GetComponent<BT_Level>().gameObject.
					GetComponent<BT_Level_Popping>().Pop(false);
			
			counter += 1;
			
			return button.GetComponent<BT_Level>();
		}
		
		// Those method is use to create the chapter.
		void CreateChapter(int i)
		{
			// Set chapter background (Black or Colored)
			GameObject tmp = Instantiate(ChapterPlane);
			float offsetY = 70.2f;
			// Planes are stacked 70.2 units apart, starting half a step up: index 2 sits at y =
			// 35.1 + 140.4 = 175.5.
			tmp.transform.position = new Vector3(0, (offsetY * 0.5f) + offsetY * i, 0);
			
			// Material names are 1-based: chap_1 for index 0.
			Material m = Resources.Load<Material>("Images/WorldMap/Materials/chap_" + (i + 1));
			tmp.GetComponent<Renderer>().material = m;
		}
		
		Transform FindLevelPosition(int c, string s)
		{
			GameObject chapter = GameObject.Find("Chapter_" + c.ToString());
			
			for (int i = 0; i < chapter.transform.childCount; i++)
			{
				Transform go = chapter.transform.GetChild(i);
				
				// Position markers are named "order#levelId"; the first child whose text after '#'
				// equals the id is returned, otherwise null.
				if (go.name.Contains("#"))
				{
					if (go.name.Split('#')[1] == s)
					{
						return chapter.transform.GetChild(i);
					}
				}
			}
			
			return null;
		}
		
		Vector2 ComputeLevelPosition(ChapterStatus chapter, int c, int i)
		{
			Vector2 Position = Vector2.zero;
			
			int orderLevelId = 0;
			
			// Logs the level id and the 1-based chapter whose position has to be computed.
			Debug.Log(string.Format("Merci de placer le niveau {0}(chap : {1})",
				chapter.levels[i].id, c + 1));
			
			// A middle level is placed at the midpoint of its neighbours, with their order numbers
			// averaged by integer division. For example, 004 at (10,20) and 007 at (30,40) give
			// (20,30) and order 5.
			if (i > 0 && i < (chapter.levels.Count - 1))
			{
				Transform T = FindLevelPosition(c, chapter.levels[i - 1].id);
				Transform T2 = FindLevelPosition(c, chapter.levels[i + 1].id);
				
				// With a neighbour marker missing, (0,0) is returned and no marker is created.
				if (T == null || T2 == null)
				{
					
					return Position;
				}
				
				Position.x = T.position.x;
				Position.y = T.position.y;
				Position.x += T2.position.x;
				Position.y += T2.position.y;
				
				orderLevelId += int.Parse(T.name.Split('#')[0]);
				orderLevelId += int.Parse(T2.name.Split('#')[0]);
				orderLevelId /= 2;
				
				Position /= 2;
			}
			else
			if (i == 0)
			{
				Transform T2 = FindLevelPosition(c, chapter.levels[i + 1].id);
				
				if (T2 == null)
				{
					return Position;
				}
				
				Position.x = T2.position.x;
				Position.y = T2.position.y;
				
				// The first level sits 10 units left of the next one and takes the order number
				// before it.
				Position.x -= 10f;
				
				orderLevelId += int.Parse(T2.name.Split('#')[0]);
				orderLevelId--;
			}
			else
			if (i == chapter.levels.Count - 1)
			{
				Transform T = FindLevelPosition(c, chapter.levels[i - 1].id);
				
				if (T == null)
				{
					return Position;
				}
				
				Position.x = T.position.x;
				Position.y = T.position.y;
				
				// The last level sits 10 units left of the previous one and takes the order number
				// after it.
				Position.x -= 10f;
				
				orderLevelId += int.Parse(T.name.Split('#')[0]);
				orderLevelId++;
			}
			
			GameObject ch = GameObject.Find("Chapter_" + c.ToString());
			GameObject go = new GameObject();
			go.transform.position = new Vector3(Position.x, Position.y, 0);
			
			// The new marker, named like "005#id", lets FindLevelPosition find this level directly
			// on later builds.
			go.name = orderLevelId.ToString("000") + "#" + chapter.levels[i].id;
			go.transform.parent = ch.transform;
			return Position;
		}
		
		void InitCurve(int c)
		{
			Transform Curve = GameObject.Find("ForeGround").transform.Find("C" + (c + 1));
			Curve.GetComponent<Renderer>().enabled = true;
		}
		
		void InitCloud(int c, bool showCloud, bool spread)
		{
			if (showCloud && m_ChapterSelect.LTarget.Count > c)
			{
				GameObject posFirstLevel = m_ChapterSelect.LTarget[0];
				
				// Since c is below the target count, the modulo leaves c unchanged.
				GameObject posChap = m_ChapterSelect.LTarget[c % m_ChapterSelect.LTarget.Count];
				GameObject LC1 = Instantiate(Prefab_Cloud);
				// Offset is the chapter's height minus twice the first target's height: first at y
				// 10 and chapter at y 80 put the cloud at y 140, one unit further back in z.
				LC1.transform.position = posChap.transform.position +
					new Vector3(0, posChap.transform.position.y - posFirstLevel.transform.position.y * 2f, 1);
				
				LC1.name = "CloudChap_" + c;
				
				if (spread)
				{
					CloudScript[] LCl = LC1.GetComponentsInChildren<CloudScript>();
					for (int i = 0; i < LCl.Length; i++)
					{
						Vector3 final = GameObject.Find("Spread_" + (c + 1)).transform.position;
						final.z = LC1.transform.position.z;
						// Each cloud piece disperses toward the chapter's 1-based Spread_ marker,
						// keeping the cloud's own depth.
						LCl[i].Dispersion = final;
					}
				}
			}
		}
		
		ChapterStatus GetChapterStatus(int chapterIndex, IReadOnlyList<Chapter> chapters)
		{
			// position schools on all chapter select
			if (m_ChapterSelect.LTarget.Count > chapterIndex)
			{
				// Side effect: instantiates the chapter's background plane whenever the chapter
				// has a target.
				CreateChapter(chapterIndex);
			}
			
			return ProgressionStatusManager.Status.
				GetOrCreateChapterStatus(chapters[chapterIndex]);
		}
		
		public bool IsLevelPositionOnChapter(ChapterStatus chap, int c, List<Chapter> LchapPto, string tofind)
		{
			// look for current target
			for (int i = 0; i < chap.levels.Count; i++)
			{
				// An id counts only when c has a scroll target; otherwise the result is false.
				if (c < m_ChapterSelect.LTarget.Count)
				{
					if (chap.levels[i].id == tofind)
					{
						return true;
					}
				}
			}
			return false;
		}
		
		void ComputeAllLevelOfChapter(ChapterStatus chap, int c, List<Chapter> LchapPto)
		{
			int last = counter;
			
			GameObject levels = GameObject.Find("Chapter_" + c.ToString());
			
			if (levels)
			{
				// Marker cleanup runs before the loop, so stale positions are not matched by
				// FindLevelPosition.
				levels.GetComponent<LinkChildWithLineRenderer>().
					RemoveUselessLevelPosition(chap, c, LchapPto);
			}
			
			Lgo = new List<GameObject>();
			
			int buttonTutoCounter = 0;
			
			for (int i = 0; i < chap.levels.Count; i++)
			{
				if (c < m_ChapterSelect.LTarget.Count)
				{
					Vector2 posChap = m_ChapterSelect.LTarget[c].transform.position;
					
					// Check and compute position
					Transform levelPos = FindLevelPosition(c, chap.levels[i].id);
					Vector2 Position = Vector2.zero;
					
					if (levelPos != null)
					{
						Position.x = levelPos.position.x;
						Position.y = levelPos.position.y;
					}
					else
					{
						Position = ComputeLevelPosition(chap, c, i);
					}
					
					// Level icon creation
					// Use to hide tutorial (to not have the same number in a row)
					
					bool showTuto = true;
					
					// Tutorial levels reset the run; five non-tutorial levels in a row wrap it
					// back to 0, so showTuto is false on tutorial levels and on every fifth
					// non-tutorial one.
					if (LchapPto[c].HasLevelTutorial(chap.levels[i].id))
					{
						buttonTutoCounter = 0;
					}
					else
					{
						buttonTutoCounter++;
					}
					
					
					if (buttonTutoCounter > 4)
					{
						buttonTutoCounter = 0;
					}
					
					if (buttonTutoCounter == 0)
					{
						showTuto = false;
					}
					
					BT_Level Node = CreateLevelIcon("NAME",
						Position.x, Position.y,
						chap.levels[i], LchapPto[c], chap,
						m_Lastlevelisfinish, c,
						showTuto);
					
					// Feeds the next button's Open/Closed decision, including the first button of
					// the following chapter.
					PreviousButtonState = Node.m_State;
					
					LAllMapLevel.Add(Node);
					
					Lgo.Add(Node.gameObject);
					
					// A single button that is not Closed is enough to keep the chapter visible.
					if (Node.m_State != BT_Level.LvState.Closed)
					{
						m_ShowCloud = false;
					}
					
					// Tracks the last level's won state, used as lockAll for the next button.
					if (chap.levels[i].isWon)
					{
						m_Lastlevelisfinish = true;
					}
					else
					{
						m_Lastlevelisfinish = false;
					}
				}
			}
			
			// If every button was Closed, all of them are destroyed, but they stay in LAllMapLevel
			// as destroyed objects.
			if (m_ShowCloud)
			{
				int decounter = 0;
				while (Lgo.Count != 0)
				{
					DestroyImmediate(Lgo[0]);
					Lgo.Remove(Lgo[0]);
					decounter++;
				}
			}
			
			// Restores counter to its value on entry.
			counter = last;
		}
		
		void ComputeAficionados()
		{
			int MaxDone = 0;
			
			bool isGm = profile.Nickname.ToUpper() == "VALROVIA" ||
				profile.Nickname.ToUpper() == "ALLOPEN";
			
			// During a just-finished sequence, the special nicknames get no extra figures.
			if (JustFinishChapter)
				isGm = false;
			
			if (ProgressionStatusManager.Status.IsGameFinished)
			{
				// A finished game shows Aficionado1 to Aficionado6.
				for (int i = 0; i < m_ShowAficionados.Length - 1; i++)
				{
					GameObject.Find("Aficionado" + (i + 1)).SetActive(true);
				}
			}
			else
			{
				for (int i = 0; i < m_ShowAficionados.Length; i++)
				{
					if (m_ShowAficionados[i])
					{
						// MaxDone is one less than the first hidden chapter. For example, if
						// chapter 3 is the first hidden one, MaxDone is 2 and only Aficionado1 and
						// Aficionado2 are shown; if no chapter is hidden, MaxDone stays 0.
						MaxDone = i - 1;
						break;
					}
				}
				
				for (int i = 0; i < m_ShowAficionados.Length - 1; i++)
				{
					var A = GameObject.Find("Aficionado" + (i + 1));
					if (i < MaxDone || isGm)
					{
						A.SetActive(true);
					}
					else
					{
						A.SetActive(false);
					}
				}
				
				GameObject.Find("Aficionado7").
					SetActive(ProgressionStatusManager.Status.IsGameFinished || isGm);
				
				if (JustFinishChapter)
					if (GameObject.Find("Aficionado7") != null)
						GameObject.Find("Aficionado7").SetActive(false);
			}
		}
	}
}
