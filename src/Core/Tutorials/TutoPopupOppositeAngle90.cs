/*
 * Decides from the angle elements in the graph whether the target search still succeeds: it
 * returns true below five angles and false at six or more. At five or more, the result depends on
 * the last listed angle and another angle sharing its vertex.
 */
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using System.Collections.Generic;
using UnityEngine;
namespace TalreLin.Geometry.Core.Tutorials
{
	public class TutoPopupOppositeAngle90 : TutoFindIt
	{
		protected override bool FindTargetForAction()
		{
			List<ElementAngleBase> list = new List<ElementAngleBase>();
			list = LevelController.instance.elementGraphManager.GetElementFromType<ElementAngleBase>();
			if (list.Count >= 6)
			{
				return false;
			}
			if (list.Count >= 5)
			{
				// The last angle in the list is compared against the first other angle whose
				// vertex lies within 0.001 of it; if there is none, the method falls through to
				// true.
				ElementAngleBase elementAngleBase = list[list.Count - 1];
				ElementAngleBase elementAngleBase2 = null;
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] != elementAngleBase && EqualityUtility.AreSamePoint(list[i].m_Pnt, elementAngleBase.m_Pnt, 0.001f))
					{
						elementAngleBase2 = list[i];
						break;
					}
				}
				if (elementAngleBase2 != null)
				{
					// Each angle's direction is the sum of its two segment vectors; a difference
					// of 179.5 degrees passes the under-1-degree test and returns true, while 170
					// degrees returns false.
					Vector2 lhs = elementAngleBase.m_Seg1 + elementAngleBase.m_Seg2;
					Vector2 rhs = elementAngleBase2.m_Seg1 + elementAngleBase2.m_Seg2;
					if (Mathf.Abs(MathUtility.GetAngle(lhs, rhs, true) - 180f) < 1f)
					{
						return true;
					}
					return false;
				}
			}
			return true;
		}
	}
}
