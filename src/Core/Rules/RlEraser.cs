/*
 * Removes elements from the graph as the pointer touches them. UpdateMouse reacts to releases,
 * drag starts and every drag move, so one drag erases each element the snap manager locks along
 * the way. ExecuteRule appends clones of the affected graph elements to m_LEltClicked before it
 * removes the originals, and OnGUI draws a circle at the mouse position.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Rules
{
    public class RlEraser : RlBase
    {
        public RlEraser()
        {
            m_Name = "Eraser";
        }
        //=====================================================
        public override void UpdateMouse()
        {
			base.UpdateMouse();
			
			if(RuleManager.mouseController.m_DoEmit)
			{
				if(RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp
					|| RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragStart
					|| RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragMove)
				{
  					ElementBase _eltPressed = LevelController.instance.snapManager.elementLocked; 

					if(_eltPressed != null)
                    {
						SetState(State.JustFinished, _eltPressed);

						ExecuteRule(LevelController.instance.elementGraphManager, m_LEltClicked);
					}
				}
			}
		}
		//=====================================================
		public override bool ExecuteRule(ElementGraphManager _graph, List<ElementBase> _lEltB)
		{
			if(_lEltB.Count>0)
			{
				// The list is copied because UpdateMouse passes m_LEltClicked itself, and the loop
				// below appends clones to it. Iterating the original would also visit those
				// clones, since the loop bound would keep growing.
				_lEltB = new List<ElementBase>(_lEltB);

				if(m_LEltClicked == null)
					m_LEltClicked = new List<ElementBase>();

				for(int i=0; i<_lEltB.Count; i++)
				{
					// For a line, the clones come from its cargo's sub-elements for that line, not
					// from the line itself. A line without a cargo adds no clone but is still
					// removed below.
					if(_lEltB[i] is ElementLineBase)
					{
						ElementCargoLine _cargo = (ElementCargoLine)_graph.GetCargoFromElt(_lEltB[i]);

						if(_cargo!=null)
						{
							List<ElementLineBase> _lSubElt = _cargo.GetSubElt(_lEltB[i]);

							for(int j=0; j<_lSubElt.Count; j++)
							{
								if(_lSubElt[j]!=null)
									m_LEltClicked.Add(_lSubElt[j].Clone());
							}
						}
					}
					else
					{
						// Other elements are cloned only when a matching element is found in the
						// graph; the graph's copy is the one cloned.
						ElementBase _eltContainedInGraph = _graph.FindIfEltAlreadyExistAndGetElt(_lEltB[i]);

						if(_eltContainedInGraph != null)
							m_LEltClicked.Add (_eltContainedInGraph.Clone());
					}
				}

				//remove all element from graph manager
				for(int i=0; i<_lEltB.Count; i++)
				{
					_graph.RemoveElt(_lEltB[i]);

					// Length elements are also removed from the level's length manager.
					if(_lEltB[i] is ElementLength)
                    {
                        LevelController.GetEltLengthMgr().RemoveElement(_lEltB[i] as ElementLength);
                    }
				}

				return true;
			}
			else
				return false;
		}
		//=====================================================
		public override void OnGUI ()
		{
			// Drawn in every state, with no check of m_State.
			DrawUtility.DrawCircle(m_MousePosition, 30, 30, Color.white, DrawUtility.AdaptMode.AdaptWidth);
		}
	}

}
