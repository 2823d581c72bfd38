/*
 * Turns two picked lines into an angle element at their intersection, and builds the angle
 * opposite or next to an existing angle on request. UpdateMouse moves the rule from Started to
 * Clic1Done on a first line, and to JustFinished on a second line at a different place, then hands
 * m_LEltClicked to ExecuteRule. ExecuteRule points both line directions away from the apex and
 * orders them by their cross product. AddAngleToGraphMgr then picks an angle subclass and inserts
 * it into the graph. CreateOppositeAngle and CreateOppositeAngleRight look up the needed
 * sub-segments in the graph, reuse ExecuteRule and queue swipe actions on the level's action
 * manager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Actions.ActCombo;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Help;
using TalreLin.Geometry.Utilities;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

using TalreLin.Geometry.Input;

namespace TalreLin.Geometry.Core.Rules
{
	public class RlCreateAngle : RlBase
	{
		public RlCreateAngle ()
		{
			m_Name = "Create Angle";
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
					// A click release or a drag start counts as the first pick. The element comes
					// from the snap manager's locked element, not from the raw mouse position, and
					// anything other than a line leaves the rule in Started.
					if(RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp
						|| RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragStart)
					{
						ElementBase _elt = LevelController.GetSnapMgr().elementLocked;

						if(_elt is ElementLineBase)
						{
							SetState(State.Clic1Done, _elt);
						}
					}
				break;

				case State.Clic1Done:
					// The second pick is accepted on release or drag end, so one drag can pick the
					// first line where it starts and the second where it ends.
					if(RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp
						|| RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragEnd)
					{
						ElementBase _elt = LevelController.GetSnapMgr().elementLocked;

						if(_elt is ElementLineBase)
						{
							ElementLineBase _eltLine = _elt as ElementLineBase;

							// A second line at the same place as the first is rejected, and the
							// rule stays in Clic1Done waiting for another line.
							if(IsValidLine(_eltLine))
							{
								SetState(State.JustFinished, _elt);

								// ExecuteRule only builds an angle when m_LEltClicked holds
								// exactly two lines at this point.
								ExecuteRule(LevelController.instance.elementGraphManager, m_LEltClicked);
							}
						}
					}
				break;
				}
			}
		}

		//=====================================================
		bool IsValidLine(ElementLineBase _Line)
		{
			// Returns false when no first line has been picked yet; otherwise the candidate must
			// not be at the same place as the first line, as IsSamePlace decides.
			return (m_LEltClicked.Count > 0 && !(m_LEltClicked[0].IsSamePlace(_Line)));
		}
		//=====================================================
		static public ElementAngleBase AddAngleToGraphMgr(ElementGraphManager _graph, Vector2 InterPt, Vector2 LineDir1, Vector2 LineDir2,  ElementBase.State _state = ElementBase.State.Constructed)
		{
			//---------------------------------------
			int AngleValue = Mathf.RoundToInt(Vector2.Angle(LineDir1, LineDir2));

			ElementAngleBase nElt;

			// Vector2.Angle gives the unsigned angle in degrees, 0 to 180, and it is rounded
			// before matching. So 89.6 selects ElementAngleRight, while 88.4 becomes 88 and falls
			// to the generic ElementAngleBase, as does a zero angle.
			switch(AngleValue)
			{
				case 30 :
					nElt = new ElementAngle30(InterPt, LineDir1, LineDir2, _state);
					break;
				case 45 :
					nElt = new ElementAngle45(InterPt, LineDir1, LineDir2, _state);
					break;
				case 60 :
					nElt = new ElementAngle60(InterPt, LineDir1, LineDir2, _state);
					break;
				case 90 :
					nElt = new ElementAngleRight(InterPt, LineDir1, LineDir2, _state);
					break;
				case 180 :
					nElt = new ElementAngleFlat(InterPt, LineDir1, LineDir2, _state);
					break;
				default:
					nElt = new ElementAngleBase(InterPt, LineDir1, LineDir2, _state);
					break;
			}
			//-----------------------
			if(nElt!=null && _graph.AddElt(nElt))
			{
				// The collision counter is raised on the level's own graph manager, not on _graph,
				// and only when AddElt accepted the element. A refused element makes the method
				// return null, which every caller here treats as failure.
				LevelController.instance.elementGraphManager.elementColorCollisionManager.m_ComputeCollision++;
				
				return nElt;
			}
			else
				return null;
		}
		/// <summary>
		/// Needs exactly two elements, both lines; any other list returns false without touching
		/// the graph or m_LEltClicked.
		/// </summary>
		public override bool ExecuteRule(ElementGraphManager _graph, List<ElementBase> _lEltB)
		{
			if(_lEltB.Count == 2 && _lEltB[0] is ElementLineBase && _lEltB[1] is ElementLineBase)
			{
				ElementLineBase _Line1 = (ElementLineBase)_lEltB[0];
				ElementLineBase _Line2 = (ElementLineBase)_lEltB[1];

				Vector2 _InterPt = Vector2.zero;

				bool _IsRealIntersection = ElementFunction.IntersectLineLine(ref _InterPt, _Line1.m_P1, _Line1.m_P2, _Line2.m_P1, _Line2.m_P2);
				//_IsRealIntersection est true si les deux lignes s'intersecte, false dans le cas ou elle sont colinéaires
				_InterPt = _graph.AffinePnt(_InterPt);


				// Lines that do not intersect can only use a shared endpoint as apex, and that raw
				// endpoint replaces the AffinePnt result. Example: (0,0)-(2,0) and (2,0)-(5,0)
				// share (2,0), which becomes _InterPt.
				if(!_IsRealIntersection)
				{
					//IF lines are parallel, check if they are the same, then find nearest same point as interpt
					if(_Line1.m_P1 == _Line2.m_P1 || _Line1.m_P1 == _Line2.m_P2)
						_InterPt = _Line1.m_P1;
					else if(_Line1.m_P2 == _Line2.m_P1 || _Line1.m_P2 == _Line2.m_P2)
						_InterPt = _Line1.m_P2;
					else
						return false;
				}

				// Each direction runs from the apex toward the line's farther endpoint, and P1 is
				// kept when both endpoints are equally far. Example: for the line (0,0)-(4,0) with
				// _InterPt (0,0), P1 is at distance 0 and P2 at 4, so P2 is taken and the
				// direction is (1,0).
				Vector2 _LineDir1ApexPoint = _Line1.m_P1;

				//change line direct if op1 is nearest from InterPoint => get good angle
				if((_InterPt - _LineDir1ApexPoint).magnitude < (_InterPt - _Line1.m_P2).magnitude)
					_LineDir1ApexPoint = _Line1.m_P2;
				
				Vector2 _LineDir2ApexPoint = _Line2.m_P1;
				
				//change line direct if op2 is nearest from InterPoint => get good angle
				if((_InterPt - _LineDir2ApexPoint).magnitude < (_InterPt - _Line2.m_P2).magnitude)
					_LineDir2ApexPoint = _Line2.m_P2;

				//Use directed Lines to generate angle
				Vector2 _LineDir1AffInterPt = (_LineDir1ApexPoint - _InterPt).normalized;
				// In the shared-endpoint example, line one gives (-1,0) and line two gives (1,0).
				// Vector2.Angle is 180, so an ElementAngleFlat is created.
				Vector2 _LineDir2AffInterPt = (_LineDir2ApexPoint - _InterPt).normalized;

				// For vectors in the XY plane, the cross product's z is d1.x*d2.y - d1.y*d2.x.
				// When z is negative the directions are swapped, so every intersecting pair
				// reaches AddAngleToGraphMgr in the same order. Example: d1 (1,0) and d2 (0,-1)
				// give z = -1, so they swap to (0,-1) and (1,0), whose z is 1.
				Vector3 vec3Cross = Vector3.Cross((Vector3)_LineDir1AffInterPt, (Vector3)_LineDir2AffInterPt);

				// With Cross => Get angle which form an angle with vec3(0,0,1) (= Clock Wise)
				if(_IsRealIntersection && vec3Cross.z<0)
				{
					Vector2 t = _LineDir1AffInterPt;
					_LineDir1AffInterPt = _LineDir2AffInterPt;
					_LineDir2AffInterPt = t;
				}
				//Always the same direction : CW, no parrallel lines

				//Add to graph
				if(AddAngleToGraphMgr(_graph, _InterPt, _LineDir1AffInterPt,_LineDir2AffInterPt) == null)
					return false;

				// The picked lines are dropped only after a successful insertion; a refused angle
				// leaves m_LEltClicked and the combo context as they were.
				if(m_LEltClicked!=null && m_LEltClicked.Count>0)
					m_LEltClicked.Clear();
                 
                ComboManager.instance.contextManager.CancelCurrentContext();
				return true;
			}
			else
				return false;
		}
		/// <summary>
		/// return true if a angle (consider no artihmetic error) is created, false if not
		/// </summary>
		/// <param name="_angleSource"></param>
		/// <returns></returns>
		public bool CreateOppositeAngle(ElementAngleBase _angleSource, ElementGraphManager graphManager)
		{
			// Both sides of the source angle are reversed, so the requested sub-segments start at
			// the apex and run against m_Seg1 and m_Seg2. The apex goes through the level graph's
			// AffinePnt even though the lookup uses graphManager.
			if(_angleSource != null)
			{
				Vector2 _pnt = LevelController.instance.elementGraphManager.AffinePnt(_angleSource.m_Pnt);

				ElementLineBase _Line1 = graphManager.GetSubSegFromPntDir(_pnt, _angleSource.m_Seg1 * -1f,-1);
				ElementLineBase _Line2 = graphManager.GetSubSegFromPntDir(_pnt, _angleSource.m_Seg2 * -1f,-1);

				// If we can create the angle
				if(_Line1 != null && _Line2 != null)
				{
					// The return value below depends only on both sub-segments being found;
					// ExecuteRule's result only decides whether the help manager is notified. On
					// success ExecuteRule also clears m_LEltClicked and cancels the current combo
					// context.
					bool rule_executed = ExecuteRule(graphManager, new ElementBase[] {_Line1, _Line2} );
					
					// The swipes use the source's raw m_Pnt and its original segment directions.
					// Their last argument is true here and false in the branch below, where no
					// angle can be built.
					ActionSwipeOnLine _swipeAct1 = new ActionSwipeOnLine(_angleSource.m_Pnt, _angleSource.m_Seg1, true);
					ActionSwipeOnLine _swipeAct2 = new ActionSwipeOnLine(_angleSource.m_Pnt, _angleSource.m_Seg2, true);
					
					LevelController.instance.actionManager.Add(_swipeAct1);
					LevelController.instance.actionManager.Add(_swipeAct2);

					//notify the help manager
					if(rule_executed)
						HelpManager.NotifyRuleExecuted("AngleOppose", _angleSource);
					
					return true;
				}
				//else we draw a fade angle
				else
				{
					ActionSwipeOnLine _swipeAct1 = new ActionSwipeOnLine(_angleSource.m_Pnt, _angleSource.m_Seg1, false);
					ActionSwipeOnLine _swipeAct2 = new ActionSwipeOnLine(_angleSource.m_Pnt, _angleSource.m_Seg2, false);
					
					LevelController.instance.actionManager.Add(_swipeAct1);
					LevelController.instance.actionManager.Add(_swipeAct2);
				}
			}

			return false;
		}


		//=====================================================
		/// <summary>
		/// return true if a angle (consider no artihmetic error) is created, false if not
		/// </summary>
		/// <param name="_angleSource"></param>
		/// <returns></returns>
		public bool CreateOppositeAngleRight(ElementAngleBase _angleSource, Vector2 _mouseDragEnd, ElementGraphManager graphManager)
		{
			if(_angleSource != null)
			{
				Vector2 _pnt = LevelController.instance.elementGraphManager.AffinePnt(_angleSource.m_Pnt);

				// Each triangle reaches 1000 units from the apex, along one segment and against
				// the other, which approximates one of the two quadrants next to the source angle.
				// Example: with m_Seg1 (1,0) and m_Seg2 (0,1), a drag ending at apex + (5,-5) lies
				// in the triangle toward (1000,0) and (0,-1000), so seemsLike_seg1 is true.
				bool seemsLike_seg1 = GeometryUtility.PntIsInsideTriangle(_mouseDragEnd, _pnt, _pnt + _angleSource.m_Seg1 * 1000f, _pnt + _angleSource.m_Seg2 * -1000f);
				bool seemsLike_seg2 = GeometryUtility.PntIsInsideTriangle(_mouseDragEnd, _pnt, _pnt + _angleSource.m_Seg1 * -1000f, _pnt + _angleSource.m_Seg2 * 1000f);

				ElementLineBase _Line1 = null;
				ElementLineBase _Line2 = null;

				// This default swipe on m_Seg1 is replaced when a quadrant matches; otherwise it
				// stays faded.
				ActionSwipeOnLine _swipeAct1 = new ActionSwipeOnLine(_angleSource.m_Pnt, _angleSource.m_Seg1, false);
				
				bool _stateCreateAngle = false;

				// seemsLike_seg1 wins when both tests hold. When neither holds, both lines stay
				// null, only the faded default swipe is queued and the method returns false.
				if(seemsLike_seg1)
				{
					// Keeps m_Seg1 and reverses m_Seg2, so the new angle shares its m_Seg1 side
					// with the source angle.
					_Line1 = graphManager.GetSubSegFromPntDir(_pnt, _angleSource.m_Seg1, -1);
					_Line2 = graphManager.GetSubSegFromPntDir(_pnt, _angleSource.m_Seg2 * -1f, -1);
				}
				else if(seemsLike_seg2)
				{
					_Line1 = graphManager.GetSubSegFromPntDir(_pnt, _angleSource.m_Seg1 * -1f, -1);
					_Line2 = graphManager.GetSubSegFromPntDir(_pnt, _angleSource.m_Seg2, -1);
				}

				_stateCreateAngle = (_Line1 != null && _Line2 != null);

				// Only one swipe is queued, on the side that gets reversed: m_Seg2 in the first
				// case, m_Seg1 in the second. Its last argument tells whether both sub-segments
				// were found.
				if(seemsLike_seg1)
					_swipeAct1 = new ActionSwipeOnLine(_angleSource.m_Pnt, _angleSource.m_Seg2, _stateCreateAngle);
				else if(seemsLike_seg2)
					_swipeAct1 = new ActionSwipeOnLine(_angleSource.m_Pnt, _angleSource.m_Seg1, _stateCreateAngle);

				LevelController.instance.actionManager.Add(_swipeAct1);

				// If we can create the angle
				if(_stateCreateAngle)
				{
					if(ExecuteRule(graphManager, new ElementBase[] {_Line1, _Line2} ))
					{
						//notify the help manager
						HelpManager.NotifyRuleExecuted("AngleOppose90", _angleSource);
					}

					// As in CreateOppositeAngle, true means both sub-segments were found, whether
					// or not ExecuteRule inserted the angle.
					return true;
				}
			}

			return false;
		}

		//=====================================================
		public override void OnGUI()
		{
			switch(m_State)
			{
			case State.Started :
				break;
			case State.Clic1Done :
			{
				// Draws the first picked line at double width in translucent red; its real
				// coordinates are converted to screen space and scaled by the zoom factor.
				ElementLineBase _Line1 = m_LEltClicked[0] as ElementLineBase;

				DrawUtility.DrawLine(GUIUtility.AdaptRealToScreen(_Line1.m_P1) * GUIUtility.zoomFactor,
					GUIUtility.AdaptRealToScreen(_Line1.m_P2) * GUIUtility.zoomFactor,
					ElementBase.m_BaseWidth * 2,
					new Color(1,0.2f,0.2f,0.6f), DrawUtility.AdaptMode.AdaptWidth);
				
				break;
			}
			case State.Clic2Done :
			{
				// Both picked lines get the same width and colour as in the Clic1Done case.
				ElementLineBase _Line1 = m_LEltClicked[0] as ElementLineBase;
				ElementLineBase _Line2 = m_LEltClicked[1] as ElementLineBase;

				DrawUtility.DrawLine(_Line1.m_P1, _Line1.m_P2, ElementBase.m_BaseWidth * 2,
					new Color(1, 0.2f, 0.2f, 0.6f), DrawUtility.AdaptMode.AdaptWidth);

				DrawUtility.DrawLine(_Line2.m_P1, _Line2.m_P2, ElementBase.m_BaseWidth * 2,
					new Color(1, 0.2f, 0.2f, 0.6f), DrawUtility.AdaptMode.AdaptWidth);
				
				break;
			}
			}

		}
	}
}
