/*
 * Two-click segment rule, also the base of RlLineHalf and RlLineMed. UpdateMouse moves P2 with the
 * cursor, takes the first point from where a press began, and finishes when a release lands on a
 * different valid point, calling ExecuteRule with m_LEltClicked; releasing on the first point
 * again aborts. OnGUI previews from the first clicked point to P2 through the virtual DrawElt, so
 * subclasses change the preview by overriding that method.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Rules
{
	public class RlLineSegment : RlBase
	{
		/// <summary>
		/// Preview end point: the cursor by default, a hovered point while dragging, and the end
		/// point once the rule finishes.
		/// </summary>
		public Vector2 P2;

		public RlLineSegment()
		{
			m_Name = "Segment";
		}

		public override void UpdateMouse()
		{
			base.UpdateMouse();
			P2 = m_MousePosition;
			if (!RuleManager.mouseController.m_DoEmit)
			{
				return;
			}
			switch (m_State)
			{
			case State.Started:
			{
				if (RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.ClicUp && RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.DragStart)
				{
					break;
				}
				// m_StartRealPos, where the press began, is used so that a drag starting on a
				// point selects that point.
				TalreLin.Geometry.Core.Elements.ElementPoint startPoint = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 60f);
				if (startPoint != null)
				{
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
						// Reference check: ending on the start point aborts instead of building a
						// zero-length segment.
						if ((object)endPoint != m_LEltClicked[0])
						{
							SetState(State.JustFinished, endPoint);
							ExecuteRule(TalreLin.Geometry.Core.Levels.LevelController.instance.elementGraphManager, m_LEltClicked);
							P2 = endPoint.m_Pos;
						}
						else
						{
							Abort();
						}
					}
				}
				if (RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.DragMove)
				{
					TalreLin.Geometry.Core.Elements.ElementPoint hoverPoint = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_RealPos, 60f);
					// Compared by position, so another point at the start's place is not taken as
					// the preview end either.
					if (hoverPoint != null && hoverPoint.m_Pos != (m_LEltClicked[0] as TalreLin.Geometry.Core.Elements.ElementPoint).m_Pos)
					{
						P2 = hoverPoint.m_Pos;
					}
				}
				break;
			}
			}
		}

		public virtual void DrawElt(Vector2 _P1, Vector2 _P2, float _Width, Color col)
		{
			TalreLin.Geometry.Utilities.DrawUtility.DrawSegment(_P1, _P2, _Width, col, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
		}

		public override void OnGUI()
		{
			float elapsed = Time.time - m_LastChangeTime;
			Vector2 startPos = default(Vector2);
			// With no clicked element the start stays at (0,0).
			if (m_LEltClicked.Count > 0)
			{
				startPos = (m_LEltClicked[0] as TalreLin.Geometry.Core.Elements.ElementPoint).m_Pos;
			}
			switch (m_State)
			{
			default:
				return;
			case State.Clic1Done:
				if (elapsed < 0.3f)
				{
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(startPos, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				else
				{
					DrawElt(startPos, P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f));
				}
				break;
			case State.Clic2Done:
				if (elapsed < 0.3f)
				{
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(P2, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				// Unlike Clic1Done, the segment is drawn in Clic2Done even while the 0.3-second
				// dot is shown.
				DrawElt(startPos, P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f));
				break;
			}
		}

		public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
		{
			if (_lEltB.Count == 2 && _lEltB[0] is TalreLin.Geometry.Core.Elements.ElementPoint && _lEltB[1] is TalreLin.Geometry.Core.Elements.ElementPoint)
			{
				if (m_LEltClicked == null)
				{
					m_LEltClicked = new List<TalreLin.Geometry.Core.Elements.ElementBase>();
				}
				// A caller's list is copied into m_LEltClicked so the first entry read by OnGUI
				// matches it; when the rule passes its own list nothing is cleared.
				if (m_LEltClicked != _lEltB)
				{
					m_LEltClicked.Clear();
					m_LEltClicked.AddRange(_lEltB);
				}
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[0];
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint2 = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[1];
				TalreLin.Geometry.Core.Elements.ElementLineSegment eltA = new TalreLin.Geometry.Core.Elements.ElementLineSegment(elementPoint.m_Pos, elementPoint2.m_Pos, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
				_graph.AddElt(eltA, 0, null, true, true);
				return true;
			}
			return false;
		}
	}
}
