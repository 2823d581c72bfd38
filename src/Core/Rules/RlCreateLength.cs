/*
 * Turns one click on a line segment into a length element added to the graph. UpdateMouse snaps a
 * segment, moves the rule straight to JustFinished, runs ExecuteRule on m_LEltClicked and then
 * clears the snap selection.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;

using TalreLin.Geometry.Input;

namespace TalreLin.Geometry.Core.Rules
{
	public class RlCreateLength : RlBase
	{
		public RlCreateLength ()
		{
			m_Name = "Create Length";
		}

		//=====================================================
		public override void UpdateMouse()
		{
			base.UpdateMouse();

			if(m_State == State.Started && RuleManager.mouseController.m_DoEmit)
			{
				if(RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp)
				{
					// Only a click release in Started triggers the rule. The snap lookup is
					// filtered by the type name ElementLineSegment around the press position, and
					// a null result leaves the rule in Started.
					ElementLineSegment _SegLocked = (ElementLineSegment)LevelController.GetSnapMgr().GetSnapElt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 20.0f,SnapManager.AcceptSnap.NoTarget, "ElementLineSegment");

					if(_SegLocked != null)
					{
						SetState(State.JustFinished, _SegLocked);

						ExecuteRule(LevelController.instance.elementGraphManager, m_LEltClicked);

						LevelController.GetSnapMgr().UnSelect();
					}
				}
			}
		}
		//=====================================================
		public override bool ExecuteRule(ElementGraphManager _graph, List<ElementBase> _lEltB)
		{
			// Needs a list holding exactly one segment. True is returned as soon as the length is
			// built, without checking what AddElt reports.
			if(_lEltB.Count == 1 && _lEltB[0] is ElementLineSegment)
			{
				ElementLength _nElt = new ElementLength((_lEltB[0] as ElementLineSegment), ElementBase.State.Constructed, true);

				//add just createdd element Length
				_graph.AddElt(_nElt, 0, null, true, true);

				return true;
			}
			else
				return false;
		}
		//=====================================================
		public override void OnGUI ()
		{
			// Every listed state draws nothing, so this rule shows no preview.
			switch (m_State)
			{
			case State.UnSelected :
				break;
			case State.Started :
				break;
			case State.Clic1Done :
				break;
            }
		}
    }

}
