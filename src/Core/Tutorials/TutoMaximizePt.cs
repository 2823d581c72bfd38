/*
 * Prompts the player to restore minimized points. It first shows an objective banner, then fades a
 * hand in over a minimized point, taps it and fades out. The hand sequence repeats while either
 * tracked point is still minimized. StartAction records the first two minimized ElementPoint
 * elements it finds, and FindTargetForAction depends only on those two. Update_LL steps through
 * the State machine on Time.time and on each animation's Update_LL, and OnGUI draws the current
 * state's animation.
 */
using UnityEngine;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Actions.ActCombo;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Core.Levels;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{
	class TutoMaximizePt : TutoControl
	{
		enum State
		{
			Intro,
			ShowObjective,
			FadeIn,
			PointAndMove,
			Click,
			FadeOut,
			InGame,
		};

		private State	m_State;

		/// <summary>
		/// First and second minimized points found by StartAction. Once set, later StartAction
		/// calls do not replace them.
		/// </summary>
		ElementPoint m_P1; 
		ElementPoint m_P2;

		public TutoMaximizePt()
		{

		}

		protected override bool FindTargetForAction()
		{
			// Unless two minimized points were found there is no target. The base check is not
			// consulted here.
			if (m_P1 == null || m_P2 == null)
				return false;

			return (m_P1.IsMinimized() || m_P2.IsMinimized());
		}

		private Vector2 GetDragPosStart()
		{
			return GetClickPos();
		}

		private Vector2 GetDragPosEnd()
		{
			// Uses m_P1 while it is minimized and m_P2 otherwise, so the hand moves on once the
			// first point is restored.
			if (m_P1.IsMinimized())
				return GUIUtility.AdaptRealToStd(m_P1.m_Pos);

			return GUIUtility.AdaptRealToStd(m_P2.m_Pos);
		}

		private Vector2 GetClickPos()
		{
			if (m_P1.IsMinimized())
				return GUIUtility.AdaptRealToStd(m_P1.m_Pos);

			return GUIUtility.AdaptRealToStd(m_P2.m_Pos);
		}

		override public void StartAction()
		{
			base.StartAction();
			m_State = State.Intro;

			int ecount = LevelController.GetGraphMgr().GetEltCount();
			for (int i = 0; i < ecount; ++i)
			{
				// The as cast yields null for elements that are not points. These are skipped, as
				// are points that are not minimized.
				ElementPoint el = LevelController.GetGraphMgr().GetElt(i) as ElementPoint;

				if (el == null || !el.IsMinimized())
					continue;

				// If m_P1 is still set from an earlier call, the first match goes to m_P2 and the
				// scan stops there.
				if (m_P1 == null)
				{
					m_P1 = el;
				}
				else if (m_P2 == null)
				{
					m_P2 = el;
					break;
				}
			}
		}

		private void StartPointAndMoveHand()
		{
			m_State = State.PointAndMove;
			m_TutoMoveHand = new TutoMoveHandAnim();
			// Same start and end, so the hand appears on the point instead of travelling to it.
			SetMoveToCardParams(ref m_TutoMoveHand, GetDragPosStart(), GetDragPosStart(), 0.333f);
			m_TutoMoveHand.StartAction();
		}

		private void StartClickPoint()
		{
			m_State = State.Click;
			m_TutoClickHand = new TutoClickHandAnim();
			SetSimpleTapParams(ref m_TutoClickHand, GetClickPos());
			m_TutoClickHand.StartAction();
		}

		private void StartFadeIn()
		{
			m_State = State.FadeIn;
			m_TutoFadeHand = new TutoFadePointingAnim(false);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetDragPosStart();
			m_TutoFadeHand.StartAction();
		}

		private void StartFadeOut()
		{
			m_State = State.FadeOut;
			m_TutoFadeHand = new TutoFadePointingAnim(true);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetDragPosEnd();
			m_TutoFadeHand.StartAction();
		}

		private void StartShowObjective()
		{
			m_State = State.ShowObjective;
			m_TutoObjective = new TutoObjectiveAnim("Restore\n the Life Line!", 0.55f, 0.4f);
			// The banner stays up for 4 seconds. It appears only on the Intro path, never when
			// InGame replays the hand.
			m_TutoObjective.m_DisplayDuration = 4.0f;
			m_TutoObjective.m_StartPos = m_ObjectivePos;
			m_TutoObjective.StartAction();
		}

		protected override void SetInGameMode()
		{
			base.SetInGameMode();
			m_State = State.InGame;
		}

		protected override void AbortAll()
		{
			//Never interrupt this
			if (m_State == State.Intro || m_State == State.InGame)
				return;

			// Intro and InGame are left untouched. Otherwise each hand animation still held is
			// ended before the tutorial drops to InGame.
			base.AbortAll();
			if (m_TutoFadeHand != null) m_TutoFadeHand.EndAction();
			if (m_TutoMoveHand != null) m_TutoMoveHand.EndAction();
			if (m_TutoClickHand != null) m_TutoClickHand.EndAction();

			m_State = State.InGame;
		}

		public override bool Update_LL()
		{
			if (!base.Update_LL())
				return false;

			switch (m_State)
			{
				case State.Intro:
					if (Time.time > m_StartTime + m_DelayIntro)
					{
						m_CanDoAction = ComputeCanDoAction();
						if (m_CanDoAction)
							StartShowObjective();
						else
						{
							// When nothing can be done after the intro, the timer restarts, so the
							// first InGame retry waits a full m_DelayBeforeNextAction.
							m_StartTime = Time.time;
							m_State = State.InGame;
						}
					}

					break;

				case State.ShowObjective:
					if (!m_TutoObjective.Update_LL())
					{
						m_TutoObjective.EndAction();
						m_TutoObjective = null;
						StartFadeIn();
					}

					break;

				case State.FadeIn:
					if (!m_TutoFadeHand.Update_LL())
					{
						m_TutoFadeHand.EndAction();
						m_TutoFadeHand = null;
						StartPointAndMoveHand();
					}
					break;

				case State.PointAndMove:
					if (!m_TutoMoveHand.Update_LL())
					{
						m_TutoMoveHand.EndAction();
						m_TutoMoveHand = null;
						StartClickPoint();
					}
					break;

				case State.Click:
					if (!m_TutoClickHand.Update_LL())
					{
						m_TutoClickHand.EndAction();
						m_TutoClickHand = null;
						StartFadeOut();
					}

					break;

				case State.FadeOut:
					if (!m_TutoFadeHand.Update_LL())
					{
						m_TutoFadeHand.EndAction();
						m_TutoFadeHand = null;
						SetInGameMode();
					}

					break;

				case State.InGame:
					if (Time.time > m_StartTime + m_DelayBeforeNextAction)
					{
						m_StartTime = Time.time;
						m_CanDoAction = ComputeCanDoAction();
						// From the first InGame check on, retries are 2 seconds apart, whatever
						// delay was set before.
						m_DelayBeforeNextAction = 2.0f;
						if (m_CanDoAction)
							StartFadeIn();
					}

					break;
			}

			return true;
		}

		public override bool OnGUI()
		{
			base.OnGUI();

			switch (m_State)
			{
				case State.ShowObjective:
					m_TutoObjective.OnGUI();
					break;
				case State.PointAndMove:
					m_TutoMoveHand.OnGUI();
					break;

				case State.Click:
					m_TutoClickHand.OnGUI();
					break;

				case State.FadeIn:
				case State.FadeOut:
					m_TutoFadeHand.OnGUI();
					break;
			}

			return true;
		}
	}
}
