/*
 * Builds an equilateral triangle from three picked segments whose lengths are already known and
 * equal. UpdateMouse moves through Started, Clic1Done and Clic2Done, one click release per step.
 * Each pick snaps to a segment and fetches its ElementLength from the length manager; the second
 * and third picks must also pass IsValidLength before they are stored and marked selected. After
 * the third pick, ExecuteRule takes two vertices from the first length and the third from the
 * others, adds the triangle and clears the selection marks; Abort clears them when a pick is
 * cancelled.
 */
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Rules
{
    public class RlLengthToEquil : RlBase
    {
        /// <summary>
        /// First picked length; its two endpoints become two of the triangle's vertices.
        /// </summary>
        public ElementLength elementLen1;

        /// <summary>
        /// Second and third picked lengths; they only supply the triangle's third vertex.
        /// </summary>
        public ElementLength elementLen2;

        public ElementLength elementLen3;

        public RlLengthToEquil()
        {
            this.m_Name = "Length To Equil";
        }

        public override void UpdateMouse()
        {
            base.UpdateMouse();
            // Only released clicks advance the rule. A press that snaps to no segment, or to one
            // without a known length, is ignored and the state stays as it was.
            if (RuleManager.mouseController.m_DoEmit)
            {
                switch (this.m_State)
                {
                case RlBase.State.Started:
                {
                    if (RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.ClicUp)
                    {
                        return;
                    }
                    // The snap looks within 20 units of the press position and accepts only line
                    // segments.
                    ElementLineSegment elementLineSegment = (ElementLineSegment)TalreLin.Geometry.Core.Levels.LevelController.GetSnapMgr().GetSnapElt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 20f, TalreLin.Geometry.Core.Display.SnapManager.AcceptSnap.NoTarget, new string[]
                    {
                        "ElementLineSegment"
                    });
                    if (elementLineSegment == null)
                    {
                        return;
                    }
                    ElementLength elementLength = TalreLin.Geometry.Core.Levels.LevelController.GetEltLengthMgr().FindSegmentLength(elementLineSegment);
                    if (elementLength == null)
                    {
                        return;
                    }
                    // The first pick needs no validity check; it only has to have a known length.
                    this.elementLen1 = elementLength;
                    this.elementLen1.m_IsSelected = true;
                    this.SetState(RlBase.State.Clic1Done, elementLineSegment);
                    return;
                }
                case RlBase.State.Clic1Done:
                {
                    if (RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.ClicUp)
                    {
                        return;
                    }
                    ElementLineSegment elementLineSegment2 = (ElementLineSegment)TalreLin.Geometry.Core.Levels.LevelController.GetSnapMgr().GetSnapElt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 20f, TalreLin.Geometry.Core.Display.SnapManager.AcceptSnap.NoTarget, new string[]
                    {
                        "ElementLineSegment"
                    });
                    if (elementLineSegment2 == null)
                    {
                        return;
                    }
                    ElementLength elementLength2 = TalreLin.Geometry.Core.Levels.LevelController.GetEltLengthMgr().FindSegmentLength(elementLineSegment2);
                    if (elementLength2 == null || !this.IsValidLength(elementLength2))
                    {
                        return;
                    }
                    this.elementLen2 = elementLength2;
                    this.elementLen2.m_IsSelected = true;
                    this.SetState(RlBase.State.Clic2Done, elementLineSegment2);
                    return;
                }
                // Clic2Done leaves the switch so the third pick is handled below; every other
                // state, JustFinished included, ignores input.
                case RlBase.State.Clic2Done:
                    break;
                default:
                    return;
                }
                if (RuleManager.mouseController.m_CurrentEvt.m_Type == TalreLin.Geometry.Input.MouseController.Type.ClicUp)
                {
                    ElementLineSegment elementLineSegment3 = (ElementLineSegment)TalreLin.Geometry.Core.Levels.LevelController.GetSnapMgr().GetSnapElt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 20f, TalreLin.Geometry.Core.Display.SnapManager.AcceptSnap.NoTarget, new string[]
                    {
                        "ElementLineSegment"
                    });
                    if (elementLineSegment3 != null)
                    {
                        ElementLength elementLength3 = TalreLin.Geometry.Core.Levels.LevelController.GetEltLengthMgr().FindSegmentLength(elementLineSegment3);
                        if (elementLength3 != null && this.IsValidLength(elementLength3))
                        {
                            this.elementLen3 = elementLength3;
                            this.elementLen3.m_IsSelected = true;
                            // The third length has passed the equal, distinct and adjacent checks
                            // against both earlier ones, so the three can close a triangle before
                            // ExecuteRule runs.
                            this.SetState(RlBase.State.JustFinished, elementLineSegment3);
                            this.ExecuteRule(TalreLin.Geometry.Core.Levels.LevelController.instance.elementGraphManager, this.m_LEltClicked);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// It checks equal lengths, distinct segments and shared endpoints for the current step;
        /// UpdateMouse calls it for the second and third picks.
        /// </summary>
        private bool IsValidLength(ElementLength _Length)
        {
            switch (this.m_State)
            {
            case RlBase.State.Started:
                return true;
            case RlBase.State.Clic1Done:
                // Example: with A–B picked first, an equal-length B–C passes; A–B picked again
                // fails the distinct-place test, and a separate C–D fails adjacency.
                return this.elementLen1.IsSameLength(_Length) && !ElementFunction.AreTwoVectorAtSamePlace(this.elementLen1.m_P1, this.elementLen1.m_P2, _Length.m_P1, _Length.m_P2) && ElementFunction.IsSegmentAdjacent(this.elementLen1.m_P1, this.elementLen1.m_P2, _Length.m_P1, _Length.m_P2);
            case RlBase.State.Clic2Done:
                return this.elementLen1.IsSameLength(_Length) && this.elementLen2.IsSameLength(_Length) && !ElementFunction.AreTwoVectorAtSamePlace(this.elementLen1.m_P1, this.elementLen1.m_P2, _Length.m_P1, _Length.m_P2) && !ElementFunction.AreTwoVectorAtSamePlace(this.elementLen2.m_P1, this.elementLen2.m_P2, _Length.m_P1, _Length.m_P2) && ElementFunction.IsSegmentAdjacent(this.elementLen1.m_P1, this.elementLen1.m_P2, _Length.m_P1, _Length.m_P2) && ElementFunction.IsSegmentAdjacent(this.elementLen2.m_P1, this.elementLen2.m_P2, _Length.m_P1, _Length.m_P2);
            }
            return false;
        }

        /// <summary>
        /// Requires three clicked elements but reads the stored lengths rather than the list. The
        /// third vertex is the first candidate among elementLen2.m_P1, elementLen2.m_P2,
        /// elementLen3.m_P1 and elementLen3.m_P2 that coincides with neither endpoint of
        /// elementLen1. Example: after A–B and then B–C, m_P1 = B matches, so C is taken and no
        /// later check replaces it.
        /// </summary>
        public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
        {
            if (_lEltB.Count == 3)
            {
                Vector2 vector = new Vector2(this.elementLen1.m_P1.x, this.elementLen1.m_P1.y);
                Vector2 vector2 = new Vector2(this.elementLen1.m_P2.x, this.elementLen1.m_P2.y);
                Vector2 vector3 = new Vector2(this.elementLen2.m_P1.x, this.elementLen2.m_P1.y);
                if (ElementFunction.IsSamePlace(vector3, vector2) || ElementFunction.IsSamePlace(vector3, vector))
                {
                    vector3 = new Vector2(this.elementLen2.m_P2.x, this.elementLen2.m_P2.y);
                }
                if (ElementFunction.IsSamePlace(vector3, vector2) || ElementFunction.IsSamePlace(vector3, vector))
                {
                    vector3 = new Vector2(this.elementLen3.m_P1.x, this.elementLen3.m_P1.y);
                }
                if (ElementFunction.IsSamePlace(vector3, vector2) || ElementFunction.IsSamePlace(vector3, vector))
                {
                    vector3 = new Vector2(this.elementLen3.m_P2.x, this.elementLen3.m_P2.y);
                }
                ElementShapeTriEquil element = new ElementShapeTriEquil(vector, vector2, vector3, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
                _graph.AddElt(element, 0, null, true, true);
                // Selection marks are cleared here, but the fields keep their lengths; Abort is
                // what sets them to null.
                this.elementLen1.m_IsSelected = false;
                this.elementLen2.m_IsSelected = false;
                this.elementLen3.m_IsSelected = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unmarks whichever lengths were picked and then drops all three references, so a
        /// cancelled rule leaves no length marked selected. The null checks cover a cancel after
        /// zero, one or two picks.
        /// </summary>
        public override void Abort()
        {
            base.Abort();
            if (this.elementLen1 != null)
            {
                this.elementLen1.m_IsSelected = false;
            }
            if (this.elementLen2 != null)
            {
                this.elementLen2.m_IsSelected = false;
            }
            if (this.elementLen3 != null)
            {
                this.elementLen3.m_IsSelected = false;
            }
            this.elementLen3 = (this.elementLen2 = (this.elementLen1 = null));
        }

        /// <summary>
        /// Redraws the picked segments in translucent red at twice the base width: the first at
        /// Clic1Done and the first two at Clic2Done. Started and later states draw nothing.
        /// </summary>
        public override void OnGUI()
        {
            switch (this.m_State)
            {
            case RlBase.State.Started:
                break;
            case RlBase.State.Clic1Done:
                DrawUtility.DrawSegment(this.elementLen1.m_P1, this.elementLen1.m_P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f), TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
                break;
            case RlBase.State.Clic2Done:
                DrawUtility.DrawSegment(this.elementLen1.m_P1, this.elementLen1.m_P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f), TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
                DrawUtility.DrawSegment(this.elementLen2.m_P1, this.elementLen2.m_P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f), TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
                break;
            }
        }
    }
}
