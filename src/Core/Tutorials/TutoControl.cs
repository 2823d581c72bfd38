/*
 * Plays a scripted tutorial demonstration of a level's gesture, then hands control to the player.
 * StartAction builds a GUI action series (cinematic backdrop and banner fade in, hold, fade out),
 * locks every input source through StartTutoBlockedMode and adds a stop button. Subclasses drive
 * the hand animations with the Set...Params helpers and feed synthetic input through the AddInput
 * methods. m_CanBeInterrupted is the shared switch: it stays false during the demo, and once true,
 * any key or zoom change in Update_LL calls AbortAll, which goes through SetInGameMode to restore
 * input. TestBravo later shows the congratulation text and sends the tutorial's badges to the
 * Polydex.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Actions.ActCombo;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Menus;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Utilities;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{
	public class TutoControl : ActionBase 
	{
		// Donnees
		protected bool m_CanDoAction;
		protected int m_CurrentObjId;
		/// <summary>
		/// Read once when the object is created: 200 px back from the screen width and 220 px back
		/// from the screen height at that moment.
		/// </summary>
		protected Vector2 m_HandStartPos = new Vector2(Screen.width - 200, Screen.height - 220);
		protected float m_DelayBeforeNextAction = 3.0f;
		/// <summary>
		/// StartAction overwrites this with m_FadeDuration + 0.5, i.e. 1.0 s with the default fade.
		/// </summary>
		protected float m_DelayIntro = 2.5f;
		/// <summary>
		/// Set in StartAction and reset in SetInGameMode, so subclasses can time from the start of
		/// the demo or of the player's turn.
		/// </summary>
		protected float m_StartTime;
		/// <summary>
		/// False while the demo runs (StartTutoBlockedMode) and true after StopTutoBlockedMode;
		/// Update_LL, TestBravo and the GUI hold delegate all read it.
		/// </summary>
		protected bool m_CanBeInterrupted = true;
		/// <summary>
		/// Checked by ComputeCanDoAction; SetEnabled(false) also ends the action.
		/// </summary>
		protected bool m_IsEnabled = true;

		/// <summary>
		/// Hand animations are configured by the Set...Params helpers; each may be null, so
		/// SetInGameMode and AbortHandTrail test them before use.
		/// </summary>
		protected TutoClickHandAnim m_TutoClickHand       = null;
		protected TutoObjectiveAnim m_TutoObjective       = null;
		protected TutoFadePointingAnim m_TutoFadeHand     = null;
		protected TutoMoveHandAnim m_TutoMoveHand         = null;
		protected TutoMoveHandAnim m_TutoDragHand         = null;

		/// <summary>
		/// If set, StopTutoBlockedMode removes this shape from the element graph when the demo
		/// ends.
		/// </summary>
		protected ElementShapeBase m_CreatedShape = null;
		private static float m_FadeDuration = 0.5f;
		/// <summary>
		/// Hold length in seconds, long enough that the hold stage in practice ends only when the
		/// delegate aborts it.
		/// </summary>
		private static float m_Duration = 9999f;
		private static float m_BadgeMoveDuration = 0.333f;

		protected Vector2 m_ObjectivePos = new Vector2 (412, 100);

		/// <summary>
		/// Built in StartGUIFadeIn; Update_LL and OnGUI call into it without a null test, so
		/// StartAction must run first.
		/// </summary>
		private ActionSerie m_ActionGUI = null;
		private Vector2 m_BannerPos = Vector2.zero;
		private Texture2D m_TexBanner = null;
		private Texture2D m_TexCinematic = null;
		private Rect m_RectNewPowerLabel = new Rect();
        protected float m_TextStartTime;
        protected float m_TextDisplayDuration = 2.0f;
		private Rect m_RctBravo = new Rect(0, 0, 0, 0);

		// Cut scene
		private ActionParallel m_ap2 = new ActionParallel();
		private Vector2 m_BadgeRatio = new Vector2 (0.5f, 0.5f);

		/// <summary>
		/// Accumulated selection nodes: cleared in StartAction, and each AddInputEvent appends one
		/// and resends the whole list.
		/// </summary>
		protected List<ComboInputManager.ComboNode> m_LNode = new List<ComboInputManager.ComboNode>();
		protected Button m_BtCloseTuto = null;
		private bool m_StartOnce = false;
		/// <summary>
		/// Guards TestBravo so the congratulation and badge animation run once.
		/// </summary>
		public bool m_ShowBravo = false;
		/// <summary>
		/// Kept so TestBravo can abort the "your turn" text before showing the congratulation.
		/// </summary>
		private ActionShowText m_ActTextYourTurn = null;

		public bool CanBeInterrupted()
		{
			return m_CanBeInterrupted;
		}

		private void StartGUIFadeIn()
		{
			// Series of three stages: fade in over m_FadeDuration, hold at full opacity, then the
			// two fade-out stages appended by StartGUIFadeOut.
			m_ActionGUI = new ActionSerie ();
			float valX = 300f;
			// Label is 300 wide starting at half the reference width minus 138 (0.46 × 300), so it
			// sits 12 px right of exact centering.
			m_RectNewPowerLabel = GUIUtility.AdaptToScreenR (new Rect (GUIUtility.RefScreen.x * 0.5f - valX * 0.46f, 42f, valX, 70f));
			m_TexBanner = Resources.Load<Texture2D>("Images/Tutorial/banner");
			m_TexCinematic = Resources.Load <Texture2D>("Images/Tutorial/cinematic");
			// Textures must be loaded first because the banner width is read here; e.g. a 1024
			// reference width and a 512 banner give x = 256.
			m_BannerPos = new Vector2 (GUIUtility.RefScreen.x / 2.0f - m_TexBanner.width / 2.0f, 0);

			ActionParallel ap1 = new ActionParallel ();
			// The third and fourth arguments are the start and end opacity: 0 to 1 here, 1 to 1 in
			// the hold, 1 to 0 at the end.
			ActionShowTexture shOpacBgPanel = new ActionShowTexture (Vector2.zero, new Vector2(2f, 2f), 0.0f, 1f, m_TexCinematic, m_FadeDuration, false);
			ActionShowTexture shOpacBadge = new ActionShowTexture (m_BannerPos, Vector2.one, 0.0f, 1f, m_TexBanner, m_FadeDuration, false);
			ap1.AddAction (shOpacBgPanel);
			ap1.AddAction (shOpacBadge);
			m_ActionGUI.AddAction (ap1);

			ActionParallel m_ap2 = new ActionParallel ();
			ActionShowTexture shOpacBgPanel2 = new ActionShowTexture (Vector2.zero, new Vector2(2f, 2f), 1.0f, 1f, m_TexCinematic, m_Duration, false);
			ActionShowTexture shOpacBadge2 = new ActionShowTexture (m_BannerPos, Vector2.one, 1.0f, 1f, m_TexBanner, m_Duration, false);
			m_ap2.AddAction (shOpacBgPanel2);
			m_ap2.AddAction (shOpacBadge2);
			ActionDelegate ad2 = new ActionDelegate ();
			// Each time the hold delegate runs, it aborts the hold group once interruption is
			// allowed and returns !m_CanBeInterrupted, so its result flips at that moment.
			ad2.DoActionEvent += delegate () {
				if( m_CanBeInterrupted )
					m_ap2.SpecialAbort ();
				return !m_CanBeInterrupted; };
			m_ap2.AddAction (ad2);
			m_ActionGUI.AddAction (m_ap2);

			// Fade-out stages are appended before StartAction so the series is complete when it
			// starts.
			StartGUIFadeOut ();

			m_ActionGUI.StartAction ();
		}
		/// <summary>
		/// Relies on m_ActionGUI, both textures and m_BannerPos already set by StartGUIFadeIn.
		/// </summary>
		private void StartGUIFadeOut()
		{
			ActionParallel ap1 = new ActionParallel ();
			// Keeps both textures at full opacity for 0.333 s before the 0.5 s fade to zero in the
			// next group.
			ActionShowTexture shOpacBgPanel = new ActionShowTexture (Vector2.zero, new Vector2(2f, 2f), 1.0f, 1f, m_TexCinematic, m_BadgeMoveDuration, false);
			ActionShowTexture shOpacBadge = new ActionShowTexture (m_BannerPos, Vector2.one, 1.0f, 1f, m_TexBanner, m_BadgeMoveDuration, false);
			ap1.AddAction (shOpacBgPanel);
			ap1.AddAction (shOpacBadge);
			m_ActionGUI.AddAction (ap1);


			ActionParallel ap2 = new ActionParallel ();
			ActionShowTexture shOpacBgPanel2 = new ActionShowTexture (Vector2.zero, new Vector2(2f, 2f), 1.0f, 0.0f, m_TexCinematic, m_FadeDuration, false);
			ActionShowTexture shOpacBadge2 = new ActionShowTexture (m_BannerPos, Vector2.one, 1.0f, 0.0f, m_TexBanner, m_FadeDuration, false);
			ap2.AddAction (shOpacBgPanel2);
			ap2.AddAction (shOpacBadge2);
			m_ActionGUI.AddAction (ap2);
		}
		public override void StartAction()
		{
			// Order matters: the GUI series exists before blocked mode is entered, and the stop
			// button is added last.
			base.StartAction();
			m_LNode.Clear();
			// Switched to "Inst.Replay" by StopTutoBlockedMode once the player gets control.
			LevelController.instance.replayValue = "Inst.Stop";

			StartGUIFadeIn ();

			// Hook, empty in this class; called with true again when ComputeCanDoAction turns
			// false.
			SetRules(false);

			// poсutri  pour voir si on est pas coince a cause de la video
			m_DelayIntro = m_FadeDuration + 0.5f;

			m_StartTime = Time.time;

			StartTutoBlockedMode ();

			// bouton STOP
			Vector2 pos = new Vector2 (1.0f, 0.01f);
			Texture2D texBtStop = (Texture2D)Resources.Load ("Images/Buttons/BtnStop");
			m_BtCloseTuto = new Button (
				"CloseTuto",
				pos,
				new Vector2 (texBtStop.width, texBtStop.height),
				texBtStop);
			// Anchored at normalized (1.0, 0.01) and shifted left by half its width and down by
			// half its height.
			m_BtCloseTuto.PixelInset = new Vector2 (-texBtStop.width / 2.0f, (texBtStop.height / 2.0f));
			// /!\ attention pour le retour de menu, la désactivation de l'input et l'état de jeu devrait suffir!
			m_BtCloseTuto.InputUp += () => {
				AudioManager.PlayClip2D(  "Sounds/Menu/Click_BACK", 1);
				AbortAll();
			};
			ButtonManager.Instance.AddButton( m_BtCloseTuto );
			// The replay button stays hidden during the demo and is shown again in
			// StopTutoBlockedMode.
			Button m_BtReplayTuto = ButtonManager.Instance.GetButton ("Replay");
			if (m_BtReplayTuto != null)
				m_BtReplayTuto.IsVisible = false;
		}
		public virtual void SetEnabled(bool _Enabled)
		{
			m_IsEnabled = _Enabled;
			if (!_Enabled)
				EndAction ();
		}

		protected virtual Vector2 GetHandStartPos()
		{
			return m_HandStartPos;
		}

		protected virtual void SetRules(bool _enabled)
		{

		}
		protected bool ComputeCanDoAction()
		{
			// True only when enabled, the level is not won, FindTargetForAction succeeds and the
			// Polydex is closed.
			bool newCanDoAction =
				m_IsEnabled &&
				LevelController.instance.state != LevelController.State.Won &&
				FindTargetForAction () &&
				!LevelController.instance.Polydex.IsOpened ();

			// m_CanDoAction is only read here; SetRules(true) runs only when it was true and the
			// new value is false.
			if (m_CanDoAction != newCanDoAction)
			if (newCanDoAction == false)
				SetRules (true);

			return newCanDoAction;
		}
		/// <summary>
		/// Affiche le message Bravo et envoie les badges du tuto vers le Polydex
		/// </summary>
		public void TestBravo()
		{
			// Runs once, only after the demo has ended and no goal or tutorial display is still
			// playing.
			if (!m_ShowBravo && !FindTargetForAction () && CanBeInterrupted())
			{
				if (m_ActTextYourTurn != null)
					m_ActTextYourTurn.Abort();

				m_ShowBravo = true;
				// Centered horizontally at three quarters of the standard screen height.
				ActionShowText msg = new ActionShowText (
					new Vector2 (ScreenManager.ScreenStandard.width / 2.0f, ScreenManager.ScreenStandard.height * 3.0f / 4.0f),
					5,
					TextManager.Get ("Tuto.Bravo"),
					1f,
					Color.white,
					false,
					"Basic");
				LevelController.instance.actionManager.Add( msg );

				// Reactivates the help button if it exists.
				if( LevelController.instance.helpManager.m_BtHpOpCl != null )
					LevelController.instance.helpManager.m_BtHpOpCl.active = true;

				// polydex animation

				List<TutorialBank.BadgeInfo> badgeInfos = TutorialBank.GetBadgeInfo(LevelManager.Instance.currentChapter.GetTutoName(ProgressionStatusManager.Instance.currentLevel.id));
				ActionParallel ap = new ActionParallel ();
				for (int i = 0; i < badgeInfos.Count; ++i) {
					ActionSerie anim = new ActionSerie ();
					// Each badge gets its own serie; every badge after the first waits a single
					// 1.2 s, so with three badges the first starts at 0 and the other two both
					// start at 1.2 s.
					if (i > 0)
					{
						ActionWait delay = new ActionWait(1.2f);
						anim.AddAction (delay);
					}
					TutorialBank.BadgeInfo aBadgeInfo = badgeInfos [i];
					ActionBadgeToPolydex aAction = new ActionBadgeToPolydex(aBadgeInfo, i);
					anim.AddAction(aAction);
					ap.AddAction(anim);
					LevelController.instance.Polydex.AddFocusedBadge (aBadgeInfo);
				}
				// Goes to the badge action manager, not the general one.
				LevelController.instance.actionManagerBadge.Add( ap );
			}
		}

		protected virtual bool FindTargetForAction()
		{
			// The search is recursive through nested actions, so a goal or tutorial display
			// anywhere in the tree blocks the action.
			if (LevelController.instance.actionManager.GetActionsOfTypeRecursive (typeof(ActionShowGoal)).Count > 0)
				return false;

			if (LevelController.instance.actionManager.GetActionsOfTypeRecursive (typeof(ActionShowTuto)).Count > 0)
				return false;

			return true;
		}

		protected void SetMoveToCardParams(ref TutoMoveHandAnim _HandAnim, Vector2 _StartPos, Vector2 _EndPos, float _MoveDuration = 0.333f)
		{
			_HandAnim.m_StartPos = _StartPos;
			_HandAnim.m_EndPos = _EndPos;
			_HandAnim.m_HandState = TutoShowTexture.HandState.Point;
			_HandAnim.m_IdlePhase1Duration = 0.16666f;
			_HandAnim.m_MvtPhase2Duration = _MoveDuration;
			_HandAnim.m_IdlePhase3Duration = 0.25f;
			// Total is the sum of the three phases, about 0.75 s with the default 0.333 s move.
			_HandAnim.m_TimeEnd = _HandAnim.m_IdlePhase1Duration + _HandAnim.m_MvtPhase2Duration + _HandAnim.m_IdlePhase3Duration;
			_HandAnim.m_HasSwipeTrail = false;
		}

		protected void SetDoubleTapParams(ref TutoClickHandAnim _HandAnim, Vector2 _Pos)
		{
			// Tap helpers set only the position and the double-click flag, leaving other fields of
			// the animation as they were.
			_HandAnim.m_ClickPos = _Pos;
			_HandAnim.m_OptionDoubleClick = true;
		}

		protected void SetSimpleTapParams(ref TutoClickHandAnim _HandAnim, Vector2 _Pos)
		{
			_HandAnim.m_ClickPos = _Pos;
			_HandAnim.m_OptionDoubleClick = false;
		}

		protected void SetPinchParams(ref TutoMoveHandAnim _HandAnim, bool _IsPinchIn, Vector2 _StartPos, float _Duration = 0.333f)
		{
			_HandAnim.m_StartPos = _StartPos;
			// A pinch stays in place with no idle phases, so its total time equals _Duration.
			_HandAnim.m_EndPos =  _StartPos;
			_HandAnim.m_HandState = ( _IsPinchIn ? TutoShowTexture.HandState.PinchIn : TutoShowTexture.HandState.PinchOut);
			_HandAnim.m_IdlePhase1Duration = 0.0f;
			_HandAnim.m_MvtPhase2Duration = _Duration;
			_HandAnim.m_IdlePhase3Duration = 0.0f;
			_HandAnim.m_TimeEnd = _HandAnim.m_IdlePhase1Duration + _HandAnim.m_MvtPhase2Duration + _HandAnim.m_IdlePhase3Duration;
			_HandAnim.m_HasSwipeTrail = false;
		}

		protected void SetSwipeParams(ref TutoMoveHandAnim _HandAnim, Vector2 _StartPos, Vector2 _EndPos)
		{
			_HandAnim.m_StartPos = _StartPos;
			_HandAnim.m_EndPos =  _EndPos;
			_HandAnim.m_HandState = TutoShowTexture.HandState.Drag;
			_HandAnim.m_IdlePhase1Duration = 0.0f;
			// Fixed quick swipe: 0.05 s of motion plus a 0.075 s pause, 0.125 s in all.
			_HandAnim.m_MvtPhase2Duration = 0.05f;
			_HandAnim.m_IdlePhase3Duration = 0.075f;
			_HandAnim.m_TimeEnd = _HandAnim.m_IdlePhase1Duration + _HandAnim.m_MvtPhase2Duration + _HandAnim.m_IdlePhase3Duration;
			_HandAnim.m_SoundName = "Std/Sound/Move";
			_HandAnim.m_HasSwipeTrail = true;
		}

		protected void SetDragAndDropParams(ref TutoMoveHandAnim _HandAnim, Vector2 _StartPos, Vector2 _EndPos, bool _DoIdlePhase = true, float _MoveDuration = 0.333f, Texture2D _CardTex = null)
		{
			SetDragAndDropParams(ref _HandAnim, _StartPos, _EndPos, _DoIdlePhase, _MoveDuration, _CardTex, Vector2.zero);
		}

		protected void SetDragAndDropParams(ref TutoMoveHandAnim _HandAnim, Vector2 _StartPos, Vector2 _EndPos, bool _DoIdlePhase, float _MoveDuration, Texture2D _CardTex, Vector2 _CardOffset)
		{
			_HandAnim.m_StartPos = _StartPos;
			_HandAnim.m_EndPos =  _EndPos;
			_HandAnim.m_HandState = TutoShowTexture.HandState.Drag;
			if (_DoIdlePhase)
				_HandAnim.m_IdlePhase1Duration = _HandAnim.m_IdlePhase3Duration = (_StartPos == _EndPos) ? 0.0f : 333f / 1000.0f;
			else
				_HandAnim.m_IdlePhase1Duration = _HandAnim.m_IdlePhase3Duration = 0.0f;
			_HandAnim.m_MvtPhase2Duration = _MoveDuration;
			_HandAnim.m_TimeEnd = _HandAnim.m_IdlePhase1Duration + _HandAnim.m_MvtPhase2Duration + _HandAnim.m_IdlePhase3Duration;
			_HandAnim.m_TexCard = _CardTex;
			_HandAnim.m_TexOffsetPos = _CardOffset;
			_HandAnim.m_SoundName = "Sons/SndEff_Tuto_drag";
			_HandAnim.m_HasSwipeTrail = true;
		}

		protected void SetDragAndDropCircleParams(ref TutoMoveHandAnim _HandAnim, Vector2 _StartPos, Vector2 _CenterPos, float _Radius, float _Angle)
		{
			// Unlike the full-circle variant, this leaves m_StartAngle and m_HasSwipeTrail as they
			// were.
			_HandAnim.m_StartPos = _StartPos;
			_HandAnim.m_CenterPos = _CenterPos;
			_HandAnim.m_CircleRadius = _Radius;
			_HandAnim.m_CircleAngle = _Angle;

			_HandAnim.m_HandState = TutoShowTexture.HandState.Drag;
			_HandAnim.m_IdlePhase1Duration = 0.1666f;
			_HandAnim.m_MvtPhase2Duration = 0.100f;
			_HandAnim.m_IdlePhase3Duration = 0.01666f;
			_HandAnim.m_TimeEnd = _HandAnim.m_IdlePhase1Duration + _HandAnim.m_MvtPhase2Duration + _HandAnim.m_IdlePhase3Duration;
			_HandAnim.m_TexCard = null;
			_HandAnim.m_TexOffsetPos = Vector2.zero;
			_HandAnim.m_SoundName = "Sons/SndEff_Tuto_drag";

			// End point lies on the circle at _Angle with the sine subtracted, so positive angles
			// lower y; center (100, 100), radius 50, angle π/2 gives (100, 50).
			_HandAnim.m_EndPos.x = _HandAnim.m_CenterPos.x + Mathf.Cos(_Angle) * _Radius;
			_HandAnim.m_EndPos.y = _HandAnim.m_CenterPos.y - Mathf.Sin(_Angle) * _Radius;
		}

		protected void SetDragAndDropFullCircleParams(ref TutoMoveHandAnim _HandAnim, Vector2 _StartPos, Vector2 _CenterPos, float _Radius, float _Angle = Mathf.PI, float _StartAngle = 0.0f)
		{
			_HandAnim.m_StartPos = _StartPos;
			_HandAnim.m_CenterPos = _CenterPos;
			_HandAnim.m_CircleRadius = _Radius;
			_HandAnim.m_CircleAngle = _Angle;
			_HandAnim.m_StartAngle = _StartAngle;

			_HandAnim.m_HandState = TutoShowTexture.HandState.Drag;
			_HandAnim.m_IdlePhase1Duration = 0.1666f;
			_HandAnim.m_MvtPhase2Duration = 2.5f;
			_HandAnim.m_IdlePhase3Duration = 0.01666f;
			_HandAnim.m_TimeEnd = _HandAnim.m_IdlePhase1Duration + _HandAnim.m_MvtPhase2Duration + _HandAnim.m_IdlePhase3Duration;
			_HandAnim.m_TexCard = null;
			_HandAnim.m_TexOffsetPos = Vector2.zero;
			_HandAnim.m_SoundName = "Sons/SndEff_Tuto_drag";
			_HandAnim.m_HasSwipeTrail = true;

			// End angle is twice _Angle plus the start angle; with the defaults, 2π puts the end
			// at (center.x + radius, center.y).
			float angle = (2 * _Angle + _HandAnim.m_StartAngle);
			_HandAnim.m_EndPos = new Vector2 (_CenterPos.x + Mathf.Cos (angle) * _Radius, _CenterPos.y - Mathf.Sin (angle) * _Radius);
		}

		/// <summary>
		/// Met l'état du jeu)  en mode 'visionnage du tuto'
		/// </summary>
		protected virtual void StartTutoBlockedMode()
		{
			// The flag is cleared first so Update_LL stops treating keys as an interruption, then
			// each input source is switched off.
			m_CanBeInterrupted = false;

			TouchPenManager.Instance.SetActive(false) ;
			LevelController.instance.inputShapeManager.isActive = false;
			ComboManager.instance.inputManager.blockInput = true;
			MouseController.m_ZoomControl = false;
			MouseController.m_MoveControl = false;
			ScBase.m_ScBaseInst.SetActivePolydexBtOpen(false);
		}

		/// <summary>
		/// Met l'état du jeu en mode 'visionnage de jeu'
		/// </summary>
		protected virtual void StopTutoBlockedMode()
		{
			// Reverses StartTutoBlockedMode and additionally cancels any drag, reinitializes shape
			// properties and cancels the current combo context.
			m_CanBeInterrupted = true;

			TouchPenManager.Instance.SetActive(true) ;
			LevelController.instance.inputShapeManager.isActive = true;
			ComboManager.instance.inputManager.blockInput = false;
			MouseController.m_ZoomControl = true;
			MouseController.m_MoveControl = true;
			MouseController.Instance.CancelDrag ();

			LevelController.instance.elementGraphManager.InitShapeProperties();

			ScBase.m_ScBaseInst.SetActivePolydexBtOpen(true);

			m_ap2.Abort();

			Button m_BtReplayTuto = ButtonManager.Instance.GetButton ("Replay");
			m_BtReplayTuto.IsVisible = true;
            // The replay button starts at zero scale and then the stop button disappears and the
            // replay button appears, one after the other.
            ButtonManager.Instance.GetButton ("Replay").Scale = Vector2.zero;

            // on fait apparaitre l'effet de Replay et on fait disparaitre
            ActionSerie msgReplay = new ActionSerie();
			msgReplay.AddAction (new ActionButtonDisappears (m_BtCloseTuto));
			msgReplay.AddAction (new ActionButtonAppears (m_BtReplayTuto));
			LevelController.instance.replayValue = "Inst.Replay";
			LevelController.instance.actionManager.Add( msgReplay );

			// The shape created during the demo is removed so the player starts from the level's
			// own state.
			if (m_CreatedShape != null)
				LevelController.instance.elementGraphManager.RemoveElt( m_CreatedShape, false );

			ComboManager.instance.contextManager.CancelCurrentContext();
		}

		public void ForceInGameMode()
		{
			SetInGameMode ();
		}

		protected virtual void SetInGameMode()
		{
			// Resets the timer on every call; the blocked-mode teardown runs only while the demo
			// is still blocked, so later calls only end the hand animations.
			m_StartTime = Time.time;
			if( !m_CanBeInterrupted )
			{
				Vector2 posYourTurn = new Vector2(ScreenManager.ScreenStandard.width / 2.0f, ScreenManager.ScreenStandard.height / 2.0f);
				m_ActTextYourTurn = new ActionShowText(posYourTurn, 5, TextManager.Get("Tuto.YourTurn"), 1f, Color.white, false, "Basic");
				LevelController.instance.actionManager.Add(m_ActTextYourTurn);

				StopTutoBlockedMode();

				// Clears contexts, morph actions and selection actions left by the demo before the
				// player acts.
				ComboManager.instance.contextManager.CancelCurrentContext ();
				ComboDefinitionBank.AbortAllMorphAction (false);
				List<ActCbSelectBase> lSelect = new List<ActCbSelectBase>();
				lSelect = LevelController.instance.actionManager.GetLActFromType<ActCbSelectBase>();
				for (int i = 0; i < lSelect.Count; i++)
					lSelect[i].Abort ();

				if( LevelController.instance != null && LevelController.instance.Polydex != null )
					LevelController.instance.Polydex.AddCurrentLevelBadge ();
			}
			// Hand animations end on every call, whether or not the demo was still running.
			if (m_TutoFadeHand != null)
				m_TutoFadeHand.EndAction ();

			if (m_TutoMoveHand != null)
				m_TutoMoveHand.EndAction ();
			if (m_TutoDragHand != null)
				m_TutoDragHand.EndAction ();
			if (m_TutoClickHand != null)
				m_TutoClickHand.EndAction ();

			AbortHandTrail ();
		}
		protected virtual void AbortAll()
		{
			SetInGameMode ();
		}
		protected void AbortHandTrail()
		{
			// Clearing the keep flag before DestroyTrail means the trail is also removed for
			// animations that asked to keep it.
			if (m_TutoMoveHand != null)
			{
				m_TutoMoveHand.m_KeepCreatedSwipeTrail = false;
				m_TutoMoveHand.DestroyTrail ();
			}
			if (m_TutoDragHand != null)
			{
				m_TutoDragHand.m_KeepCreatedSwipeTrail = false;
				m_TutoDragHand.DestroyTrail ();
			}
		}

		public override bool Update_LL()
		{
			// Drives the GUI series every frame, before the interruption check.
			m_ActionGUI.Update_LL ();

			if( m_CanBeInterrupted )
			{
				// Once interruption is allowed, every key press or zoom change calls AbortAll
				// again, which by then only ends the hand animations.
				if (UnityEngine.Input.anyKey || MouseController.ZoomFactorHasChanged())
				{
					AbortAll();
				}
			}

			// Returning false once the level is won ends this action.
			return  ( LevelController.instance.state != LevelController.State.Won );
		}

		public override bool OnGUI()
		{
			base.OnGUI();

			m_ActionGUI.OnGUI ();

			// The "new power" label shows only while the GUI series still holds actions; the style
			// is restored afterwards.
			if( m_ActionGUI.GetNbAction() > 0)
			{
				FontManager.Instance.SetStyle("Slappy");
				FontManager.Instance.GUILabel (m_RectNewPowerLabel,
					"Tuto.NewPower",
					0,
					TextAnchor.MiddleCenter,
					true,
					true);
				FontManager.Instance.SetDefaultStyle();
			}
			return true;
		}

		protected void StartFx(Vector2 _PosStart, Vector2 _PosEnd, int _Size, string _Text, float _Duration, float _Delay = 0)
		{
			// Optional wait, then a text moving from _PosStart to _PosEnd in the "Slappy" font.
			ActionSerie msgPointSerie = new ActionSerie ();
			if (_Delay > 0)
				msgPointSerie.AddAction (new ActionWait (_Delay));
			ActionShowText msg2             = new ActionShowText(_PosStart, _PosEnd, _Size, _Text, _Duration, "Slappy");
			msgPointSerie.AddAction(msg2);
			LevelController.instance.actionManager.Add( msgPointSerie );
		}

		protected void StartSelectedPointFx(int _FxId, bool _PlaySound = true)
		{
			// Reads m_TutoMoveHand, which must be set; with start (0, 0) and end (100, 200) the
			// text rises from (50, 60) to (50, 20).
			Vector2 Position = ( m_TutoMoveHand.m_StartPos + m_TutoMoveHand.m_EndPos ) / 2.0f;
			StartFx (Position - new Vector2 (0, 40), Position - new Vector2 (0, 80),
				4, _FxId.ToString(), 1.00f, 0.200f);

			// Fx 4 plays the sound of fx 1.
			if (_FxId == 4) // cas particulier pour le fx du segment
				_FxId = 1;
			if( _PlaySound )
				AudioManager.PlayClip2D ("Sounds/PointSounds/b" + _FxId.ToString(), 1);
		}

		protected void AddInputEvent(ElementBase element )
		{
			// The node is selected before being added, and the whole accumulated list is sent as
			// the new event.
			ComboInputManager.ComboNode cn = new ComboInputManager.ComboNode();
			cn.element = element;
			cn.Select();
			m_LNode.Add( cn );

			LevelController.instance.comboManager.inputManager.NewEvent( m_LNode );
		}

		protected void AddInputClick(Vector2 _Pos)
		{
			TalreLin.Geometry.Input.MouseController.Evt Event = new TalreLin.Geometry.Input.MouseController.Evt ();
			Event.m_Type = TalreLin.Geometry.Input.MouseController.Type.ClicDown;
			Event.m_Time = Time.time;
			Event.m_RealPos = _Pos;
			// _Pos is a real position; the screen position is derived from it and the drag origin
			// is the same point.
			Event.m_MousePos = GUIUtility.AdaptRealToScreen (Event.m_RealPos);
			Event.m_StartRealPos = Event.m_RealPos;

			LevelController.instance.comboManager.inputManager.ComputeClicDown (Event);
		}

		protected void AddInputDragStart(Vector2 _Pos)
		{
			TalreLin.Geometry.Input.MouseController.Evt Event = new TalreLin.Geometry.Input.MouseController.Evt ();
			Event.m_Type = TalreLin.Geometry.Input.MouseController.Type.DragStart;
			Event.m_DragStartTime = Time.time;
			Event.m_RealPos = _Pos;
			Event.m_MousePos = GUIUtility.AdaptRealToScreen (Event.m_RealPos);
			Event.m_StartRealPos = Event.m_RealPos;

			LevelController.instance.comboManager.inputManager.DragStart (Event);
		}
		protected void AddInputDragMove(Vector2 _Pos)
		{
			TalreLin.Geometry.Input.MouseController.Evt Event = new TalreLin.Geometry.Input.MouseController.Evt ();
			Event.m_Type = TalreLin.Geometry.Input.MouseController.Type.DragMove;
			// Unlike click and drag start, _Pos is adapted to the screen here and the real
			// position is derived back from that screen value.
			Event.m_MousePos = GUIUtility.AdaptToScreen (_Pos, false);
			Event.m_RealPos = GUIUtility.AdaptScreenToReal (Event.m_MousePos);

			LevelController.instance.comboManager.inputManager.DragMove (Event);
		}
		protected void AddInputDragEnd(Vector2 _Pos)
		{
			TalreLin.Geometry.Input.MouseController.Evt Event = new TalreLin.Geometry.Input.MouseController.Evt ();
			Event.m_Type = TalreLin.Geometry.Input.MouseController.Type.DragEnd;
			Event.m_MousePos = GUIUtility.AdaptToScreen (_Pos, false);
			Event.m_RealPos = GUIUtility.AdaptScreenToReal (Event.m_MousePos);

			LevelController.instance.comboManager.inputManager.DragEnd (Event);
		}

		protected void AbortThunderLengthAction()
		{
			// Aborts every running length effect found anywhere in the action tree.
			List<ActionBase> lAct = LevelController.instance.actionManager.GetActionsOfTypeRecursive (typeof(ActionThunderLength));
			foreach (ActionBase Act in lAct)
				(Act as ActionThunderLength).Abort ();
		}
		protected void AbortThunderAngleAction()
		{
			// Same as above for angle effects.
			List<ActionBase> lAct = LevelController.instance.actionManager.GetActionsOfTypeRecursive (typeof(ActionThunderAngle));
			foreach (ActionBase Act in lAct)
				(Act as ActionThunderAngle).Abort ();
		}

		protected void StartTextHelp(Vector2 _HandPos, bool _DisplayHand = true)
		{
			// Records when help text started; the hand, created on first use, is shown with
			// identical start and end so it stays in place.
			m_TextStartTime = Time.time;
			if (_DisplayHand)
			{
				if (m_TutoMoveHand == null)
					m_TutoMoveHand = new TutoMoveHandAnim ();
				SetMoveToCardParams (ref m_TutoMoveHand, _HandPos, _HandPos, 666f);
				m_TutoMoveHand.StartAction ();
			}
		}
	}
}
