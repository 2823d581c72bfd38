/*
 * Guides the player through one move on a level that has exactly three angle elements. A hand
 * points at the cargo line that runs from the third angle's point along its first segment, taps
 * it, then drags from the angle's middle outward along that segment and fades out. Update_LL
 * advances the State machine one animation at a time: when an animation's Update_LL returns false,
 * it is ended and the next one starts. OnGUI draws only the current state's animation. ClickCargo
 * selects the line by queueing an ActionContext, and SetInGameMode and AbortAll abort it again.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Actions.ActCombo;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{
	class TutoInverseAltInt : TutoControl
	{
		enum State
		{
			Intro,
			FadeIn,
			MoveToLine,
			ClickLine,
			MoveToAngle,
			DragAngle,
			FadeOut,
			InGame,
		};

		private State	m_State;

		/// <summary>
		/// Context queued by ClickCargo to select the line. It is kept so it can be aborted before
		/// a new one is made and when the tutorial leaves its guided states.
		/// </summary>
		private ActionContext m_ActCont;

		/// <summary>
		/// Angle the demonstration uses. FindTargetForAction picks it once and keeps it afterwards.
		/// </summary>
		ElementAngleBase m_Angle;

		public TutoInverseAltInt()
		{

		}

		protected override bool FindTargetForAction()
		{
			if (!base.FindTargetForAction())
				return false;

			// A level state with any number of angles other than three gives no target.
			if (LevelController.GetGraphMgr().GetElementFromType<ElementAngleBase>().Count != 3)
				return false;

			var angles = LevelController.GetGraphMgr().GetElementFromType<ElementAngleBase>();
			for (int i = 0; i < angles.Count; ++i)
			{
				// Only index 2, the third angle, is taken, and only while m_Angle is still unset.
				// Later calls keep the first choice.
				if (i != 2 || m_Angle != null)
					continue;

				var angle = angles[i];
				m_Angle = angle;
				break;
			}

			return true;
		}

		override public void StartAction()
		{
			base.StartAction();
			m_State = State.Intro;
		}

		private bool IsLineSelected()
		{
			// Finds the line through the angle's point in the direction of m_Seg1 scaled by 100,
			// then checks whether the current context elements match that line.
			ElementCargoLine line = LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(m_Angle.m_Pnt, m_Angle.m_Seg1 * 100.0f);
			return ElementBase.EltListComparaison(true, ComboManager.instance.contextManager.currentContextElements, line);
		}

		private void ClickCargo()
		{
			// Aborting any previous context first means only one tutorial selection is ever
			// pending in the action manager.
			if (m_ActCont != null)
			{
				m_ActCont.Abort();
				m_ActCont = null;
			}

			var list = new List<ElementBase>();

			ElementCargoLine line = LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(m_Angle.m_Pnt, m_Angle.m_Seg1 * 100.0f);
			list.Add(line);

			m_ActCont = new ActionContext(list);

			LevelController.instance.actionManager.Add(m_ActCont);
		}

		private Vector2 GetLinePos()
		{
			// Uses a factor of 120, slightly past the 100 used to look up the line, and converts
			// the result from real to standard GUI coordinates.
			return GUIUtility.AdaptRealToStd(m_Angle.m_Pnt + (m_Angle.m_Seg1 * 120.0f));
		}
		private Vector2 GetAnglePos()
		{
			return GUIUtility.AdaptRealToStd(m_Angle.GetMidPos());
		}

		private Vector2 GetAngleDragPos()
		{
			// Here m_Seg1 is normalized, so the drag always ends 260 units from the angle's
			// middle, whatever the segment's length.
			return GUIUtility.AdaptRealToStd(m_Angle.GetMidPos() + (m_Angle.m_Seg1.normalized * 260.0f));
		}

		private void StartMoveToLine()
		{
			m_State = State.MoveToLine;
			m_TutoMoveHand = new TutoMoveHandAnim();
			// Start and end are the same point, so the hand appears on the line instead of
			// travelling to it.
			SetMoveToCardParams(ref m_TutoMoveHand, GetLinePos(), GetLinePos(), 0.333f);
			m_TutoMoveHand.StartAction();
		}

		private void StartMoveToAngle()
		{
			m_State = State.MoveToAngle;
			m_TutoMoveHand = new TutoMoveHandAnim();
			// Starts at the angle when the line is already selected, which is where StartFadeIn
			// placed the hand in that case. Otherwise the hand travels from the line.
			Vector2 v = IsLineSelected() ? GetAnglePos() : GetLinePos();
			SetMoveToCardParams(ref m_TutoMoveHand, v, GetAnglePos(), 0.333f);
			m_TutoMoveHand.StartAction();
		}

		private void StartDragAngle()
		{
			m_State = State.DragAngle;
			m_TutoMoveHand = new TutoMoveHandAnim();
			SetDragAndDropParams(ref m_TutoMoveHand, GetAnglePos(), GetAngleDragPos(), false);
			m_TutoMoveHand.StartAction();
		}

		private void StartClickLine()
		{
			m_State = State.ClickLine;
			m_TutoClickHand = new TutoClickHandAnim();
			SetSimpleTapParams(ref m_TutoClickHand, GetLinePos());
			// The cargo click is issued as the tap animation starts, so the line is selected while
			// the hand is shown tapping it.
			ClickCargo();
			m_TutoClickHand.StartAction();
		}

		private void StartFadeIn()
		{
			m_State = State.FadeIn;
			m_TutoFadeHand = new TutoFadePointingAnim(false);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = IsLineSelected() ? GetAnglePos() : GetLinePos();
			m_TutoFadeHand.StartAction();
		}

		private void StartFadeOut()
		{
			m_State = State.FadeOut;
			m_TutoFadeHand = new TutoFadePointingAnim(true);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetAngleDragPos();
			m_TutoFadeHand.StartAction();
		}

		protected override void SetInGameMode()
		{
			base.SetInGameMode();
			m_State = State.InGame;
			if (m_ActCont != null)
			{
				m_ActCont.Abort();
				m_ActCont = null;
			}
		}

		protected override void AbortAll()
		{
			//Never interrupt this
			if (m_State == State.Intro)
				return;

			if (m_ActCont != null)
			{
				m_ActCont.Abort();
				m_ActCont = null;
			}

			base.AbortAll();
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
							StartFadeIn();
					}

					break;

				case State.FadeIn:
					if (!m_TutoFadeHand.Update_LL())
					{
						m_TutoFadeHand.EndAction();
						m_TutoFadeHand = null;
						// The selection is checked again after the fade. If the line is selected
						// by now, the move and tap on the line are skipped.
						if (IsLineSelected())
						{
							StartMoveToAngle();
						}
						else
						{
							StartMoveToLine();
						}
					}
					break;

				case State.MoveToLine:						
					if (!m_TutoMoveHand.Update_LL())
					{
						m_TutoMoveHand.EndAction();
						m_TutoMoveHand = null;
						StartClickLine();
					}
					break;

				case State.ClickLine:
					if (!m_TutoClickHand.Update_LL())
					{
						m_TutoClickHand.EndAction();
						m_TutoClickHand = null;
						StartMoveToAngle();
					}

					break;

				case State.MoveToAngle:
					if (!m_TutoMoveHand.Update_LL())
					{
						m_TutoMoveHand.EndAction();
						m_TutoMoveHand = null;
						StartDragAngle();
					}
					break;

				case State.DragAngle:
					if (!m_TutoMoveHand.Update_LL())
					{
						m_TutoMoveHand.EndAction();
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
					// Replays the sequence from FadeIn every m_DelayBeforeNextAction seconds while
					// ComputeCanDoAction allows it.
					if (Time.time > m_StartTime + m_DelayBeforeNextAction)
					{
						m_StartTime = Time.time;
						m_CanDoAction = ComputeCanDoAction();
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
				case State.MoveToLine:
				case State.MoveToAngle:
				case State.DragAngle:
					m_TutoMoveHand.OnGUI();
					break;

				case State.ClickLine:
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
