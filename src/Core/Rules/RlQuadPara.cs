/*
 * Parallelogram variant of RlQuadRect: the third corner is the reference position, and the fourth
 * is P1 shifted by P3 - P2.
 */
using UnityEngine;

namespace TalreLin.Geometry.Core.Rules
{
	public class RlQuadPara : RlQuadRect
	{
		public RlQuadPara()
		{
			m_Name = "Parallelogram";
		}

		protected override void ComputeTop(Vector2 _RefPos)
		{
			m_P3 = _RefPos;
			Vector2 side = m_P3 - m_P2;
			m_P4 = m_P1 + side;
		}
	}
}
