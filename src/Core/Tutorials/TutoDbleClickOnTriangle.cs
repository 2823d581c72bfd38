/*
 * Shows a tutorial that can first display a text message and then runs a hand animation: fade in
 * over the level's first triangle, double-tap its middle, fade out. It is a state machine advanced
 * on each Update_LL call. When m_CanBeInterrupted is false, the Intro state goes to TextHelp for
 * m_TextDisplayDuration seconds, and the tap sends a real double-click event. In that case
 * SetInGameMode then removes the newest length element. OnGUI draws the label or the current
 * animation.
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
	internal class TutoDbleClickOnTriangle : TutoControl
	{
		enum State
		{
			Intro,
			TextHelp,
			FadeIn,
			MoveToTriangle,
			DoubleClick,
			FadeOut,
			EndWait,
			InGame
		}
		State m_State;
		float m_StartEndWaitTime;
		float m_EndWaitDuration = 1;
		ElementShapeTriBase m_Triangle;
		/// <summary>
		/// Label rectangle for the TextHelp message. It is computed once in the constructor, in
		/// screen coordinates.
		/// </summary>
		Rect m_RLabel1;

		public TutoDbleClickOnTriangle()
			:base()
		{
			// TextHelp ends once Time.time minus m_TextStartTime exceeds this many seconds.
			m_TextDisplayDuration = 3;

			float width = 500;
			float height = 100;
			// A 500 by 100 box in standard screen space, centred horizontally. Its top is at half
			// the height minus 50 plus 200, so the box sits 200 units below the screen centre. It
			// is then scaled to the real screen.
			m_RLabel1 = new Rect(ScreenManager.ScreenStandard.width/2 - width/2, ScreenManager.ScreenStandard.height/2 - height/2 + 200, width, height);
			m_RLabel1 = GUIUtility.AdaptToScreenR(m_RLabel1);
		}

		protected override bool	FindTargetForAction()
		{
			if (!base.FindTargetForAction())
				return false;

			// More than three length elements block the hint. For example, 3 passes and 4 returns
			// false.
			if (LevelController.GetGraphMgr().GetElementFromType<ElementLength>().Count > 3)
				return false;

			if (m_Triangle == null)
				return false;

			return true;
		}

		public override void StartAction()
		{
			base.StartAction();
			m_State = State.Intro;
			List<ElementShapeTriBase> LTriangle = LevelController.GetGraphMgr().GetElementFromType<ElementShapeTriBase>();
			// Picks the first non-null triangle. A target from an earlier StartAction is kept
			// because the field is not reset.
			for (int i=0; i<LTriangle.Count; i++)
			{
				ElementShapeTriBase et = LTriangle[i];
				if ((et != null)&&(m_Triangle == null))
				{
					m_Triangle = et;
					break;
				}
			}
		}

		Vector2 GetTrianglePos()
		{
			return GUIUtility.AdaptRealToStd(m_Triangle.GetMidPos());
		}

		void StartMoveToTriangle()
		{
			m_State = State.MoveToTriangle;
			m_TutoMoveHand = new TutoMoveHandAnim();
			// Passing the same point as start and end keeps the hand over the triangle instead of
			// moving it.
			SetMoveToCardParams(ref m_TutoMoveHand, GetTrianglePos(), GetTrianglePos(), 0.333f);
			m_TutoMoveHand.StartAction();
		}
		void StartDbleClickTriangle()
		{
			m_State = State.DoubleClick;
			m_TutoClickHand = new TutoClickHandAnim();
			SetDoubleTapParams(ref m_TutoClickHand, GetTrianglePos());
			m_TutoClickHand.StartAction();
		}
		void DoDoubleClicInput()
		{
			// Sends a ClicDown at the triangle's middle directly to ComputeDoubleClick. The mouse
			// position is converted from the same real point.
			MouseController.Evt evt = new MouseController.Evt();
			evt.m_Type = MouseController.Type.ClicDown;
			evt.m_DragStartTime = Time.time;
			evt.m_RealPos = m_Triangle.GetMidPos();
			evt.m_MousePos = GUIUtility.AdaptRealToScreen(evt.m_RealPos);
			evt.m_StartRealPos = evt.m_RealPos;
			LevelController.instance.comboManager.inputManager.ComputeDoubleClick(evt);
		
		}
		void StartFadeIn()
		{
			m_State = State.FadeIn;
			m_TutoFadeHand = new TutoFadePointingAnim(false);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetTrianglePos();
			m_TutoFadeHand.StartAction();
		}		
		void StartFadeOut()
		{
			m_State = State.FadeOut;
			m_TutoFadeHand = new TutoFadePointingAnim(true);
			m_TutoFadeHand.m_WaitBeforeFadeDuration = 0.5f;
			m_TutoFadeHand.m_StartPos = GetTrianglePos();
			m_TutoFadeHand.StartAction();
		}	
		void StartEndWait()
		{
			m_State = State.EndWait;
			m_StartEndWaitTime = Time.time;
		}
		void	StartTextHelp()
		{
			// Calls the base overload with a zero position and false. The state is set afterwards,
			// so that TextHelp is the state that results.
			StartTextHelp(Vector2.zero, false);
			m_State = State.TextHelp;
		}
		protected override void SetInGameMode()
		{
			if (!m_CanBeInterrupted)
			{
				// Reads the length manager's list directly rather than calling GetElementFromType.
				// More than three entries cause only the last one to be removed.
				List<ElementLength> l = LevelController.GetGraphMgr().elementLengthManager.m_LEltLength;
				if (l.Count > 3)
				{
					ElementLength e1 = l[l.Count - 1];
					LevelController.instance.elementGraphManager.RemoveElt(e1, false);
				}
			}
			base.SetInGameMode();
			m_State = State.InGame;
		}
		protected override void AbortAll()
		{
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
				if (Time.time>m_StartTime+m_DelayIntro)
				{
					m_CanDoAction = ComputeCanDoAction();
					// On the interruptible path the hint starts only if ComputeCanDoAction allows
					// it and otherwise retries each update. On the other path the text always
					// shows, whatever ComputeCanDoAction returned.
					if (m_CanBeInterrupted)
					{
						if (m_CanDoAction)
						{
							StartFadeIn();
						}
					}
					else
					{
						StartTextHelp();
					}
				}
				break;
			case State.TextHelp:
				// With a display duration of 3, a text shown at time 5 leads to FadeIn on the
				// first update after time 8.
				if ((Time.time - m_TextStartTime) > m_TextDisplayDuration)
				{
					StartFadeIn();
				}
				break;
			case State.FadeIn:
				if (!m_TutoFadeHand.Update_LL())
				{
					m_TutoFadeHand.EndAction();
					m_TutoFadeHand = null;
					StartMoveToTriangle();
				}
				break;
			case State.MoveToTriangle:
				if(!m_TutoMoveHand.Update_LL())
				{
					m_TutoMoveHand.EndAction();
					m_TutoMoveHand = null;
					StartDbleClickTriangle();
				}
				break;
			case State.DoubleClick:
				if(!m_TutoClickHand.Update_LL())
				{
					// The real double-click is sent only on the non-interruptible path, right
					// after the tap animation ends.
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
				// Waits m_EndWaitDuration seconds after the fade-out, for example until just past
				// time 11 if the fade ended at 10.
				if ((Time.time - m_StartEndWaitTime) > m_EndWaitDuration)
				{
					SetInGameMode();
				}
				break;
			case State.InGame:
				if (Time.time>m_StartTime+m_DelayBeforeNextAction)
				{
					// m_StartTime is reset before the check, so a refused attempt waits a full
					// delay before the next one.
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

			switch (m_State)
			{
			case State.TextHelp:
				// Draws the text key with the FontManager inside the rectangle computed in the
				// constructor. It is shown only during TextHelp.
				FontManager.Instance.GUILabel(m_RLabel1, "Tuto.DbleClicTriIso", 3, TextAnchor.MiddleCenter, true, true);
				break;
			case State.MoveToTriangle:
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
