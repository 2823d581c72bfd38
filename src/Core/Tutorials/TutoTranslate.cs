/*
 * Teaches moving the view with a right-click-and-drag hint. The constructor fixes the hand's start
 * and end points and records the starting zoom position. Each Update_LL first tests whether the
 * player has moved the view far enough, then steps the hint through fade-in, a still hand, a
 * pressed hand, a drag 200 units to the left, fade-out, and a short pause before InGame. Each
 * phase owns m_TutoMoveHand or m_TutoFadeHand until that animation's Update_LL returns false, and
 * OnGUI draws the one owned by the current state.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Utilities;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{
	public class TutoTranslate : TutoControl
	{
		enum State
		{
			Intro,
			FadeIn,		// Main qui fading.

			ClickWait,	// Attente du clic.
			ClickIn,		// Main qui monte.
			ClickMove,	// Main qui descend et se déplace.

			FadeOut,		// Main qui disparait.
			
			EndWait,

			InGame
		};

		// Etat du tuto
		State m_State;

		// Variables : timing des animations
		float m_EndWaitDuration = 1.0f;
		/// <summary>
		/// Time EndWait began; EndWait lasts m_EndWaitDuration, 1s.
		/// </summary>
		float m_StartEndWaitTime;
		// Variables : param du déplacement
		float m_StartWaitTime;
		Vector2 m_StartZoomPos = Vector2.zero;
		Vector2 m_HandEndPos = Vector2.zero;


		/// <summary>
		/// Minimum increase of zoomPosition.x that counts as a completed translate.
		/// </summary>
		float m_DistMin = 100.0f;
		/// <summary>
		/// Set once by ComputeIsTranslateDone and never cleared in this class.
		/// </summary>
		bool m_IsTranslateDone = false;

		override protected bool FindTargetForAction()
		{
			if (base.FindTargetForAction () == false)
				return false;

			// Il rezoom : c'est trop tard pour ce tuto.
			if (m_IsTranslateDone == true)
				return false;

			return true;
		}

		public TutoTranslate ()
		{
			// Position sur le HD.
			if (EqualityUtility.AreSameLength((float)Screen.width/(float)Screen.height, 1.333f, 0.1f)) {
				// Screens within 0.1 of a 4:3 ratio put the hand below-right of centre, and others
				// such as 16:9 (1.78) put it above-right. A 1024x768 screen gives 1.333, so it
				// takes the first branch.
				m_HandStartPos = new Vector2 (GUIUtility.RefScreen.x / 2f + 50, GUIUtility.RefScreen.y / 2f + 50);
			} else {
				m_HandStartPos = new Vector2 (GUIUtility.RefScreen.x / 2f + 80, GUIUtility.RefScreen.y / 2f - 80);			
			}
			// Position réelle de dépose.
			m_HandEndPos = m_HandStartPos + new Vector2 (-200, 0);
			// Position réelle de départ.
			m_StartZoomPos = GUIUtility.zoomPosition;
		}



		public override void StartAction()
		{
			base.StartAction ();
			m_State = State.Intro;
		}

		void StartFadeIn ()
		{
			m_State = State.FadeIn;
			// The fade-in waits 0.5s, then goes from alpha 0 to 1 in 0.15s, showing the
			// right-click-off texture at the start point.
			m_TutoFadeHand = new TutoFadePointingAnim (false);
			m_TutoFadeHand.m_HandState = TutoShowTexture.HandState.TranslateStart;
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = m_HandStartPos;
			m_TutoFadeHand.StartAction ();
		}

		void StartFadeOut ()
		{
			m_State = State.FadeOut;
			m_TutoFadeHand = new TutoFadePointingAnim (true);
			m_TutoFadeHand.m_HandState = TutoShowTexture.HandState.TranslateStart;
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = m_HandEndPos;
			m_TutoFadeHand.StartAction ();
		}

		
		void StartClickWait()
		{
			m_State = State.ClickWait;

			m_TutoMoveHand = new TutoMoveHandAnim ();
			// Start and end are the same point, so the hand holds still for 0.5s before pressing.
			SetMoveToCardParams(ref m_TutoMoveHand, m_HandStartPos, m_HandStartPos, 0.50f); // Durée.
			m_TutoMoveHand.m_HandState = TutoShowTexture.HandState.TranslateStart;
			m_TutoMoveHand.StartAction ();
		}
		

		void StartClickIn()
		{
			m_State = State.ClickIn;

			m_TutoMoveHand = new TutoMoveHandAnim ();
			// Shows the pressed texture at the start point for 0.5s; StartClickMove then drags it
			// to m_HandEndPos over 0.75s.
			SetDragAndDropParams (ref m_TutoMoveHand, m_HandStartPos, m_HandStartPos, false, 0.50f); // Durée.
			m_TutoMoveHand.m_HandState = TutoShowTexture.HandState.TranslateMove;
			m_TutoMoveHand.StartAction ();
		}


		
		void StartClickMove()
		{
			m_State = State.ClickMove;
			
			m_TutoMoveHand = new TutoMoveHandAnim ();
			SetDragAndDropParams(ref m_TutoMoveHand, m_HandStartPos, m_HandEndPos, false, 0.75f);
			m_TutoMoveHand.m_HandState = TutoShowTexture.HandState.TranslateMove;
			m_TutoMoveHand.StartAction ();
		}

		void StartEndWait()
		{
			m_State = State.EndWait;
			m_StartEndWaitTime = Time.time;
		}


		override protected void SetInGameMode ()
		{
			base.SetInGameMode ();
			m_State = State.InGame;
		}

		override protected void AbortAll()
		{
			// Before the first hint nothing is running. From any other state, InGame included, the
			// base abort runs and the state returns to InGame.
			if (m_State == State.Intro) return;


			base.AbortAll ();

			m_State = State.InGame;
		}

		void ComputeIsTranslateDone()
		{
			// test si zoom / rotation effectué.
			if (m_IsTranslateDone == false) {
				// Both conditions must hold: the view position changed, and its x grew by more
				// than m_DistMin. A start x of 0 and a current x of 150 gives 150 > 100, so it
				// counts. A current x of -150 does not count.
				m_IsTranslateDone = (MouseController.ZoomPosHasChanged () && (GUIUtility.zoomPosition-m_StartZoomPos).x > m_DistMin);
			}
		}

		override public bool Update_LL()
		{
			if (base.Update_LL () == false)
				return false;



			ComputeIsTranslateDone ();

			// On a fait le translate, on met à jour pour dire qu'on stoppe ttes les aides.
			if (m_IsTranslateDone && m_ShowBravo==false) {
				
				// Runs on every update where the translate is done and m_ShowBravo is still false.
				TestBravo();
			}

			switch (m_State) {

			case State.Intro:
				if (Time.time > m_StartTime + m_DelayIntro) {
					m_CanDoAction = ComputeCanDoAction();
					// If no action is possible, the state stays Intro and the check repeats on the
					// next update.
					if (m_CanDoAction) {
						StartFadeIn();
					}
				}
				break;

			case State.FadeIn:
				if (m_TutoFadeHand.Update_LL ())
					break;
				
				m_TutoFadeHand.EndAction ();
				m_TutoFadeHand = null;
				
				StartClickWait ();
				break;

			case State.ClickWait:
				if (m_TutoMoveHand.Update_LL ())
					break;
				
				m_TutoMoveHand.EndAction ();
				m_TutoMoveHand = null;
				
				StartClickIn ();
				break;

			case State.ClickIn:
				if (m_TutoMoveHand.Update_LL ())
					break;
				
				m_TutoMoveHand.EndAction ();
				m_TutoMoveHand = null;
				
				StartClickMove ();
				break;

			case State.ClickMove:
				if (m_TutoMoveHand.Update_LL ())
					break;
				
				m_TutoMoveHand.EndAction ();
				m_TutoMoveHand = null;
				
				StartFadeOut ();
				break;

			case State.FadeOut:
				if (m_TutoFadeHand.Update_LL ())
					break;
				
				m_TutoFadeHand.EndAction ();
				m_TutoFadeHand = null;
				
				// On attend un peu pour ne pas enchainer direct avec la 2ème translation dans certains cas.
				StartEndWait ();
				break;



			case State.EndWait:
				// Measured from m_StartEndWaitTime, not m_StartTime, so the pause always lasts its
				// full second.
				if (Time.time - m_StartEndWaitTime > m_EndWaitDuration)
					SetInGameMode ();
				break;


			case State.InGame:
				// m_StartTime is reset before the check, so a failed check waits another full
				// m_DelayBeforeNextAction.
				if (Time.time > m_StartTime + m_DelayBeforeNextAction) {
					m_StartTime = Time.time;
					m_CanDoAction = ComputeCanDoAction();
					if (m_CanDoAction) {
						StartFadeIn();
					}
				}

				break;
			}
			
			return true;
		}

		override public bool OnGUI()
		{
			base.OnGUI ();

			// Intro, EndWait and InGame draw nothing beyond the base.
			switch (m_State) {
			case State.ClickWait:
			case State.ClickIn:
			case State.ClickMove:
				m_TutoMoveHand.OnGUI ();
				break;

			case State.FadeIn:
			case State.FadeOut:
				m_TutoFadeHand.OnGUI ();
				break;
			}
			
			return true;
		}
	}
}
