/*
 * Gives a clicked equilateral triangle its angle and length elements. UpdateMouse snaps an
 * ElementShapeTriEquil near the press position, moves straight to JustFinished and runs
 * ExecuteRule. ExecuteRule hands the angles to RlFunc.CreateActionAngleOnShape and the lengths to
 * ElementLengthManager, then plays a sound.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Input;

namespace TalreLin.Geometry.Core.Rules
{
	public class RlEquilToLengthAngle : RlBase
	{
		/// <summary>
		/// Static handle to the most recently constructed instance; each constructor call
		/// overwrites it.
		/// </summary>
		public static RlEquilToLengthAngle m_Inst;

		public RlEquilToLengthAngle ()
		{
			m_Inst = this;
			m_Name = "Equil To Length";
		}

		//=====================================================
		public override void UpdateMouse()
		{
			base.UpdateMouse();

			if(RuleManager.mouseController.m_DoEmit)
			{
				switch (m_State)
				{
				case State.Started:
                    if(RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp
                        || RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragStart)
                    {
                        // A release or a drag start both trigger the rule. The type-name filter
                        // and the is-check leave the rule in Started when no triangle is under the
                        // press.
                        ElementBase _elt = LevelController.GetSnapMgr().GetSnapElt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos,
                        20, SnapManager.AcceptSnap.NoTarget, "ElementShapeTriEquil");

						if(_elt is ElementShapeTriEquil)
						{
							SetState(State.JustFinished, _elt);

							ExecuteRule(LevelController.instance.elementGraphManager, m_LEltClicked);
						}
					}
				break;
				}
			}
		}
		//=====================================================
		public override bool ExecuteRule(ElementGraphManager _graph, List<ElementBase> _lEltB)
		{
			// For a triangle, CreateActionAngleOnShape computes (3 - 2) * 180 / 3 = 60 and uses
			// 60-degree default angles. True is returned whenever a triangle is given, even if the
			// graph accepts no angle.
			if(_lEltB.Count == 1 && _lEltB[0] is ElementShapeTriEquil)
			{
				ElementShapeTriEquil _shape = (ElementShapeTriEquil)_lEltB[0];

				//create an angle at every vertex of the equilateral triangle
				RlFunc.CreateActionAngleOnShape(_shape, _graph);
				ElementLengthManager.CreateLengthOnShape(_shape);

				AudioManager.PlayClip2D("Sounds/Gameplay/ShapePower");
				return true;
			}
			else
				return false;
		}
		//=====================================================
		public override void OnGUI ()
		{
			switch (m_State)
			{
			case State.JustFinished:
				break;
            }
		}
    }

}
