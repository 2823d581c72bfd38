/*
 * Shows a tutorial hand that fades in over the level's first parallelogram, double-taps it, then
 * fades out. It runs as a state machine that moves forward once per Update_LL call. StartAction
 * picks the target and enters Intro. Each later state creates one hand animation in a base-class
 * field; when that animation's Update_LL returns false, the animation is ended and cleared, and
 * the next state starts. OnGUI draws the animation that belongs to the current state. When
 * m_CanBeInterrupted is false, the tap also sends a real double-click event, and SetInGameMode
 * then deletes the four newest macarons.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Utilities;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{
	internal class TutoDbleClickOnParallelogram : TutoControl
	{
		enum State
		{
			Intro,
			FadeIn,
			MoveToParallelogram,
			DoubleClick,
			FadeOut,
			EndWait,
			InGame
		}
		State m_State;
		float m_StartEndWaitTime;
		/// <summary>
		/// Seconds to wait after the fade-out before SetInGameMode runs.
		/// </summary>
		float m_EndWaitDuration = 1;
		/// <summary>
		/// Set once in StartAction and never cleared. It stays null when the level has no non-null
		/// parallelogram, which makes FindTargetForAction refuse the hint.
		/// </summary>
		ElementShapeQuadParallelogram m_Parallelogram;

		public TutoDbleClickOnParallelogram()
			:base()
		{
		}

		protected override bool	FindTargetForAction()
		{
			if (!base.FindTargetForAction())
				return false;

			// Four or more macarons block the hint. With a count of 3 the check passes; with 4 it
			// returns false.
			if (LevelController.GetGraphMgr().GetElementFromType<ElementMacaron>().Count >= 4)
				return false;

			if (m_Parallelogram == null)
				return false;

			return true;
		}
		public override void StartAction()
		{
			base.StartAction();
			m_State = State.Intro;

			List<ElementShapeQuadParallelogram> LParallelogram = LevelController.GetGraphMgr().GetElementFromType<ElementShapeQuadParallelogram>();
			// Takes the first non-null entry. Because m_Parallelogram is not reset, a later
			// StartAction keeps the earlier target.
			for (int i=0; i<LParallelogram.Count; i++)
			{
				ElementShapeQuadParallelogram ep = LParallelogram[i];
				if ((ep != null)&&(m_Parallelogram == null))
				{
					m_Parallelogram = ep;
					break;
				}
			}
		}

		Vector2 GetParallelogramPos()
		{
			// The animations get this converted point, while DoDoubleClicInput uses m_Middle
			// unconverted as the event's real position.
			return GUIUtility.AdaptRealToStd(m_Parallelogram.m_Middle);
		}

		void StartMoveToParallelogram()
		{
			m_State = State.MoveToParallelogram;
			m_TutoMoveHand = new TutoMoveHandAnim();
			// The same point is passed as both start and end, so the hand stays over the shape
			// instead of travelling.
			SetMoveToCardParams(ref m_TutoMoveHand, GetParallelogramPos(), GetParallelogramPos(), 0.333f);
			m_TutoMoveHand.StartAction();
		}
		void StartDbleClickParallelogram()
		{
			m_State = State.DoubleClick;
			m_TutoClickHand = new TutoClickHandAnim();
			SetDoubleTapParams(ref m_TutoClickHand, GetParallelogramPos());
			m_TutoClickHand.StartAction();
		}
		void DoDoubleClicInput()
		{
			// Builds a ClicDown event at the parallelogram's middle, with the screen position
			// derived from the same real point. The event goes straight to ComputeDoubleClick and
			// bypasses mouse input.
			MouseController.Evt evt = new MouseController.Evt();
			evt.m_Type = MouseController.Type.ClicDown;
			evt.m_DragStartTime = Time.time;
			evt.m_RealPos = m_Parallelogram.m_Middle;
			evt.m_MousePos = GUIUtility.AdaptRealToScreen(evt.m_RealPos);
			evt.m_StartRealPos = evt.m_RealPos;
			LevelController.instance.comboManager.inputManager.ComputeDoubleClick(evt);
		
		}
		void StartFadeIn()
		{
			m_State = State.FadeIn;
			m_TutoFadeHand = new TutoFadePointingAnim(false);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetParallelogramPos();
			m_TutoFadeHand.StartAction();
		}		
		void StartFadeOut()
		{
			m_State = State.FadeOut;
			m_TutoFadeHand = new TutoFadePointingAnim(true);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetParallelogramPos();
			m_TutoFadeHand.StartAction();
		}	
		void StartEndWait()
		{
			m_State = State.EndWait;
			m_StartEndWaitTime = Time.time;
		}
		protected override void SetInGameMode()
		{
			if (!m_CanBeInterrupted)
			{
				List<ElementMacaron> l = LevelController.GetGraphMgr().GetElementFromType<ElementMacaron>();
				// More than three is required so that index Count-4 exists. For example, with 6
				// macarons, indices 5, 4, 3 and 2 are removed and 0 and 1 remain.
				if (l.Count > 3)
				{
					ElementMacaron e1 = l[l.Count - 1];
					ElementMacaron e2 = l[l.Count - 2];
					ElementMacaron e3 = l[l.Count - 3];
					ElementMacaron e4 = l[l.Count - 4];
					LevelController.instance.elementGraphManager.RemoveElt(e1, false);
					LevelController.instance.elementGraphManager.RemoveElt(e2, false);
					LevelController.instance.elementGraphManager.RemoveElt(e3, false);
					LevelController.instance.elementGraphManager.RemoveElt(e4, false);
				}
			}
			base.SetInGameMode();
			m_State = State.InGame;
		}
		protected override void AbortAll()
		{
			// During Intro the abort is ignored and the state stays unchanged. In any other state
			// the base abort runs and the state becomes InGame.
			if (m_State==State.Intro)
				return;
			base.AbortAll();
			m_State = State.InGame;
		}
		public override bool Update_LL()
		{
			if(!base.Update_LL())
				return false;

			switch (m_State)
			{
			case State.Intro:
				// If ComputeCanDoAction is false, the state stays Intro and the check repeats on
				// every update.
				if (Time.time>m_StartTime+m_DelayIntro)
				{
					m_CanDoAction = ComputeCanDoAction();
					if (m_CanDoAction)
					{
						StartFadeIn();
					}
				}
				break;
			case State.FadeIn:
				if (!m_TutoFadeHand.Update_LL())
				{
					m_TutoFadeHand.EndAction();
					m_TutoFadeHand = null;
					StartMoveToParallelogram();
				}
				break;
			case State.MoveToParallelogram:
				if(!m_TutoMoveHand.Update_LL())
				{
					m_TutoMoveHand.EndAction();
					m_TutoMoveHand = null;
					StartDbleClickParallelogram();
				}
				break;
			case State.DoubleClick:
				if(!m_TutoClickHand.Update_LL())
				{
					// The scripted double-click fires only after the tap animation has finished,
					// and before the fade-out begins.
					if (!m_CanBeInterrupted)
					{
						DoDoubleClicInput();
					}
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
					StartEndWait();
				}
				break;
			case State.EndWait:
				// For example, if the fade-out ends at time 10, SetInGameMode runs on the first
				// update after time 11.
				if ((Time.time - m_StartEndWaitTime) > m_EndWaitDuration)
				{
					SetInGameMode();
				}
				break;
			case State.InGame:
				if (Time.time>m_StartTime+m_DelayBeforeNextAction)
				{
					// m_StartTime is reset before the check, so a refusal waits a full
					// m_DelayBeforeNextAction before the next try. The hint then replays from
					// FadeIn.
					m_StartTime = Time.time;
					m_CanDoAction = ComputeCanDoAction();
					if (m_CanDoAction)
					{
						StartFadeIn();
					}
				}
				break;
			}
			return true;
		}

		public override bool OnGUI()
		{
			base.OnGUI();

			// Each drawn field was assigned when its state was entered. Intro, EndWait and InGame
			// draw nothing beyond base.OnGUI.
			switch (m_State)
			{
			case State.MoveToParallelogram:
				m_TutoMoveHand.OnGUI();
				break;
			case State.DoubleClick:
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
