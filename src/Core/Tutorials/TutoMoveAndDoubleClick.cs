/*
 * Demonstrates a double tap at a fixed screen point. After the intro delay a hand moves from
 * GetHandStartPos to (200, 200), double-taps and fades out, then control returns to the game. The
 * demonstration replays while ComputeCanDoAction allows it. FindTargetForAction always reports a
 * target. Update_LL moves to the next State when the current animation's Update_LL returns false,
 * and OnGUI draws only that animation. Apart from the double tap, the flow is the same as the
 * single-tap demonstration.
 */
using UnityEngine;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Actions.ActCombo;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Core.Levels;

namespace TalreLin.Geometry.Core.Tutorials
{
	public class TutoMoveAndDoubleClick : TutoControl
	{
		enum State
		{
			Intro,
			FadeIn,
			PointAndMove,
			Click,
			FadeOut,
			InGame,
		};

		private State	m_State;

		public TutoMoveAndDoubleClick()
		{

		}

		protected override bool FindTargetForAction()
		{
			return true;
		}

		private Vector2 GetClickPos()
		{
			// A fixed point, not tied to any level element.
			return new Vector2(200, 200);
		}

		override public void StartAction()
		{
			base.StartAction();
			m_State = State.Intro;
		}

		private void StartPointAndMoveHand()
		{
			m_State = State.PointAndMove;
			m_TutoMoveHand = new TutoMoveHandAnim();
			SetMoveToCardParams(ref m_TutoMoveHand, GetHandStartPos(), GetClickPos(), 0.333f);
			m_TutoMoveHand.StartAction();
		}

		private void StartClickingHand()
		{
			m_State = State.Click;
			m_TutoClickHand = new TutoClickHandAnim();
			// Double-tap parameters are the only difference from the single-tap flow.
			SetDoubleTapParams(ref m_TutoClickHand, GetClickPos());
			m_TutoClickHand.StartAction();
		}

		private void StartFade()
		{
			m_State = State.FadeOut;
			m_TutoFadeHand = new TutoFadePointingAnim(true);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetClickPos();
			m_TutoFadeHand.StartAction();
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

			// Abort has no effect during Intro or InGame. Otherwise every animation still held is
			// ended and the state becomes InGame.
			base.AbortAll();
			if (m_TutoFadeHand != null) m_TutoFadeHand.EndAction();
			if (m_TutoClickHand != null) m_TutoClickHand.EndAction();
			if (m_TutoMoveHand != null) m_TutoMoveHand.EndAction();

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
							StartPointAndMoveHand();
						else
						{
							// If the demonstration cannot run after the intro, the timer restarts
							// and the tutorial waits in InGame before trying again.
							m_StartTime = Time.time;
							m_State = State.InGame;
						}
					}

					break;

				case State.PointAndMove:
					if (!m_TutoMoveHand.Update_LL())
					{
						m_TutoMoveHand.EndAction();
						m_TutoMoveHand = null;
						StartClickingHand();
					}
					break;

				case State.Click:
					if (!m_TutoClickHand.Update_LL())
					{
						m_TutoClickHand.EndAction();
						m_TutoClickHand = null;
						StartFade();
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
					// With m_StartTime at 10 and a delay of 2, the next check runs on the first
					// frame after Time.time 12.
					if (Time.time > m_StartTime + m_DelayBeforeNextAction)
					{
						m_StartTime = Time.time;
						m_CanDoAction = ComputeCanDoAction();
						// After the first InGame check, retries come every 2 seconds.
						m_DelayBeforeNextAction = 2.0f;
						if (m_CanDoAction)
							StartPointAndMoveHand();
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
				case State.PointAndMove:
					m_TutoMoveHand.OnGUI();
					break;

				case State.Click:
					m_TutoClickHand.OnGUI();
					break;

				case State.FadeOut:
					m_TutoFadeHand.OnGUI();
					break;
			}

			return true;
		}
	}
}
