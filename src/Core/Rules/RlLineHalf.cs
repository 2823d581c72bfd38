/*
 * Half-line rule that keeps the two-point click flow and preview of RlLineSegment, changing only
 * what is drawn and what is built. The inherited OnGUI calls DrawElt virtually, so the preview
 * becomes a half-line drawn from the first clicked point through P2.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Rules
{
	public class RlLineHalf : RlLineSegment
	{
		public RlLineHalf()
		{
			m_Name = "HalfLine";
		}

		public override void DrawElt(Vector2 _P1, Vector2 _P2, float _Width, Color col)
		{
			TalreLin.Geometry.Utilities.DrawUtility.DrawHalfLine(_P1, _P2, _Width, col, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
		}

		public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
		{
			// Acts only on exactly two points, kept in click order; anything else returns false
			// and changes nothing.
			if (_lEltB.Count == 2 && _lEltB[0] is TalreLin.Geometry.Core.Elements.ElementPoint && _lEltB[1] is TalreLin.Geometry.Core.Elements.ElementPoint)
			{
				if (m_LEltClicked == null)
				{
					m_LEltClicked = new List<TalreLin.Geometry.Core.Elements.ElementBase>();
				}
				// A caller's list is copied into m_LEltClicked so the inherited OnGUI, which reads
				// its first entry, sees these points; when the rule passes its own list nothing is
				// cleared.
				if (m_LEltClicked != _lEltB)
				{
					m_LEltClicked.Clear();
					m_LEltClicked.AddRange(_lEltB);
				}
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[0];
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint2 = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[1];
				TalreLin.Geometry.Core.Elements.ElementLineHalf eltA = new TalreLin.Geometry.Core.Elements.ElementLineHalf(elementPoint.m_Pos, elementPoint2.m_Pos, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
				_graph.AddElt(eltA, 0, null, true, true);
				return true;
			}
			return false;
		}
	}
}
