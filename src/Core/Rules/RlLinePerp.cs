/*
 * Perpendicular-line rule driven by mouse events: the first click must land on a line the snap
 * manager has locked, the second on a valid point, and ExecuteRule then adds the perpendicular
 * through that point. While the second click is awaited, each mouse update moves m_P2 with the
 * cursor and ComputeBasePoint re-derives m_P1 on the picked line, and OnGUI previews from these.
 * Subclasses change the result by overriding ComputeBasePoint, IsValidPnt, DrawElt and
 * ExecuteRule.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Rules
{
	public class RlLinePerp : RlBase
	{
		/// <summary>
		/// Line chosen by the first click; ComputeBasePoint reads it, so it is only called once the
		/// state has left Started.
		/// </summary>
		public TalreLin.Geometry.Core.Elements.ElementLineBase m_Line;

		public Vector2 m_P1;

		public Vector2 m_P2;

		public RlLinePerp()
		{
			m_Name = "Perpendicular Line";
		}

		public override void UpdateMouse()
		{
			base.UpdateMouse();
			Vector2 validPos = default(Vector2);
			m_P2 = m_MousePosition;
			if (m_State != State.Started)
			{
				ComputeBasePoint();
			}
			if (RuleManager.mouseController.m_DoEmit)
			{
				switch (m_State)
				{
				case State.Started:
				{
					if (RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.ClicUp && RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.DragStart)
					{
						break;
					}
					// The first click is accepted only on a line the snap manager holds locked,
					// and m_P1 takes the snapped position on it.
					TalreLin.Geometry.Core.Elements.ElementBase lockedElement = TalreLin.Geometry.Core.Levels.LevelController.GetSnapMgr().elementLocked;
					if (!(lockedElement is TalreLin.Geometry.Core.Elements.ElementLineBase))
					{
						break;
					}
					m_P1 = TalreLin.Geometry.Core.Levels.LevelController.GetSnapMgr().m_SnapedPos;
					m_Line = lockedElement as TalreLin.Geometry.Core.Elements.ElementLineBase;
					SetState(State.Clic1Done, lockedElement);
					break;
				}
				case State.Clic1Done:
				{
					TalreLin.Geometry.Core.Elements.ElementPoint validPoint;
					// A click or drag release on a point IsValidPnt accepts finishes the rule;
					// ExecuteRule returns false unless m_LEltClicked holds a line followed by a
					// point.
					if ((RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.ClicUp || RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.DragEnd) && (validPoint = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_RealPos, 60f)) != null)
					{
						m_P2 = validPoint.m_Pos;
						SetState(State.JustFinished, validPoint);
						ExecuteRule(TalreLin.Geometry.Core.Levels.LevelController.instance.elementGraphManager, m_LEltClicked);
					}
					// While dragging, the preview end follows valid positions, except one equal to
					// m_P1.
					if (RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.DragMove && IsValidPnt(ref validPos, RuleManager.mouseController.m_CurrentEvt.m_RealPos, 60f) && !(validPos == m_P1))
					{
						m_P2 = validPos;
					}
					break;
				}
				}
			}
		}

		protected virtual void ComputeBasePoint()
		{
			m_P1 = TalreLin.Geometry.Core.Elements.ElementFunction.PntProjectedOnLine(m_P2, m_Line.m_P1, m_Line.m_P2);
		}

		public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
		{
			if (_lEltB.Count == 2 && _lEltB[0] is TalreLin.Geometry.Core.Elements.ElementLineBase && _lEltB[1] is TalreLin.Geometry.Core.Elements.ElementPoint)
			{
				TalreLin.Geometry.Core.Elements.ElementLineBase elementLineBase = (TalreLin.Geometry.Core.Elements.ElementLineBase)_lEltB[0];
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[1];
				m_P1 = TalreLin.Geometry.Core.Elements.ElementFunction.PntProjectedOnLine(elementPoint.m_Pos, elementLineBase.m_P1, elementLineBase.m_P2);
				Vector2 pos = elementPoint.m_Pos;
				// When the point lies on the line its foot is the point itself, so a second point
				// is made by turning the line's direction a quarter turn: direction (4,0) becomes
				// about (0,4), and a point at (2,0) gives the line (2,0) to (2,4).
				if (TalreLin.Geometry.Core.Elements.ElementFunction.IsSamePlace(m_P1, elementPoint.m_Pos))
				{
					Vector2 direction = elementLineBase.m_P2 - elementLineBase.m_P1;
					float angle = Mathf.PI / 2f;
					float rotatedX = direction.x * Mathf.Cos(angle) - direction.y * Mathf.Sin(angle);
					float rotatedY = direction.x * Mathf.Sin(angle) + direction.y * Mathf.Cos(angle);
					pos = m_P1 + new Vector2(rotatedX, rotatedY);
				}
				else
				{
					// Otherwise the foot becomes a new point: for line (0,0)-(4,0) and point
					// (1,3), the point (1,0) is added and the line runs from (1,0) to (1,3).
					TalreLin.Geometry.Core.Elements.ElementPoint eltA = new TalreLin.Geometry.Core.Elements.ElementPoint(m_P1, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
					_graph.AddElt(eltA, 0, null, true, true);
				}
				TalreLin.Geometry.Core.Elements.ElementLine line = new TalreLin.Geometry.Core.Elements.ElementLine(m_P1, pos, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
				line.m_DrawElt = false;
				TalreLin.Geometry.Core.Actions.ActionDrawLine drawAction = new TalreLin.Geometry.Core.Actions.ActionDrawLine(line);
				TalreLin.Geometry.Core.Levels.LevelController.instance.actionManager.Add(drawAction);
				_graph.AddElt(line, 0, null, true, true);
				return true;
			}
			return false;
		}

		public virtual void DrawElt(Vector2 _P1, Vector2 _P2, float _Width, Color col)
		{
			TalreLin.Geometry.Utilities.DrawUtility.DrawLine(_P1, _P2, _Width, col, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
		}

		public override void OnGUI()
		{
			float elapsed = Time.time - m_LastChangeTime;
			switch (m_State)
			{
			default:
				return;
			case State.Clic1Done:
				// For 0.3 seconds after a state change, a white dot shrinks from size 12 at
				// elapsed 0 to 0; after that, a translucent red preview at twice the base width is
				// drawn instead.
				if (elapsed < 0.3f)
				{
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(m_P1, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				else
				{
					DrawElt(m_P1, m_MousePosition, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f));
				}
				break;
			case State.Clic2Done:
				if (elapsed < 0.3f)
				{
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(m_P2, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				else
				{
					DrawElt(m_P1, m_P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f));
				}
				break;
			}
		}
	}
}
