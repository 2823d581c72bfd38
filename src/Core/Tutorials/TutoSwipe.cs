/*
 * Runs a repeating swipe hint between two fixed screen points. Update_LL steps through Intro,
 * PointAndMove, DragMove, FadeOut and InGame. Each hand animation starts only after the previous
 * one's Update_LL returns false, at which point its EndAction is called and the reference dropped.
 * OnGUI draws whichever animation the current state owns. From InGame the hint replays every
 * m_DelayBeforeNextAction seconds while ComputeCanDoAction allows it.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Core.Tutorials.Anims;

namespace TalreLin.Geometry.Core.Tutorials
{
	public class TutoSwipe : TutoControl
	{
		enum State
		{
			Intro,
			FadeIn,
			PointAndMove,
			DragMove,
			FadeOut,
			InGame
		};

		// Etat du tuto
		State m_State;

    public TutoSwipe()
		{
		}

		/// <summary>
		/// No target lookup is needed because the swipe points are fixed.
		/// </summary>
		override protected bool FindTargetForAction()
    {
      return true;
    }

    Vector2 GetDragPosStart ()
   {
      return new Vector2(200.0F, 200.0F);
    }

    Vector2 GetDragPosEnd ()
    {
     return new Vector2(400.0F, 180.0F);
    }

    public override void StartAction()
		{
			base.StartAction ();
			m_State = State.Intro;
		}

		void StartPointAndMoveHand()
		{
			m_State = State.PointAndMove;

			m_TutoMoveHand = new TutoMoveHandAnim ();
			// Déplacement le long d'une ligne.
			SetMoveToCardParams (ref m_TutoMoveHand, GetHandStartPos (), GetDragPosStart (), 0.333f);
			m_TutoMoveHand.StartAction ();
		}

		void StartDragMoveHand()
		{
			m_State = State.DragMove;

			m_TutoMoveHand = new TutoMoveHandAnim ();
			// Déplacement le long d'une ligne.
			SetSwipeParams (ref m_TutoMoveHand, GetDragPosStart (), GetDragPosEnd ());
			m_TutoMoveHand.StartAction ();
		}

		void StartFade ()
		{
			m_State = State.FadeOut;
			m_TutoFadeHand = new TutoFadePointingAnim (true);
			// The hand stays fully visible at the swipe end for 0.5s, then fades out over 0.5s.
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetDragPosEnd ();
      m_TutoFadeHand.StartAction();
    }

		override protected void SetInGameMode ()
    {
      base.SetInGameMode ();
			m_State = State.InGame;
		}

		override protected void AbortAll()
		{
			// Before the first hint or between hints there is no animation to stop.
			if (m_State == State.Intro) return;
			if (m_State == State.InGame) return;


			base.AbortAll ();

			// Si le tuto est en train de s'effectuer, on force la fin.
			if (m_TutoFadeHand != null) {
				m_TutoFadeHand.EndAction ();
			}

			if (m_TutoMoveHand != null) {
				m_TutoMoveHand.EndAction ();
			}

			m_State = State.InGame;
		}


		override public bool Update_LL()
		{
			// The whole tutorial stops updating once the base update returns false.
			if (base.Update_LL () == false)
				return false;

			switch (m_State) {
			case State.Intro:
				if (Time.time > m_StartTime + m_DelayIntro) {
					m_CanDoAction = ComputeCanDoAction ();
					if (m_CanDoAction) {
						StartPointAndMoveHand ();
						return true;

					} else {
						// When no action is possible, the clock restarts and the retry happens
						// from InGame after m_DelayBeforeNextAction.
						m_StartTime = Time.time;
						m_State = State.InGame;
					}
				}
				break;

			case State.PointAndMove:
				if (m_TutoMoveHand.Update_LL ())
					break;

				m_TutoMoveHand.EndAction ();
				m_TutoMoveHand = null;

				StartDragMoveHand ();
				break;

			case State.DragMove:
				if (m_TutoMoveHand.Update_LL ())
					break;

				m_TutoMoveHand.EndAction ();
				m_TutoMoveHand = null;

				StartFade ();
				break;

			case State.FadeOut:
				if (m_TutoFadeHand.Update_LL ())
					break;

				m_TutoFadeHand.EndAction ();
				m_TutoFadeHand = null;

				SetInGameMode ();
				break;

			case State.InGame:
				if (Time.time > m_StartTime + m_DelayBeforeNextAction) {
					m_StartTime = Time.time;
					m_CanDoAction = ComputeCanDoAction ();
					// After the first check, later checks come every 2 seconds.
					m_DelayBeforeNextAction = 2.0f;
					if (m_CanDoAction) {
						StartPointAndMoveHand ();
						return true;
					}
				}
				break;
			}

			return true;
		}




		override public bool OnGUI()
		{
			base.OnGUI ();

			// Intro and InGame draw nothing beyond the base.
			switch (m_State) {
			case State.Intro:
				break;

			case State.PointAndMove:
			case State.DragMove:
				m_TutoMoveHand.OnGUI ();
				break;

			case State.FadeOut:
				m_TutoFadeHand.OnGUI ();
				break;
			}

			return true;
		}
	}
}
