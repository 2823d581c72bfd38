/*
 * Runs a looping hand-animation tutorial on a triangle, showing a tap on the triangle (the head)
 * followed by taps on the midpoints of two lengths. StartAction collects the first three points,
 * two lengths and the first base triangle. FindTargetForAction requires those points and, when the
 * tutorial is interruptible, requires that no isosceles triangle exists. Update_LL steps a State
 * machine whose phases each run one fade, move or click animation, then a timed EndWait before
 * InGame, from which it replays every m_DelayBeforeNextAction. In non-interruptible mode it opens
 * the context and adds the length input events itself, and on reaching InGame it replaces the
 * first isosceles triangle with a base triangle on the same points.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Actions.ActCombo;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Utilities;
using Time = UnityEngine.Time;
using Vector2 = UnityEngine.Vector2;

namespace TalreLin.Geometry.Core.Tutorials
{
	internal class TutoCreateTriangleIso : TutoControl
	{
		private enum State
		{
			Intro,
			FadeIn,
			MoveToHead,
			ClickHead,
			MoveToLength1,
			MoveToLength2,
			ClickLength1,
			ClickLength2,
			FadeOut,
			EndWait,
			InGame
		}

		private State m_State = State.Intro;

		/// <summary>
		/// The first ElementShapeTriBase from StartAction; SetInGameMode can swap it for a newly
		/// built triangle, so it does not stay fixed for the tutorial's life.
		/// </summary>
		private ElementShapeTriBase m_Head;

		/// <summary>
		/// Holds the first three ElementPoint entries in graph order; FindTargetForAction fails
		/// until all three are found.
		/// </summary>
		private ElementPoint m_P1;

		private ElementPoint m_P2;

		private ElementPoint m_P3;

		/// <summary>
		/// m_L1 is the first non-null length; m_L2 ends up as the last non-null length after it.
		/// </summary>
		private ElementLength m_L1;

		private ElementLength m_L2;

		private ActionHighLightElt2 m_ActHiglight;

		private ActionContext m_ActContext;

		private float m_StartEndWaitTime;

		/// <summary>
		/// Time, in Time.time units, spent in EndWait after the fade-out before SetInGameMode runs.
		/// </summary>
		private float m_EndWaitDuration = 2f;

		/// <summary>
		/// Sets a replay interval of 3 for the InGame state.
		/// </summary>
		public TutoCreateTriangleIso()
		{
			m_DelayBeforeNextAction = 3f;
		}

		/// <summary>
		/// The points are filled only by StartAction, so this check fails until StartAction has run
		/// and found three of them. An isosceles triangle that already exists blocks the tutorial
		/// only when it can be interrupted.
		/// </summary>
		protected override bool FindTargetForAction()
		{
			if (!base.FindTargetForAction())
			{
				return false;
			}
			if (m_P1 == null || m_P2 == null || m_P3 == null)
			{
				return false;
			}
			if (m_CanBeInterrupted && LevelController.GetGraphMgr().GetElementFromType<ElementShapeTriIso>().Count > 0)
			{
				return false;
			}
			return true;
		}

		private Vector2 GetLengthPos1()
		{
			return GUIUtility.AdaptRealToStd(m_L1.GetMidPos());
		}

		private Vector2 GetHeadPos()
		{
			return GUIUtility.AdaptRealToStd(m_Head.m_Middle);
		}

		private Vector2 GetLengthPos2()
		{
			return GUIUtility.AdaptRealToStd(m_L2.GetMidPos());
		}

		public override void StartAction()
		{
			base.StartAction();
			m_State = State.Intro;
			// Scans the graph elements by index, skipping anything that is not a point and filling
			// only null slots, and stops once m_P3 is set.
			for (int i = 0; i < LevelController.GetGraphMgr().GetEltCount(); i++)
			{
				ElementPoint elementPoint = LevelController.GetGraphMgr().GetElt(i) as ElementPoint;
				if (elementPoint == null)
				{
					continue;
				}
				if (m_P1 == null)
				{
					m_P1 = elementPoint;
					continue;
				}
				if (m_P2 == null)
				{
					m_P2 = elementPoint;
					continue;
				}
				if (m_P3 == null)
				{
					m_P3 = elementPoint;
					break;
				}
			}
			// Every non-null length after the first overwrites m_L2: on a first call, the lengths
			// A, null, B, C yield m_L1 = A and m_L2 = C. With a single length, m_L2 stays null.
			for (int j = 0; j < LevelController.GetEltLengthMgr().m_LEltLength.Count; j++)
			{
				ElementLength elementLength = LevelController.GetEltLengthMgr().m_LEltLength[j];
				if (elementLength == null)
				{
					continue;
				}
				if (m_L1 == null)
				{
					m_L1 = elementLength;
					continue;
				}
				m_L2 = elementLength;
			}
			List<ElementShapeTriBase> elementFromType = LevelController.instance.elementGraphManager.GetElementFromType<ElementShapeTriBase>();
			// Assumes at least one base triangle exists; indexing 0 throws on an empty list.
			m_Head = elementFromType[0];
		}

		/// <summary>
		/// Always false when the tutorial cannot be interrupted, which sends that mode through the
		/// head tap every time.
		/// </summary>
		private bool IsTriangleSelected()
		{
			if (!m_CanBeInterrupted)
			{
				return false;
			}
			return ElementBase.EltListComparaison(false, ComboManager.instance.contextManager.currentContextElements, m_Head);
		}

		private void StartMoveToHead()
		{
			m_State = State.MoveToHead;
			if (m_TutoMoveHand == null)
			{
				m_TutoMoveHand = new TutoMoveHandAnim();
			}
			SetMoveToCardParams(ref m_TutoMoveHand, GetHeadPos(), GetHeadPos(), 0.2f);
			m_TutoMoveHand.StartAction();
		}

		private void StartClickHead()
		{
			m_State = State.ClickHead;
			m_TutoClickHand = new TutoClickHandAnim();
			SetSimpleTapParams(ref m_TutoClickHand, GetHeadPos());
			m_TutoClickHand.StartAction();
			// In non-interruptible mode the tutorial opens the context on m_Head itself.
			if (!m_CanBeInterrupted)
			{
				ComboManager.instance.contextManager.InitNewContext(m_Head);
			}
		}

		private void StartMoveToLength1()
		{
			m_State = State.MoveToLength1;
			if (m_TutoMoveHand == null)
			{
				m_TutoMoveHand = new TutoMoveHandAnim();
			}
			// Begins at the first length when the triangle is already selected, since the head
			// steps were skipped; otherwise it begins from the head.
			Vector2 realPosBegin = (IsTriangleSelected() ? GetLengthPos1() : GetHeadPos());
			SetMoveToCardParams(ref m_TutoMoveHand, realPosBegin, GetLengthPos1(), 0.333f);
			m_TutoMoveHand.StartAction();
		}

		private void StartClickLength1()
		{
			m_State = State.ClickLength1;
			m_TutoClickHand = new TutoClickHandAnim();
			SetSimpleTapParams(ref m_TutoClickHand, GetLengthPos1());
			m_TutoClickHand.StartAction();
			// In non-interruptible mode the tapped length is passed to AddInputEvent, as m_L2 is
			// in StartClickLength2.
			if (!m_CanBeInterrupted)
			{
				AddInputEvent(m_L1);
			}
		}

		private void StartMoveToLength2()
		{
			m_State = State.MoveToLength2;
			if (m_TutoMoveHand == null)
			{
				m_TutoMoveHand = new TutoMoveHandAnim();
			}
			// Travels from the first length's midpoint to the second's, passing 0.2 as the last
			// parameter instead of the 0.333 used to reach the first length.
			SetMoveToCardParams(ref m_TutoMoveHand, GetLengthPos1(), GetLengthPos2(), 0.2f);
			m_TutoMoveHand.StartAction();
		}

		private void StartClickLength2()
		{
			m_State = State.ClickLength2;
			m_TutoClickHand = new TutoClickHandAnim();
			SetSimpleTapParams(ref m_TutoClickHand, GetLengthPos2());
			m_TutoClickHand.StartAction();
			if (!m_CanBeInterrupted)
			{
				AddInputEvent(m_L2);
			}
		}

		private void StartFadeIn()
		{
			m_State = State.FadeIn;
			m_TutoFadeHand = new TutoFadePointingAnim(false);
			m_TutoFadeHand.m_StartPos = (IsTriangleSelected() ? GetLengthPos1() : GetHeadPos());
			m_TutoFadeHand.StartAction();
		}

		private void StartFadeOut()
		{
			m_State = State.FadeOut;
			m_TutoFadeHand = new TutoFadePointingAnim(true);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetLengthPos2();
			m_TutoFadeHand.StartAction();
		}

		private void StartEndWait()
		{
			m_State = State.EndWait;
			// Recorded so Update_LL can measure the wait; for example, an EndWait begun at 5.0
			// leaves on the first frame after 7.0.
			m_StartEndWaitTime = Time.time;
		}

		protected override void SetInGameMode()
		{
			// In non-interruptible mode the first isosceles triangle is removed and a
			// Starter-state ElementShapeTriBase on its three points is added. m_Head follows the
			// new element, so later position and selection checks and AbortAll use the triangle
			// that is actually in the graph. AbortThunderLengthAction is called as well.
			if (!m_CanBeInterrupted)
			{
				List<ElementShapeTriIso> elementFromType = LevelController.instance.elementGraphManager.GetElementFromType<ElementShapeTriIso>();
				if (elementFromType.Count > 0)
				{
					ElementShapeTriIso etriIso = elementFromType[0];
					LevelController.instance.elementGraphManager.RemoveElt(etriIso, false);
					ElementShapeTriBase e = new ElementShapeTriBase(etriIso.m_LPnt[0], etriIso.m_LPnt[1], etriIso.m_LPnt[2], ElementBase.State.Starter);
					LevelController.instance.elementGraphManager.AddElt(e, 0, null, true, true);
					m_Head = e;
				}
				AbortThunderLengthAction();
			}
			base.SetInGameMode();
			m_State = State.InGame;
		}

		protected override void AbortAll()
		{
			if (m_State != State.Intro)
			{
				base.AbortAll();
				m_State = State.InGame;
				// Sets both draw flags on the head back to true after the abort.
				if (m_Head != null)
				{
					m_Head.m_DrawElt = true;
					m_Head.m_DrawCharacter = true;
				}
			}
		}

		public override bool Update_LL()
		{
			if (!base.Update_LL())
			{
				return false;
			}
			// When interruptible, Update_LL returns false before the state machine runs while a
			// morph action exists for the head or the head is already an ElementShapeTriIso.
			if (m_CanBeInterrupted && m_Head != null && ComboDefinitionBank.CreateNewMorphAction(m_Head) != null)
			{
				return false;
			}
			if (m_CanBeInterrupted && m_Head.GetType() == typeof(ElementShapeTriIso))
			{
				return false;
			}
			switch (m_State)
			{
			case State.Intro:
				if (Time.time > m_StartTime + m_DelayIntro)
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
					if (IsTriangleSelected())
					{
						StartMoveToLength1();
					}
					else
					{
						StartMoveToHead();
					}
				}
				break;
			case State.MoveToHead:
				if (!m_TutoMoveHand.Update_LL())
				{
					m_TutoMoveHand.EndAction();
					m_TutoMoveHand = null;
					StartClickHead();
				}
				break;
			case State.ClickHead:
				if (!m_TutoClickHand.Update_LL())
				{
					m_TutoClickHand.EndAction();
					m_TutoClickHand = null;
					StartMoveToLength1();
				}
				break;
			case State.MoveToLength1:
				if (!m_TutoMoveHand.Update_LL())
				{
					m_TutoMoveHand.EndAction();
					m_TutoMoveHand = null;
					StartClickLength1();
				}
				break;
			case State.ClickLength1:
				if (!m_TutoClickHand.Update_LL())
				{
					m_TutoClickHand.EndAction();
					m_TutoClickHand = null;
					StartMoveToLength2();
				}
				break;
			case State.MoveToLength2:
				if (!m_TutoMoveHand.Update_LL())
				{
					m_TutoMoveHand.EndAction();
					m_TutoMoveHand = null;
					StartClickLength2();
				}
				break;
			case State.ClickLength2:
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
					StartEndWait();
				}
				break;
			case State.EndWait:
				// Uses an elapsed-time test instead of Intro's start-plus-delay form, with the
				// same effect.
				if (Time.time - m_StartEndWaitTime > m_EndWaitDuration)
				{
					SetInGameMode();
				}
				break;
			case State.InGame:
				// The replay timer restarts on each check, so with the delay of 3 a failed check
				// is retried every 3 instead of every frame.
				if (Time.time > m_StartTime + m_DelayBeforeNextAction)
				{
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

		/// <summary>
		/// Intro, EndWait and InGame draw nothing beyond the base; every other state draws the
		/// animation its Start method created.
		/// </summary>
		public override bool OnGUI()
		{
			base.OnGUI();
			switch (m_State)
			{
			case State.MoveToHead:
			case State.MoveToLength1:
			case State.MoveToLength2:
				m_TutoMoveHand.OnGUI();
				break;
			case State.ClickHead:
			case State.ClickLength1:
			case State.ClickLength2:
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
