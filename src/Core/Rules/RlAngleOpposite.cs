/*
 * Builds the two vertically opposite angles where two picked lines cross. UpdateMouse moves
 * m_State from Started to Clic1Done when a line is picked. A second pick of a line that is not
 * parallel to the first moves it to JustFinished and calls ExecuteRule with m_LEltClicked, which
 * adds both angles to the element graph. OnGUI highlights the lines picked so far.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Rules
{
	public class RlAngleOpposite : RlBase
	{
		public RlAngleOpposite()
		{
			m_Name = "Opposite Angles";
		}

		/// <summary>
		/// Reacts only when the mouse controller emits an event. Started accepts DragStart and
		/// Clic1Done accepts DragEnd, so a single drag from one line to another picks both lines,
		/// as do two separate clicks.
		/// </summary>
		public override void UpdateMouse()
		{
			base.UpdateMouse();
			if (RuleManager.mouseController.m_DoEmit)
			{
				switch (m_State)
				{
				case State.Started:
					{
						if (RuleManager.mouseController.m_CurrentEvt.m_Type != MouseController.Type.ClicUp && RuleManager.mouseController.m_CurrentEvt.m_Type != MouseController.Type.DragStart)
						{
							break;
						}
						// The line under the cursor is the snap manager's locked element; anything
						// that is not a line leaves the state unchanged.
						ElementBase elementLocked = LevelController.GetSnapMgr().elementLocked;
						if (elementLocked is ElementLineBase)
						{
							SetState(State.Clic1Done, elementLocked);
						}
						break;
					}
				case State.Clic1Done:
					if (RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp || RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragEnd)
					{
						ElementBase elementLocked2 = LevelController.GetSnapMgr().elementLocked;
						if (elementLocked2 is ElementLineBase)
						{
							ElementLineBase eltLine = elementLocked2 as ElementLineBase;
							if (IsValidLine(eltLine))
							{
								SetState(State.JustFinished, elementLocked2);
								ExecuteRule(LevelController.instance.elementGraphManager, m_LEltClicked);
							}
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Parallel lines are rejected because ExecuteRule needs their intersection point; the
		/// count check keeps index 0 from being read before a first line is recorded.
		/// </summary>
		private bool IsValidLine(ElementLineBase _Line)
		{
			return m_LEltClicked.Count > 0 && !ElementFunction.AreLinesParallel(m_LEltClicked[0] as ElementLineBase, _Line);
		}

		/// <summary>
		/// Accepts exactly two lines and returns false otherwise without touching the graph.
		/// </summary>
		public override bool ExecuteRule(ElementGraphManager _graph, List<ElementBase> _lEltB)
		{
			if (_lEltB.Count == 2 && _lEltB[0] is ElementLineBase && _lEltB[1] is ElementLineBase)
			{
				ElementLineBase eltLine = (ElementLineBase)_lEltB[0];
				ElementLineBase eltLine2 = (ElementLineBase)_lEltB[1];
				Vector2 interPoint = Vector2.zero;
				ElementFunction.IntersectLineLine(ref interPoint, eltLine.m_P1, eltLine.m_P2, eltLine2.m_P1, eltLine2.m_P2);
				// For each line the endpoint farther from the intersection is kept, so the
				// direction is not taken from a point lying on the intersection. Example: a line
				// from (0,0) to (4,0) meeting the other at (1,0) has P1 at distance 1 and P2 at 3,
				// so P2 is used and d is (1,0). Equal distances keep P1.
				Vector2 endPoint = eltLine.m_P1;
				if ((interPoint - endPoint).magnitude < (interPoint - eltLine.m_P2).magnitude)
				{
					endPoint = eltLine.m_P2;
				}
				Vector2 endPoint2 = eltLine2.m_P1;
				if ((interPoint - endPoint2).magnitude < (interPoint - eltLine2.m_P2).magnitude)
				{
					endPoint2 = eltLine2.m_P2;
				}
				Vector2 d = (endPoint - interPoint).normalized;
				Vector2 d2 = (endPoint2 - interPoint).normalized;
				ElementAngleBase newElt = new ElementAngleBase(interPoint, d, d2, ElementBase.State.Constructed);
				_graph.AddElt(newElt);
				// Reversing both directions gives the angle vertically opposite the first one, at
				// the same vertex.
				d = (interPoint - endPoint).normalized;
				d2 = (interPoint - endPoint2).normalized;
				ElementAngleBase elementAngleBase = new ElementAngleBase(interPoint, d, d2, ElementBase.State.Constructed);
				_graph.AddElt(elementAngleBase);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Draws each picked line twice as wide in translucent red while the rule waits for the
		/// next pick.
		/// </summary>
		public override void OnGUI()
		{
			switch (m_State)
			{
			case State.Clic1Done:
			{
				ElementLineBase eltLine = m_LEltClicked[0] as ElementLineBase;
				global::TalreLin.Geometry.Utilities.DrawUtility.DrawLine(eltLine.m_P1, eltLine.m_P2, ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f), DrawUtility.AdaptMode.AdaptWidth);
				break;
			}
			case State.Clic2Done:
			{
				ElementLineBase eltLine = m_LEltClicked[0] as ElementLineBase;
				ElementLineBase eltLine2 = m_LEltClicked[1] as ElementLineBase;
				global::TalreLin.Geometry.Utilities.DrawUtility.DrawLine(eltLine.m_P1, eltLine.m_P2, ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f), DrawUtility.AdaptMode.AdaptWidth);
				global::TalreLin.Geometry.Utilities.DrawUtility.DrawLine(eltLine2.m_P1, eltLine2.m_P2, ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f), DrawUtility.AdaptMode.AdaptWidth);
				break;
			}
			}
		}
	}
}
