/*
 * Animates a line element being drawn. StartAction hides the element and pushes the ends of full
 * lines and half-lines past the real screen area. It then eases a tip from the first point to the
 * second over 0.3 seconds, and OnGUI draws a blue segment up to that tip each frame. When the
 * interpolation finishes, the next call ends the action and makes the element visible again.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionDrawLine : ActionBase
	{
		private float m_Duration = 0.3f;

		private ActionInterpolateVec m_ActInter;

		private bool m_DoAction = false;

		public ElementLineBase element;

		public Vector2 m_Pt1 = Vector2.zero;

		public Vector2 m_Pt2 = Vector2.zero;

		public Vector2 m_Pt3 = Vector2.zero;

		public ActionDrawLine(ElementLineBase element)
		{
			this.element = element;
		}

		public override void StartAction()
		{
			m_DoAction = true;
			m_Pt1 = element.m_P1;
			m_Pt2 = element.m_P2;
			element.m_DrawElt = false;
			// The check for a nonzero normalized direction keeps the loops below from running
			// forever on a zero-length segment.
			if ((element.GetType() == typeof(ElementLine) || element.GetType() == typeof(ElementLineHalf)) && (m_Pt2 - m_Pt1).normalized != Vector2.zero)
			{
				Vector2 normalized = (m_Pt2 - m_Pt1).normalized;
				if (element.GetType() == typeof(ElementLine))
				{
					// A full line moves both ends outward one unit per step while they are inside
					// the real screen rectangle; a half-line extends only its second end.
					while (ScreenManager.ScreenReal.Contains(m_Pt1))
					{
						m_Pt1 -= normalized;
					}
				}
				while (ScreenManager.ScreenReal.Contains(m_Pt2))
				{
					m_Pt2 += normalized;
				}
			}
			m_Duration = 0.3f;
			m_ActInter = new ActionInterpolateVec(InterpolationUtility.Equations.QuadEaseOut, m_Pt1, m_Pt2, m_Duration);
			m_ActInter.StartAction();
		}

		public override bool Update_LL()
		{
			if (!m_DoAction)
			{
				EndAction();
				return false;
			}
			// Once the interpolation reports completion, the next Update_LL or OnGUI call runs
			// EndAction.
			m_DoAction = m_ActInter.Update_LL();
			m_Pt3 = m_ActInter.GetValue();
			return true;
		}

		public override bool OnGUI()
		{
			if (!m_DoAction)
			{
				EndAction();
				return false;
			}
			DrawUtility.DrawSegment(GUIUtility.AdaptRealToScreen(m_Pt1), GUIUtility.AdaptRealToScreen(m_Pt3), 2f, Color.blue, DrawUtility.AdaptMode.No);
			return true;
		}

		public override void EndAction()
		{
			element.m_DrawElt = true;
		}
	}
}
