/*
 * Runs a repeating hint that shows a hand tapping the midpoints of the first two length elements
 * in turn. It fades in at the first midpoint, moves and taps there, moves to the second and taps,
 * then fades out there. StartAction picks the lengths and enters Intro. Update_LL steps the State
 * machine, ending and clearing each state's animation before starting the next, and OnGUI draws
 * the animation the current state owns.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Utilities;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{
	internal class TutoCbSnake : TutoControl
	{
		enum State
		{
			Intro,
			FadeIn,
			MoveToSnake1,
			Click1,
			MoveToSnake2,
			Click2,
			FadeOut,
			InGame,
		}
		private State m_State;
		/// <summary>
		/// The first two non-null entries of m_LEltLength, in list order; both must be set for the
		/// hint to run.
		/// </summary>
		private ElementLength m_Len1;
		private ElementLength m_Len2;

		public TutoCbSnake()
		{
		}

		/// <summary>
		/// Needs only visible goals and two picked lengths; extra lengths do not block it.
		/// </summary>
		override protected bool FindTargetForAction()
		{
			if (!ComboManager.instance.goalManager.AreGoalsVisible())
				return false;

			if(m_Len1 == null || m_Len2 == null)
				return false;

			return true;
		}

		public override void StartAction()
		{
			base.StartAction();

			m_State = State.Intro;

			// Stops once m_Len2 is set, so for [null, A, B, C] it takes A and B and never visits
			// C. If both were set by an earlier call, the loop does not run.
			for(int iL = 0; iL < LevelController.GetGraphMgr().elementLengthManager.m_LEltLength.Count && m_Len2 == null; iL++)
			{
				ElementLength len = LevelController.GetGraphMgr().elementLengthManager.m_LEltLength[iL];
				if(len != null)
				{
					if(m_Len1 == null)
						m_Len1 = len;
					else if(m_Len2 == null)
						m_Len2 = len;
				}
			}
		}

		/// <summary>
		/// Every hand position in this hint comes from these two converted midpoints.
		/// </summary>
		private Vector2 GetSnakePos1()
		{
			return GUIUtility.AdaptRealToStd(m_Len1.GetMidPos());
		}
		private Vector2 GetSnakePos2()
		{
			return GUIUtility.AdaptRealToStd(m_Len2.GetMidPos());
		}

		void StartMoveToSnake1()
		{
			m_State = State.MoveToSnake1;

			m_TutoMoveHand = new TutoMoveHandAnim();
			// Start and end are both the first midpoint; only StartMoveToSnake2 spans two points.
			SetMoveToCardParams(ref m_TutoMoveHand, GetSnakePos1(), GetSnakePos1(), 0.333f);
			m_TutoMoveHand.StartAction();
		}

		void StartClickPoint1()
		{
			m_State = State.Click1;

			m_TutoClickHand = new TutoClickHandAnim();
			SetSimpleTapParams(ref m_TutoClickHand, GetSnakePos1());
			m_TutoClickHand.StartAction();
		}

		void StartMoveToSnake2()
		{
			m_State = State.MoveToSnake2;

			m_TutoMoveHand = new TutoMoveHandAnim();
			// Starts at the first midpoint, where Click1 tapped.
			SetMoveToCardParams(ref m_TutoMoveHand, GetSnakePos1(), GetSnakePos2(), 0.333f);
			m_TutoMoveHand.StartAction();
		}

		void StartClickPoint2()
		{
			m_State = State.Click2;

			m_TutoClickHand = new TutoClickHandAnim();
			SetSimpleTapParams(ref m_TutoClickHand, GetSnakePos2());
			m_TutoClickHand.StartAction();
		}

		void StartFadeIn()
		{
			m_State = State.FadeIn;

			m_TutoFadeHand = new TutoFadePointingAnim(false);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetSnakePos1();
			m_TutoFadeHand.StartAction();
		}

		void StartFadeOut()
		{
			m_State = State.FadeOut;

			// The fade-out is placed at the second midpoint, where Click2 tapped, while the
			// fade-in used the first.
			m_TutoFadeHand = new TutoFadePointingAnim(true);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetSnakePos2();
			m_TutoFadeHand.StartAction();
		}

		override protected void SetInGameMode()
		{
			base.SetInGameMode();

			m_State = State.InGame;
		}

		/// <summary>
		/// Intro has no animation running, so it returns early; otherwise every referenced
		/// animation is ended and the state drops to InGame.
		/// </summary>
		override protected void AbortAll()
		{
			if(m_State == State.Intro)
				return;

			base.AbortAll();

			if(m_TutoFadeHand != null)
				m_TutoFadeHand.EndAction();
			if(m_TutoMoveHand != null)
				m_TutoMoveHand.EndAction();
			if(m_TutoClickHand != null)
				m_TutoClickHand.EndAction();

			m_State = State.InGame;
		}

		public override bool Update_LL()
		{
			if(!base.Update_LL())
				return false;

			// One step per call: when the current animation's Update_LL returns false, it is ended
			// and cleared, and the next state begins at once.
			switch(m_State)
			{
				case State.Intro:
				{
					if(Time.time > m_StartTime + m_DelayIntro)
					{
						m_CanDoAction = ComputeCanDoAction();
						if(m_CanDoAction)
							StartFadeIn();
						else
						{
							// A failed first check restarts the timer and waits in InGame.
							m_StartTime = Time.time;
							m_State = State.InGame;
						}
					}
				}
					break;

				case State.FadeIn:
				{
					if(!m_TutoFadeHand.Update_LL())
					{
						m_TutoFadeHand.EndAction();
						m_TutoFadeHand = null;
						StartMoveToSnake1();
					}
				}
					break;

				case State.MoveToSnake1:
				{
					if(!m_TutoMoveHand.Update_LL())
					{
						m_TutoMoveHand.EndAction();
						m_TutoMoveHand = null;
						StartClickPoint1();
					}
				}
					break;

				case State.Click1:
				{
					if(!m_TutoClickHand.Update_LL())
					{
						m_TutoClickHand.EndAction();
						m_TutoClickHand = null;
						StartMoveToSnake2();
					}
				}
					break;

				case State.MoveToSnake2:
				{
					if(!m_TutoMoveHand.Update_LL())
					{
						m_TutoMoveHand.EndAction();
						m_TutoMoveHand = null;
						StartClickPoint2();
					}
				}
					break;

				case State.Click2:
				{
					if(!m_TutoClickHand.Update_LL())
					{
						m_TutoClickHand.EndAction();
						m_TutoClickHand = null;
						StartFadeOut();
					}
				}
					break;

				case State.FadeOut:
				{
					if(!m_TutoFadeHand.Update_LL())
					{
						m_TutoFadeHand.EndAction();
						m_TutoFadeHand = null;
						SetInGameMode();
					}
				}
					break;

				case State.InGame:
				{
					if(Time.time > m_StartTime + m_DelayBeforeNextAction)
					{
						m_StartTime = Time.time;
						m_CanDoAction = ComputeCanDoAction();
						// From the first retry on, the interval is fixed at 2, whatever the base
						// class set before.
						m_DelayBeforeNextAction = 2f;
						if(m_CanDoAction)
							StartFadeIn();
					}
				}
					break;
			}

			return true;
		}

		/// <summary>
		/// Click states draw m_TutoClickHand; Intro and InGame draw nothing here.
		/// </summary>
		public override bool OnGUI()
		{
			base.OnGUI();

			switch (m_State)
			{
				case State.MoveToSnake1:
				case State.MoveToSnake2:
				{
					m_TutoMoveHand.OnGUI();
				}
					break;

				case State.Click1:
				case State.Click2:
				{
					m_TutoClickHand.OnGUI();
				}
					break;

				case State.FadeIn:
				case State.FadeOut:
				{
					m_TutoFadeHand.OnGUI();
				}
					break;
			}

			return true;
		}
	}
}
