/*
 * Places free points with the pointer, and adds a given point to a graph as a rule. UpdateMouse
 * keeps m_PntPosition on the mouse, or on the snap manager's snapped position. On a release or
 * drag start while m_State is Started, it builds a Starter point, queues its creation zoom, adds
 * it to the level graph and stays Started. ExecuteRule adds a copy of a single point unless the
 * graph already holds one at that position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Rules
{
	public class RlPoint : RlBase
	{
		public Vector2 m_PntPosition = Vector2.zero;

		public RlPoint()
		{
			m_Name = "Point";
		}

		public void UpdateSnap()
		{
			// A snapped position of exactly zero is read as no snap, so the mouse position from
			// UpdateMouse stays.
			Vector2 snapedPos = TalreLin.Geometry.Core.Levels.LevelController.instance.snapManager.m_SnapedPos;
			if (snapedPos != Vector2.zero)
			{
				m_PntPosition = snapedPos;
			}
		}

		public override void UpdateMouse()
		{
			base.UpdateMouse();
			m_PntPosition = m_MousePosition;
			UpdateSnap();
			if (RuleManager.mouseController.m_DoEmit && m_State == State.Started && (RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.ClicUp || RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.DragStart))
			{
				// The press's start position is used, not the current one, so a drag places the
				// point where it began.
				m_PntPosition = RuleManager.mouseController.m_CurrentEvt.m_StartRealPos;
				TalreLin.Geometry.Core.Elements.ElementPoint elementPoint = new TalreLin.Geometry.Core.Elements.ElementPoint(m_PntPosition, TalreLin.Geometry.Core.Elements.ElementBase.State.Starter);
				TalreLin.Geometry.Core.Actions.ActionPointZoom zoomAction = new TalreLin.Geometry.Core.Actions.ActionPointZoom(elementPoint, TalreLin.Geometry.Core.Actions.ActionPointZoom.FxType.Creation);
				TalreLin.Geometry.Core.Levels.LevelController.instance.actionManager.Add(zoomAction);
				TalreLin.Geometry.Core.Levels.LevelController.instance.elementGraphManager.AddElt(elementPoint, 0, null, true, true);
				// The state stays Started, so each later press places another point.
				SetState(State.Started);
			}
		}

		public override void OnGUI()
		{
		}

		public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
		{
			if (_lEltB.Count != 1)
			{
				return false;
			}
			if (!(_lEltB[0] is TalreLin.Geometry.Core.Elements.ElementPoint))
			{
				return false;
			}
			if (m_LEltClicked == null)
			{
				m_LEltClicked = new List<TalreLin.Geometry.Core.Elements.ElementBase>();
			}
			// Clearing keeps only the latest call's elements.
			m_LEltClicked.Clear();
			m_LEltClicked.AddRange(_lEltB);
			List<TalreLin.Geometry.Core.Elements.ElementPoint> lPoint = _graph.GetLPoint();
			for (int i = 0; i < lPoint.Count; i++)
			{
				// Vector2 == compares within Unity's small tolerance, so a point at practically
				// the same place blocks the add.
				if (lPoint[i].m_Pos == ((TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[0]).m_Pos)
				{
					return false;
				}
			}
			((TalreLin.Geometry.Core.Elements.ElementPoint)_lEltB[0]).SetMinimized(false);
			// A clone goes into the graph, not the element that was passed in.
			_graph.AddElt(_lEltB[0].Clone(), 0, null, true, true);
			return true;
		}
	}
}
