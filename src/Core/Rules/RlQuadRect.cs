/*
 * Builds a four-sided figure from mouse input. The user picks two existing board points, then
 * releases the mouse to set how far away the opposite edge lies and on which side. UpdateMouse
 * moves m_State through Started, Clic1Done and Clic2Done, and once two points are set it calls
 * ComputeTop on every update; OnGUI draws a translucent preview from the same m_P fields. When the
 * third pick succeeds, ExecuteRule turns the three points in m_LEltClicked into four segments with
 * m_DrawElt cleared and two new corner points in the graph. It then queues those segments as one
 * action series. RlQuadSquare reuses all of this and overrides only ComputeTop.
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

    public class RlQuadRect : RlBase
    {
        /// <summary>
        /// m_P1 and m_P2 are the two picked base points; m_P3 and m_P4 are computed corners shifted
        /// from m_P2 and m_P1 by the same vector, so P1, P2, P3, P4 walks the outline without
        /// crossing.
        /// </summary>
        public Vector2 m_P1;
        public Vector2 m_P2;
        public Vector2 m_P3;
        public Vector2 m_P4;

        public RlQuadRect()
        {
            this.m_Name = "Rectangle";
        }

        public override void UpdateMouse()
        {
            // Every update first sets both free corners and m_MousePosition to the pointer's
            // position; before two points are picked the corners just follow the pointer, and
            // afterwards ComputeTop overwrites them.
            this.m_P3 = this.m_P4 = this.m_MousePosition = RuleManager.mouseController.m_CurrentEvt.m_RealPos;

            if (this.m_State == State.Clic2Done || this.m_State == State.Clic3Done)
                this.ComputeTop(this.m_MousePosition);

            // Picks are handled only on frames where the mouse controller sets m_DoEmit; on other
            // frames only the preview geometry is refreshed.
            if (RuleManager.mouseController.m_DoEmit)
            {
                switch (this.m_State)
                {
                    case State.Started:
                        // The first pick is tested at m_StartRealPos, where the press or drag
                        // began, so starting a drag on a point selects it; if IsValidPnt finds
                        // nothing within 60f, the state stays Started.
                        if ((RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp || RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragStart))
                        {
                            ElementPoint EltP = this.IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 60f);
                            if (EltP != null)
                            {
                                this.m_P1 = EltP.m_Pos;
                                this.SetState(State.Clic1Done, EltP);
                            }
                        }

                        break;
                    case State.Clic1Done:
                        // DragMove is accepted here, so the second point can be picked during a
                        // drag without waiting for a release.
                        if ((RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp || RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragEnd ||
                            RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragMove))
                        {
                            ElementPoint EltP = this.IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_RealPos, 60f);
                            if (EltP != null)
                            {
                                // Landing back on P1 aborts only on ClicUp or DragEnd; during
                                // DragMove it is ignored.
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
                        }

                        break;
                    case State.Clic2Done:
                        // The third pick must snap to an existing point that differs from P1 and
                        // P2, but that point only confirms the release: the corner stored is m_P3
                        // from ComputeTop, not the snapped position. A release with no valid point
                        // nearby leaves the state unchanged.
                        if (RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp || RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragEnd)
                        {
                            float PixelClose = 60;
                            Vector2 aValidPoint = Vector2.zero;

                            ElementPoint EltP = this.IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_RealPos, PixelClose);
                            if (EltP != null)
                            {
                                aValidPoint = EltP.m_Pos;

                                if (aValidPoint != this.m_P1 && aValidPoint != this.m_P2)
                                {
                                    // A new constructed point at the computed m_P3 is appended to
                                    // m_LEltClicked; ExecuteRule acts only when that list holds
                                    // exactly three points.
                                    this.m_LEltClicked.Add(new ElementPoint(this.m_P3, Core.Elements.ElementBase.State.Constructed));
                                    this.SetState(State.JustFinished);
                                    this.ExecuteRule(LevelController.instance.elementGraphManager, this.m_LEltClicked);
                                }
                                else
                                {
                                    this.Abort();
                                }
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the figure from the list rather than from the live fields: P1 and P2 come from
        /// the first two points, and the third is the reference passed to ComputeTop. Any other
        /// count or element type returns false and changes nothing.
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
                // Both free corners start at the third point; ComputeTop then overwrites them.
                this.m_P3 = this.m_P4 = elementPoint3.m_Pos;
                this.ComputeTop(this.m_P3);

                // Segments are added in the order P1–P2, P2–P3, P3–P4, P4–P1, and the action
                // series below wraps them in that same order.
                ElementLineSegment elementLine = new ElementLineSegment(this.m_P1, this.m_P2, ElementBase.State.Constructed);
                elementLine.m_DrawElt = false;
                _graph.AddElt(elementLine, 0);
                ElementLineSegment elementLine2 = new ElementLineSegment(this.m_P2, this.m_P3, ElementBase.State.Constructed);
                elementLine2.m_DrawElt = false;
                _graph.AddElt(elementLine2, 0);
                ElementLineSegment elementLine3 = new ElementLineSegment(this.m_P3, this.m_P4, ElementBase.State.Constructed);
                elementLine3.m_DrawElt = false;
                _graph.AddElt(elementLine3, 0);
                ElementLineSegment elementLine4 = new ElementLineSegment(this.m_P4, this.m_P1, ElementBase.State.Constructed);
                elementLine4.m_DrawElt = false;
                _graph.AddElt(elementLine4, 0);
                // P3 and P4 are added as new points; P1 and P2 already exist on the board.
                ElementPoint elementPoint5 = new ElementPoint(this.m_P3, ElementBase.State.Constructed);
                _graph.AddElt(elementPoint5, 0);
                ElementPoint elementPoint4 = new ElementPoint(this.m_P4, ElementBase.State.Constructed);
                _graph.AddElt(elementPoint4, 0);

                // One ActionSerie holds all four ActionDrawLine steps, so the action manager
                // receives the figure as a single entry.
                ActionSerie action = new ActionSerie();
                ActionDrawLine subAction = new ActionDrawLine(elementLine);
                ActionDrawLine subAction2 = new ActionDrawLine(elementLine2);
                ActionDrawLine subAction3 = new ActionDrawLine(elementLine3);
                ActionDrawLine subAction4 = new ActionDrawLine(elementLine4);
                action.AddAction(subAction);
                action.AddAction(subAction2);
                action.AddAction(subAction3);
                action.AddAction(subAction4);
                LevelController.instance.actionManager.Add(action);
                return true;
            }
            return false;
        }

        public virtual void DrawElt(Vector2 _P1, Vector2 _P2, float _Width, Color col)
        {
            DrawUtility.DrawSegment(_P1, _P2, _Width, col);
        }

        public virtual void DrawElt(Vector2 _P1, Vector2 _P2, Vector2 _P3, Vector2 _P4, float _Width, Color col)
        {
            DrawUtility.DrawSegment(_P1, _P2, _Width, col);
            DrawUtility.DrawSegment(_P2, _P3, _Width, col);
            DrawUtility.DrawSegment(_P3, _P4, _Width, col);
            DrawUtility.DrawSegment(_P4, _P1, _Width, col);
        }

        public override void OnGUI()
        {
            // diff is the number of seconds since m_LastChangeTime. For the first 0.3 s after a
            // state change a point flashes at a size shrinking from 12 to 0; for example, diff =
            // 0.1 gives (0.3 - 0.1) * 40 = 8.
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
                    // In Clic2Done the full outline is drawn every frame, and during the first 0.3
                    // s both computed corners also flash.
                    if (diff < 0.3f)
                    {
                        DrawUtility.DrawPoint(this.m_P3, (0.3f - diff) * 40, Color.white);
                        DrawUtility.DrawPoint(this.m_P4, (0.3f - diff) * 40, Color.white);
                    }

                    this.DrawElt(this.m_P1, this.m_P2, this.m_P3, this.m_P4, ElementBase.m_BaseWidth * 2, new Color(1f, 0.2f, 0.2f, 0.6f));

                    break;
                case State.Clic3Done:
                    if (diff < 0.3f)
                    {
                        DrawUtility.DrawPoint(this.m_P3, (0.3f - diff) * 40, Color.white);
                        DrawUtility.DrawPoint(this.m_P4, (0.3f - diff) * 40, Color.white);
                    }
                    this.DrawElt(this.m_P1, this.m_P2, this.m_P3, this.m_P4, ElementBase.m_BaseWidth * 2, new Color(1f, 0.2f, 0.2f, 0.6f));
                    break;
            }
        }

        /// <summary>
        /// Places m_P4 and m_P3 by shifting m_P1 and m_P2 by the same vector along Dir, so the far
        /// edge stays parallel to P1–P2. The shift length is the distance from the midpoint of
        /// P1–P2 to _RefPos projected onto the line aOut1–aOut2. Example: P1 = (0,0) and P2 = (4,0)
        /// give mid = (2,0); with that line along x = 2 and _RefPos = (3,5), the projection is
        /// (2,5), distsqr = 25 and the shift is 5.
        /// </summary>
        protected virtual void ComputeTop(Vector2 _RefPos)
        {
            Vector2 aOut1 = new Vector2();
            Vector2 aOut2 = new Vector2();
            ElementFunction.ComputeMediatrice(ref aOut1, ref aOut2, this.m_P1, this.m_P2);

            Vector2 Dir = ElementFunction.ComputePerpendicular(this.m_P1, this.m_P2);
            Vector2 mid = ElementFunction.ComputeMiddle(this.m_P1, this.m_P2);
            float distsqr = Vector2.SqrMagnitude(ElementFunction.PntProjectedOnLine(_RefPos, aOut1, aOut2) - mid);
            // The dot product of aOut1 - aOut2 with _RefPos - mid picks the side: above 1 the
            // shift is subtracted, otherwise it is added, so values in (0, 1] fall on the same
            // side as negative ones.
            if (Vector2.Dot(aOut1 - aOut2, _RefPos - mid) > 1f)
            {
                this.m_P4 = this.m_P1 - Dir.normalized * Mathf.Sqrt(distsqr);
                this.m_P3 = this.m_P2 - Dir.normalized * Mathf.Sqrt(distsqr);
            }
            else
            {
                this.m_P4 = this.m_P1 + Dir.normalized * Mathf.Sqrt(distsqr);
                this.m_P3 = this.m_P2 + Dir.normalized * Mathf.Sqrt(distsqr);
            }
        }
    }
}
