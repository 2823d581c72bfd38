/*
 * Builds a triangle from mouse input: two existing board points form the base and a third pick
 * sets the apex. UpdateMouse moves m_State through Started, Clic1Done and Clic2Done. Once the base
 * is set, it keeps m_P3 in step with the pointer through ComputeTriangleTop, which subclasses
 * override to constrain the apex. OnGUI previews the same fields. ExecuteRule recomputes the apex
 * from the third listed point, adds three segments with m_DrawElt cleared and one new point to the
 * graph, and queues the segments as one action series.
 */
namespace TalreLin.Geometry.Core.Rules
{
    using System.Collections.Generic;
    using TalreLin.Geometry.Actions;
    using TalreLin.Geometry.Core.Actions;
    using TalreLin.Geometry.Core.Elements;
    using TalreLin.Geometry.Core.Levels;
    using TalreLin.Geometry.Input;
    using TalreLin.Geometry.Utilities;
    using UnityEngine;

    public class RlTriangle : RlBase
    {
        /// <summary>
        /// m_P1 and m_P2 are the picked base points; m_P3 is the apex, whose placement depends on
        /// the ComputeTriangleTop in use.
        /// </summary>
        public Vector2 m_P1;
        public Vector2 m_P2;
        public Vector2 m_P3;

        public RlTriangle()
        {
            this.m_Name = "Triangle";
        }

