/*
 * Implements click-driven geometry construction rules: a base class keeps a state machine over
 * mouse picks, the list of picked elements and snapping helpers, and three rules build on it. Each
 * rule's UpdateMouse reads the current event from RuleManager.mouseController, moves m_State
 * forward as elements are picked through the snap manager, and on the last pick sets JustFinished
 * and calls ExecuteRule with what was collected, which adds or regroups elements in the graph.
 * Start must run before any SetState call that takes an element, because Start creates
 * m_LEltClicked. OnGUI draws feedback timed from the last state change.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Core.Rules
{
    //-------------------------------------------------------------------------
    // Base class for any rule with a state and basic functions
    public class RlBase
    {
        /// <summary>
        /// Values follow pick progress: UnSelected is 0, Started is 1, Clic1Done to Clic3Done are 2
        /// to 4, and JustFinished is pinned to 5.
        /// </summary>
        public enum State
        {
            UnSelected = 0,
            Started,
            Clic1Done,
            Clic2Done,
            Clic3Done,
            JustFinished = 5

        }

        public bool m_IsActive;
        public State m_State;
        /// <summary>
        /// Holds the Time.time of the last SetState call; RlCircle's timeout and its OnGUI
        /// animation measure from it, while Abort changes m_State without touching it.
        /// </summary>
        public float m_LastChangeTime;
        public string m_Name;
        public float m_Size;
        public Color m_Color;
        public Vector2 m_MousePosition;
        /// <summary>
        /// Picked elements in click order, handed to ExecuteRule by the subclasses; Start replaces
        /// it with a new empty list.
        /// </summary>
        public List<ElementBase> m_LEltClicked;

        /// <summary>
        /// A rule restarted after finishing begins again with no picks, because the list is
        /// replaced rather than reused.
        /// </summary>
        public virtual void Start()
        {
            m_State = State.Started;
            m_LEltClicked = new List<ElementBase>();
        }

        public virtual void SetState(State _State)
        {
            m_State = _State;
            m_LastChangeTime = Time.time;
        }

        /// <summary>
        /// Throws if Start has not created m_LEltClicked yet; duplicates are not filtered, so
        /// picking the same element twice stores it twice.
        /// </summary>
        public virtual void SetState(State _State, ElementBase elementFound)
        {
            this.SetState(_State);
            m_LEltClicked.Add(elementFound);
        }

        /// <summary>
        /// Subclasses call this first so m_MousePosition is current before they read it.
        /// </summary>
        public virtual void UpdateMouse()
        {
            m_MousePosition = RuleManager.mouseController.m_CurrentEvt.m_RealPos;
        }

        /// <summary>
        /// Leaves m_LEltClicked and m_LastChangeTime as they are and releases the snap manager's
        /// selection.
        /// </summary>
        public virtual void Abort()
        {
            m_State = State.UnSelected;
            LevelController.instance.snapManager.UnSelect();
        }

        /// <summary>
        /// Any state other than UnSelected brackets the name, e.g. "&lt; Circle &gt;", to mark the
        /// active rule.
        /// </summary>
        public virtual void DrawButton(Rect _R)
        {
            string s;
            if (m_State == State.UnSelected)
                s = m_Name;
            else
                s = "< " + m_Name + " >";

            GUI.Label(_R, s);
        }

        public virtual void OnGUI() { }

        // Return null if the point is not valid
        public virtual ElementPoint IsValidPnt(Vector2 _P1, float _DistMin = 60)
        {
            // Only ElementPoint candidates within _DistMin (default 60) are searched; the as cast
            // also yields null if the snap returns another type.
            return LevelController.instance.snapManager.GetSnapElt(_P1, _DistMin, SnapManager.AcceptSnap.NoTarget, "ElementPoint") as ElementPoint;
        }

        /// <summary>
        /// VFound is left unchanged when nothing is found; when a point is found it receives that
        /// element's Snap of _P1, not _P1 itself.
        /// </summary>
        public virtual bool IsValidPnt(ref Vector2 VFound, Vector2 _P1, float _DistMin = 60)
        {
            ElementBase ElementPtFound = LevelController.instance.snapManager.GetSnapElt(_P1, _DistMin, SnapManager.AcceptSnap.NoTarget, "ElementPoint");
            if (ElementPtFound != null)
            {
                VFound = ElementPtFound.Snap(_P1);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Subclasses override this; true means the rule accepted the inputs and changed the graph.
        /// </summary>
        public virtual bool ExecuteRule(ElementGraphManager _graph, List<ElementBase> _lEltB)
        {
            return false;
        }

        /// <summary>
        /// Wraps the array in a new list, so RlCircle sees a different list object and copies it
        /// into m_LEltClicked.
        /// </summary>
        public bool ExecuteRule(ElementGraphManager _graph, params ElementBase[] _AEltB)
        {
            return ExecuteRule(_graph, new List<ElementBase>(_AEltB));
        }

        /// <summary>
        /// The base accepts any position and leaves VFound unchanged.
        /// </summary>
        public virtual bool IsShapeSnappingPos(ref Vector2 VFound)
        {
            return true;
        }

    }
    //-------------------------------------------------------------------------
    // Common rule
    public class RlCircle : RlBase
    {
        public RlCircle() { m_Name = "Circle"; }

        /// <summary>
        /// m_P1 is the center, m_P2 the radius point, or the live mouse position while previewing.
        /// </summary>
        public Vector2 m_P1, m_P2;

        public override void UpdateMouse()
        {
            base.UpdateMouse();
            // m_P2 tracks the cursor each call so the preview follows it until a snapped point
            // replaces it.
            m_P2 = m_MousePosition;
            if (RuleManager.mouseController.m_DoEmit)
            {
                ElementPoint p;

                switch (m_State)
                {
                    case State.Started:
                        // The center is taken from the press position on click-up or drag start,
                        // so a drag that begins on a point picks that point.
                        if ((RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp ||
                            RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragStart) &&
                            ((p = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 60)) != null))
                        {
                            m_P1 = p.m_Pos;
                            SetState(State.Clic1Done, p);
                        }
                        break;

                    case State.Clic1Done:
                        // The second pick uses the current position on click-up or drag end; a
                        // point at the center's position is ignored, leaving the state at
                        // Clic1Done and avoiding a zero-radius circle.
                        if (RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp ||
                           RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragEnd)
                        {
                            if ((p = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_RealPos, 60)) != null)
                            {
                                if (p.m_Pos != m_P1)
                                {
                                    m_P2 = p.m_Pos;
                                    SetState(State.JustFinished, p);
                                    // m_LEltClicked now holds the center then the radius point, in
                                    // the order ExecuteRule expects.
                                    ExecuteRule(LevelController.instance.elementGraphManager, m_LEltClicked);
                                }
                            }
                        }

                        // While dragging, the preview radius snaps to a point under the cursor if
                        // one is near.
                        if (RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragMove)
                        {
                            if ((p = IsValidPnt(RuleManager.mouseController.m_CurrentEvt.m_RealPos, 60)) != null)
                            {
                                if (p.m_Pos != m_P1) m_P2 = p.m_Pos;
                            }
                        }
                        break;
                }
            }
            // In Clic2Done the rule returns to Started once 0.3 seconds have passed since that
            // state was set.
            if (m_State == State.Clic2Done)
                if (Time.time > m_LastChangeTime + 0.3f) SetState(State.Started);
        }


        /// <summary>
        /// Needs exactly two points, center first; the circle is built from their positions, so its
        /// radius is the distance between them.
        /// </summary>
        public override bool ExecuteRule(ElementGraphManager _graph, List<ElementBase> _lEltB)
        {
            if (_lEltB.Count == 2 && _lEltB[0] is ElementPoint && _lEltB[1] is ElementPoint)
            {
                if (this.m_LEltClicked == null) this.m_LEltClicked = new List<ElementBase>();
                // Reference check: from UpdateMouse the argument is m_LEltClicked itself, and
                // clearing it before AddRange would empty both.
                if (this.m_LEltClicked != _lEltB)
                {
                    this.m_LEltClicked.Clear();
                    this.m_LEltClicked.AddRange(_lEltB);
                }

                ElementPoint ElementPointCenter = (ElementPoint)_lEltB[0];
                ElementPoint ElementPointRadius = (ElementPoint)_lEltB[1];

                ElementCircle newCircle = new ElementCircle(ElementPointCenter.m_Pos, ElementPointRadius.m_Pos, ElementBase.State.Constructed);
                _graph.AddElt(newCircle);
                return true;
            }
            else
                return false;
        }

        public override void OnGUI()
        {
            // Seconds since the last state change, driving the short pick animations.
            float dt = Time.time - m_LastChangeTime;
            switch (m_State)
            {
                case State.UnSelected: break;
                case State.Started: break;
                case State.Clic1Done:
                    // For 0.3 s after the center pick a shrinking point is drawn, size (0.3 - dt)
                    // * 40, e.g. 12 at dt 0 and 6 at dt 0.15; afterwards a translucent red preview
                    // circle of radius |m_P1 - m_P2|, one wider than the base width.
                    if (dt < 0.3f)
                        DrawUtility.DrawPoint(m_P1, (0.3f - dt) * 40, Color.white);
                    else
                        DrawUtility.DrawCircle(m_P1, Vector2.Distance(m_P1, m_P2), ElementBase.m_BaseWidth + 1, new Color(1f, 0.2f, 0.2f, 0.6f));
                    break;
                case State.Clic2Done:
                    if (dt < 0.3f)
                        DrawUtility.DrawPoint(m_P2, (0.3f - dt) * 40, Color.white);
                    break;
            }
        }
    }
    //-------------------------------------------------------------------------
    // circle to length rule
    public class RlCircleToLength : RlBase
    {
        /// <summary>
        /// Two points bounding an arc, used to filter radius segments by direction.
        /// </summary>
        public class ConstraintArc
        {
            public Vector2 m_PntPrecedent = new Vector2();
            public Vector2 m_PntActual = new Vector2();

            /// <summary>
            /// False when both points coincide; otherwise builds two points at m_PntActual's
            /// distance from the center, rotated by -0.1 and +0.1 radians, and tests whether _P
            /// lies in the angle from m_PntPrecedent to either one, with both tests always
            /// evaluated.
            /// </summary>
            public bool IsInArc(Vector2 _Center, Vector2 _P)
            {
                if (m_PntActual == m_PntPrecedent) return false;

                float dist = Vector2.Distance(_Center, m_PntActual);
                float angle = Mathf.Atan2(m_PntActual.y - _Center.y, m_PntActual.x - _Center.x);
                Vector2 PntPlus = _Center + new Vector2(Mathf.Cos(angle - 0.1f), Mathf.Sin(angle - 0.1f)) * dist;
                Vector2 PntMinus = _Center + new Vector2(Mathf.Cos(angle + 0.1f), Mathf.Sin(angle + 0.1f)) * dist;
                return GeometryUtility.PntIsInsideAngle(_P, _Center, m_PntPrecedent, PntMinus) | GeometryUtility.PntIsInsideAngle(_P, _Center, m_PntPrecedent, PntPlus);
            }
        }
        public RlCircleToLength() { m_Name = "Circle To Length"; }
        /// <summary>
        /// The circle picked by the last completed click.
        /// </summary>
        public ElementCircle m_Circle;

        public override void UpdateMouse()
        {
            base.UpdateMouse();
            // One click completes this rule: the circle nearest the press position within 20 units
            // moves the state straight from Started to JustFinished.
            if (m_State == State.Started && RuleManager.mouseController.m_DoEmit &&
                RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp)
            {
                ElementCircle Elt = (ElementCircle)LevelController.GetSnapMgr().GetSnapElt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 20, SnapManager.AcceptSnap.NoTarget, "ElementCircle");
                if (Elt == null) return;

                m_Circle = Elt;
                SetState(State.JustFinished, Elt);
                ExecuteRule(LevelController.instance.elementGraphManager, m_LEltClicked);
            }
        }

        // This is a static method because this is a usefull method.
        public static void FindAndCreateSnakesOnCircle(ElementCircle _CrtCircle, ref List<ElementLength> LFoundLength, ref List<ElementLength> _LCreatedLength, ConstraintArc _Arc = null)
        {
            // Find the radius segments of the circle
            List<ElementLineSegment> LsegFound = new List<ElementLineSegment>();
            // Radius segments are those the graph manager reports for this circle.
            LsegFound.AddRange(LevelController.instance.elementGraphManager.GetLSegRadiusFromCircle(_CrtCircle));
            Vector2 CenterPos = LevelController.instance.elementGraphManager.AffinePnt(_CrtCircle.m_Center);
            for (int i = 0; i < LsegFound.Count; i++)
            {
                // With no arc every segment is kept; with an arc, the endpoint that is not at the
                // transformed center (tolerance 0.001) is the one tested.
                if (_Arc == null || _Arc.IsInArc(_CrtCircle.m_Center, TalreLin.Geometry.Utilities.EqualityUtility.AreSamePoint(CenterPos, LsegFound[i].m_P2, 0.001f) ? LsegFound[i].m_P1 : LsegFound[i].m_P2))
                {
                    // Each kept segment becomes a new constructed length between its endpoints,
                    // added to the created list only; adding it to the graph is left to the
                    // caller.
                    ElementLength EltLen = new ElementLength(LsegFound[i].m_P1, LsegFound[i].m_P2, ElementBase.State.Constructed);
                    _LCreatedLength.Add(EltLen);
                }
            }
        }

        /// <summary>
        /// Returns the first circle the segment lies on, or null for no match or an empty list.
        /// </summary>
        private ElementCircle GetLengthCircle(ElementLength _Length, List<ElementCircle> _LCircle)
        {
            foreach (ElementCircle cirl in _LCircle)
                if (ElementFunction.IsSegmentOnCircle(cirl.m_Center, cirl.m_Radius, _Length.m_P1, _Length.m_P2))
                    return cirl;
            return null;
        }

        public override bool ExecuteRule(ElementGraphManager _graph, List<ElementBase> _lEltB)
        {
            // Accepts exactly one circle.
            if (_lEltB.Count == 1 && _lEltB[0] is ElementCircle)
            {
                List<ElementLength> lExisting = new List<ElementLength>();
                List<ElementLength> lCreated = new List<ElementLength>();
                FindAndCreateSnakesOnCircle(_lEltB[0] as ElementCircle, ref lExisting, ref lCreated);

				// If one snake is found on this circle, use it as groupID
				int groupID = 0;
				// If any existing length came back, its group is reused; otherwise the graph
				// manager supplies a free group.
				if (lExisting.Count > 0)
				{
					groupID = lExisting[0].m_GroupID;
				}
                // Else, get a new groupID
				else
                {
					groupID = LevelController.instance.elementGraphManager.GetAvailableGroup();
                }
    

				// Both lists get the same group, so new lengths share it with any existing ones.
				ElementLength.ColorSnakes(lExisting, groupID);
                ElementLength.ColorSnakes(lCreated, groupID);

                // Only newly created lengths are added to the graph.
                foreach (var seg in lCreated)
                {
                    _graph.AddElt(seg);
                }
                return true;
            }
            else
                return false;
        }


        /// <summary>
        /// No state draws anything for this rule.
        /// </summary>
        public override void OnGUI()
        {
            switch (m_State)
            {
                case State.UnSelected: break;
                case State.Started: break;
                case State.Clic1Done: break;
            }
        }

    }
    //-------------------------------------------------------------------------
    // Copy Length  rule
    public class RlCopyLength : RlBase
    {
        public RlCopyLength() { m_Name = "Copy Length"; }

        /// <summary>
        /// Length of the first picked segment, whose group is copied; it stays marked selected
        /// until the rule finishes or aborts.
        /// </summary>
        private ElementLength elementLenSrc;
        /// <summary>
        /// Segment picked second, which receives the source's group.
        /// </summary>
        private ElementLineSegment elementSegDest;

        public override void UpdateMouse()
        {
            base.UpdateMouse();

            if (RuleManager.mouseController.m_DoEmit)
            {
                switch (m_State)
                {
                    case State.Started:
                        if (RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp)
                        {
                            // First click: a segment within 20 units of the press position,
                            // accepted only if the length manager already has a length for it;
                            // otherwise the state stays Started.
                            ElementLineSegment elementLineSegmentFound = (ElementLineSegment)LevelController.GetSnapMgr().GetSnapElt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 20, SnapManager.AcceptSnap.NoTarget, "ElementLineSegment");
                            if (elementLineSegmentFound == null) return;

                            elementLenSrc = LevelController.GetEltLengthMgr().FindSegmentLength(elementLineSegmentFound);
                            if (elementLenSrc == null) return;

                            elementLenSrc.m_IsSelected = true;
                            SetState(State.Clic1Done, elementLenSrc);
                        }
                        break;

                    case State.Clic1Done:
                        if (RuleManager.mouseController.m_CurrentEvt.m_Type == MouseController.Type.ClicUp)
                        {
                            // Second click: a segment failing IsValidLine leaves the state at
                            // Clic1Done with the source still selected.
                            ElementLineSegment elementLineSegmentFound = (ElementLineSegment)LevelController.GetSnapMgr().GetSnapElt(RuleManager.mouseController.m_CurrentEvt.m_StartRealPos, 20, SnapManager.AcceptSnap.NoTarget, "ElementLineSegment");
                            if (elementLineSegmentFound == null) return;
                            elementSegDest = elementLineSegmentFound;

                            if (elementSegDest != null && IsValidLine(elementSegDest))
                            {
                                SetState(State.JustFinished, elementSegDest);
                                ExecuteRule(LevelController.instance.elementGraphManager, m_LEltClicked);
                                // The snap selection is released after the group is applied.
                                LevelController.GetSnapMgr().UnSelect();
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Valid when the destination is a different segment of equal length, e.g. source
        /// (0,0)-(3,4) and destination (10,0)-(10,5), both 5 long.
        /// </summary>
        private bool IsValidLine(ElementLineSegment _Seg)
        {
            Vector2 v = elementLenSrc.m_P1 - elementLenSrc.m_P2;
            Vector2 u = _Seg.m_P1 - _Seg.m_P2;

            // The segments' end points, in either order, tell the same segment; v and u give the
            // lengths.
            return (ElementFunction.AreTwoVectorAtSamePlace(elementLenSrc.m_P1, elementLenSrc.m_P2, _Seg.m_P1, _Seg.m_P2) == false && ElementFunction.IsSameLength(v.magnitude, u.magnitude));
        }

        /// <summary>
        /// Ignores _lEltB and works from the two picked fields; an existing destination length is
        /// regrouped, otherwise a new one is created and added through LevelController's graph
        /// manager rather than _graph.
        /// </summary>
        public override bool ExecuteRule(ElementGraphManager _graph, List<ElementBase> _lEltB)
        {
            if (elementLenSrc != null && elementSegDest != null)
            {
                ElementLength elementLength = LevelController.GetEltLengthMgr().FindSegmentLength(elementSegDest);
                if (elementLength != null)
                {
                    elementLength.SetGroupID(elementLenSrc.m_GroupID);
                }
                else
                {
                    elementLength = new ElementLength(elementSegDest, ElementBase.State.Constructed);
                    elementLength.SetGroupID(elementLenSrc.m_GroupID);
                    LevelController.GetGraphMgr().AddElt(elementLength);
                }
                // Removes the source highlight set on the first click.
                elementLenSrc.m_IsSelected = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Also removes the source highlight; the picked fields are kept.
        /// </summary>
        public override void Abort()
        {
            base.Abort();
            if (elementLenSrc != null) elementLenSrc.m_IsSelected = false;
        }

        /// <summary>
        /// No state draws anything for this rule.
        /// </summary>
        public override void OnGUI()
        {
            switch (m_State)
            {
                case State.UnSelected: break;
                case State.Started: break;
                case State.Clic1Done: break;
                case State.Clic2Done: break;
            }
        }

    }
}
