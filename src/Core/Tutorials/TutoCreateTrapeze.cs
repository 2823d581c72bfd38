/*
 * Runs a looping hand-animation tutorial that shows a tap on a quad (the head) and then taps on
 * the level's two macarons, while no trapeze element exists yet. FindTargetForAction gates the
 * tutorial on the level's state and fixes the two macarons, and StartAction picks the first quad
 * as the head. Update_LL then steps a State machine in which each phase runs one fade, move or
 * click animation until that animation's Update_LL returns false, then ends it and starts the next
 * phase. OnGUI draws whichever animation the current state owns. After FadeOut the tutorial rests
 * in InGame and replays from FadeIn each time m_DelayBeforeNextAction elapses and the checks still
 * pass.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core;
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
	internal class TutoCreateTrapeze : TutoControl
	{
		private enum State
		{
			Intro,
			FadeIn,
			MoveToHead,
			ClickHead,
			MoveToMac1,
			Click1,
			MoveToMac2,
			Click2,
			MoveToMac3,
			Click3,
			MoveToMac4,
			Click4,
			FadeOut,
			InGame
		}

		/// <summary>
		/// Update_LL dispatches on this state, and OnGUI uses it to pick which animation field to
		/// draw, so every state must match the field its Start method filled.
		/// </summary>
		private State m_State = State.Intro;

		/// <summary>
		/// Only fields that are still null get filled in FindTargetForAction, so once both macarons
		/// are set they stay the same on later checks.
		/// </summary>
		private ElementMacaron m_Mac1;

		private ElementMacaron m_Mac2;

		/// <summary>
		/// The first ElementShapeQuadBase found by StartAction; its m_Middle is where the hand
		/// points and taps for the selection step.
		/// </summary>
		private ElementShapeQuadBase m_Head;

		/// <summary>
		/// Succeeds only when the base check passes, the goals are visible, at least one quad
		/// exists, no trapeze exists and exactly two macarons are present; any failed test returns
		/// false at once.
		/// </summary>
		protected override bool FindTargetForAction()
		{
			if (!base.FindTargetForAction())
			{
				return false;
			}
			if (!ComboManager.instance.goalManager.AreGoalsVisible())
			{
				return false;
			}
			if (LevelController.GetGraphMgr().GetElementFromType<ElementShapeQuadBase>().Count == 0)
			{
				return false;
			}
			if (LevelController.GetGraphMgr().GetElementFromType<ElementShapeQuadTrapeze>().Count > 0)
			{
				return false;
			}
			List<ElementMacaron> elementFromType = LevelController.GetGraphMgr().GetElementFromType<ElementMacaron>();
			if (elementFromType.Count != 2)
			{
				return false;
			}
			// Fills only the fields that are still null, taking non-null macarons in list order
			// and stopping once m_Mac2 is stored.
			foreach (ElementMacaron item in elementFromType)
			{
				if (item != null)
				{
					if (m_Mac1 == null)
					{
						m_Mac1 = item;
					}
					else if (m_Mac2 == null)
					{
						m_Mac2 = item;
						break;
					}
				}
			}
			// A null entry in the list can leave a field unset even when the count is two, so both
			// fields are checked before reporting success.
			if (m_Mac1 == null || m_Mac2 == null)
			{
				return false;
			}
			return true;
		}

		public override void StartAction()
		{
			base.StartAction();
			m_State = State.Intro;
			// Assumes at least one quad exists, which FindTargetForAction also requires; indexing
			// 0 throws on an empty list.
			List<ElementShapeQuadBase> elementFromType = LevelController.instance.elementGraphManager.GetElementFromType<ElementShapeQuadBase>();
			m_Head = elementFromType[0];
		}

		private Vector2 GetHeadPos()
		{
			return GUIUtility.AdaptRealToStd(m_Head.m_Middle);
		}

		/// <summary>
		/// Always false while the tutorial cannot be interrupted, so in that mode the sequence
		/// always goes through the head tap; otherwise it compares the current context elements
		/// with m_Head.
		/// </summary>
		private bool IsQuadSelected()
		{
			if (!m_CanBeInterrupted)
			{
				return false;
			}
			return ElementBase.EltListComparaison(false, ComboManager.instance.contextManager.currentContextElements, m_Head);
		}

		private Vector2 GetMacPos1()
		{
			return GUIUtility.AdaptRealToStd(m_Mac1.m_Pnt);
		}

		private Vector2 GetMacPos2()
		{
			return GUIUtility.AdaptRealToStd(m_Mac2.m_Pnt);
		}

		private void StartMoveToHead()
		{
			m_State = State.MoveToHead;
			// Reuses a move animation that is still set, if there is one; the begin and end are
			// both the head's screen position.
			if (m_TutoMoveHand == null)
			{
				m_TutoMoveHand = new TutoMoveHandAnim();
			}
			SetMoveToCardParams(ref m_TutoMoveHand, GetHeadPos(), GetHeadPos(), 0.2f);
			m_TutoMoveHand.StartAction();
		}

		private void StartMoveToMac1()
		{
			m_State = State.MoveToMac1;
			m_TutoMoveHand = new TutoMoveHandAnim();
			// If the quad is already selected, the head steps were skipped, so the hand begins at
			// the first macaron; otherwise it travels there from the head after ClickHead.
			Vector2 beginPos = (IsQuadSelected() ? GetMacPos1() : GetHeadPos());
			SetMoveToCardParams(ref m_TutoMoveHand, beginPos, GetMacPos1(), 0.333f);
			m_TutoMoveHand.StartAction();
		}

		private void StartClickPoint1()
		{
			m_State = State.Click1;
			m_TutoClickHand = new TutoClickHandAnim();
			SetSimpleTapParams(ref m_TutoClickHand, GetMacPos1());
			m_TutoClickHand.StartAction();
		}

		private void StartClickHead()
		{
			m_State = State.ClickHead;
			m_TutoClickHand = new TutoClickHandAnim();
			SetSimpleTapParams(ref m_TutoClickHand, GetHeadPos());
			m_TutoClickHand.StartAction();
			// In non-interruptible mode the tutorial opens a new context on m_Head itself,
			// matching the tap the hand shows.
			if (!m_CanBeInterrupted)
			{
				ComboManager.instance.contextManager.InitNewContext(m_Head);
			}
		}

		private void StartMoveToMac2()
		{
			m_State = State.MoveToMac2;
			m_TutoMoveHand = new TutoMoveHandAnim();
			SetMoveToCardParams(ref m_TutoMoveHand, GetMacPos1(), GetMacPos2(), 0.333f);
			m_TutoMoveHand.StartAction();
		}

		private void StartClickPoint2()
		{
			m_State = State.Click2;
			m_TutoClickHand = new TutoClickHandAnim();
			SetSimpleTapParams(ref m_TutoClickHand, GetMacPos2());
			m_TutoClickHand.StartAction();
		}

		private void StartFadeIn()
		{
			m_State = State.FadeIn;
			m_TutoFadeHand = new TutoFadePointingAnim(false);
			// Uses the same test as the FadeIn branch in Update_LL, so the hand appears where the
			// next move begins.
			m_TutoFadeHand.m_StartPos = (IsQuadSelected() ? GetMacPos1() : GetHeadPos());
			m_TutoFadeHand.StartAction();
		}

		private void StartFadeOut()
		{
			m_State = State.FadeOut;
			m_TutoFadeHand = new TutoFadePointingAnim(true);
			// The fade-out begins where the second tap ended, after a 0.5 wait.
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetMacPos2();
			m_TutoFadeHand.StartAction();
		}

		protected override void SetInGameMode()
		{
			base.SetInGameMode();
			m_State = State.InGame;
		}

		/// <summary>
		/// Does nothing during Intro; otherwise it aborts through the base and parks in InGame, so
		/// the next replay waits for m_DelayBeforeNextAction.
		/// </summary>
		protected override void AbortAll()
		{
			if (m_State != State.Intro)
			{
				base.AbortAll();
				m_State = State.InGame;
			}
		}

		/// <summary>
		/// Each animated phase polls its animation; when that returns false, the animation is
		/// ended, its field is cleared, and the next Start method sets the new state: FadeIn,
		/// optional MoveToHead and ClickHead, MoveToMac1, Click1, MoveToMac2, Click2, FadeOut,
		/// InGame.
		/// </summary>
		public override bool Update_LL()
		{
			if (!base.Update_LL())
			{
				return false;
			}
			switch (m_State)
			{
			case State.Intro:
				// Waits m_DelayIntro after m_StartTime, then re-checks every frame until the
				// action is possible.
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
					if (IsQuadSelected())
					{
						StartMoveToMac1();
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
					StartMoveToMac1();
				}
				break;
			case State.MoveToMac1:
				if (!m_TutoMoveHand.Update_LL())
				{
					m_TutoMoveHand.EndAction();
					m_TutoMoveHand = null;
					StartClickPoint1();
				}
				break;
			case State.Click1:
				if (!m_TutoClickHand.Update_LL())
				{
					m_TutoClickHand.EndAction();
					m_TutoClickHand = null;
					StartMoveToMac2();
				}
				break;
			case State.MoveToMac2:
				if (!m_TutoMoveHand.Update_LL())
				{
					m_TutoMoveHand.EndAction();
					m_TutoMoveHand = null;
					StartClickPoint2();
				}
				break;
			case State.Click2:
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
				// Replay timer: with m_StartTime at 10 and a delay of 3, the check runs on the
				// first frame after 13 and resets m_StartTime, so a failed check is retried 3
				// later instead of every frame.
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
		/// Intro and InGame draw nothing beyond the base; every other state that is entered draws
		/// the animation its Start method created.
		/// </summary>
		public override bool OnGUI()
		{
			base.OnGUI();
			switch (m_State)
			{
			case State.MoveToHead:
			case State.MoveToMac1:
			case State.MoveToMac2:
			case State.MoveToMac3:
			case State.MoveToMac4:
				m_TutoMoveHand.OnGUI();
				break;
			case State.ClickHead:
			case State.Click1:
			case State.Click2:
			case State.Click3:
			case State.Click4:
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
