/*
 * Tool rule that builds an equilateral triangle on two existing points. UpdateMouse moves from
 * Started to Clic1Done on the first point. On a second, different point it computes the apex,
 * marks the rule JustFinished and calls ExecuteRule, after which RuleManager resets the rule.
 * ExecuteRule adds three hidden sides to the element graph and queues their draw actions, while
 * OnGUI draws feedback from the shared m_P1, m_P3 and pointer position.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Input;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Rules
{
	public class RlTriEquil: RlTriangle
	{
		protected Vector2 m_MiddlePt;

		public RlTriEquil()
		{
			m_Name="Equilateral Triangle";
		}

		protected override void ComputeTriangleTop(Vector2 _RefPos)
		{
			Vector2 mediatObj=default(Vector2);
			Vector2 mediatRef=default(Vector2);

			ElementFunction.ComputeMediatrice(ref mediatObj, ref mediatRef, m_P1, m_P2);
			m_MiddlePt=ElementFunction.ComputeMiddle(m_P1, m_P2);

			// Squared height is side² minus half-side². For m_P1 (0,0) and m_P2 (2,0) this is 4 -
			// 1 = 3, so m_P3 lies √3 ≈ 1.73 from the midpoint (1,0), along the normalized
			// difference of the two points ComputeMediatrice filled in.
			float sqrdal=Vector2.SqrMagnitude(m_P2-m_P1) - Vector2.SqrMagnitude(m_MiddlePt-m_P1);
			m_P3=m_MiddlePt + (mediatRef-mediatObj).normalized * Mathf.Sqrt(sqrdal);
		}

        public override void UpdateMouse()
        {
            // Refreshed on every call, even when no event is emitted, so the line OnGUI draws to
            // the pointer keeps following it.
            m_MousePosition = RuleManager.mouseController.m_CurrentEvt.m_RealPos;

            if (RuleManager.mouseController.m_DoEmit)
            {
                switch (m_State)
                {
                    case State.Started:
                        // The first point is looked up where the click or drag began, using
                        // IsValidPnt with 60; when none is returned the event is ignored and the
                        // rule stays in Started.
                        if ((RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp || RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragStart) &&
                         IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 60) != null)
                        {
                            var objClicked = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 60);
                            m_P1 = objClicked.m_Pos;
                            SetState(State.Clic1Done, objClicked);
                        }
                        break;
                    case State.Clic1Done:
                        if (RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp || RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragEnd ||
                            RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragMove)
                        {
                            if (IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 60) != null)
                            {
                                ElementPoint objClicked = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 60);

                                // Picking the first point again cancels the rule on release or
                                // drag end, but a DragMove whose start is still on m_P1 is
                                // ignored, so dragging away from the first point does not cancel.
                                if (objClicked.m_Pos == m_P1)
                                {
                                    if (RuleManager.mouseController.m_CurrentEvt.m_Type != MouseController.Type.DragMove)
                                        Abort();
                                }
                                else
                                {
                                    m_P2 = objClicked.m_Pos;
                                    // Clic2Done, the apex computation, the apex point and
                                    // JustFinished all happen in this one call; RuleManager.Update
                                    // then sees JustFinished and drops the rule.
                                    SetState(State.Clic2Done, objClicked);
                                    ComputeTriangleTop(m_MousePosition);
                                    ElementPoint point = new ElementPoint(m_P3, ElementBase.State.Constructed);
                                    SetState(State.JustFinished, point);
                                    ExecuteRule(LevelController.instance.elementGraphManager, m_LEltClicked);
                                }
                            }

                        }
                        break;
                }
            }
        }


        public override bool ExecuteRule(ElementGraphManager _graph, List<ElementBase> _lEltB)
		{
			// Nothing is built unless the base rule accepts the clicked elements.
			if(base.ExecuteRule(_graph, _lEltB))
			{
				List<ElementBase> lEltNew=new List<ElementBase>();

				ElementLineSegment seg12=new ElementLineSegment(m_P1, m_P2, ElementBase.State.Constructed);
                // Each side starts with drawing off and is handed to a draw action below.
                seg12.m_DrawElt = false;
				ElementLineSegment seg23=new ElementLineSegment(m_P2, m_P3, ElementBase.State.Constructed);
                seg23.m_DrawElt = false;
				ElementLineSegment seg31=new ElementLineSegment(m_P3, m_P1, ElementBase.State.Constructed);
                seg31.m_DrawElt = false;

                lEltNew.Add(seg12);
				lEltNew.Add(seg23);
				lEltNew.Add(seg31);

				//create the action
				ActionSerie actionSerie=new ActionSerie();
				ActionDrawLine actSeg12=new ActionDrawLine(seg12);
				ActionDrawLine actSeg23=new ActionDrawLine(seg23);
				ActionDrawLine actSeg31=new ActionDrawLine(seg31);
				actionSerie.AddAction(actSeg12);
				actionSerie.AddAction(actSeg23);
				actionSerie.AddAction(actSeg31);
				// The three draw actions go into one ActionSerie in side order 1-2, 2-3, 3-1,
				// which is queued on the level's action manager.
				LevelController.instance.actionManager.Add(actionSerie);

				//then add the new elements to the graph
				foreach(ElementBase elt in lEltNew)
					_graph.AddElt(elt, 0, null, true, true);

				return true;
			}
			return false;
		}


		public override void OnGUI()
		{
			float refTime;

			// Seconds since the last state change drive a pulse: for the first 0.3 s a point
			// shrinks from size 12 at 0 s to 6 at 0.15 s and on to 0.
			refTime=(Time.time-m_LastChangeTime);

			switch(m_State)
			{
				case RlBase.State.Clic1Done:
				{
					// After the pulse ends, a translucent red line at twice the base width runs
					// from the first point to the pointer.
					if(refTime < 0.3f)
						TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(m_P1, (0.3f-refTime)*40, Color.white, Utilities.DrawUtility.AdaptMode.AdaptWidth);
					else
						DrawElt(m_P1, m_MousePosition, ElementBase.m_BaseWidth*2, new Color(1f, 0.2f, 0.2f, 0.6f));
					break;
				}
				case RlBase.State.Clic2Done:
				{
					if(refTime < 0.3f)
						TalreLin.Geometry.Utilities.DrawUtility.DrawPoint(m_P3, (0.3f-refTime)*40, Color.white, Utilities.DrawUtility.AdaptMode.AdaptWidth);

					DrawElt(m_P1, m_P2, m_P3, ElementBase.m_BaseWidth*2, new Color(1f, 0.2f, 0.2f, 0.6f));
					break;
				}
			}
		}
	}
}
