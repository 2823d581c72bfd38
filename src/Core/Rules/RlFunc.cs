/*
 * Builds angle elements on shapes and queues the animations that show them. Each created angle is
 * paired with a source angle in an ActCbPropagateAngle. An ActionThunder starts from the shape's
 * face centre, and an ActionDelegate moves the thunder's far end to the propagating angle's
 * current position on each call. CreateActionAngleOnTriRect handles the right angle of a right
 * triangle. CreateActionAngleOnShape handles every vertex of a shape: it uses undrawn default
 * angles at the shape's middle when the shape has no angles yet, and its first existing angle
 * otherwise.
 */
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using UnityEngine;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Actions.ActCombo;
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;

using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Rules
{
	public class RlFunc
	{
		public static void CreateActionAngleOnTriRect(ElementShapeTriRect _shape, ElementGraphManager _graph)
		{
			//-------------
			List<ElementBase> AllAngles = _shape.GetListAngle();

			//-------------
			bool CreateIt = true;
			// Any angle already on the shape with a value of exactly 90 cancels the whole method,
			// so a second right angle is not created.
			if(AllAngles.Count > 0)
			{
				for (int i = 0; i < AllAngles.Count; i++)
				{
					if(((ElementAngleBase)(AllAngles[i])).m_AngleValue == 90)
					{
						CreateIt = false;
					}
				}
			}
			//-------------

			if(CreateIt)
			{
				//Not Create Angle 90 on Rect, which should be at 90 by default
				Vector2 _pntRect = _shape.GetPntRect();
				Vector2 _rctSeg1 = _shape.GetRctSeg1();
				Vector2 _rctSeg2 = _shape.GetRctSeg2();


				// The default angle sits at the shape's middle with m_DrawElt turned off below. It
				// serves only as the first argument of ActCbPropagateAngle, while the angle that
				// goes into the graph is placed at the right-angle vertex.
				ElementAngleBase DefaultAngle = new  ElementAngleRight(_shape.m_Middle, _rctSeg1, _rctSeg2, ElementBase.State.Contextible);
				ElementAngleBase CreatedAngle = RlCreateAngle.AddAngleToGraphMgr(_graph, _pntRect, _rctSeg1, _rctSeg2, ElementBase.State.Contextible);
				// If the graph refuses the angle, nothing is queued.
				if(CreatedAngle == null)
					return;

				ActCbPropagateAngle ActPropa = new ActCbPropagateAngle(DefaultAngle, CreatedAngle);
				
				DefaultAngle.m_DrawElt = false;

				//-------------------------------------------------------------------------------------
				ActionParallel ActParallel = new ActionParallel();
				
				ActionThunder ActThund = new ActionThunder(_shape.GetFaceRct().center, _shape.GetFaceRct().center,0.7f);
				
				ActThund.SetFadeOut(true, 0.5f);
				ActThund.SetSnapAlpha(0.0f);
				
				// Each call reads the propagating angle's position, sets it as the thunder's
				// second point and returns the thunder's GetDoAction result, so the thunder's end
				// follows the moving angle.
				ActionDelegate ActDlg = new ActionDelegate();
				ActDlg.DoActionEvent += delegate()
				{
					Vector2 _pnt = ActPropa.GetMovingAnglePos();
					
					ActThund.SetPnt2(_pnt);
					
					return ActThund.GetDoAction();
				};
				
				ActParallel.AddAction(ActPropa);
				ActParallel.AddAction(ActThund);
				ActParallel.AddAction(ActDlg);
				
				LevelController.instance.actionManager.Add(ActParallel);
			}
		}
		//=====================================================
		public static void CreateActionAngleOnShape(ElementShapeBase _shape, ElementGraphManager _graph)
		{
			int nbPnt = _shape.m_LPnt.Count;

			List<ElementBase> AllAngles = _shape.GetListAngle();

			// Interior angle of a regular polygon, computed in integer arithmetic before the float
			// assignment. Three vertices give 60, four give 90, five give 108, and seven give 900
			// / 7 = 128 with the fraction dropped.
			float AngleValue = (nbPnt - 2) * 180 / nbPnt;
			
			//We don't already have angles
			if(AllAngles.Count  == 0)
			{
				//create some angle
				if(LevelController.instance.elementGraphManager.GetNbAngle()>0)
				{
					ElementAngleBase DefaultAngle = null, CreatedAngle = null;

					for(int i=0;i<nbPnt;i++)
					{
						// Neighbour indices wrap around, and adding nbPnt before the modulo keeps
						// iPrv non-negative. Example with three vertices and i = 0: iNxt = 1 and
						// iPrv = (0 + 3 - 1) % 3 = 2.
						int iNxt = (i + 1) % nbPnt;
						int iPrv = (i + nbPnt - 1) % nbPnt;
						List<Vector2> _list = _shape.m_LPnt;

						// The default angle's type follows the computed interior value, 60 or 90,
						// and it uses the same edge directions as the vertex angle, but it is
						// placed at the shape's middle.
						if(AngleValue == 60)
							DefaultAngle = new ElementAngle60(_shape.m_Middle, (_list[iNxt]- _list[i]).normalized, (_list[iPrv] - _list[i]).normalized, ElementBase.State.Contextible);
						else if(AngleValue == 90)
							DefaultAngle = new ElementAngleRight(_shape.m_Middle, (_list[iNxt]- _list[i]).normalized, (_list[iPrv] - _list[i]).normalized, ElementBase.State.Contextible);
						else
							DefaultAngle = new ElementAngleBase(_shape.m_Middle, (_list[iNxt]- _list[i]).normalized, (_list[iPrv] - _list[i]).normalized, ElementBase.State.Contextible);
						
						// AddAngleToGraphMgr picks its own subclass from the rounded angle between
						// the two edge directions. A vertex whose angle the graph refuses is
						// skipped with no animation.
						CreatedAngle = RlCreateAngle.AddAngleToGraphMgr(_graph, _list[i], (_list[iNxt]- _list[i]).normalized, (_list[iPrv] - _list[i]).normalized, ElementBase.State.Contextible);
						if(CreatedAngle == null)
							continue;
									
						ActCbPropagateAngle ActPropa = new ActCbPropagateAngle(DefaultAngle, CreatedAngle, false);
						
						DefaultAngle.m_DrawElt = false;
						
						//-------------------------------------------------------------------------------------
						ActionParallel ActParallel = new ActionParallel();
						
						ActionThunder ActThund = new ActionThunder(_shape.GetFaceRct().center, _shape.GetFaceRct().center,0.7f);
						
						ActThund.SetFadeOut(true, 0.5f);
						ActThund.SetSnapAlpha(0.0f);
						
						ActionDelegate ActDlg = new ActionDelegate();
						ActDlg.DoActionEvent += delegate()
						{
							Vector2 _pnt = ActPropa.GetMovingAnglePos();
							
							ActThund.SetPnt2(_pnt);
							
							return ActThund.GetDoAction();
						};
						
						ActParallel.AddAction(ActPropa);
						ActParallel.AddAction(ActThund);
						ActParallel.AddAction(ActDlg);
						
						LevelController.instance.actionManager.Add(ActParallel);
					}
				}
			}
			//We have already some angles
			else
			{
				// With existing angles, every vertex still gets an attempt, and only the angles
				// the graph accepts are kept for animation.
				List<ElementAngleBase> AllAnglesCreated = new List<ElementAngleBase>();
				ElementAngleBase CreatedAngle = null;

				//create all angle
				for(int i=0;i<nbPnt;i++)
				{
					Vector2  iNext = _shape.m_LPnt[(i + 1) % nbPnt];
					Vector2 iPrev  = _shape.m_LPnt[(i + nbPnt - 1) % nbPnt];
						
					CreatedAngle = RlCreateAngle.AddAngleToGraphMgr(_graph,
						_shape.m_LPnt[i], 
						(iNext - _shape.m_LPnt[i]).normalized,
						(iPrev - _shape.m_LPnt[i]).normalized, ElementBase.State.Contextible);
					
					if(CreatedAngle != null)
					{
						AllAnglesCreated.Add(CreatedAngle);
					}
				}
				
				//create default angle
				if(AllAnglesCreated.Count >= 1)
				{
					for(int j=0;j<AllAnglesCreated.Count;j++)
					{
						// Each new angle is paired with the shape's first existing angle instead
						// of a default one, so no undrawn default is made in this branch.
						ActCbPropagateAngle ActPropa = new ActCbPropagateAngle(AllAngles[0] as ElementAngleBase, AllAnglesCreated[j], true);
						
						//-------------------------------------------------------------------------------------
						ActionParallel ActParallel = new ActionParallel();
						
						ActionThunder ActThund = new ActionThunder(_shape.GetFaceRct().center, _shape.GetFaceRct().center,0.7f);
						
						ActThund.SetFadeOut(true, 0.5f);
						ActThund.SetSnapAlpha(0.0f);
						
						ActionDelegate ActDlg = new ActionDelegate();
						ActDlg.DoActionEvent += delegate()
						{
							Vector2 _pnt = ActPropa.GetMovingAnglePos();
							
							ActThund.SetPnt2(_pnt);
							
							return ActThund.GetDoAction();
						};
							
						ActParallel.AddAction(ActPropa);
						ActParallel.AddAction(ActThund);
						ActParallel.AddAction(ActDlg);
						
						LevelController.instance.actionManager.Add(ActParallel);
					}

					// The sound plays only when at least one angle was added and the shape started
					// with fewer angles than vertices.
					if(AllAngles.Count < nbPnt)
					{
						AudioManager.PlayClip2D("Sounds/Gameplay/ShapePower");
					}
				}	
			}
		}
	}
}
