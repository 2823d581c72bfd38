/*
 * Parallel-line rule: pick a line, then a point, and a line through that point with the picked
 * line's direction is added. It keeps the mouse flow of RlLinePerp and overrides the hooks that
 * flow calls: the point check, the preview geometry, the preview drawing and the built line.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Rules
{
	public class RlLinePara : RlLinePerp
	{
		public TalreLin.Geometry.Core.Elements.ElementLine m_ParaLine = new TalreLin.Geometry.Core.Elements.ElementLine();

		public RlLinePara()
		{
			m_Name = "Parallel Line";
		}

		public override bool IsValidPnt(ref Vector2 VFound, Vector2 _P1, float _DistMin)
		{
			bool isValid = base.IsValidPnt(ref VFound, _P1, _DistMin);
			if (m_Line != null)
			{
				// DoTouch with Mathf.Epsilon rejects a point lying on the picked line, where no
				// distinct parallel exists; before a line is picked only the base check applies.
				isValid = isValid && !m_Line.DoTouch(VFound, Mathf.Epsilon);
			}
			return isValid;
		}

		protected override void ComputeBasePoint()
		{
			// m_P1 is the foot of the mouse point on the line; m_ParaLine then starts at the mouse
			// and runs along the vector ComputePerpendicular gives for the foot and the mouse.
			m_P1 = TalreLin.Geometry.Core.Elements.ElementFunction.PntProjectedOnLine(m_P2, m_Line.m_P1, m_Line.m_P2);
			Vector2 perpendicular = TalreLin.Geometry.Core.Elements.ElementFunction.ComputePerpendicular(m_P1, m_P2);
			m_ParaLine.m_P1 = m_P2;
			m_ParaLine.m_P2 = m_P2 + perpendicular;
		}

		public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
		{
			if (_lEltB.Count == 2 && _lEltB[0] is TalreLin.Geometry.Core.Elements.ElementLineBase && _lEltB[1] is TalreLin.Geometry.Core.Elements.ElementPoint)
			{
				TalreLin.Geometry.Core.Elements.ElementLineBase elementLineBase = (TalreLin.Geometry.Core.Elements.ElementLineBase)_lEltB[0];
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[1];
				// The direction is copied from the picked line: for a line from (0,0) to (3,1) and
				// a point at (2,5), the new line runs (2,5) to (5,6). Unlike RlLinePerp, no foot
				// point is added.
				TalreLin.Geometry.Core.Elements.ElementLine line = new TalreLin.Geometry.Core.Elements.ElementLine(elementPoint.m_Pos, elementPoint.m_Pos + elementLineBase.m_P2 - elementLineBase.m_P1, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
				line.m_DrawElt = false;
				TalreLin.Geometry.Core.Actions.ActionDrawLine drawAction = new TalreLin.Geometry.Core.Actions.ActionDrawLine(line);
				TalreLin.Geometry.Core.Levels.LevelController.instance.actionManager.Add(drawAction);
				_graph.AddElt(line, 0, null, true, true);
				return true;
			}
			return false;
		}

		public override void OnGUI()
		{
			float elapsed = Time.time - m_LastChangeTime;
			switch (m_State)
			{
			default:
				return;
			case State.Clic1Done:
				if (elapsed < 0.3f)
				{
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(m_P1, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				else
				{
					// The preview is m_ParaLine rather than the line from m_P1 to the mouse drawn
					// by RlLinePerp.
					DrawElt(m_ParaLine.m_P1, m_ParaLine.m_P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f));
				}
				break;
			case State.Clic2Done:
				if (elapsed < 0.3f)
				{
					TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(m_P2, (0.3f - elapsed) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
				}
				else
				{
					DrawElt(m_ParaLine.m_P1, m_ParaLine.m_P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f));
				}
				break;
			}
		}
	}
}
