/*
 * Shows a tutorial hand that moves to a fixed point, drags to a second fixed point, and fades out.
 * It runs as a state machine on each Update_LL call and then repeats every two seconds while
 * ComputeCanDoAction allows it. Unlike the double-click tutorials, it needs no level element,
 * sends no input and removes nothing.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Tutorials
{
	public class TutoDragAndDrop : TutoControl
	{
		enum State
		{
			Intro,
			FadeIn,
			PointAndMove,
			DragMove,
			FadeOut,
			InGame
		}
		State m_State;

		public TutoDragAndDrop()
			:base()
		{
		}

		protected override bool	FindTargetForAction()
		{
			// Always true and does not call the base check, so ComputeCanDoAction is the only
			// gate.
			return true;
		}

		Vector2 GetDragPosStart()
		{
			return (new Vector2(200,200));
		}
		Vector2 GetDragPosEnd()
		{
			return (new Vector2(400,180));
		}
		public override void StartAction()
		{
			base.StartAction();
			m_State = State.Intro;
		}

		void StartPointAndMoveHand()
		{
			m_State = State.PointAndMove;
			m_TutoMoveHand = new TutoMoveHandAnim();
			// The hand travels from GetHandStartPos to the drag start, (200,200). The drag itself
			// then runs to (400,180).
			SetMoveToCardParams(ref m_TutoMoveHand, GetHandStartPos(), GetDragPosStart(), 0.333f);
			m_TutoMoveHand.StartAction();
		}
		void StartDragMoveHand()
		{
			m_State = State.DragMove;
			m_TutoMoveHand = new TutoMoveHandAnim();
			SetDragAndDropParams(ref m_TutoMoveHand, GetDragPosStart(), GetDragPosEnd(), true, 0.333f);
			m_TutoMoveHand.StartAction();
		}
		void	StartFade()
		{
			m_State = State.FadeOut;
			m_TutoFadeHand = new TutoFadePointingAnim(true);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetDragPosEnd();
			m_TutoFadeHand.StartAction();
		}

		protected override void SetInGameMode()
		{
			base.SetInGameMode();
			m_State = State.InGame;
		}
		protected override void AbortAll()
		{
			// Intro and InGame have no animation running, so the abort is ignored there. Otherwise
			// the base abort runs and any live fade or move animation is ended before switching to
			// InGame.
			if ((m_State==State.Intro)||(m_State==State.InGame))
				return;
			base.AbortAll();
			if (m_TutoFadeHand!=null)
				m_TutoFadeHand.EndAction();
			if (m_TutoMoveHand!=null)
				m_TutoMoveHand.EndAction();
			m_State = State.InGame;
		}

		public override bool Update_LL()
		{
			if(!base.Update_LL())
				return false;

			switch (m_State)
			{
			case State.Intro:
				if (Time.time>m_StartTime+m_DelayIntro)
				{
					m_CanDoAction = ComputeCanDoAction();
					if (m_CanDoAction)
					{
						StartPointAndMoveHand();
					}
					else
					{
						// A refusal goes straight to InGame with the timer reset, so the next try
						// waits m_DelayBeforeNextAction.
						m_StartTime = Time.time;
						m_State = State.InGame;
					}
				}
				break;
			case State.PointAndMove:
				if(!m_TutoMoveHand.Update_LL())
				{
					m_TutoMoveHand.EndAction();
					m_TutoMoveHand = null;
					StartDragMoveHand();
				}
				break;
			case State.DragMove:
				if(!m_TutoMoveHand.Update_LL())
				{
					m_TutoMoveHand.EndAction();
					m_TutoMoveHand = null;
					StartFade();
				}
				break;
			case State.FadeOut:
				if (!m_TutoFadeHand.Update_LL())
				{
					m_TutoFadeHand.EndAction();
					m_TutoFadeHand = null;
					// There is no end wait: the fade-out goes straight to SetInGameMode.
					SetInGameMode();
				}
				break;
			case State.InGame:
				if (Time.time>m_StartTime+m_DelayBeforeNextAction)
				{
					m_StartTime = Time.time;
					m_CanDoAction = ComputeCanDoAction();
					// From the first InGame check onward, the delay between repeats is fixed at 2
					// seconds, whatever it was before.
					m_DelayBeforeNextAction = 2;
					if (m_CanDoAction)
					{
						StartPointAndMoveHand();
					}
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
			// Both move states share m_TutoMoveHand, which holds the current animation in each.
			case State.PointAndMove:
			case State.DragMove:
				m_TutoMoveHand.OnGUI();
				break;
			case State.FadeOut:
				
				m_TutoFadeHand.OnGUI();
				break;
			}
			return true;
		}
	}
}
