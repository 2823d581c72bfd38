/*
 * Builds the midpoint of two existing points picked with the pointer. A press or drag start in
 * Started takes the point IsValidPnt finds at the press's start position as P1 and moves to
 * Clic1Done. A release or drag end over another valid point takes it as P2, moves to JustFinished
 * and runs ExecuteRule on the level graph. Picking P1 again aborts the rule. OnGUI briefly flashes
 * the chosen point, then previews the midpoint of P1 and P2.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Rules
{
	public class RlPointMiddle : RlBase
	{
		public Vector2 P1;

		public Vector2 P2;

		public RlPointMiddle()
		{
			m_Name = "Middle";
		}

		public override void UpdateMouse()
		{
			base.UpdateMouse();
			Vector2 validPos = default(Vector2);
			// P2 follows the mouse each frame, so the previewed midpoint tracks the pointer until
			// a valid point replaces it below.
			P2 = m_MousePosition;
			if (RuleManager.mouseController.m_DoEmit)
			{
				switch (m_State)
				{
				case State.Started:
				{
					if (RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.ClicUp && RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.DragStart)
					{
						// Other event types are ignored while waiting for the first point.
						break;
					}
					TalreLin.Geometry.Core.Elements.ElementPoint startPoint = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 60f);
					// With no valid point under the press, the state stays Started.
					if (startPoint != null)
					{
						P1 = startPoint.m_Pos;
						SetState(State.Clic1Done, startPoint);
					}
					break;
				}
				case State.Clic1Done:
				{
					if (RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.ClicUp || RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.DragEnd)
					{
						TalreLin.Geometry.Core.Elements.ElementPoint endPoint = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_RealPos, 60f);
						if (endPoint != null)
						{
							validPos = endPoint.m_Pos;
							// The same point picked twice would give a midpoint on top of it, so
							// the rule is dropped instead.
							if (validPos != P1)
							{
								P2 = validPos;
								SetState(State.JustFinished, endPoint);
								ExecuteRule(TalreLin.Geometry.Core.Levels.LevelController.instance.elementGraphManager, m_LEltClicked);
							}
							else
							{
								Abort();
							}
						}
					}
					// During a drag, P2 jumps to a valid point under the pointer unless it is P1;
					// otherwise it keeps the mouse position.
					if (RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.DragMove && IsValidPnt(ref validPos, RuleManager.mouseController.m_CurrentEvt.m_RealPos, 60f) && !(validPos == P1))
					{
						P2 = validPos;
					}
					break;
				}
				}
			}
			// Clic2Done lasts 0.3 seconds, long enough for OnGUI's flash, then the rule goes back
			// to waiting for a first point.
			if (m_State == State.Clic2Done && Time.time > m_LastChangeTime + 0.3f)
			{
				SetState(State.Started);
			}
		}

		public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
		{
			// Anything but exactly two points returns false and adds nothing.
			if (_lEltB.Count == 2 && _lEltB[0] is TalreLin.Geometry.Core.Elements.ElementPoint && _lEltB[1] is TalreLin.Geometry.Core.Elements.ElementPoint)
			{
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[0];
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint2 = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[1];
				TalreLin.Geometry.Core.Elements.ElementPoint eltA = new TalreLin.Geometry.Core.Elements.ElementPoint(TalreLin.Geometry.Core.Elements.ElementFunction.ComputeMiddle(elementPoint.m_Pos, elementPoint2.m_Pos), TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
				_graph.AddElt(eltA, 0, null, true, true);
				return true;
			}
			return false;
		}

		public override void OnGUI()
		{
			// Seconds since the last state change drive the flash.
			float elapsed = Time.time - m_LastChangeTime;
			switch (m_State)
			{
			default:
				return;
			case State.Clic1Done:
				if (elapsed < 0.3f)
				{
					// The flash shrinks linearly: 0.1 seconds after the change it is drawn at size
					// (0.3 - 0.1) * 40 = 8, and it reaches 0 at 0.3 seconds.
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(P1, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				else
				{
					// After the flash, the preview midpoint is drawn in translucent red.
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(TalreLin.Geometry.Core.Elements.ElementFunction.ComputeMiddle(P1, P2), 8f, new Color(1f, 0.2f, 0.2f, 0.6f), TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				break;
			case State.Clic2Done:
				if (elapsed < 0.3f)
				{
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(P2, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(TalreLin.Geometry.Core.Elements.ElementFunction.ComputeMiddle(P1, P2), 8f, new Color(1f, 0.2f, 0.2f, 0.6f), TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				break;
			}
		}
	}
}
