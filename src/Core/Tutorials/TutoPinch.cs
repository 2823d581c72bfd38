/*
 * Shows a pinch-zoom hint with a hand drawn at a fixed screen point until the player has zoomed in
 * once. Update_LL first checks for a zoom each frame and calls TestBravo once one is seen. It then
 * steps a state machine through fade in, pinch in, pinch out, fade out and a one-second pause
 * before InGame, which replays the sequence after a delay. FindTargetForAction stops accepting the
 * tutorial after the zoom has been seen. m_PrevZoomValue carries the zoom factor from one frame to
 * the next, which is how a zoom-in is told apart from a zoom-out.
 */
using UnityEngine;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Input;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials {
	//===========================================================================================
	public class TutoPinch : TutoControl {

		//======================================
		private enum State {
			Intro,
			FadeIn,
			PinchIn,
			PinchOut,
			FadeOut,
			EndWait,
			InGame
		}

		//======================================
		private State						m_State;
		private float						m_StartEndWaitTime;
		private float						m_StartWaitTime;
		/// <summary>
		/// Pause in seconds between the end of the fade out and the switch to InGame.
		/// </summary>
		private float						m_EndWaitDuration					= 1.0f;
		/// <summary>
		/// Latched: once set by ComputeIsZoomDone it is never cleared here.
		/// </summary>
		private bool						m_IsZoomDone						= false;
		/// <summary>
		/// Zoom factor recorded at the end of the previous Update_LL; it starts at 0.
		/// </summary>
		private float						m_PrevZoomValue						= 0.0f;

		//======================================
		public TutoPinch () {
			// A ratio within 0.1 of 1.333 (e.g. 1024x768 gives 1.333, while 1920x1080 gives 1.778
			// and fails) offsets the hand by +50 on both axes from the reference centre. Other
			// ratios offset it by +80 on x and -80 on y.
			if (EqualityUtility.AreSameLength((float)(Screen.width) / (float)(Screen.height), 1.333f, 0.1f)) {
				m_HandStartPos = new Vector2(GUIUtility.RefScreen.x / 2 + 50, GUIUtility.RefScreen.y / 2 + 50);
			} else {
				m_HandStartPos = new Vector2(GUIUtility.RefScreen.x / 2 + 80, GUIUtility.RefScreen.y / 2 - 80);
			}
		}

		//======================================
		protected override bool FindTargetForAction() {
			if (!base.FindTargetForAction()) {
				return false;
			}
			// After the player has zoomed in, the tutorial is no longer offered.
			if (m_IsZoomDone) {
				return false;
			}
			return true;
		}

		//======================================
		public override void StartAction () {
			base.StartAction();
			m_State = State.Intro;
		}

		//======================================
		#region FADE_AND_MOVE_HAND
		
		//======================================
		private void StartFadeIn () {
			m_State = State.FadeIn;

			m_TutoFadeHand						= new TutoFadePointingAnim(false);
			m_TutoFadeHand.m_HandState			= TutoShowTexture.HandState.PinchIn;
			m_TutoFadeHand.m_WaitBeforeFadeDuration	= 0.5f;
			m_TutoFadeHand.m_StartPos			= m_HandStartPos;
			m_TutoFadeHand.StartAction();
		}

		//======================================
		private void StartFadeOut () {
			m_State = State.FadeOut;

			m_TutoFadeHand						= new TutoFadePointingAnim(true);
			m_TutoFadeHand.m_HandState			= TutoShowTexture.HandState.PinchOut;
			m_TutoFadeHand.m_WaitBeforeFadeDuration	= 0.5f;
			m_TutoFadeHand.m_StartPos			= m_HandStartPos;
			m_TutoFadeHand.StartAction();
		}

		//======================================
		private void StartPinchIn () {
			m_State = State.PinchIn;

			m_TutoMoveHand		= new TutoMoveHandAnim();
			SetPinchParams(ref m_TutoMoveHand,
						   true,
						   m_HandStartPos,
						   1.0f);
			m_TutoMoveHand.StartAction();
		}

		//======================================
		private void StartPinchOut () {
			m_State = State.PinchOut;

			m_TutoMoveHand		= new TutoMoveHandAnim();
			SetPinchParams(ref m_TutoMoveHand,
						   false,
						   m_HandStartPos,
						   1.0f);
			m_TutoMoveHand.StartAction();

		}


		//======================================
		private void StartEndWait () {
			m_State				= State.EndWait;
			m_StartEndWaitTime	= Time.time;
		}

		#endregion //FADE_AND_MOVE_HAND
		
		/******************************************************
				TUTORIAL
		 */
		#region TUTORIAL
		//======================================
		protected override void SetInGameMode() {
			base.SetInGameMode();
			m_State = State.InGame;
		}

		//======================================
		protected override void AbortAll() {
			// Staying in Intro keeps the intro delay running, since no animation exists yet.
			if (m_State == State.Intro) {
				return;
			}
			base.AbortAll();
			m_State = State.InGame;
		}

		//======================================
		private void ComputeIsZoomDone () {
			if (!m_IsZoomDone) {
				// Only an increase counts: with prev 1.0 and a current factor of 1.2 on a frame
				// where a change is reported, the flag is set, while 1.2 down to 1.0 is not.
				// Because prev starts at 0, any positive factor with a reported change on the
				// first frame also counts.
				m_IsZoomDone = MouseController.ZoomFactorHasChanged() && m_PrevZoomValue < GUIUtility.zoomFactor;
			}
		}

		//======================================
		public override bool Update_LL () {
			if (!base.Update_LL()) {
				return false;
			}
			ComputeIsZoomDone();
			// because we're in pinch zoom, we must add this bravo test
			if (m_IsZoomDone && !m_ShowBravo) {
				// Once the zoom is seen, the bravo test runs every frame until m_ShowBravo is set,
				// whatever the current state.
				TestBravo();
			}

			switch (m_State) {
				case State.Intro: {
					// m_StartTime is not reset here, so a failed ComputeCanDoAction is retried on
					// every frame.
					if (Time.time > m_StartTime + m_DelayIntro) {
						m_CanDoAction = ComputeCanDoAction();
						if (m_CanDoAction) {
							StartFadeIn();
						}
					}
					break;
				}

				case State.FadeIn: {
					// Animated states advance when their animation's Update_LL returns false,
					// ending it and dropping it before the next one starts.
					if(!m_TutoFadeHand.Update_LL()) {
						m_TutoFadeHand.EndAction();
						m_TutoFadeHand = null;
						StartPinchIn();
					}
					break;
				}

				case State.PinchIn: {
					if(!m_TutoMoveHand.Update_LL()) {
						m_TutoMoveHand.EndAction();
						m_TutoMoveHand = null;
						StartPinchOut();
					}
					break;
				}

				case State.PinchOut: {
					if(!m_TutoMoveHand.Update_LL()) {
						m_TutoMoveHand.EndAction();
						m_TutoMoveHand = null;
						StartFadeOut();
					}
					break;
				}

				case State.FadeOut: {
					if(!m_TutoFadeHand.Update_LL()) {
						m_TutoFadeHand.EndAction();
						m_TutoFadeHand = null;
						StartEndWait();
					}
					break;
				}

				case State.EndWait: {
					// Time is measured from StartEndWait, so InGame starts just after
					// m_EndWaitDuration has passed.
					if (Time.time - m_StartEndWaitTime > m_EndWaitDuration) {
						SetInGameMode();
					}
					break;
				}

				case State.InGame: {
					// Resetting m_StartTime spaces the replay checks by m_DelayBeforeNextAction.
					if (Time.time > m_StartTime + m_DelayBeforeNextAction) {
						m_StartTime = Time.time;
						m_CanDoAction = ComputeCanDoAction();
						if (m_CanDoAction) {
							StartFadeIn();
						}
					}
					break;
				}

			} // switch
			// This runs only when the base Update_LL returned true, so on frames cut short earlier
			// the previous zoom value is not refreshed.
			m_PrevZoomValue = GUIUtility.zoomFactor;
			return true;
		}

		//======================================
		public override bool OnGUI () {
			base.OnGUI();

			// EndWait, Intro and InGame draw nothing beyond the base GUI.
			switch (m_State) {
				case State.PinchIn:
				case State.PinchOut: {
					m_TutoMoveHand.OnGUI();
					break;
				}

				case State.FadeIn:
				case State.FadeOut: {
					m_TutoFadeHand.OnGUI();
					break;
				}
			}

			return true;
		}

		#endregion //TUTORIAL

	} // class TutoPinch
	//===========================================================================================

} // namespace TalreLin.Geometry.Core.Tutorials
