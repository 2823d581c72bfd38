/*
 * Runs a repeating hint that shows a hand at the first circle in the level graph: it fades in,
 * points at the circle, traces a drag around it and fades out. StartAction picks the circle and
 * enters Intro. Each Update_LL call then advances the State machine, where every animating state
 * owns one animation that is ended and cleared before the next one starts. OnGUI draws that
 * animation.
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
	internal class TutoCbCircleToSnake : TutoControl
	{
		enum State
		{
			Intro,
			FadeIn,
			PointAndMove,
			DragMove,
			FadeOut,
			InGame,
		}
		private State m_State;
		/// <summary>
		/// First ElementCircle in graph order; while it is null the hint never starts.
		/// </summary>
		private ElementCircle m_Circle;

		public TutoCbCircleToSnake()
		{
		}

		/// <summary>
		/// Offered only while goals show, a circle exists and the length manager holds exactly one
		/// entry; zero or two entries return false.
		/// </summary>
		override protected bool FindTargetForAction()
		{
			if (!ComboManager.instance.goalManager.AreGoalsVisible())
				return false;

			if(m_Circle == null)
				return false;

			// OK, cool ! We have one !
			// But we have to verify that there is only one single length.

			return LevelController.GetGraphMgr().elementLengthManager.m_LEltLength.Count == 1;
		}

		/// <summary>
		/// Rightmost point of the circle, converted: a center of (2, 3) and a radius of 1 give (3,
		/// 3) before AdaptRealToStd.
		/// </summary>
		private Vector2 GetCirclePosStart()
		{
			return GUIUtility.AdaptRealToStd(m_Circle.m_Center + new Vector2(m_Circle.m_Radius, 0));
		}

		/// <summary>
		/// If the graph has no circle, m_Circle is left unchanged.
		/// </summary>
		public override void StartAction()
		{
			base.StartAction();

			m_State = State.Intro;

			int eltCount = LevelController.GetGraphMgr().GetEltCount();
			for (int i = 0; i < eltCount; i++)
			{
				ElementCircle circle = LevelController.GetGraphMgr().GetElt(i) as ElementCircle;
				if (circle != null)
				{
					m_Circle = circle;
					break;
				}
			}
		}

		void StartPointAndMoveHand()
		{
			m_State = State.PointAndMove;

			m_TutoMoveHand = new TutoMoveHandAnim();
			SetMoveToCardParams(ref m_TutoMoveHand, GetCirclePosStart(), GetCirclePosStart(), 0.333f);
			m_TutoMoveHand.StartAction();
		}

		void StartDragMoveHand()
		{
			m_State = State.DragMove;

			m_TutoMoveHand = new TutoMoveHandAnim();
			// The center is converted but the radius is passed as stored.
			SetDragAndDropFullCircleParams(
				ref m_TutoMoveHand, 
				GetCirclePosStart(), 
				GUIUtility.AdaptRealToStd(m_Circle.m_Center), 
				m_Circle.m_Radius, Mathf.PI, 0);
			m_TutoMoveHand.StartAction();
		}

		void StartFadeIn()
		{
			m_State = State.FadeIn;

			m_TutoFadeHand = new TutoFadePointingAnim(false);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetCirclePosStart();
			m_TutoFadeHand.StartAction();
		}

		void StartFadeOut()
		{
			m_State = State.FadeOut;

			m_TutoFadeHand = new TutoFadePointingAnim(true);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetCirclePosStart();
			m_TutoFadeHand.StartAction();
		}

		override protected void SetInGameMode()
		{
			base.SetInGameMode();

			m_State = State.InGame;
		}

		/// <summary>
		/// Intro has no animation to stop, so it returns early; otherwise live animations are ended
		/// and the retry timer in InGame takes over.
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

			m_State = State.InGame;
		}

		public override bool Update_LL()
		{
			if(!base.Update_LL())
				return false;

			// When an animation's Update_LL returns false it has finished: it is ended, cleared
			// and the next step starts in the same call.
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
							// A failed first check restarts the timer, so retries follow the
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
						StartPointAndMoveHand();
					}
				}
					break;

				case State.PointAndMove:
				{
					if(!m_TutoMoveHand.Update_LL())
					{
						m_TutoMoveHand.EndAction();
						m_TutoMoveHand = null;
						StartDragMoveHand();
					}
				}
					break;

				case State.DragMove:
				{
					if(!m_TutoMoveHand.Update_LL())
					{
						m_TutoMoveHand.EndAction();
						m_TutoMoveHand = null;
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
					// m_StartTime restarts on each attempt, pass or fail; this class never changes
					// m_DelayBeforeNextAction.
					if(Time.time > m_StartTime + m_DelayBeforeNextAction)
					{
						m_StartTime = Time.time;
						m_CanDoAction = ComputeCanDoAction();
						if(m_CanDoAction)
							StartFadeIn();
					}
				}
					break;
			}

			return true;
		}

		/// <summary>
		/// Intro and InGame draw nothing of their own.
		/// </summary>
		public override bool OnGUI()
		{
			base.OnGUI();

			switch (m_State)
			{
				case State.PointAndMove:
				case State.DragMove:
				{
					m_TutoMoveHand.OnGUI();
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
