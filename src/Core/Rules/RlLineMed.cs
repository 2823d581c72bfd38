/*
 * Two-point rule that adds the line ComputeMediatrice returns for the clicked points. It reuses
 * the click flow and OnGUI of RlLineSegment, and because OnGUI calls DrawElt virtually, the
 * preview shows the joining segment at half width together with that line.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Rules
{
	public class RlLineMed : RlLineSegment
	{
		public RlLineMed()
		{
			m_Name = "Mediatrice";
		}

		public override void DrawElt(Vector2 _P1, Vector2 _P2, float _Width, Color col)
		{
			Vector2 lineStart = default(Vector2);
			Vector2 lineEnd = default(Vector2);
			// lineStart and lineEnd are filled through ref from the two positions only, so the
			// previewed line follows P2 as the mouse moves.
			TalreLin.Geometry.Core.Elements.ElementFunction.ComputeMediatrice(ref lineStart, ref lineEnd, _P1, _P2);
			TalreLin.Geometry.Utilities.DrawUtility.DrawSegment(_P1, _P2, _Width / 2f, col, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
			TalreLin.Geometry.Utilities.DrawUtility.DrawLine(lineStart, lineEnd, _Width, col, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
		}

		public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
		{
			// Exactly two points are required; any other selection returns false without touching
			// the graph.
			if (_lEltB.Count == 2 && _lEltB[0] is TalreLin.Geometry.Core.Elements.ElementPoint && _lEltB[1] is TalreLin.Geometry.Core.Elements.ElementPoint)
			{
				if (m_LEltClicked == null)
				{
					m_LEltClicked = new List<TalreLin.Geometry.Core.Elements.ElementBase>();
				}
				if (m_LEltClicked != _lEltB)
				{
					m_LEltClicked.Clear();
					m_LEltClicked.AddRange(_lEltB);
				}
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[0];
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint2 = (TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[1];
				Vector2 lineStart = default(Vector2);
				Vector2 lineEnd = default(Vector2);
				TalreLin.Geometry.Core.Elements.ElementFunction.ComputeMediatrice(ref lineStart, ref lineEnd, elementPoint.m_Pos, elementPoint2.m_Pos);
				// The line is built with m_DrawElt off and handed to an ActionDrawLine on the
				// level's action manager, which is queued before the line joins the graph.
				TalreLin.Geometry.Core.Elements.ElementLine line = new TalreLin.Geometry.Core.Elements.ElementLine(lineStart, lineEnd, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
				line.m_DrawElt = false;
				TalreLin.Geometry.Core.Actions.ActionDrawLine drawAction = new TalreLin.Geometry.Core.Actions.ActionDrawLine(line);
				TalreLin.Geometry.Core.Levels.LevelController.instance.actionManager.Add(drawAction);
				_graph.AddElt(line, 0, null, true, true);
				return true;
			}
			return false;
		}
	}
}
