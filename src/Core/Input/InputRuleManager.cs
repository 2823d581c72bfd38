/*
 * Turns pointer clicks and drags into geometry construction: it snaps the stroke to existing
 * points, previews a segment, half-line, line or circle while dragging, and on release builds that
 * element and hands it to the current mode handler. Update reads the mouse controller's current
 * event each frame and dispatches to Clic, DragStart, DragMove, or SegOnDragEnd followed by
 * DragEnd. During a drag, DragMove picks anchor points and ComputeFeedBack decides the shape type
 * and whether the preview is valid. Draw renders that preview. DragEnd copies the anchors, builds
 * the element through ComputeLine2 and resets the drag state. The handler set by SetFuncMode then
 * adds, selects or erases it, and TrackSwipe, as the swipe callback, can choose a half-line or
 * circle and call DragEnd itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Rules;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Skins.Fx;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Display.Buttons;
using System.Runtime.CompilerServices;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Core.Input
{
    /// <summary>
    /// Holds the state of one stroke at a time: the anchors, the chosen shape, the circle candidate
    /// and its timer. DragEnd resets that state, so strokes do not leak into each other.
    /// </summary>
    public class InputRuleManager
    {
        /// <summary>
        /// Signature of the per-mode handler that receives each finished element or tapped point.
        /// </summary>
        public delegate void Func(ElementBase element);
        /// <summary>
        /// SetFuncMode assigns this event rather than adding to it, so each mode switch replaces
        /// whatever handler was attached before.
        /// </summary>
        public event Func modeFunc;
        /// <summary>
        /// Shape the current stroke would build. DragStart resets it to None, and the feedback code
        /// moves it between the other values as the pointer moves.
        /// </summary>
        public enum ElementType { None = 0, Segment = 1, Half = 2, Line = 3, Circle = 4 }
        ElementType elementType;
        /// <summary>
        /// Static direction flag shared by every instance. It is written from the stroke's turning
        /// direction or from IsForward's ordering just before a circle or line is handed on.
        /// </summary>
        public static bool forward = false;
        public enum Mode { Draw = 0, Select = 1, Rubber = 2 }
        Mode mode;
        LevelController levelController;
        private readonly MouseController mouseController;
        private readonly SwipeTrail swipeTrail;
        /// <summary>
        /// Base snap radius in world units at zoom 1. GetSnapDistReal scales it by zoom, and
        /// CleanLPos also uses it as the largest gap allowed between stroke samples.
        /// </summary>
        const float SnapPointDistance = 30;
        const bool isActive = true;
        public readonly ButtonValue<Mode> modeButton;
        /// <summary>
        /// Set by DragStart and cleared by DragEnd. Update only forwards moves and drag ends while
        /// it is set, and Draw only shows the preview while it is set.
        /// </summary>
        bool isDragging = false;
        SkinLineFeeCochette skinLineFee;
        /// <summary>
        /// Anchor points of the last stroke. DragEnd fills it just before the element is built,
        /// because AddElement passes these anchors, not the element, to the line and circle rules.
        /// </summary>
        List<ElementBase> anchorElements = new List<ElementBase>();
        /// <summary>
        /// anchor1 is the stroke's start point and anchor2 its second defining point.
        /// anchor2Previous tracks the point SetAnchor2 last highlighted, so that highlight can be
        /// switched off on the next change.
        /// </summary>
        ElementPoint anchor1, anchor2, anchor2Previous;
        /// <summary>
        /// World-space samples of the current stroke, starting with the press and current
        /// positions. At drag end it is replaced by the sample points of the previewed shape.
        /// </summary>
        List<Vector2> positions = new List<Vector2>();
        private bool isElementValid;
        /// <summary>
        /// Latches the circle's turning direction once per arc. It resets only when the pointer
        /// swings back within 12 degrees of the circle's first point.
        /// </summary>
        private bool forwardCircleDetected;
        /// <summary>
        /// Time anchor2 last changed. Circle gestures are ignored until CircleDelay seconds have
        /// passed since then.
        /// </summary>
        private float circleTimer = 0;
        const float CircleDelay = 0.025f;
        /// <summary>
        /// Candidate circle built from anchor1 and anchor2 when the pointer rests on a point. Every
        /// anchor2 change discards it.
        /// </summary>
        private ElementCircle circleTemp;
        private readonly ElementBase elementFeedBack;
        /// <summary>
        /// Static, so every instance shares these cameras. The constructor reuses existing clones
        /// rather than creating more.
        /// </summary>
        static Camera camera;
        static Camera cameraTutorial;
        Color	feedColor = Color.black;
        /// <summary>
        /// Copied from the GUI zoom factor on each Update. Every snap radius and swipe threshold
        /// below is derived from it.
        /// </summary>
        float	zoom = 1;

        /// <summary>
        /// Creates or finds the two trail cameras, wires the mode button, picks the starting mode
        /// from the level mode, builds the preview ribbon mesh and installs TrackSwipe as the only
        /// swipe callback. In editor levels it starts in Select mode and registers a draggable mode
        /// button; otherwise it starts in Draw mode and the button is not added to the button
        /// manager.
        /// </summary>
        public InputRuleManager(LevelController levelController)
        {
            // Instantiated objects carry the "(Clone)" suffix, so a later manager finds the
            // earlier camera by that name and reuses it. The camera is left inactive, and Draw
            // calls Render on it explicitly.
            if (GameObject.Find("CamTrail(Clone)") == null)
            {
                camera = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/CamTrail") as GameObject, new Vector3(0, 0, -10), Quaternion.identity).GetComponent<Camera>();
                camera.gameObject.SetActive(false);
            }
            else
            {
                camera = GameObject.Find("CamTrail(Clone)").GetComponent<Camera>();
            }

            if (GameObject.Find("CamTrailTuto(Clone)") == null)
            {
                cameraTutorial = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/CamTrailTuto") as GameObject, new Vector3(0, 0, -10), Quaternion.identity).GetComponent<Camera>();
                cameraTutorial.gameObject.SetActive(false);
            }
            else
            {
                cameraTutorial = GameObject.Find("CamTrailTuto(Clone)").GetComponent<Camera>();
            }

            this.levelController = levelController;
            mouseController = this.levelController.mouseManager;
            modeButton = new ButtonValue<Mode>(Mode.Draw, "BtMode", new Vector2(1, 0.7f), new Vector2(150, 40), true, false);
            // Moves the button inward from its anchor near the right edge by half its width.
            modeButton.PixelInset += new Vector2(-75, 75);
            // Releasing the button changes its value. This handler then brings the manager's mode
            // and handler into line with the new value.
            modeButton.InputUp += () =>
            {
                SetFuncMode(modeButton.GetValue());
            };

            if (this.levelController.mode == LevelController.Mode.Editor)
            {
                SetFuncMode(Mode.Select);
                Button.SetDragable(modeButton, true, true);
                ButtonManager.Instance.AddButton(modeButton);
            }
            else
                SetFuncMode(Mode.Draw);

            skinLineFee = new SkinLineFeeCochette();
            ShapeManager.Instance.CreateRibbonMeshFromSkin(skinLineFee);

            anchorElements = new List<ElementBase>();

            // Clearing first leaves TrackSwipe as the only swipe handler, so a previously built
            // manager's handler does not keep firing.
            MouseController.Instance.ClearSwipeFunc();
            MouseController.Instance.m_OnSwipe += TrackSwipe;
            swipeTrail = new SwipeTrail(-1);
        }
        /// <summary>
        /// Draw-mode handler. It picks a rule from the element's runtime type and runs it on the
        /// graph. Lines, half-lines, segments and circles pass anchorElements, the stroke's anchor
        /// points, so the rule rebuilds the shape from those points. A tapped point has no anchors
        /// and is passed itself. A segment only runs its rule when the level's tools include
        /// "Segment".
        /// </summary>
        void AddElement(ElementBase element)
        {
            if (element is ElementCircle)
            {
                levelController.ruleManager.GetRuleByName("RlCircle").ExecuteRule(levelController.elementGraphManager, anchorElements);
            }
            else if (element is ElementPoint)
            {
                levelController.ruleManager.GetRuleByName("RlPoint").ExecuteRule(levelController.elementGraphManager, new ElementBase[] { element });
            }
            else if (element is ElementLine)
            {
                levelController.ruleManager.GetRuleByName("RlLine").ExecuteRule(levelController.elementGraphManager, anchorElements);
            }
            else if (element is ElementLineHalf)
            {
                levelController.ruleManager.GetRuleByName("RlLineHalf").ExecuteRule(levelController.elementGraphManager, anchorElements);
            }
            else if (element is ElementLineSegment && LevelController.instance.level.tools.Contains("Segment"))
            {
                levelController.ruleManager.GetRuleByName("RlLineSegment").ExecuteRule(levelController.elementGraphManager, anchorElements);
            }
            // Each element drawn is an undo step and, while the level is started, a move. A
            // stroke that changed nothing records none.
            levelController.undoManager.AddNewEvent();
        }

        /// <summary>
        /// Rubber-mode handler. It applies a fresh eraser rule to the single element it receives.
        /// </summary>
        void RemoveElement(ElementBase element)
        {
            (new RlEraser()).ExecuteRule(levelController.elementGraphManager, new ElementBase[] { element });
        }

        /// <summary>
        /// Switching to a mode also clicks the mode button until it shows that mode. This requires
        /// the button's click cycle to reach every Mode value; otherwise the loop does not end. A
        /// value outside the three cases leaves the previous handler in place and only resets the
        /// display mode.
        /// </summary>
        public void SetFuncMode(Mode mode)
        {
            this.mode = mode;
            while (modeButton.GetValue() != this.mode)
                modeButton.SimulateClickedUp();
            switch (mode)
            {
                case Mode.Draw:
                    // Each case drops the old handler before attaching the new one, so only one
                    // mode acts on a finished element.
                    modeFunc = null;
                    modeFunc = AddElement;
                    SkinManager.Instance.SetEditorDisplayMode(SkinManager.EditorDisplayMode.Draw);
                    break;

                case Mode.Select:
                    modeFunc = null;
                    // In Select mode, finished elements and tapped points go to the snap manager's
                    // selection instead of the rules.
                    modeFunc = levelController.snapManager.SelectElt;
                    SkinManager.Instance.SetEditorDisplayMode(SkinManager.EditorDisplayMode.Normal);
                    break;

                case Mode.Rubber:
                    modeFunc = null;
                    modeFunc = RemoveElement;
                    SkinManager.Instance.SetEditorDisplayMode(SkinManager.EditorDisplayMode.Rubber);
                    break;
                default:
                    SkinManager.Instance.SetEditorDisplayMode(SkinManager.EditorDisplayMode.Normal);
                    break;
            }
        }

        /// <summary>
        /// Per-frame dispatch. Events whose press began on a GUI button are ignored, so dragging a
        /// button never draws. A long hold starts a drag like a normal drag start, and a long click
        /// ends one like a drag end.
        /// </summary>
        public void Update()
        {
            zoom = GUIUtility.zoomFactor;

            if (mouseController.m_DoEmit && !ButtonManager.Instance.Pok(mouseController.m_CurrentEvt.m_MouseStartPos))
            {
                switch (mouseController.m_CurrentEvt.m_Type)
                {
                    case (MouseController.Type.ClicUp):
                        Clic(mouseController.m_CurrentEvt);
                        break;
                    case (MouseController.Type.LongHold):
                    case (MouseController.Type.DragStart):
                        // A new stroke starts with no shape chosen. The feedback code decides the
                        // shape as the pointer moves.
                        elementType = ElementType.None;
                        DragStart(mouseController.m_CurrentEvt);
                        break;
                    case (MouseController.Type.DragMove):
                        if (isDragging)
                            DragMove(mouseController.m_CurrentEvt);
                        break;
                    case (MouseController.Type.DragEnd):
                    case (MouseController.Type.LongClic):
                        if (isDragging)
                        {
                            // SegOnDragEnd runs first because it may still choose anchor2 and the
                            // Segment type. DragEnd then reads those values when it builds the
                            // element.
                            SegOnDragEnd();
                            DragEnd(mouseController.m_CurrentEvt);
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// True once CircleDelay has elapsed since anchor2 changed and the pointer is within half
        /// the candidate radius of the circle's outline. Example: with a radius of 100, a pointer
        /// 40 units off the circle counts and one 60 units off does not. Without a candidate circle
        /// it is always false.
        /// </summary>
        bool TryDrawingCircle()
        {
            bool delayElapsed = Time.time - circleTimer > CircleDelay;
            bool nearCircle = circleTemp != null && Vector2.Distance(circleTemp.Snap(MouseController.Instance.m_CurrentEvt.m_RealPos), MouseController.Instance.m_CurrentEvt.m_RealPos) < circleTemp.m_Radius / 2;
            if (delayElapsed && nearCircle)
                return (true);
            return (false);
        }

        /// <summary>
        /// Handles the circle gesture while the pointer is near the candidate circle. The type
        /// stays Segment until the arc sweeps more than 12 degrees from the circle's first point,
        /// then becomes Circle. It returns true to make ComputeFeedBack skip the line logic, and
        /// false when it is not near a circle or when it has moved anchor2 to another point the
        /// pointer paused on.
        /// </summary>
        bool DragMoveTryCircle()
        {
            if (TryDrawingCircle())
            {
                elementType = ElementType.Segment;
                feedColor = Color.green;
                // The angle here is unsigned, so a sweep in either direction counts toward the 12
                // degrees.
                if (Vector2.Angle(circleTemp.m_FirstPntOnCircle - circleTemp.m_Center, MouseController.Instance.m_CurrentEvt.m_RealPos - circleTemp.m_Center) > 12)
                {
                    if (!forwardCircleDetected)
                    {
                        // The sign of the signed angle gives the turning direction. It is taken
                        // only once per arc, at the moment the sweep first passes the threshold.
                        forward = MathUtility.GetAngle(circleTemp.m_FirstPntOnCircle - circleTemp.m_Center, MouseController.Instance.m_CurrentEvt.m_RealPos - circleTemp.m_Center, true) > 0;
                        forwardCircleDetected = true;
                    }
                    elementType = ElementType.Circle;
                }
                else
                    forwardCircleDetected = false;
                ElementPoint tempPt = levelController.snapManager.GetSnapPoint(MouseController.Instance.m_CurrentEvt.m_RealPos, GetSnapDistReal(), SnapManager.AcceptSnap.NoTarget);
                // Pausing over a different point retargets anchor2 there and hands control back to
                // the line logic instead of keeping the circle.
                if (MouseController.Instance.IsDragPause() && tempPt != null && tempPt != anchor2)
                {
                    SetAnchor2(tempPt);
                    return (false);
                }
                else
                    return (true);
            }
            return (false);
        }


        /// <summary>
        /// Decides the previewed shape and its validity on each drag move. Green feedback means
        /// valid, and isElementValid is derived from it at the end. Circle handling runs first; the
        /// line, half-line and segment cases follow only when it returns false and anchor1 exists.
        /// </summary>
        private void ComputeFeedBack()
        {
            feedColor = Color.black;
            if (isDragging)
            {
                if (DragMoveTryCircle() == false)
                {
                    if (anchor1 != null)
                    {
                        ElementPoint tempPt = null;
                        Vector2 anchor1Pos = anchor1.m_Pos;
                        Vector2 currentPos = MouseController.Instance.m_CurrentEvt.m_RealPos;
                        Vector2 lookPos = currentPos;
                        // Steps back from the pointer toward anchor1 in unit lengths until the
                        // snap manager returns a point. tempPt is the first point met on the way
                        // back to the start, which may be anchor1 itself.
                        while (tempPt == null)
                        {
                            lookPos += (anchor1Pos - currentPos).normalized;
                            tempPt = levelController.snapManager.GetSnapPoint(lookPos, GetSnapDistReal());
                        }
                        // A true result means the stroke was taken as an infinite line and the
                        // type and anchor are already set.
                        if (ComputeDragLine(tempPt) == false)
                        {
                            // With no second point yet, the pointer must pass tempPt by more than
                            // 1/2.5 of the anchor1-to-tempPt distance to become a half-line.
                            // Example: if anchor1 is 100 from tempPt, minSpace is 40, and a
                            // pointer 50 beyond tempPt selects Half with anchor2 set to tempPt.
                            if (anchor2 == null)
                            {
                                circleTimer = Time.time;
                                float minSpace = Vector2.Distance(anchor1.m_Pos, tempPt.m_Pos) / 2.5f;
                                float currentSpace = Vector2.Distance(MouseController.Instance.m_CurrentEvt.m_RealPos, tempPt.m_Pos);
                                if (tempPt != anchor1 && currentSpace > minSpace)
                                {
                                    elementType = ElementType.Half;
                                    feedColor = Color.green;
                                    SetAnchor2(tempPt);
                                }
                                else
                                    elementType = ElementType.Segment;
                            }
                            else if (anchor2 != null)
                            {
                                // The pointer resting on a point keeps the type Segment. Once the
                                // circle delay has passed and the level has the Circle tool, it
                                // also prepares a candidate circle from anchor1 and anchor2 for
                                // the circle gesture to use.
                                ElementPoint tempPt2 = levelController.snapManager.GetSnapPoint(currentPos, GetSnapDistReal());
                                if (tempPt2 != null)
                                {
                                    if (Time.time - circleTimer > CircleDelay && LevelController.instance.level.tools.Contains("Circle"))//circle
                                    {
                                        elementType = ElementType.Segment;
                                        if (circleTemp == null)
                                            circleTemp = new ElementCircle(anchor1.m_Pos, anchor2.m_Pos, ElementBase.State.Constructed);
                                    }
                                    else
                                        elementType = ElementType.Segment;
                                    feedColor = Color.green;
                                }
                                // The same 1/2.5 rule applies here, measured from anchor2 instead
                                // of tempPt.
                                float minSpace = Vector2.Distance(anchor1.m_Pos, anchor2.m_Pos) / 2.5f;
                                float currentSpace = Vector2.Distance(MouseController.Instance.m_CurrentEvt.m_RealPos, anchor2.m_Pos);
                                // Coming back onto anchor1 drops the second point and returns to a
                                // plain segment.
                                if (tempPt == anchor1)
                                {
                                    SetAnchor2(null);
                                    elementType = ElementType.Segment;
                                }
                                else if (tempPt2 == null && currentSpace > minSpace)
                                {
                                    isElementValid = true;
                                    elementType = ElementType.Half;
                                    feedColor = Color.green;
                                    if (tempPt != anchor2)
                                        SetAnchor2(tempPt);
                                }
                            }
                        }
                    }
                }

            }
            // This overrides any earlier assignment in the same call, so validity always follows
            // the final colour.
            isElementValid = (feedColor == Color.green);
            skinLineFee.SetStateValid(isElementValid);
            // A shape the level's tools do not name falls back to Segment. The match is an exact
            // test on tool names, with "Half" looked up as "HalfLine".
            if (ActiveRulesContainsFeedBack(elementType.ToString()) == false)
                elementType = ElementType.Segment;
        }

        /// <summary>
        /// Linear, case-sensitive scan of the level's tool names. "None" matches no tool unless a
        /// level lists one by that name, so the check above also turns None into Segment.
        /// </summary>
        private bool ActiveRulesContainsFeedBack(string _v)
        {
            string tool = _v == "Half" ? "HalfLine" : _v;
            for (int i = 0; i < LevelController.instance.level.tools.Count; i++)
            {
                if (LevelController.instance.level.tools[i] == tool)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A stroke whose first sample lies more than 1.5 snap radii from anchor1 started away from
        /// that point, and is taken as an infinite line. Example: at zoom 1 the radius is 30, so a
        /// start 50 units from anchor1 exceeds 45 and selects Line. The anchor becomes _temp, or is
        /// cleared with black feedback when _temp is anchor1. The method needs anchor1 set and at
        /// least one sample, which DragStart provides.
        /// </summary>
        bool ComputeDragLine(ElementPoint _temp)
        {
            if (Vector2.Distance(anchor1.m_Pos, positions[0]) > (GetSnapDistReal() * 1.5f))
            {
                elementType = ElementType.Line;
                if (_temp != anchor1)
                {
                    feedColor = Color.green;
                    SetAnchor2(_temp);

                }
                else
                {
                    feedColor = Color.black;
                    SetAnchor2(null);
                }
                return (true);
            }
            return (false);
        }
        /// <summary>
        /// Returns the sample points of the shape chosen during the drag, built from the anchors.
        /// Segment, Half and Line need anchor2, and Circle needs circleTemp. A None type returns an
        /// empty list.
        /// </summary>
        public List<Vector2> GetShapeFeedBack()
        {
            ElementBase l_Element = null;
            List<Vector2> l_LPos = new List<Vector2>();
            if (elementType.ToString().Contains("Segment"))
            {
                l_Element = ElementFactory.Create("ElementLineSegment");
                (l_Element as ElementLineBase).m_P1 = anchor1.m_Pos;
                (l_Element as ElementLineBase).m_P2 = anchor2.m_Pos;
                l_LPos.AddRange(l_Element.GetPntShape());
            }
            else if (elementType.ToString().Contains("Half"))
            {
                l_Element = ElementFactory.Create("ElementLineHalf");
                (l_Element as ElementLineBase).m_P1 = anchor1.m_Pos;
                (l_Element as ElementLineBase).m_P2 = anchor2.m_Pos + (anchor2.m_Pos - anchor1.m_Pos);
                l_LPos.AddRange(l_Element.GetPntShape());
            }
            else if (elementType.ToString().Contains("Line"))
            {
                l_Element = ElementFactory.Create("ElementLine");
                (l_Element as ElementLineBase).m_P1 = anchor1.m_Pos;
                (l_Element as ElementLineBase).m_P2 = anchor2.m_Pos;
                l_LPos.AddRange(l_Element.GetPntShape());
            }
            else if (elementType.ToString().Contains("Circle"))
            {
                // A circle's points are the radius segment from anchor1 to the circle's first
                // point, followed by the circle itself. The candidate circle is then discarded.
                l_Element = ElementFactory.Create("ElementLineSegment");
                (l_Element as ElementLineBase).m_P1 = anchor1.m_Pos;
                (l_Element as ElementLineBase).m_P2 = circleTemp.m_FirstPntOnCircle;
                l_LPos.AddRange(l_Element.GetPntShape());
                CleanLPos();
                l_Element = new ElementCircle(anchor1.m_Pos, circleTemp.m_FirstPntOnCircle, ElementBase.State.Constructed);
                l_LPos.AddRange(l_Element.GetPntShape());
                circleTemp = null;
            }
            return (l_LPos);
        }

        /// <summary>
        /// Renders the trail cameras every frame and shows the preview ribbon only while dragging.
        /// A missing anchor is replaced by the pointer position, so the ribbon follows the finger
        /// until points are snapped.
        /// </summary>
        public void Draw()
        {
            camera.Render();
            cameraTutorial.Render();
            skinLineFee.SetVisible(false);
            if (isDragging)
            {
                Vector2 tmp1 = anchor1 == null ? MouseController.Instance.m_CurrentEvt.m_RealPos : anchor1.m_Pos;
                Vector2 tmp2 = anchor2 == null ? MouseController.Instance.m_CurrentEvt.m_RealPos : anchor2.m_Pos;
                skinLineFee.SetVisible(true);
                switch (elementType)
                {
                    case (ElementType.None):
                        break;
                    case (ElementType.Segment):
                        skinLineFee.SetPoints(tmp1, tmp2);
                        // After the circle delay, dots hint that sweeping around anchor1 will draw
                        // a circle.
                        if (Time.time - circleTimer > CircleDelay && circleTemp != null)
                            DrawCirclePointi(circleTemp.m_Center, circleTemp.m_FirstPntOnCircle);
                        break;
                    case (ElementType.Half):
                        // The half-line preview extends past anchor2 along the anchor direction by
                        // the pointer's distance from anchor2. Example: anchors at (0,0) and
                        // (10,0) with the pointer at (25,0) end the ribbon at (25,0).
                        skinLineFee.SetPoints(tmp1, tmp2 + (tmp2 - tmp1).normalized * Vector2.Distance(tmp2, MouseController.Instance.m_CurrentEvt.m_RealPos));
                        break;
                    case (ElementType.Line):
                        // The line is shown only once the pointer is more than 30 units from
                        // anchor1. Its back end is pushed 100 anchor distances behind anchor1 so
                        // it reads as unbounded.
                        if (Vector2.Distance(tmp1, MouseController.Instance.m_CurrentEvt.m_RealPos) > 30)
                            skinLineFee.SetPoints(tmp1 - (tmp2 - tmp1) * 100, tmp2 + (tmp2 - tmp1).normalized * Vector2.Distance(tmp2, MouseController.Instance.m_CurrentEvt.m_RealPos));
                        break;
                    case (ElementType.Circle):
                        skinLineFee.SetPointsFromCircle(tmp1, circleTemp.m_FirstPntOnCircle);
                        break;
                }
            }
        }

        /// <summary>
        /// Handles a tap. With the Point tool in Draw mode, a tap within 1.33 snap radii of any
        /// point toggles that point's minimized state and plays a zoom effect; otherwise it creates
        /// a new visible point. Either point goes to the mode handler. Other modes only pick an
        /// existing point within 0.66 radii. Without the Point tool, a tap only toggles a nearby
        /// point and calls no handler.
        /// </summary>
        public void Clic(MouseController.Evt _evt)
        {
            if (levelController.level.tools.Contains("Point"))
            {
                ElementPoint pt = null;
                if (mode == Mode.Draw)
                {
                    if ((pt = LevelController.instance.snapManager.GetSnapPoint(_evt.m_StartRealPos, GetSnapDistReal() * 1.33f, SnapManager.AcceptSnap.All, 0)) == null)
                    {
                        pt = new ElementPoint(_evt.m_StartRealPos, ElementBase.State.Constructed);
                        pt.SetMinimized(false);
                    }
                    else
                    {
                        pt.SetMinimized(!pt.IsMinimized());
                        LevelController.instance.actionManager.Add(new ActionPointZoom(pt, ActionPointZoom.FxType.Creation));
                    }
                }
                else
                    pt = levelController.snapManager.GetSnapPoint(_evt.m_StartRealPos, GetSnapDistReal() * 0.66f, SnapManager.AcceptSnap.NoTarget, 0);
                if (modeFunc != null && pt != null)
                    modeFunc(pt);
            }
            else
            {
                ElementPoint pt = null;
                pt = levelController.snapManager.GetSnapPoint(_evt.m_StartRealPos, GetSnapDistReal() * 1.33f, SnapManager.AcceptSnap.NoTarget, 0);
                if (pt != null)
                {
                    pt.SetMinimized(!pt.IsMinimized());
                    LevelController.instance.actionManager.Add(new ActionPointZoom(pt, ActionPointZoom.FxType.Creation));
                }
            }
        }

        /// <summary>
        /// Starts a stroke with the press position and the current position as its first two
        /// samples. An anchor1 left from a previous stroke is kept, but DragEnd normally clears it.
        /// Otherwise a point within 1.5 snap radii of the press becomes anchor1 and is made visible
        /// and highlighted.
        /// </summary>
        public void DragStart(MouseController.Evt _Evt)
        {
            positions.Clear();
            GUIUtility.V2ScreenToV3Cam(_Evt.m_MousePos);

            skinLineFee.SetPoints(Vector2.zero, Vector2.zero);
            TouchPenManager.Instance.DragStart();
            positions.Add(_Evt.m_StartRealPos);
            positions.Add(_Evt.m_RealPos);
            if (anchor1 == null)
            {
                if ((anchor1 = levelController.snapManager.GetSnapPoint(positions[0], GetSnapDistReal() * 1.5f, SnapManager.AcceptSnap.NoTarget, 0)) != null)
                {
                    if (anchor1.IsMinimized())
                        anchor1.SetMinimized(false);
                    ((SkinPntBase)anchor1.m_SkinBase).SetIsStoned(true);
                }
            }
            isDragging = true;
        }

        /// <summary>
        /// Moves the highlight from the old start point to the new one. Clearing anchor1 also
        /// clears anchor2 and resets the shape, since no shape can stand without its start.
        /// </summary>
        void SetAnchor1(ElementPoint _Anchor)
        {
            if (anchor1 == _Anchor)
                return;
            if (anchor1 != _Anchor && anchor1 != null)
                ((SkinPntBase)anchor1.m_SkinBase).SetIsStoned(false);
            anchor1 = _Anchor;
            if (anchor1 != null)
            {
                if (anchor1.IsMinimized())
                    anchor1.SetMinimized(false);
                ((SkinPntBase)anchor1.m_SkinBase).SetIsStoned(true);
            }
            if (_Anchor == null)
            {
                SetAnchor2(null);
                elementType = ElementType.None;
            }
        }

        /// <summary>
        /// Any real change of the second point restarts the circle timer and discards the candidate
        /// circle, so the circle gesture must start over. Passing the current point does nothing,
        /// which keeps the timer running.
        /// </summary>
        void SetAnchor2(ElementPoint _Anchor)
        {
            if (anchor2 == _Anchor)
                return;
            circleTimer = Time.time;
            circleTemp = null;
            if (anchor2Previous != null)
                ((SkinPntBase)anchor2Previous.m_SkinBase).SetIsStoned(false);
            anchor2Previous = _Anchor;
            if (anchor2 != _Anchor && anchor2 != null)
                ((SkinPntBase)anchor2.m_SkinBase).SetIsStoned(false);
            anchor2 = _Anchor;
            if (anchor2 != null)
            {
                ((SkinPntBase)anchor2.m_SkinBase).SetIsStoned(true);
            }


        }
        /// <summary>
        /// Adds the current sample and snaps it. The first point touched becomes anchor1. Any other
        /// visible point becomes anchor2, unless the pointer is in a circle gesture.
        /// ComputeFeedBack then settles the shape for this move.
        /// </summary>
        public void DragMove(MouseController.Evt _Evt)
        {
            GUIUtility.V2ScreenToV3Cam(_Evt.m_MousePos);
            positions.Add(_Evt.m_RealPos);
            ElementPoint tempPt = levelController.snapManager.GetSnapPoint(_Evt.m_RealPos, GetSnapDistReal());
            if (tempPt != null)
            {
                if (anchor1 == null)
                    SetAnchor1(tempPt);
                else if (tempPt != anchor1 && !TryDrawingCircle())
                {
                    // Minimized points can still be a stroke's start but are never taken as its
                    // second point.
                    if (!tempPt.IsMinimized())
                        SetAnchor2(tempPt);
                }
            }

            ComputeFeedBack();
            skinLineFee.element = elementFeedBack;
        }

        /// <summary>
        /// Ends the stroke. The anchors are copied into anchorElements before they are cleared,
        /// because AddElement, reached through ComputeLine2 and the handler, reads that list. A
        /// shape is built only when there was valid feedback or both anchors exist, and the cleaned
        /// shape has more than two samples.
        /// </summary>
        public void DragEnd(MouseController.Evt _Evt)
        {
            anchorElements.Clear();
            if (anchor1 != null) anchorElements.Add(anchor1);
            if (anchor2 != null) anchorElements.Add(anchor2);

            swipeTrail.DragEnd();

            positions.Clear();
            if (isElementValid || (anchor1 != null && anchor2 != null))
                positions = GetShapeFeedBack();

            CleanLPos();
            if (positions.Count > 2)
            {
                ComputeLine2();
            }

            isDragging = false;
            // Clearing through the setters also switches off the highlight on both points.
            SetAnchor1(null);
            SetAnchor2(null);

            circleTemp = null;
            circleTimer = Time.time;
            skinLineFee.SetPoints(Vector2.zero, Vector2.zero);
        }

        /// <summary>
        /// Resamples positions to gaps between 15 and 30 units. A sample closer than 15 to the one
        /// before is removed, and the same index is checked again. A gap over 30 gets a new sample
        /// 17 units along it. Example: a 70-unit gap becomes samples at 0, 17, 34, 51 and 70.
        /// </summary>
        public void CleanLPos()
        {
            for (int i = 0; i < positions.Count - 1; ++i)
            {
                if (i > 5000)
                    Debug.Log("Warning too much point");
                if (Vector2.Distance(positions[i], positions[i + 1]) < 15)
                {//suppress point if too close to next one.
                    positions.RemoveAt(i + 1);
                    --i;
                }
                else if (Vector2.Distance(positions[i], positions[i + 1]) > SnapPointDistance)
                {//if too far from next one insert middle point
                    positions.Insert(i + 1, positions[i] + (positions[i + 1] - positions[i]).normalized * (SnapPointDistance - 13));
                }
            }
        }

        /// <summary>
        /// Orders two points by x, then by y. Example: (1,5) before (2,0) is true, (1,5) before
        /// (1,3) is false, and equal points give false.
        /// </summary>
        private bool IsForward(Vector2 _vc1, Vector2 _vc2)
        {
            if (_vc1.x < _vc2.x || (_vc1.x == _vc2.x && _vc1.y < _vc2.y))
                return (true);
            else
                return (false);
        }
        /// <summary>
        /// Builds the element from anchor1 and anchor2 for the chosen type, marked as constructed,
        /// and passes it to the mode handler. A None type builds nothing. The circle takes the same
        /// two arguments the candidate circle is built from.
        /// </summary>
        public void ComputeLine2()
        {
            ElementBase l_Element = null;
            switch (elementType)
            {
                case (ElementType.Segment):
                    l_Element = new ElementLineSegment(anchor1.m_Pos, anchor2.m_Pos, ElementBase.State.Constructed);
                    break;
                case (ElementType.Half):
                    l_Element = new ElementLineHalf(anchor1.m_Pos, anchor2.m_Pos, ElementBase.State.Constructed);
                    break;
                case (ElementType.Line):
                    l_Element = new ElementLine(anchor1.m_Pos, anchor2.m_Pos, ElementBase.State.Constructed);
                    break;
                case (ElementType.Circle):
                    l_Element = new ElementCircle(anchor1.m_Pos, anchor2.m_Pos, ElementBase.State.Constructed);
                    break;
            }
            if (l_Element != null && modeFunc != null)
                modeFunc(l_Element);
        }
        /// <summary>
        /// Recognizes a shape from the raw samples. It walks consecutive sample triples and
        /// compares each one-step and two-step direction against the direction from the first
        /// sample. The first bend over 10 degrees ends the straight run. At that bend, a remainder
        /// that closes on itself and contains the stroke's start becomes a circle. Otherwise the
        /// run becomes a segment between its snapped ends.
        /// </summary>
        public void ComputeLine()
        {
            Vector2 anchorPos2 = Vector2.zero;
            int start = 0;
            int end = 1;
            for (int i = 0; i < positions.Count - 2; i++)
            {
                Vector2 vect1 = positions[i + 1] - positions[i];
                anchorPos2 = positions[i + 2] - positions[i];
                float angle1 = Vector2.Angle(vect1, positions[i] - positions[0]);
                if (Mathf.Abs(Vector2.Angle(anchorPos2, positions[i] - positions[0]) - angle1) > 10)
                {
                    if (start == 0)
                    {
                        List<Vector2> roundtrip = new List<Vector2>();
                        for (int j = i + 1; j < positions.Count; j++)
                            roundtrip.Add(positions[j]);
                        if (IsACircle(roundtrip) == true)
                        {
                            ElementPoint anchor1 = null, anchor2 = null;
                            if ((anchor1 = levelController.snapManager.GetSnapPoint(positions[start], GetSnapDistReal())) != null)
                            {
                                ElementPoint tempPt = levelController.snapManager.GetSnapPoint(positions[end], GetSnapDistReal());
                                anchor2 = tempPt;
                                if (tempPt != null && anchor1.m_Pos != anchor2.m_Pos)
                                {
                                    if (ComputeRect(roundtrip).Contains(positions[start]))
                                    {
                                        if (levelController.level.tools.Contains("Circle") && modeFunc != null)
                                        {
                                            ElementCircle circle = new ElementCircle(anchor1.m_Pos, anchor2.m_Pos, ElementBase.State.Constructed);
                                            modeFunc(circle);
                                        }
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    ElementPoint pt1 = null, pt2 = null;
                    if ((pt1 = levelController.snapManager.GetSnapPoint(positions[start], GetSnapDistReal())) != null)
                    {
                        ElementPoint tempPt = levelController.snapManager.GetSnapPoint(positions[end], GetSnapDistReal());
                        pt2 = tempPt;
                        if (tempPt != null && pt1.m_Pos != pt2.m_Pos && levelController.level.tools.Contains("Segment"))
                        {
                            if (modeFunc != null)
                            {
                                forward = IsForward(pt1.m_Pos, pt2.m_Pos);
                                modeFunc(new ElementLineSegment(pt1.m_Pos, pt2.m_Pos, ElementBase.State.Constructed));
                            }
                            start = i + 1;
                            end = i + 2;
                        }
                    }
                    return;
                }
                // end tracks the last sample of the current straight run as the walk advances.
                end++;
                // Reaching the last triple without a bend means the whole stroke is straight. It
                // tries an infinite line, then a half-line, then a segment between the snapped
                // ends.
                if (i + 1 == positions.Count - 2)
                {
                    if (start == 0)
                    {
                        ElementPoint pt1 = new ElementPoint();
                        ElementPoint pt2 = new ElementPoint();
                        if (IsALine(positions, out pt1, out pt2) == true)
                        {
                            if (levelController.level.tools.Contains("Line") && modeFunc != null)
                            {
                                forward = IsForward(pt1.m_Pos, pt2.m_Pos);
                                modeFunc(new ElementLine(pt1.m_Pos, pt2.m_Pos, ElementBase.State.Constructed));
                            }
                            return;
                        }
                        else if (IsALineHalf(positions, out pt1, out pt2) == true)
                        {
                            if (levelController.level.tools.Contains("HalfLine") && modeFunc != null)
                            {
                                forward = IsForward(pt1.m_Pos, pt2.m_Pos);
                                modeFunc(new ElementLineHalf(pt1.m_Pos, pt2.m_Pos, ElementBase.State.Constructed));
                            }
                            return;
                        }
                    }
                    ElementPoint pt3 = null, pt4 = null;
                    if ((pt3 = levelController.snapManager.GetSnapPoint(positions[start], GetSnapDistReal())) != null)
                    {
                        ElementPoint tempPt = levelController.snapManager.GetSnapPoint(positions[end], GetSnapDistReal());
                        pt4 = tempPt;
                        if (tempPt != null && pt3.m_Pos != pt4.m_Pos && levelController.level.tools.Contains("Segment"))
                        {
                            if (modeFunc != null)
                            {
                                forward = IsForward(pt3.m_Pos, pt4.m_Pos);
                                modeFunc(new ElementLineSegment(pt3.m_Pos, pt4.m_Pos, ElementBase.State.Constructed));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs at least three samples. Each step's unsigned angle to the +x axis is compared with
        /// the two-step angle, and a difference over 10 degrees counts as a bend.
        /// </summary>
        public bool IsASegment(List<Vector2> _Lv)
        {
            if (_Lv == null || _Lv.Count < 3)
            {
                return false;
            }
            Vector2 vect1 = Vector2.zero, anchorPos2 = Vector2.zero;
            for (int i = 0; i < _Lv.Count - 2; i++)
            {
                vect1 = _Lv[i + 1] - _Lv[i];
                anchorPos2 = _Lv[i + 2] - _Lv[i];
                float angle1 = Vector2.Angle(vect1, new Vector2(1, 0));
                if (Mathf.DeltaAngle(Vector2.Angle(anchorPos2, new Vector2(1, 0)), angle1) > 10)
                    return (false);
            }
            return (true);
        }

        /// <summary>
        /// Counts as closed when the last sample lands within 100 units of the first. The list must
        /// not be empty.
        /// </summary>
        public bool IsACircle(List<Vector2> _lv)
        {
            if (Vector2.Distance(_lv[0], _lv[_lv.Count - 1]) < 100)
            {
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// Axis-aligned bounding box of the samples, recentred on their midpoint. It expects at
        /// least one sample.
        /// </summary>
        public Rect ComputeRect(List<Vector2> _lv)
        {
            Rect result = new Rect(0, 0, 0, 0);
            float xmax = float.NegativeInfinity;
            float xmin = float.PositiveInfinity;
            float ymax = float.NegativeInfinity;
            float ymin = float.PositiveInfinity;
            for (int i = 0; i < _lv.Count; ++i)
            {
                xmax = Mathf.Max(xmax, _lv[i].x);
                xmin = Mathf.Min(xmin, _lv[i].x);
                ymax = Mathf.Max(ymax, _lv[i].y);
                ymin = Mathf.Min(ymin, _lv[i].y);
            }
            result.width = xmax - xmin;
            result.height = ymax - ymin;
            result = GeometryUtility.SyncRectCenter(result, new Vector2(xmin + result.width / 2, ymin + result.height / 2));

            return (result);
        }

        /// <summary>
        /// Accepts only strokes with neither end on a point. It walks from the first sample along
        /// the start-to-end direction in unit steps, inside the stroke's box grown by one snap
        /// radius. It collects distinct points whose positions lie in that box. The first and last
        /// points found define the line, provided there are at least two and their direction is
        /// within 5 degrees of the stroke's.
        /// </summary>
        public bool IsALine(List<Vector2> _lv, out ElementPoint _pt1, out ElementPoint _pt2)
        {
            _pt1 = null;
            _pt2 = null;
            if (IsASegment(_lv) == false)
            {
                return (false);
            }
            List<ElementPoint> l_LPt = new List<ElementPoint>();
            ElementPoint pt1 = levelController.snapManager.GetSnapPoint(_lv[0], GetSnapDistReal());
            ElementPoint pt2 = levelController.snapManager.GetSnapPoint(_lv[_lv.Count - 1], GetSnapDistReal());
            if (pt1 == null && pt2 == null)
            {

                Vector2 vect1 = (_lv[_lv.Count - 1] - _lv[0]).normalized;//estimate directionnal vector
                Vector2 tempPos = _lv[0];
                tempPos += vect1;
                Rect square = new Rect(0, 0, 0, 0);
                square = ComputeRect(_lv);
                square = GeometryUtility.ExpandRect(square, GetSnapDistReal());
                while (square.Contains(tempPos))
                {
                    tempPos += vect1;
                    ElementPoint point = levelController.snapManager.GetSnapPoint(tempPos, GetSnapDistReal());
                    if (point != null && l_LPt.Contains(point) == false && square.Contains(point.m_Pos))
                    {
                        l_LPt.Add(point);
                    }
                }
                if (l_LPt.Count >= 2)
                {
                    Vector2 pt1ToPt2 = l_LPt[l_LPt.Count - 1].m_Pos - l_LPt[0].m_Pos;
                    Vector2 l1_1ToLastl1 = _lv[_lv.Count - 1] - _lv[0];
                    float angle1 = Vector2.Angle(pt1ToPt2, new Vector2(1, 0));
                    float angle2 = Vector2.Angle(l1_1ToLastl1, new Vector2(1, 0));
                    if (Mathf.DeltaAngle(angle1, angle2) < 5)
                    {
                        _pt1 = l_LPt[0];
                        _pt2 = l_LPt[l_LPt.Count - 1];
                        return (true);
                    }
                }
            }
            return (false);

        }

        /// <summary>
        /// Accepts only strokes that start on a point and end off one. It walks from that point
        /// toward the end sample in steps of 5 units inside the grown bounding box. The last other
        /// point found becomes the second point, provided its direction from the start is within 5
        /// degrees of the stroke's.
        /// </summary>
        public bool IsALineHalf(List<Vector2> _lv, out ElementPoint _pt1, out ElementPoint _pt2)
        {
            _pt1 = null;
            _pt2 = null;
            if (IsASegment(_lv) == false)
            {
                return (false);
            }
            List<ElementPoint> l_LPt = new List<ElementPoint>();
            ElementPoint pt1 = levelController.snapManager.GetSnapPoint(_lv[0], GetSnapDistReal());
            ElementPoint pt2 = levelController.snapManager.GetSnapPoint(_lv[_lv.Count - 1], GetSnapDistReal());
            if (pt1 != null && pt2 == null)
            {//last pos is not snaped
                _pt1 = pt1;
                Vector2 vect1 = (_lv[_lv.Count - 1] - pt1.m_Pos).normalized;//estimate directionnal vector
                Vector2 tempPos = pt1.m_Pos + vect1;
                Rect square = new Rect(0, 0, 0, 0);
                square = ComputeRect(_lv);
                square = GeometryUtility.ExpandRect(square, GetSnapDistReal());
                while (square.Contains(tempPos))
                {
                    tempPos += vect1 * 5;
                    ElementPoint point = levelController.snapManager.GetSnapPoint(tempPos, GetSnapDistReal());
                    if (point != null && l_LPt.Contains(point) == false && point != pt1 && square.Contains(point.m_Pos))
                    {
                        l_LPt.Add(point);
                    }
                }
                if (l_LPt.Count > 0)
                {
                    Vector2 pt1ToPt2 = l_LPt[l_LPt.Count - 1].m_Pos - pt1.m_Pos;
                    Vector2 l1_1ToLastl1 = _lv[_lv.Count - 1] - pt1.m_Pos;
                    float angle1 = Vector2.Angle(pt1ToPt2, new Vector2(1, 0));
                    float angle2 = Vector2.Angle(l1_1ToLastl1, new Vector2(1, 0));
                    if (Mathf.DeltaAngle(angle1, angle2) < 5)
                    {
                        _pt2 = l_LPt[l_LPt.Count - 1];
                        return (true);
                    }
                }
            }
            return (false);

        }

        /// <summary>
        /// The cameras are static, so this removes them for every instance. The next constructor
        /// recreates them because the name lookup no longer finds them.
        /// </summary>
        public void Kill()
        {
            if (camera != null)
                UnityEngine.Object.Destroy(camera.gameObject);
            if (cameraTutorial != null)
                UnityEngine.Object.Destroy(cameraTutorial.gameObject);
        }

        /// <summary>
        /// Draws five dots each way around the circle centred on _pt1 through _pt2, 8 degrees
        /// apart. The dots shrink from size 8 to 4. The angle is treated as degrees, and the dot at
        /// _pt2 itself is drawn by both loops.
        /// </summary>
        public void DrawCirclePointi(Vector2 _pt1, Vector2 _pt2)
        {
            float lAngle = MathUtility.GetAngle(new Vector2(1, 0), _pt2 - _pt1, true);
            float lDist = (_pt2 - _pt1).magnitude;
            for (int i = 0; i < 5; ++i)
            {
                Vector2 lPos = _pt1;
                lPos.x += Mathf.Cos((lAngle + (i * 8)) * Mathf.PI / 180) * (lDist);
                lPos.y += Mathf.Sin((lAngle + (i * 8)) * Mathf.PI / 180) * (lDist);
                DrawUtility.DrawPoint(GUIUtility.AdaptRealToStd(lPos), 8 - i, Color.black, DrawUtility.AdaptMode.AdaptWidth);
            }
            for (int i = 0; i < 5; ++i)
            {
                Vector2 lPos = _pt1;
                lPos.x += Mathf.Cos((lAngle - (i * 8)) * Mathf.PI / 180) * (lDist);
                lPos.y += Mathf.Sin((lAngle - (i * 8)) * Mathf.PI / 180) * (lDist);
                DrawUtility.DrawPoint(GUIUtility.AdaptRealToStd(lPos), 8 - i, Color.black, DrawUtility.AdaptMode.AdaptWidth);
            }
        }

        /// <summary>
        /// Swipe callback. It acts only on a drag end with both anchors set and a stroke start
        /// within 50/min(1, zoom) of anchor1. A release within 15 degrees of the anchor direction
        /// and beyond anchor2 becomes a half-line when far enough past anchor2; for any zoom up to
        /// 2 that means more than 100 world units. A release turned 75 to 160 degrees at anchor2
        /// becomes a circle instead.
        /// </summary>
        public void TrackSwipe()
        {
            if (MouseController.Instance.m_CurrentEvt.m_Type == MouseController.Type.DragEnd && anchor1 != null && anchor2 != null)
            {
                if (Vector2.Distance(anchor1.m_Pos, positions[0]) <= 50 / Mathf.Min(1, zoom))
                {
                    if (Mathf.Abs(Vector2.Angle(anchor2.m_Pos - anchor1.m_Pos, MouseController.Instance.m_CurrentEvt.m_RealPos - anchor1.m_Pos)) < 15)
                    {
                        if ((anchor2.m_Pos - anchor1.m_Pos).magnitude < (MouseController.Instance.m_CurrentEvt.m_RealPos - anchor1.m_Pos).magnitude)
                        {
                            if ((MouseController.Instance.m_CurrentEvt.m_RealPos - anchor2.m_Pos).magnitude / zoom > 50 / Mathf.Min(1, zoom * 0.5f))
                            {
                                elementType = ElementType.Half;
                                DragEnd(mouseController.m_CurrentEvt);
                                return;
                            }
                            // A release along the line but not far enough past anchor2 ends the
                            // check here, without testing for a circle.
                            return;
                        }
                    }
                    float angleVect = Mathf.Abs(Vector2.Angle(anchor2.m_Pos - anchor1.m_Pos, MouseController.Instance.m_CurrentEvt.m_RealPos - anchor2.m_Pos));
                    if (angleVect > 75 && angleVect < 160)
                    {
                        // The turn must move more than a twentieth of the anchor distance from
                        // anchor2 and must not rest on anchor2, so a small wobble at the end point
                        // is not read as a circle.
                        if ((MouseController.Instance.m_CurrentEvt.m_RealPos - anchor2.m_Pos).magnitude > (anchor2.m_Pos - anchor1.m_Pos).magnitude / 20)
                        {
                            if (levelController.snapManager.GetSnapPoint(MouseController.Instance.m_CurrentEvt.m_RealPos, GetSnapDistReal()) != anchor2)
                            {
                                circleTemp = new ElementCircle(anchor1.m_Pos, anchor2.m_Pos, ElementBase.State.Constructed);
                                forward = MathUtility.GetAngle(anchor2.m_Pos - anchor1.m_Pos, MouseController.Instance.m_CurrentEvt.m_RealPos - anchor1.m_Pos, true) > 0;
                                elementType = ElementType.Circle;
                                DragEnd(mouseController.m_CurrentEvt);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Last chance to complete a segment that has a start but no second point. It searches
        /// visible points within 200/min(1, zoom*0.5) of the release. A point qualifies if it lies
        /// on the release side of anchor1 and the release has covered more than half the distance
        /// to it. The qualifying point with the smallest angle off the release direction, under 7
        /// degrees, becomes anchor2. Example: a point 100 away at 3 degrees, with the release 60
        /// away, is chosen.
        /// </summary>
        public void SegOnDragEnd()
        {
            if (elementType == ElementType.Segment || elementType == ElementType.None)
            {
                if (anchor1 != null && anchor2 == null)
                {
                    List<ElementBase> lElements = levelController.snapManager.GetSnapElements(mouseController.m_CurrentEvt.m_RealPos, 200 / Mathf.Min(1, zoom * 0.5f), SnapManager.AcceptSnap.NoTarget, new string[] { "EltPoint" });
                    ElementPoint tempPt = null;
                    ElementPoint anchor2Temp = null;
                    float minAngle = 7;
                    for (int i = 0; i < lElements.Count; ++i)
                    {
                        // The cast relies on the "EltPoint" filter returning only points.
                        tempPt = lElements[i] as ElementPoint;
                        if (tempPt.IsMinimized() == false && Mathf.Abs(MathUtility.GetAngle(mouseController.m_CurrentEvt.m_RealPos - anchor1.m_Pos, anchor1.m_Pos - tempPt.m_Pos, true)) > 90)
                        {
                            float angle = Vector2.Angle(mouseController.m_CurrentEvt.m_RealPos - anchor1.m_Pos, tempPt.m_Pos - anchor1.m_Pos);
                            if (tempPt != anchor1 && Vector2.Distance(mouseController.m_CurrentEvt.m_RealPos, anchor1.m_Pos) > Vector2.Distance(tempPt.m_Pos, anchor1.m_Pos) / 2 && angle < minAngle)
                            {
                                anchor2Temp = tempPt;
                                minAngle = angle;
                                isElementValid = true;
                            }
                        }
                    }
                    if (anchor2Temp != null && anchor2Temp != anchor1)
                    {
                        SetAnchor2(anchor2Temp);
                        elementType = ElementType.Segment;
                    }
                }
            }
        }

        /// <summary>
        /// Divides the base radius by the larger of zoom and its square root, so the radius shrinks
        /// when zoomed in and grows more slowly when zoomed out. Example: zoom 4 gives 30/4 = 7.5,
        /// zoom 1 gives 30, and zoom 0.25 gives 30/0.5 = 60.
        /// </summary>
        public float GetSnapDistReal()
        {
            return (SnapPointDistance / Mathf.Max(Mathf.Sqrt(zoom), zoom));
        }
    }
}
