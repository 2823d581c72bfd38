/*
 * Runs a repeating hint that taps the midpoints of the first three length elements one after
 * another, offered only while the graph holds no triangle. A fade-in at the first midpoint is
 * followed by three move-and-tap pairs, each move starting where the previous tap was, and then a
 * fade-out at the third midpoint. StartAction picks the lengths and enters Intro. Update_LL
 * advances the State machine one animation at a time, ending and clearing each before the next,
 * and OnGUI draws the one the current state owns.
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
	internal class TutoCbSnakeToEquil : TutoControl
	{
		/// <summary>
		/// Each MoveToSnakeN is followed by ClickN; AbortAll and the end of FadeOut both land in
		/// InGame.
		/// </summary>
		enum State
		{
			Intro,
			FadeIn,
			MoveToSnake1,
			Click1,
			MoveToSnake2,
			Click2,
			MoveToSnake3,
			Click3,
			FadeOut,
			InGame,
		}
		private State m_State;
		/// <summary>
		/// The first three non-null entries of m_LEltLength, in list order; any that is still null
		/// blocks the hint.
		/// </summary>
		private ElementLength m_Len1;
		private ElementLength m_Len2;
		private ElementLength m_Len3;

		public TutoCbSnakeToEquil()
		{
		}

		override protected bool FindTargetForAction()
		{
			if (!ComboManager.instance.goalManager.AreGoalsVisible())
				return false;

			if(m_Len1 == null || m_Len2 == null || m_Len3 == null)
				return false;

			// Returns false as soon as the triangle list has one entry, so any triangle in the
			// graph stops further hints.
			return LevelController.GetGraphMgr().GetLTriangle().Count == 0;
		}

		public override void StartAction()
		{
			base.StartAction();

			m_State = State.Intro;

			// Ends once m_Len3 is set: [A, null, B, C, D] gives A, B and C and skips D. With fewer
			// than three non-null entries, the loop runs to the end and m_Len3 stays null.
			for(int iL = 0; iL < LevelController.GetGraphMgr().elementLengthManager.m_LEltLength.Count && m_Len3 == null; iL++)
			{
				ElementLength len = LevelController.GetGraphMgr().elementLengthManager.m_LEltLength[iL];
				if(len != null)
				{
					if(m_Len1 == null)
						m_Len1 = len;
					else if(m_Len2 == null)
						m_Len2 = len;
					else if(m_Len3 == null)
						m_Len3 = len;
				}
			}
		}

		private Vector2 GetSnakePos1()
		{
			return GUIUtility.AdaptRealToStd(m_Len1.GetMidPos());
		}
		private Vector2 GetSnakePos2()
		{
			return GUIUtility.AdaptRealToStd(m_Len2.GetMidPos());
		}
		private Vector2 GetSnakePos3()
		{
			return GUIUtility.AdaptRealToStd(m_Len3.GetMidPos());
		}

		void StartMoveToSnake1()
		{
			m_State = State.MoveToSnake1;

			m_TutoMoveHand = new TutoMoveHandAnim();
			// Start and end are the same first midpoint; the later moves span the previous and the
			// next midpoint.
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

		void StartMoveToSnake3()
		{
			m_State = State.MoveToSnake3;

			m_TutoMoveHand = new TutoMoveHandAnim();
			// Goes from the second midpoint, tapped in Click2, to the third.
			SetMoveToCardParams(ref m_TutoMoveHand, GetSnakePos2(), GetSnakePos3(), 0.333f);
			m_TutoMoveHand.StartAction();
		}
		void StartClickPoint3()
		{
			m_State = State.Click3;

			m_TutoClickHand = new TutoClickHandAnim();
			SetSimpleTapParams(ref m_TutoClickHand, GetSnakePos3());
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

			m_TutoFadeHand = new TutoFadePointingAnim(true);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			// Fades out at the third midpoint, the last one tapped.
			m_TutoFadeHand.m_StartPos = GetSnakePos3();
			m_TutoFadeHand.StartAction();
		}

		override protected void SetInGameMode()
		{
			base.SetInGameMode();

			m_State = State.InGame;
		}

		/// <summary>
		/// Intro has no animation to stop; otherwise the move, click and fade animations that are
		/// still referenced are ended before falling back to InGame.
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

			// At most one state change per call. A finished animation, whose Update_LL returns
			// false, is ended and nulled before the next one begins in the same call.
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
							// On a failed first check the timer restarts, and retries follow the
							// InGame interval.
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
						StartMoveToSnake3();
					}
				}
					break;

				case State.MoveToSnake3:
				{
					if(!m_TutoMoveHand.Update_LL())
					{
						m_TutoMoveHand.EndAction();
						m_TutoMoveHand = null;
						StartClickPoint3();
					}
				}
					break;

				case State.Click3:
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
						// Set after the check, so only the first wait uses the inherited delay;
						// later waits are 2.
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
		/// Each state group draws its own animation; Intro and InGame draw nothing here.
		/// </summary>
		public override bool OnGUI()
		{
			base.OnGUI();

			switch (m_State)
			{
				case State.MoveToSnake1:
				case State.MoveToSnake2:
				case State.MoveToSnake3:
				{
					m_TutoMoveHand.OnGUI();
				}
					break;

				case State.Click1:
				case State.Click2:
				case State.Click3:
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
