/*
 * Runs a drag-to-fuse hint on two fixed macarons of the level, as a state machine stepped once per
 * frame by Update_LL. FindTargetForAction picks the pair and accepts the level only while the two
 * are not yet fused. The hand then fades in over the first macaron, holds there, drags onto the
 * second and fades out. After that the tutorial waits in InGame and replays the whole sequence
 * after a delay if the action still applies. OnGUI draws only the animation that belongs to the
 * current state, and each start method replaces the inherited m_TutoMoveHand or m_TutoFadeHand
 * that Update_LL and OnGUI read.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials {
	//===========================================================================================
	internal class TutoParalleleFusion : TutoControl {

		//======================================
		private enum State {
			Intro,
			FadeIn,
			MoveToMac,
			DragMac,
			FadeOut, 
			InGame
		}

		//======================================
		private State					m_State;
		/// <summary>
		/// Set by FindTargetForAction and true only when the two chosen macarons share both
		/// position and group ID.
		/// </summary>
		private bool					m_AreMacaronFused;
		/// <summary>
		/// Source of the drag; m_Mac2 is where the hand drops it.
		/// </summary>
		private ElementMacaron			m_Mac1;
		private ElementMacaron			m_Mac2;

		//======================================
		public TutoParalleleFusion () {
		}

		//======================================
		protected override bool FindTargetForAction() {
			if (!base.FindTargetForAction()) {
				return false;
			}
			List<ElementMacaron> allMacarons = LevelController.GetGraphMgr().GetElementFromType<ElementMacaron>();
			// Any count other than exactly six rejects the level, which also keeps indices 5 and 3
			// in range.
			if (allMacarons.Count != 6) {
				return false;
			}
			// The pair is chosen by fixed index, so which macarons are used depends on the order
			// GetElementFromType returns.
			m_Mac1 = allMacarons[5];
			m_Mac2 = allMacarons[3];

			// Both tests must pass: two macarons at the same place but in different groups still
			// count as unfused, so the tutorial keeps being offered.
			m_AreMacaronFused = m_Mac1.IsSamePlace(m_Mac2);
			m_AreMacaronFused &= (m_Mac1.m_GroupID == m_Mac2.m_GroupID);
			return !m_AreMacaronFused;
		}

		//======================================
		public override void StartAction() {
			base.StartAction();
			m_State = State.Intro;
		}

		//======================================
		private Vector2 GetMac1Pos () {
			// m_Pnt is read on every call, so each new animation uses the macaron's current
			// position mapped to standard GUI coordinates.
			return GUIUtility.AdaptRealToStd(m_Mac1.m_Pnt);
		}

		//======================================
		private Vector2 GetMac2Pos () {
			return GUIUtility.AdaptRealToStd(m_Mac2.m_Pnt);
		}

		//======================================
		#region FADE_AND_MOVE_HAND
		
		//======================================
		private void StartMoveToMacaron () {
			m_State = State.MoveToMac;

			// The same point is passed as start and end, so the hand moves onto the first macaron
			// and stays there for 0.333 s.
			m_TutoMoveHand		= new TutoMoveHandAnim();
			SetMoveToCardParams(ref m_TutoMoveHand,
								GetMac1Pos(),
								GetMac1Pos(), 0.333f);
			m_TutoMoveHand.StartAction();
		}

		//======================================
		private void StartDragMacaron () {
			m_State = State.DragMac;

			m_TutoMoveHand		= new TutoMoveHandAnim();
			SetDragAndDropParams(ref m_TutoMoveHand,
								 GetMac1Pos(),
								 GetMac2Pos(),
								 false, // cancel drop -> we want to fuse the two macarons
								 0.5f,
								 null);
			m_TutoMoveHand.StartAction();
		}

		//======================================
		private void StartFadeIn () {
			m_State = State.FadeIn;

			m_TutoFadeHand						= new TutoFadePointingAnim(false);
			m_TutoFadeHand.m_WaitBeforeFadeDuration	= 0.5f;
			m_TutoFadeHand.m_StartPos			= GetMac1Pos();
			m_TutoFadeHand.StartAction();
		}

		//======================================
		private void StartFadeOut () {
			m_State = State.FadeOut;

			m_TutoFadeHand						= new TutoFadePointingAnim(true);
			m_TutoFadeHand.m_WaitBeforeFadeDuration	= 0.5f;
			m_TutoFadeHand.m_StartPos			= GetMac2Pos();
			m_TutoFadeHand.StartAction();
		}

		#endregion //FADE_AND_MOVE_HAND

		//======================================
		#region TUTORIAL

		//======================================
		protected override void SetInGameMode() {
			base.SetInGameMode();
			m_State = State.InGame;
		}

		//======================================
		protected override void AbortAll() {
			// In Intro no animation has started yet, so nothing is aborted and the intro delay
			// keeps running.
			if (m_State == State.Intro) {
				return;
			}
			base.AbortAll();
			m_State = State.InGame;
		}

		//======================================
		public override bool Update_LL () {
			if (!base.Update_LL()) {
				return false;
			}
			switch (m_State) {
				case State.Intro: {
						// m_StartTime is not reset here, so if ComputeCanDoAction fails, the check
						// repeats on every frame until it passes.
						if (Time.time > m_StartTime + m_DelayIntro) {
							m_CanDoAction = ComputeCanDoAction();
							if (m_CanDoAction) {
								StartFadeIn();
							}
						}
						break;
				}
				
				case State.FadeIn: {
					// Each animated state advances once its animation's Update_LL returns false,
					// calling EndAction on the finished animation before the next one starts.
					if(!m_TutoFadeHand.Update_LL()) {
						m_TutoFadeHand.EndAction();
						m_TutoFadeHand = null;
						StartMoveToMacaron();
					}
					break;
				}
				
				case State.MoveToMac: {
					if(!m_TutoMoveHand.Update_LL()) {
						m_TutoMoveHand.EndAction();
						m_TutoMoveHand = null;
						StartDragMacaron();
					}
					break;
				}
				
				case State.DragMac: {
					if (!m_TutoMoveHand.Update_LL()) {
						m_TutoMoveHand.EndAction();
						StartFadeOut();
					}
					break;
				}

				case State.FadeOut: {
					if(!m_TutoFadeHand.Update_LL()) {
						m_TutoFadeHand.EndAction();
						m_TutoFadeHand = null;
						SetInGameMode();
					}
					break;
				}

				case State.InGame: {
					// Resetting m_StartTime spaces the checks by m_DelayBeforeNextAction, whether
					// or not the replay starts.
					if (Time.time > m_StartTime + m_DelayBeforeNextAction) {
						m_StartTime = Time.time;
						m_CanDoAction = ComputeCanDoAction();
						if (m_CanDoAction) {
							StartFadeIn ();
						}
					}
					break;
				}

			} // switch
			return true;
		}

		//======================================
		public override bool OnGUI () {
			base.OnGUI();

			// Intro and InGame draw nothing beyond the base GUI.
			switch (m_State) {
				case State.MoveToMac:
				case State.DragMac: {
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

	} // class TutoParalleleFusion
    //===========================================================================================
}	// namespace TalreLin.Geometry.Core.Tutorials