        public override void UpdateMouse()
        {
            base.UpdateMouse();
            
            // Once the base is set, the apex is refreshed from m_MousePosition on every update,
            // not only on frames with m_DoEmit.
            if (this.m_State == State.Clic2Done || this.m_State == State.Clic3Done)
                this.ComputeTriangleTop(this.m_MousePosition);

            if (RuleManager.mouseController.m_DoEmit)
            {
                ElementPoint EltP;
                switch (this.m_State)
                {
                    case State.Started:
                        // Every pick in this method is tested at m_StartRealPos, where the press
                        // or drag began, with a 60f tolerance; a miss leaves the state unchanged.
                        if ((RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp || RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragStart) &&
                            (EltP = this.IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 60f)) != null)
                        {
                            this.m_P1 = EltP.m_Pos;
                            this.SetState(State.Clic1Done, EltP);
                        }

                        break;
                    case State.Clic1Done:
                        if ((RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp ||
                            RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragEnd ||
                            RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragMove) &&
                            (EltP = this.IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 60f)) != null)
                        {
                            // Picking P1 again aborts only on ClicUp or DragEnd; during DragMove
                            // it is ignored.
                            if (EltP.m_Pos != this.m_P1)
                            {
                                this.m_P2 = EltP.m_Pos;
                                this.SetState(State.Clic2Done, EltP);
                            }
                            else if (RuleManager.mouseController.m_CurrentEvt.m_Type != MouseController.Type.DragMove)
                            {
                                this.Abort();
                            }
                        }

                        break;
                    case State.Clic2Done:
                        // The apex is reset to the pointer and run through ComputeTriangleTop
                        // again before the pick is tested.
                        this.m_P3 = this.m_MousePosition;
                        this.ComputeTriangleTop(this.m_MousePosition);
                        // DragMove counts here as in Clic1Done, so a matching drag event can
                        // finish the triangle without a release.
                        if ((RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp ||
                            RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragEnd ||
                            RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragMove) &&
                            (EltP = this.IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 60f)) != null)
                        {
                            if (EltP.m_Pos != this.m_P1 && EltP.m_Pos != this.m_P2)
                            {
                                // m_P3 takes the snapped point's position. ExecuteRule then passes
                                // the third listed point through ComputeTriangleTop, so an
                                // override turns the clicked point into its constrained apex.
                                // ExecuteRule does nothing unless m_LEltClicked holds exactly
                                // three points.
                                this.m_P3 = EltP.m_Pos;
                                this.SetState(State.JustFinished, EltP);
                                this.ExecuteRule(LevelController.instance.elementGraphManager, this.m_LEltClicked);
                            }
                            else if (RuleManager.mouseController.m_CurrentEvt.m_Type != MouseController.Type.DragMove)
                            {
                                this.Abort();
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Adds segments P1–P2, P2–P3 and P3–P1 with m_DrawElt cleared, plus a new point at the
        /// computed apex; P1 and P2 are not added again. The same segments become ActionDrawLine
        /// steps in one ActionSerie. Any other list size or element type returns false with no
        /// change.
        /// </summary>
        public override bool ExecuteRule(ElementGraphManager _graph, List<ElementBase> _lEltB)
        {
            if (_lEltB.Count == 3 && _lEltB[0] is ElementPoint && _lEltB[1] is ElementPoint && _lEltB[2] is ElementPoint)
            {
                ElementPoint elementPoint = (ElementPoint)_lEltB[0];
                ElementPoint elementPoint2 = (ElementPoint)_lEltB[1];
                ElementPoint elementPoint3 = (ElementPoint)_lEltB[2];

                this.m_P1 = elementPoint.m_Pos;
                this.m_P2 = elementPoint2.m_Pos;
                this.m_P3 = elementPoint3.m_Pos;
                this.ComputeTriangleTop(this.m_P3);

                ElementLineSegment elementLine = new ElementLineSegment(this.m_P1, this.m_P2, ElementBase.State.Constructed);
                elementLine.m_DrawElt = false;
                _graph.AddElt(elementLine, 0);
                ElementLineSegment elementLine2 = new ElementLineSegment(this.m_P2, this.m_P3, ElementBase.State.Constructed);
                elementLine2.m_DrawElt = false;
                _graph.AddElt(elementLine2, 0);
                ElementLineSegment elementLine3 = new ElementLineSegment(this.m_P3, this.m_P1, ElementBase.State.Constructed);
                elementLine3.m_DrawElt = false;
                _graph.AddElt(elementLine3, 0);
                ElementPoint elementPoint4 = new ElementPoint(this.m_P3, ElementBase.State.Constructed);
                _graph.AddElt(elementPoint4, 0);

                ActionSerie action = new ActionSerie();
                ActionDrawLine subAction = new ActionDrawLine(elementLine);
                ActionDrawLine subAction2 = new ActionDrawLine(elementLine2);
                ActionDrawLine subAction3 = new ActionDrawLine(elementLine3);
                action.AddAction(subAction);
                action.AddAction(subAction2);
                action.AddAction(subAction3);
                LevelController.instance.actionManager.Add(action);

                return true;
            }
            return false;
        }

        public virtual void DrawElt(Vector2 _P1, Vector2 _P2, float _Width, Color col)
        {
            DrawUtility.DrawSegment(_P1, _P2, _Width, col);
        }

        /// <summary>
        /// The three-point overload closes the outline with P3–P1; both helpers are virtual so
        /// subclasses can change the preview.
        /// </summary>
        public virtual void DrawElt(Vector2 _P1, Vector2 _P2, Vector2 _P3, float _Width, Color col)
        {
            DrawUtility.DrawSegment(_P1, _P2, _Width, col);
            DrawUtility.DrawSegment(_P2, _P3, _Width, col);
            DrawUtility.DrawSegment(_P3, _P1, _Width, col);
        }

        public override void OnGUI()
        {
            // For 0.3 s after a state change a point flashes at size (0.3 - diff) * 40, from 12
            // down to 0: P1 in Clic1Done, the apex in Clic2Done. After the flash, Clic1Done shows
            // a line to the pointer, while Clic2Done draws the whole outline every frame.
            float diff = Time.time - this.m_LastChangeTime;
            switch (this.m_State)
            {
                case State.Clic1Done:
                    if (diff < 0.3f)
                        DrawUtility.DrawPoint(this.m_P1, (0.3f - diff) * 40, Color.white);
                    else
                        this.DrawElt(this.m_P1, this.m_MousePosition, ElementBase.m_BaseWidth * 2, new Color(1f, 0.2f, 0.2f, 0.6f));

                    break;
                case State.Clic2Done:
                    if (diff < 0.3f)
                        DrawUtility.DrawPoint(this.m_P3, (0.3f - diff) * 40, Color.white);

                    this.DrawElt(this.m_P1, this.m_P2, this.m_P3, ElementBase.m_BaseWidth * 2, new Color(1f, 0.2f, 0.2f, 0.6f));

                    break;
                case State.Clic3Done:
                    if (diff < 0.3f)
                        DrawUtility.DrawPoint(this.m_P3, (0.3f - diff) * 40, Color.white);
                    this.DrawElt(this.m_P1, this.m_P2, this.m_P3, ElementBase.m_BaseWidth * 2, new Color(1f, 0.2f, 0.2f, 0.6f));
                    break;
            }
        }

        /// <summary>
        /// The unconstrained placement puts the apex exactly at the reference point.
        /// </summary>
        protected virtual void ComputeTriangleTop(Vector2 _RefPos)
        {
            this.m_P3 = _RefPos;
        }
    }
}
