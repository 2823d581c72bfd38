/*
 * Turns each frame's pointer event into geometry-puzzle actions. A tap can add an element to a
 * combo chain, change the selection context, or fall back to a circle or cargo-line context. A
 * double tap breaks a shape into lengths, angles or parallel macarons. A drag moves a macaron
 * group, draws with the pen, or carries a ghost angle that can create an opposite angle. Update
 * reads the current event from the level's mouse controller and routes it to ComputeDoubleClick,
 * ComputeClickUp or one of the three Drag handlers; it also clears the chain once it is stale.
 * Accepted taps feed the whole chain to every combo definition through NewEvent. Initialize must
 * run before Update, because it builds the snap type lists and the theorem set that every handler
 * reads.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Help;
using TalreLin.Geometry.Core.Input;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Rules;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Menus;
using TalreLin.Geometry.Menus.Play;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
using ActCombo = TalreLin.Geometry.Core.Actions.ActCombo;

namespace TalreLin.Geometry.Core.Combos
{
    /// <summary>
    /// Holds per-level input state: the combo chain, the double-tap stamp and the state of the
    /// current drag. That drag state is set in DragStart, advanced in DragMove and cleared in
    /// DragEnd.
    /// </summary>
    public class ComboInputManager
    {
        /// <summary>
        /// When set, the next Update returns at once and clears the flag, so exactly one frame's
        /// input, timer check and pen update are skipped.
        /// </summary>
        public bool skipNextFrame = false;

        /// <summary>
        /// Initialize parses the level's theorem strings into these values with Enum.Parse, so each
        /// string must match a member name exactly.
        /// </summary>
        public enum Theorem
        {
            CircleToLength = 0,
            OppAngles,
            OppAngles90,
            AltIntAngles,
            AltIntAnglesRec,
            NbMax
        }

        /// <summary>
        /// One tapped element in the combo chain, together with the selection-pulse action started
        /// for it.
        /// </summary>
        public class ComboNode
        {
            public ElementBase element;
            public ActCombo.ActCbSelectBase actionSelect;

            /// <summary>The tapped element pulses as selected; the combos restart that pulse.</summary>
            public void Select()
            {
                // Each call queues a fresh pulse on the level action manager and overwrites
                // actionSelect, so only the latest pulse stays reachable from the node.
                actionSelect = new ActCombo.ActCbSelectLength(element, 1.5f);
                LevelController.instance.actionManager.Add(actionSelect);
            }
        }

        /// <summary>
        /// Filled only by Initialize, which appends without clearing; IsTheoremActive is a plain
        /// membership test, so duplicates in level data do no harm.
        /// </summary>
        private readonly List<Theorem> enabledTheorems = new List<Theorem>();

        /// <summary>
        /// NewEvent tests every definition in this bank against the chain on each accepted tap.
        /// </summary>
        private readonly ComboDefinitionBank comboDefinitionBank = new ComboDefinitionBank();
        private ActionProjectAngleToLine actionProjectAngleToLine;
        private SwipeTrail swipeTrail;
        private TouchPen touchPen;

        /// <summary>
        /// Snap radius in world units, divided by the zoom factor so that the on-screen tolerance
        /// stays the same; with a zoom factor of 2 the world radius halves. Update recomputes it
        /// every frame.
        /// </summary>
        private float snapInputDistance = SnapManager.m_Dst / GUIUtility.zoomFactor;

        /// <summary>
        /// After Initialize this holds the eight element types a tap can hit plus the ten shape
        /// types.
        /// </summary>
        private List<string> clickTypes;
        /// <summary>
        /// Copied from clickTypes before the shapes are appended, so drags never snap onto shapes.
        /// </summary>
        private List<string> dragTypes;
        /// <summary>
        /// Shape types that ComputeDoubleClick and IsADoubleClick look for.
        /// </summary>
        private List<string> doubleClickTypes;

        /// <summary>
        /// Update clears the chain once more than this many seconds have passed since the last
        /// InitializeTimer call.
        /// </summary>
        public const float comboTimer = 3.0f;

        private float comboStartTime = 0.0f;
        private bool comboHasStarted = false;

        /// <summary>
        /// Receives every drag event and is drawn each frame in Draw.
        /// </summary>
        private readonly ComboInputCircleSnake inputCircleSnake = new ComboInputCircleSnake();
        /// <summary>
        /// The macaron grabbed at DragStart, or null. While it is set, DragMove moves its whole
        /// group instead of drawing with the pen, and DragEnd resets it.
        /// </summary>
        private ElementMacaron macaronToDrag;
        /// <summary>
        /// The group as it was at drag start; DragEnd compares its size with the regrouped members
        /// to detect a fusion.
        /// </summary>
        private List<ElementMacaron> transformedMacarons = new List<ElementMacaron>();
        /// <summary>
        /// When true, Update ignores pointer events but still runs the combo timer and the pen
        /// manager.
        /// </summary>
        public bool blockInput;
        /// <summary>
        /// Fetched lazily from the level on the first Update; the handlers that read it depend on
        /// Update having run at least once.
        /// </summary>
        private MouseController mouseController;

        /// <summary>
        /// The live combo chain that NewEvent tests. It is cleared on a context change, when the
        /// timer expires and by ResetInputNode.
        /// </summary>
        private readonly List<ComboNode> inputCombos = new List<ComboNode>();
        /// <summary>
        /// Appended to alongside inputCombos but never cleared in this class, so it keeps nodes
        /// after the chain resets.
        /// </summary>
        private readonly List<ComboNode> nodeHistory = new List<ComboNode>();
        /// <summary>
        /// Clone of the dragged angle with doubled arms, used as a ghost during the drag; DragEnd
        /// destroys it and sets it back to null.
        /// </summary>
        private ElementAngleBase draggedAngle;
        /// <summary>
        /// Vector2.zero means unset; DragMoveMacaron fills it with the drag start position on its
        /// first call of a drag.
        /// </summary>
        private Vector2 macaronStartDrag = Vector2.zero;
        /// <summary>
        /// A second tap counts as a double tap only within 1.5 seconds of the stamp in
        /// doubleClickStartTime.
        /// </summary>
        private const float DoubleClickTimeMax = 1.5f;
        /// <summary>
        /// Stamped on each click-up or long click. It is zeroed when a tap misses a shape and after
        /// a double tap is consumed, so a third tap cannot pair with the second.
        /// </summary>
        private float doubleClickStartTime = 0f;
        private const bool forceOppositeNoContext = false;
        private const bool forceClosingShapeMode = true;
        /// <summary>
        /// Drag path in world coordinates. It is seeded in DragStart, extended in DragMove and
        /// resampled by CleanLPos in DragEnd.
        /// </summary>
        private List<Vector2> positions = new List<Vector2>();
        /// <summary>
        /// Scratch list reused by ComputeClickUp's fallback snap; it is rebuilt from the active
        /// theorems on every miss.
        /// </summary>
        private readonly List<string> snappabbleContexts = new List<string>();

        /// <summary>
        /// Builds infinite lines through both segments' endpoints. If the macaron manager says they
        /// do not already share a macaron, it creates a macaron pair under a fresh group ID, places
        /// both at the middle of the current drag, cancels the context and plays the swish. It
        /// returns true only in that case.
        /// </summary>
        public bool TestParallel(ElementLineBase _para1, ElementLineBase _para2)
        {
            ElementLine line1 = new ElementLine(_para1.m_P1, _para1.m_P2, ElementBase.State.Constructed);
            ElementLine line2 = new ElementLine(_para2.m_P1, _para2.m_P2, ElementBase.State.Constructed);
            if (
                !LevelController.instance.elementGraphManager.elementMacaronManager
                    .LinesGetSameMacaron(new ElementLineBase[] {line1, line2}))
            {
                ElementMacaron left = new ElementMacaron(line1);
                ElementMacaron right = new ElementMacaron(line2);

                // The shared group ID ties the pair together, so dragging either one moves both
                // through DragMoveMacaron's lookup by group.
                int id = LevelController.instance.elementGraphManager.GetAvailableGroup();
                left.SetGroupID(id);
                right.SetGroupID(id);
                LevelController.instance.elementGraphManager.AddElt(left);
                LevelController.instance.elementGraphManager.AddElt(right);

                // Midpoint of the drag's start and current point; a start of (0,0) and a current
                // point of (10,4) place both macarons at (5,2).
                Vector2 position = (mouseController.m_CurrentEvt.m_StartRealPos + mouseController.m_CurrentEvt.m_RealPos) / 2f;
                left.SetPos(position);
                right.SetPos(position);
                ComboManager.instance.contextManager.CancelCurrentContext();
                AudioManager.PlayClip2D("Sounds/Gameplay/Swish");
                return true;
            }
            return false;
        }

        public void Initialize(Level level)
        {
            // Clears the length-zone cache first, so nothing from a previous level carries over.
            ActionShowLengthZoneOncircle.ClearCache();
            // retrieve theorems from level data.
            for (int i = 0; i < level.theorems.Count; ++i)
            {
                string tmp = level.theorems[i];
                // Enum.Parse throws for a name missing from Theorem, which would abort Initialize
                // before the type lists are built.
                Theorem t = (Theorem) Enum.Parse(typeof(Theorem), tmp);
                enabledTheorems.Add(t);
            }

            swipeTrail = new SwipeTrail();
            touchPen = new TouchPen();
            // Drops any pen strokes left over and activates the pen manager for this level.
            TouchPenManager.Instance.touches.Clear();
            TouchPenManager.Instance.SetActive(true);


            clickTypes = new List<string>(new string[]
            {
                "ElementLength",
                "ElementAngleBase",
                "ElementAngle30",
                "ElementAngle45",
                "ElementAngle60",
                "ElementAngleFlat",
                "ElementAngleRight",
                "ElementMacaron"
            });

            dragTypes = new List<string>();
            // This copy is taken before the shapes are added at the end of Initialize, so
            // dragTypes keeps only the eight click types.
            dragTypes.AddRange(clickTypes);

            doubleClickTypes = new List<string>(new string[]
            {
                "ElementShapeQuadBase",
                "ElementShapeTriBase",
                "ElementShapeTriEquil",
                "ElementShapeTriIso",
                "ElementShapeTriRect",
                "ElementShapeQuadParallelogram",
                "ElementShapeQuadDiamond",
                "ElementShapeQuadSquare",
                "ElementShapeQuadRect",
                "ElementShapeQuadTrapeze"
            });
            // clickTypes now holds 8 + 10 = 18 type names, so a tap can land on a shape while a
            // drag cannot.
            clickTypes.AddRange(doubleClickTypes);
        }

        /// <summary>
        /// Empties the chain and restarts the timer, so a fresh 3-second window begins even though
        /// the chain is empty.
        /// </summary>
        public void ResetInputNode()
        {
            inputCombos.Clear();
            InitializeTimer();
        }


        /// <summary>
        /// Returns true only for a click-up within 1.5 s of the stamp, and only when the context
        /// holds exactly one element. The shape under the press start must also cover the same area
        /// as that element. For example, a stamp at t = 10.0 and a release at 11.2 give a delta of
        /// 1.2, which is inside the window.
        /// </summary>
        private bool IsADoubleClick(MouseController.Evt _evt)
        {
            if (_evt.m_Type == MouseController.Type.ClicUp)
            {
                float deltaDoubleClick = Time.time - doubleClickStartTime;
                if (deltaDoubleClick < DoubleClickTimeMax)
                {
                    // Check that with context is valide & only one element selected is defined(square, triangle,...).
                    //  or also angles..
                    if (ComboManager.instance.contextManager.contextDefine &&
                        ComboManager.instance.contextManager.currentContextElements.Count == 1)
                    {
                        ElementBase tmp = LevelController.instance.snapManager.GetSnapEltFromColor(_evt.m_StartRealPos,
                            snapInputDistance, clickTypes, SnapManager.AcceptSnap.NoTarget);
                        ElementBase selectedResult = ComboManager.instance.contextManager.currentContextElements[0];
                        // Shapes are matched by the area of their point lists, not by reference,
                        // so a different object covering the same vertices still counts.
                        if (tmp != null && tmp is ElementShapeBase && selectedResult != null &&
                            selectedResult is ElementShapeBase &&
                            ElementFunction.IsSameArea(((ElementShapeBase) selectedResult).m_LPnt,
                                ((ElementShapeBase) tmp).m_LPnt))
                        {
                            // Zeroing the stamp stops a third quick tap from pairing with the
                            // second one.
                            doubleClickStartTime = 0.0f;
                            return true;
                        }
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Per-frame entry point. It dispatches at most one pointer event, expires the combo chain,
        /// then updates the pen manager.
        /// </summary>
        public void Update()
        {
            if (skipNextFrame)
            {
                skipNextFrame = false;
                return;
            }

            // Recomputed every frame so that a zoom change takes effect on the next snap.
            snapInputDistance = SnapManager.m_Dst / GUIUtility.zoomFactor;
            if (mouseController == null)
                mouseController = LevelController.instance.mouseManager;
            // If no button are over mouse, and we send event.

            if (!blockInput && mouseController.m_DoEmit &&
                !MonoSingleton<ButtonManager>.Instance.Pok(mouseController.m_CurrentEvt.m_MouseStartPos))
            {
                // The double tap is tried first. If ComputeDoubleClick finds no shape it handles,
                // it returns false and the same event falls through to normal click handling
                // below.
                bool doubleClick = false;
                if (IsADoubleClick(mouseController.m_CurrentEvt))
                {
                    doubleClick = ComputeDoubleClick(mouseController.m_CurrentEvt);
                }

                if (!doubleClick)
                    switch (mouseController.m_CurrentEvt.m_Type)
                    {
                        case MouseController.Type.ClicUp:
                        case MouseController.Type.LongClic:
                            // The stamp is set before ComputeClickUp runs, because that call
                            // zeroes it again when the tap misses a shape.
                            doubleClickStartTime = Time.time;
                            ComputeClickUp(mouseController.m_CurrentEvt);
                            break;
                        case MouseController.Type.DragStart:
                            DragStart(mouseController.m_CurrentEvt);
                            break;
                        case MouseController.Type.DragMove:
                            DragMove(mouseController.m_CurrentEvt);
                            break;
                        case MouseController.Type.DragEnd:
                            DragEnd(mouseController.m_CurrentEvt);
                            break;
                    }
            }

            // Expiry example: a chain started at t = 5.0 is cleared on the first frame after 8.0.
            // The flag then stays false until the next InitializeTimer.
            if (comboHasStarted)
            {
                if (UnityEngine.Time.time - comboStartTime > comboTimer)
                {
                    inputCombos.Clear();
                    comboHasStarted = false;
                }
            }

            // The pen manager is updated even when blockInput is set, but not on a skipped frame,
            // since that path returns early.
            TouchPenManager.Instance.Update();
        }

        /// <summary>
        /// Marks the chain as live and restarts its 3-second window; it is called on every accepted
        /// tap.
        /// </summary>
        private void InitializeTimer()
        {
            comboHasStarted = true;
            comboStartTime = Time.time;
        }

        /// <summary>
        /// Handles a press on an element that passes the context filter. Angles get a one-second
        /// highlight. Lengths get a delegate action that waits for the press to turn into a long
        /// click or a drag start.
        /// </summary>
        public void ComputeClicDown(MouseController.Evt _evt)
        {
            ElementBase Elt = LevelController.instance.snapManager.GetSnapEltFromColor(_evt.m_StartRealPos,
                snapInputDistance, clickTypes, SnapManager.AcceptSnap.All);
            if (Elt != null && ElementBase.EltListComparaison(false,
                ComboManager.instance.contextManager.filteredElements,
                new ElementBase[] {Elt}))
            {
                if (Elt is ElementAngleBase)
                    LevelController.instance.actionManager
                        .Add(new ActionHightLightLengthOrAngle(Elt, 1f));

                if (Elt is ElementLength)
                {
                    ActionDelegate action = new ActionDelegate();
                    // Checks the live controller state each time it runs. When an emitted
                    // button-up or drag start is seen, it hands the press on and returns false;
                    // otherwise it widens the length's mesh and returns true.
                    action.DoActionEvent += () =>
                    {
                        if (MouseController.Instance.m_DoEmit &&
                            (MouseFingerAdv.InputButtonUp() ||
                             MouseController.Instance.m_CurrentEvt.m_Type == MouseController.Type.DragStart))
                        {
                            // A long click replays the original press event through
                            // ComputeClickUp, so the snap uses the press position. A drag start
                            // instead queues a length-select pulse.
                            if (MouseController.Instance.m_CurrentEvt.m_Type == MouseController.Type.LongClic)
                                ComputeClickUp(_evt);
                            else if (MouseController.Instance.m_CurrentEvt.m_Type ==
                                     MouseController.Type.DragStart)
                                LevelController.instance.actionManager.Add(
                                    new ActCombo.ActCbSelectLength(
                                        (ElementLength) Elt,
                                        0.7f, 1f));
                            return false;
                        }
                        else
                        {
                            // The width factor is capped at 2 by Mathf.Min, so repeated runs never
                            // push it past that value.
                            if (Elt.m_SkinBase.GetWidthMeshFactor() < 2f)
                                Elt.m_SkinBase.SetWidthMeshFactor(Mathf.Min(2f, Elt.m_SkinBase.GetWidthMeshFactor() +
                                                                                Time.time * 3f));
                            return true;
                        }
                    };
                    LevelController.instance.actionManager.Add(action);
                }
            }
        }


        /// <summary>
        /// Resolves the element under the press start and picks one outcome. Shapes select or
        /// interact. A tap near an angle's vertex can open a context on its two lines. Other
        /// filtered elements join the chain. A miss falls back to a circle or cargo-line context,
        /// or cancels the context.
        /// </summary>
        private void ComputeClickUp(MouseController.Evt _evt)
        {
            ElementBase Elt = LevelController.instance.snapManager.GetSnapEltFromColor(_evt.m_StartRealPos,
                snapInputDistance, clickTypes, SnapManager.AcceptSnap.All);

            bool AddToHistory = true;

            // Resetting the stamp unless a shape was hit means only shape-after-shape taps can
            // form a double tap.
            if (Elt == null || !(Elt is ElementShapeBase))
            {
                doubleClickStartTime = 0.0f;
            }

            if (Elt != null)
            {
                if (Elt is ElementShapeBase)
                {
                    // Tapping the shape that is already the context sends it OnInteract; any other
                    // shape becomes the new single-element context and the chain is emptied.
                    // Either way the method returns without adding a chain node.
                    if (ElementBase.EltListComparaison(true,
                        ComboManager.instance.contextManager.currentContextElements, new ElementBase[] {Elt}))
                    {
                        Elt.GetCharacter().GetBehavior().SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnInteract));
                    }
                    else
                    {
                        AudioManager.PlayClip2D("Sounds/Gameplay/SelectContext", 0.3f);
                        ComboManager.instance.contextManager.InitNewContext(new[] {Elt});
                        inputCombos.Clear();
                    }

                    return;
                }


                // Elements outside the context filter are not chained, except macarons, which are
                // chained regardless of the filter.
                if (
                    !ElementBase.EltListComparaison(false, ComboManager.instance.contextManager.filteredElements,
                        new ElementBase[] {Elt}) && Elt.GetType() != typeof(ElementMacaron)
                )
                {
                    AddToHistory = false;
                }

                // The angle's vertex and each arm direction are used to find cargo lines. The tap
                // counts as selecting the angle's pair of lines only if both lines exist and the
                // angle itself is outside the filter.
                if (Elt is ElementAngleBase && IsTheoremActive(Theorem.OppAngles))
                {
                    ElementAngleBase asAngle = Elt as ElementAngleBase;
                    ElementCargoLine cargo1 =
                        LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(
                            asAngle.m_Pnt, asAngle.m_Seg1);
                    ElementCargoLine cargo2 =
                        LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(
                            asAngle.m_Pnt, asAngle.m_Seg2);

                    bool isReciprocAngle = cargo1 != null && cargo2 != null;
                    isReciprocAngle &= !ElementBase.EltListComparaison(false,
                        ComboManager.instance.contextManager.filteredElements, new ElementBase[] {Elt});

                    // The vertex detection radius shrinks as the level's angle zoom grows, and
                    // never exceeds 35: a zoom of 0.5 gives 35, a zoom of 2 gives 17.5.
                    float detectionCircleSize = 35f / Mathf.Max(1f, LevelController.instance.level.zoomAngle);

                    ElementBase eltInputBuffer =
                        LevelController.instance.snapManager.GetSnapEltAllType(_evt.m_StartRealPos,
                            detectionCircleSize,
                            SnapManager.AcceptSnap.All, "ElementCargoLine");
                    // When a cargo line is also near the press, the line wins only if the press is
                    // not exactly on the angle's colour, lies outside the vertex circle, and is
                    // nearer the line than the angle. For example, a press 40 from the vertex with
                    // a radius of 35, 3 from the line and 8 from the angle, selects the line.
                    if (isReciprocAngle && eltInputBuffer != null && eltInputBuffer is ElementCargoLine)
                    {
                        ElementBase eltclic =
                            LevelController.instance.snapManager.GetSnapEltFromColor(_evt.m_StartRealPos,
                                0f,
                                clickTypes, SnapManager.AcceptSnap.All);
                        if (!(eltclic != null && eltclic == Elt))
                        {
                            float distanceToReciprocAngle = Vector2.Distance(_evt.m_StartRealPos, Elt.Snap(_evt.m_StartRealPos));
                            float distanceToReciprocLine = Vector2.Distance(_evt.m_StartRealPos, eltInputBuffer.Snap(_evt.m_StartRealPos));
                            if(Vector2.Distance(((ElementAngleBase) Elt).m_Pnt, _evt.m_StartRealPos) > detectionCircleSize && distanceToReciprocLine<distanceToReciprocAngle)
                                isReciprocAngle = false;
                        }


                    }

                    if (isReciprocAngle)
                    {
                        // If the context is already exactly these two lines, it is cancelled first
                        // so that it is rebuilt from scratch.
                        if (
                            ComboManager.instance.contextManager.contextDefine &&
                            ElementBase.EltListComparaison(true,
                                ComboManager.instance.contextManager.currentContextElements, new ElementBase[]
                                {
                                    cargo1,
                                    cargo2
                                })
                        )
                            ComboManager.instance.contextManager.CancelCurrentContext();
                        AudioManager.PlayClip2D("Sounds/Gameplay/SelectContext", 0.3f);
                        // The angle is placed in forcedFilteredElements only for this
                        // InitNewContext call and cleared right after, so it is forced into the
                        // new filter without leaking into later contexts.
                        ComboManager.instance.contextManager.forcedFilteredElements.Clear();
                        ComboManager.instance.contextManager.forcedFilteredElements.Add(Elt);
                        ComboManager.instance.contextManager.InitNewContext(new ElementBase[]
                        {
                            cargo1,
                            cargo2
                        });
                        ComboManager.instance.contextManager.forcedFilteredElements.Clear();
                        AddToHistory = false;


                        LevelController.instance.actionManager.Add(
                            new ActionSablier(asAngle));

                        // Looks up the graph's own copy of the angle; layers are reordered only
                        // when that copy exists.
                        asAngle = (ElementAngleBase) LevelController.instance.elementGraphManager
                            .FindIfEltAlreadyExistAndGetElt(asAngle, true);

                        if (asAngle != null)
                        {
                            LevelController.instance.elementLayerManager.RestoreDefaultLayers();
                            LevelController.instance.elementLayerManager
                                .ShowOnTop(ComboManager.instance.contextManager
                                    .filteredElements);
                        }

                        return;
                    }
                    else
                    {
                        // The press was judged to target a line rather than the angle. If the
                        // context is already those two lines, the tap is swallowed: no chain node
                        // and no context change.
                        if (
                            ComboManager.instance.contextManager.contextDefine &&
                            ElementBase.EltListComparaison(true,
                                ComboManager.instance.contextManager.currentContextElements, new ElementBase[]
                                {
                                    cargo1,
                                    cargo2
                                })
                        )
                            return;
                    }
                }

                // An angle tapped while the context is a single cargo line is not chained.
                if (
                    AddToHistory &&
                    Elt != null && Elt is ElementAngleBase &&
                    ComboManager.instance.contextManager.contextDefine &&
                    ComboManager.instance.contextManager.currentContextElements.Count == 1 &&
                    ComboManager.instance.contextManager.currentContextElements[0].GetType() ==
                    typeof(ElementCargoLine)
                )
                {
                    // Sometimes, there is a level where you must define the ParaToDim
                    // with existing angle to complexe layers
                    AddToHistory = false;
                }

                if (AddToHistory)
                {
                    InitializeTimer();
                    ComboNode node = new ComboNode();
                    node.element = Elt;
                    // Consecutive taps on the same element add no duplicate node; taps on A then A
                    // leave the chain as [A]. NewEvent still runs and the timer still restarts.
                    if (inputCombos.Count <= 0 || inputCombos[inputCombos.Count - 1].element != Elt)
                    {
                        node.Select();
                        inputCombos.Add(node);
                        nodeHistory.Add(node);
                    }

                    NewEvent(inputCombos);
                }
                else
                {
                    // Clearing Elt sends a rejected tap into the fallback below, which may pick a
                    // circle or cargo line or cancel the context.
                    Elt = null;
                }
            }

            if (Elt == null)
            {
                // Only contexts unlocked by active theorems can be picked up by a missed tap; with
                // none active, Elt stays null and the context is cancelled.
                snappabbleContexts.Clear();
                if (IsTheoremActive(Theorem.CircleToLength))
                    snappabbleContexts.Add("ElementCircle");
                if (IsTheoremActive(Theorem.AltIntAngles) || IsTheoremActive(Theorem.AltIntAnglesRec))
                    snappabbleContexts.Add("ElementCargoLine");

                if (snappabbleContexts.Count > 0)
                    Elt = LevelController.instance.snapManager.GetSnapEltAllType(_evt.m_StartRealPos, snapInputDistance,
                        SnapManager.AcceptSnap.All, snappabbleContexts.ToArray());

                if (Elt != null)
                {
                    // A cargo line found by the snap must also pass its own DoTouch test at the
                    // snap distance; otherwise the context is cancelled and nothing is selected.
                    if (Elt is ElementCargoLine && !((ElementCargoLine) Elt).DoTouch(_evt.m_StartRealPos, snapInputDistance))
                    {
                        ComboManager.instance.contextManager.CancelCurrentContext();
                        return;
                    }
                    
                    AudioManager.PlayClip2D("Sounds/Gameplay/SelectContext", 0.3f);
                    ComboManager.instance.contextManager.InitNewContext(new[] {Elt});
                    inputCombos.Clear();
                }
                else
                {
                    ComboManager.instance.contextManager.CancelCurrentContext();
                }
            }
        }


        /// <summary>
        /// Decomposes the shape under the press. It runs the rule that creates that shape's
        /// lengths, angles or macarons, then tries to remove the shape. On success it cancels the
        /// context and notifies help; otherwise the shape gets OnInteract. It returns true for the
        /// seven handled types whether or not removal succeeds. It returns false for no hit or for
        /// base quads, base triangles and trapezes, so Update then treats the event as a tap.
        /// </summary>
        public bool ComputeDoubleClick(MouseController.Evt _evt)
        {
            ElementBase touchedElt = LevelController.instance.snapManager.GetSnapEltFromColor(_evt.m_StartRealPos,
                snapInputDistance, doubleClickTypes, SnapManager.AcceptSnap.NoTarget);
            if (touchedElt != null)
            {
                List<ElementBase> elts = new List<ElementBase>();
                elts.Add(touchedElt);
                // The type tests run in this order and the first match wins, so a type deriving
                // from an earlier one is handled by the earlier branch.
                if (touchedElt is ElementShapeTriEquil)
                {
                    RlEquilToLengthAngle.m_Inst.ExecuteRule(LevelController.instance.elementGraphManager,
                        elts);

                    if (LevelController.instance.elementGraphManager.RemoveShapeActProper(
                        (ElementShapeBase) touchedElt))
                    {
                        ComboManager.instance.contextManager.CancelCurrentContext();
                        HelpManager.NotifyRuleExecuted("Reciprocal_EltShapeTriEquil", touchedElt);
                    }
                    else
                    {
                        touchedElt.GetCharacter().GetBehavior()
                            .SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnInteract));
                    }
                    return true;
                }

                if (touchedElt is ElementShapeTriIso)
                {
                    RlIsoToLengthAngle.m_Inst.ExecuteRule(LevelController.instance.elementGraphManager,
                        elts);

                    if (LevelController.instance.elementGraphManager.RemoveShapeActProper(
                        (ElementShapeBase) touchedElt))
                    {
                        ComboManager.instance.contextManager.CancelCurrentContext();
                        HelpManager.NotifyRuleExecuted("Reciprocal_EltShapeTriIso", touchedElt);
                    }
                    else
                    {
                        touchedElt.GetCharacter().GetBehavior()
                            .SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnInteract));
                    }
                    return true;
                }

                if (touchedElt is ElementShapeTriRect)
                {
                    RlFunc.CreateActionAngleOnTriRect((ElementShapeTriRect) touchedElt,
                        LevelController.instance.elementGraphManager);
                    if (LevelController.instance.elementGraphManager.RemoveShapeActProper(
                        (ElementShapeBase) touchedElt))
                    {
                        ComboManager.instance.contextManager.CancelCurrentContext();
                        HelpManager.NotifyRuleExecuted("Reciprocal_EltShapeTriRect", touchedElt);
                    }
                    else
                    {
                        touchedElt.GetCharacter().GetBehavior()
                            .SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnInteract));
                    }
                    return true;
                }

                if (touchedElt is ElementShapeQuadParallelogram)
                {
                    // The result of CreateParallelFromParallelogram is not checked, so removing
                    // the shape is attempted even when no macarons were made.
                    CreateParallelFromParallelogram((ElementShapeQuadParallelogram) touchedElt);
                    if (LevelController.instance.elementGraphManager.RemoveShapeActProper(
                        (ElementShapeBase) touchedElt))
                    {
                        ComboManager.instance.contextManager.CancelCurrentContext();
                        HelpManager.NotifyRuleExecuted("Reciprocal_EltShapeQuadParallelogram", touchedElt);
                    }
                    else
                    {
                        touchedElt.GetCharacter().GetBehavior()
                            .SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnInteract));
                    }
                    return true;
                }

                if (touchedElt is ElementShapeQuadDiamond)
                {
                    ElementLengthManager.CreateLengthOnShape((ElementShapeQuadDiamond) touchedElt);
                    if (LevelController.instance.elementGraphManager.RemoveShapeActProper(
                        (ElementShapeBase) touchedElt))
                    {
                        ComboManager.instance.contextManager.CancelCurrentContext();
                        HelpManager.NotifyRuleExecuted("Reciprocal_EltShapeQuadDiamond", touchedElt);
                    }
                    else
                    {
                        touchedElt.GetCharacter().GetBehavior()
                            .SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnInteract));
                    }
                    return true;
                }

                if (touchedElt is ElementShapeQuadRect)
                {
                    RlFunc.CreateActionAngleOnShape(touchedElt as ElementShapeBase,
                        LevelController.instance.elementGraphManager);
                    if (LevelController.instance.elementGraphManager.RemoveShapeActProper(
                        (ElementShapeBase) touchedElt))
                    {
                        ComboManager.instance.contextManager.CancelCurrentContext();
                        HelpManager.NotifyRuleExecuted("Reciprocal_EltShapeQuadRect", touchedElt);
                    }
                    else
                    {
                        touchedElt.GetCharacter().GetBehavior()
                            .SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnInteract));
                    }
                    return true;
                }

                if (touchedElt is ElementShapeQuadSquare)
                {
                    // A square gets both the angle pass and the length pass before removal is
                    // tried.
                    RlFunc.CreateActionAngleOnShape((ElementShapeQuadSquare) touchedElt,
                        LevelController.instance.elementGraphManager);
                    ElementLengthManager.CreateLengthOnShape((ElementShapeQuadSquare) touchedElt);
                    if (LevelController.instance.elementGraphManager.RemoveShapeActProper(
                        (ElementShapeBase) touchedElt))
                    {
                        ComboManager.instance.contextManager.CancelCurrentContext();
                        HelpManager.NotifyRuleExecuted("Reciprocal_EltShapeQuadSquare", touchedElt);
                    }
                    else
                    {
                        touchedElt.GetCharacter().GetBehavior()
                            .SendEvent(new BehaviorEvent(BehaviorEvent.Name.OnInteract));
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Pairs opposite sides of a quad into macarons at its gravity centre: sides 0-1 with 2-3,
        /// and 3-0 with 1-2. For vertices A, B, C, D that is AB with CD and DA with BC. It returns
        /// false for null or when any side is not already in the graph.
        /// </summary>
        private bool CreateParallelFromParallelogram(ElementShapeQuadBase _para)
        {
            if (_para != null)
            {
                ElementLineSegment seg1 =
                    new ElementLineSegment(_para.m_LPnt[0], _para.m_LPnt[1], ElementBase.State.Constructed);
                ElementLineSegment seg2 =
                    new ElementLineSegment(_para.m_LPnt[1], _para.m_LPnt[2], ElementBase.State.Constructed);
                ElementLineSegment seg3 =
                    new ElementLineSegment(_para.m_LPnt[2], _para.m_LPnt[3], ElementBase.State.Constructed);
                ElementLineSegment seg4 =
                    new ElementLineSegment(_para.m_LPnt[3], _para.m_LPnt[0], ElementBase.State.Constructed);

                if (
                    !LevelController.instance.elementGraphManager.FindIfEltAlreadyExist(seg1) ||
                    !LevelController.instance.elementGraphManager.FindIfEltAlreadyExist(seg2) ||
                    !LevelController.instance.elementGraphManager.FindIfEltAlreadyExist(seg3) ||
                    !LevelController.instance.elementGraphManager.FindIfEltAlreadyExist(seg4))
                {
                    return false;
                }

                Vector2 grav = ElementFunction.ComputeGravityCenter(_para.m_LPnt);
                LevelController.instance.elementGraphManager.elementMacaronManager
                    .CreateMacOnPara(seg1, seg3, grav);
                LevelController.instance.elementGraphManager.elementMacaronManager
                    .CreateMacOnPara(seg4, seg2, grav);

                AudioManager.PlayClip2D("Sounds/Gameplay/Swish");
                // The filter is refreshed after the macarons are added, so the context reflects
                // them.
                ComboManager.instance.contextManager.RefreshFiltre();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tests every definition against the chain, and none stops the loop, so several may show
        /// or fire on the same input. Valid shows progress; Finished shows it and then applies the
        /// effect. The chain itself is left for the caller or the timer to clear.
        /// </summary>
        public void NewEvent(List<ComboNode> nodes)
        {
            for (int i = 0; i < comboDefinitionBank.comboDefinitions.Count; i++)
            {
                ComboDefinitionBase.CbState valid = comboDefinitionBank.comboDefinitions[i].TestInput(nodes);

                // When node is still valide but not finish.
                if (valid == ComboDefinitionBase.CbState.Valid)
                {
                    comboDefinitionBank.comboDefinitions[i].ShowInput(nodes);
                }

                if (valid == ComboDefinitionBase.CbState.Finished)
                {
                    comboDefinitionBank.comboDefinitions[i].ShowInput(nodes);
                    comboDefinitionBank.comboDefinitions[i].ApplyEffect(nodes);
                }
            }
        }

        public void Draw()
        {
            inputCircleSnake.Draw();
            if (draggedAngle != null)
            {
                // The ghost angle is drawn only while one of the three angle-drag theorems is
                // active.
                if (IsTheoremActive(Theorem.OppAngles) ||
                    IsTheoremActive(Theorem.AltIntAngles) ||
                    IsTheoremActive(Theorem.AltIntAnglesRec))
                    draggedAngle.Draw();
            }

            if (actionProjectAngleToLine != null)
            {
                actionProjectAngleToLine.OnGUI();
            }
        }

        public void FrontDraw()
        {
        }


        /// <summary>
        /// Resets the per-drag state and seeds the path with the start and current points. It then
        /// snaps over dragTypes, which exclude shapes. A filtered angle under an angle theorem
        /// starts a ghost drag; a macaron starts a group move.
        /// </summary>
        public void DragStart(MouseController.Evt _Evt)
        {
            InputShapeManager.AllowPointEffect = true;
            TouchPenManager.Instance.DragStart();
            macaronStartDrag = Vector2.zero;
            positions.Clear();
            positions.Add(_Evt.m_StartRealPos);
            positions.Add(_Evt.m_RealPos);
            inputCircleSnake.DragStart(_Evt);

            ElementBase tmp = LevelController.instance.snapManager.GetSnapEltFromColor(_Evt.m_StartRealPos,
                snapInputDistance,
                dragTypes,
                SnapManager.AcceptSnap.All);

            if (tmp != null && ElementBase.EltListComparaison(false,
                                ComboManager.instance.contextManager.filteredElements,
                                new ElementBase[] {tmp}) &&
                            tmp is ElementAngleBase)
            {
                if (
                    IsTheoremActive(Theorem.AltIntAngles)
                    || IsTheoremActive(Theorem.AltIntAnglesRec)
                    || IsTheoremActive(Theorem.OppAngles)
                )
                {
                    draggedAngle = (ElementAngleBase) tmp.Clone();
                    // Gives the ghost an ID distinct from the original's, which DragEnd uses with
                    // GameObject.Find to locate the ghost's scene object.
                    draggedAngle.m_ID += "Clone";
                    draggedAngle.m_Seg1 *= 2;
                    draggedAngle.m_Seg2 *= 2;

                    // Cargo lines are searched along the negated arms, which are the rays opposite
                    // the angle at its vertex.
                    ElementCargoLine cargo1 =
                        LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(
                            draggedAngle.m_Pnt,
                            draggedAngle.m_Seg1 * -1f);
                    ElementCargoLine cargo2 =
                        LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(
                            draggedAngle.m_Pnt,
                            draggedAngle.m_Seg2 * -1f);

                    if (
                        ComboManager.instance.contextManager.EltArePresentInContext(true, new ElementBase[]
                        {
                            cargo1,
                            cargo2
                        })
                    )
                    {
                        // When both opposite lines are already in the context, point effects are
                        // disabled for this drag.
                        InputShapeManager.AllowPointEffect = false;
                    }

                    // The projection helper is created only when the context holds a single
                    // element; DragMove and DragEnd feed it while it exists.
                    if (ComboManager.instance.contextManager.currentContextElements.Count == 1)
                    {
                        actionProjectAngleToLine = new ActionProjectAngleToLine(draggedAngle);
                    }

                    // Angle drags return here, so the macaron branch below never runs for them.
                    return;
                }
            }


            if (tmp != null &&
                tmp is ElementMacaron)
            {
                macaronToDrag = (ElementMacaron) tmp;
                transformedMacarons.Clear();
                // Snapshot of the group at grab time; DragEnd compares its size with the regrouped
                // members after the drop.
                transformedMacarons = LevelController.instance.elementGraphManager.elementMacaronManager
                    .GetMacaronFromGroupID(macaronToDrag.m_GroupID, macaronToDrag);
                InputShapeManager.AllowPointEffect = false;
                DragMoveMacaron();
                // Shape detection and the last pen stroke are cancelled so that moving a macaron
                // does not also draw.
                InputShapeManager.CancelDetection = true;
                if (TouchPenManager.Instance.touches.Count != 0)
                    TouchPenManager.Instance.touches[TouchPenManager.Instance.touches.Count - 1].Cancel();
            }
        }

        /// <summary>
        /// Detects whether the drag path has crossed itself, to end pen drawing. It thins a copy of
        /// the path so the caller's list is left intact. It checks only once the drag distance
        /// exceeds 80 and at least 12 points remain.
        /// </summary>
        bool StopDragMove(List<Vector2> pntList)
        {
            // Stop drag if mouse has done a 'cross'.
            List<Vector2> lpos = new List<Vector2>();
            lpos.AddRange(pntList);
            for (int i = 0; i < lpos.Count - 1; i++)
            {
                if (Vector2.Distance(lpos[i], lpos[i + 1]) < 3)
                {
                    // Removes the earlier point of any pair closer than 3, then steps back so the
                    // new neighbour is checked too.
                    lpos.RemoveAt(i);
                    --i;
                }
            }

            if (MouseController.Instance.m_DragDist > 80 && lpos.Count > 4)
            {
                Vector2 lastSeg1 = Vector2.zero;
                Vector2 lastSeg2 = Vector2.zero;
                if (lpos.Count >= 12)
                {
                    // The last three segments are tested against every segment starting at indices
                    // 0 to Count-6. With 12 points, segments (11,10), (10,9) and (9,8) are tested
                    // against segments 0-1 through 6-7, which leaves a gap so that adjacent
                    // segments never count as a crossing.
                    for (int i = lpos.Count - 1; i > lpos.Count - 4; i--)
                    {
                        lastSeg1 = lpos[i];
                        lastSeg2 = lpos[i - 1];
                        for (int n = 0; n < lpos.Count - 5; n++)
                        {
                            Vector2 L1 = lpos[n];
                            Vector2 L2 = lpos[n + 1];
                            Vector2 results = Vector2.zero;
                            if (ElementFunction.IntersectSegmentSegment(ref results, lastSeg1, lastSeg2, L1, L2))
                                return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Extends the path, then moves the grabbed macaron group or updates the pen. It cancels
        /// the drag once pen drawing crosses its own path.
        /// </summary>
        public void DragMove(MouseController.Evt _Evt)
        {
            positions.Add(_Evt.m_RealPos);

            inputCircleSnake.DragMove(_Evt);
            if (macaronToDrag != null)
            {
                DragMoveMacaron();
            }

            if (actionProjectAngleToLine != null)
            {
                actionProjectAngleToLine.DragUpdate(_Evt);
            }

            // If we're draging a macaron, no pen drawing.
            if (macaronToDrag == null)
            {
                TouchPenManager.Instance.DragUpdate();
                if (TouchPenManager.Instance.IsDrawing() && StopDragMove(positions))
                {
                    mouseController.CancelDrag();
                }
            }
        }

        public void DragEnd(MouseController.Evt _Evt)
        {
            // A drag shorter than 50 screen-scaled units is treated as a tap on the press start
            // position.
            if (MouseController.Instance.m_DragDist < 50 * GUIUtility.AdaptScreenWidthFactor())
            {
                ComputeClickUp(_Evt);
                LevelController.instance.elementGraphManager.elementMacaronManager.CleanMacaron();
            }

            if (macaronToDrag != null)
            {
                LevelController.instance.elementGraphManager.elementMacaronManager.CleanMacaron();
                List<ElementMacaron> macaronGrouped =
                    LevelController.instance.elementGraphManager.elementMacaronManager.GetMacaronFromGroupID(
                        macaronToDrag.m_GroupID, macaronToDrag);
                // More members in the group now than at grab time means the drop merged groups,
                // which is reported to help with both lists.
                if (macaronGrouped.Count > transformedMacarons.Count)
                {
                    List<ElementBase> SelectedMAC = ElementMacaronManager.GetBaseListFromLMac(transformedMacarons);
                    List<ElementBase> UnionMAC = ElementMacaronManager.GetBaseListFromLMac(macaronGrouped);
                    HelpManager.NotifyRuleExecuted("FusionMacaron", SelectedMAC, UnionMAC);
                }



                macaronToDrag = null;
                LevelController.instance.elementGraphManager.elementColorCollisionManager.m_ComputeCollision++;
                
                
                // Lets an active tutorial on the play screen re-check its goal after a macaron
                // drop.
                if (ScBase.m_ScBaseInst != null && ScBase.m_ScBaseInst is ScPlayLevel)
                {
                    ScPlayLevel playerLevel = ScBase.m_ScBaseInst as ScPlayLevel;
                    if (playerLevel.tutorialManager.currentTutorial != null)
                    {
                        playerLevel.tutorialManager.currentTutorial.TestBravo();
                    }
                }
            }


            // When clicked, remove all identic value and half the space between two points.
            CleanLPos(ref positions);

            // The angle is looked up at the press start position, so the ghost-drag result refers
            // to the angle where the drag began.
            ElementBase tmp = LevelController.instance.snapManager.GetSnapEltFromColor(
                mouseController.m_CurrentEvt.m_StartRealPos,
                snapInputDistance,
                dragTypes,
                SnapManager.AcceptSnap.NoTarget);

            if (draggedAngle != null && tmp != null && tmp is ElementAngleBase)
            {
                ElementAngleBase selectedAngle = (ElementAngleBase) tmp;
                bool done = false;
                if (IsTheoremActive(Theorem.OppAngles) || IsTheoremActive(Theorem.OppAngles90))
                {
                    // A side of 1 means the path ends inside the opposite angle region, and 0
                    // means a right angle dropped elsewhere; either sets done, even if the rule
                    // then fails.
                    int side = ComputeOppositeAngleDragPos(selectedAngle, positions);
                    if (side >= 0)
                    {
                        done = true;
                        RlCreateAngle rule = new RlCreateAngle();
                        bool ok = false;
                        if (IsTheoremActive(Theorem.OppAngles) && side == 1)
                            ok = rule.CreateOppositeAngle(selectedAngle,
                                LevelController.instance.elementGraphManager);
                        else if (IsTheoremActive(Theorem.OppAngles90) && side == 0)
                        {
                            ok = rule.CreateOppositeAngleRight(selectedAngle, _Evt.m_RealPos,
                                LevelController.instance.elementGraphManager);
                        }

                        if (ok)
                        {
                            List<ElementAngleBase> angles = LevelController.instance.elementGraphManager
                                .GetElementFromType<ElementAngleBase>();
                            if (angles != null && angles.Count > 0)
                            {
                                // The new angle is taken to be the last in the graph's angle list,
                                // and it joins the dragged angle's group.
                                angles[angles.Count - 1].SetGroupID(tmp.m_GroupID);
                            }
                        }
                    }
                }

                if (!done)
                {
                    if (ComputeInterneAlterneAngleDragPos(selectedAngle, positions))
                        done = true;
                }

                if (!done)
                {
                    // A fast flick of at least 50 scaled units finished in under 0.15 s is also
                    // handled as a tap when no angle rule applied; for example, 60 units in 0.1 s
                    // with a width factor of 1.
                    if (MouseController.Instance.m_DragDist >= 50 * GUIUtility.AdaptScreenWidthFactor() &&
                        mouseController.m_CurrentEvt.GetDragTime() >= 0f &&
                        mouseController.m_CurrentEvt.GetDragTime() < 0.15f)
                    {
                        ComputeClickUp(mouseController.m_CurrentEvt);
                        LevelController.instance.elementGraphManager.elementMacaronManager.CleanMacaron();
                    }
                }
            }


            // The snake and pen manager always get the drag end, whatever branch ran above.
            inputCircleSnake.DragEnd(_Evt);
            TouchPenManager.Instance.DragEnd();

            if (draggedAngle != null)
            {
                // The ghost's scene object sits three parents above its mesh behaviour and is
                // destroyed only if an object with the ghost's ID exists; the skin is destroyed in
                // either case.
                if (GameObject.Find(draggedAngle.m_ID))
                {
                    GameObject.Destroy(draggedAngle.m_SkinBase.m_SkinFxMeshBehaviour.gameObject.transform.parent
                        .parent.parent.gameObject);
                }

                draggedAngle.DestroySkin();
                draggedAngle = null;
            }

            if (actionProjectAngleToLine != null)
            {
                actionProjectAngleToLine.DragEnd(_Evt);
                actionProjectAngleToLine = null;
            }
        }


        /// <summary>
        /// Returns false unless CircleToLength is active and the path looks closed. The centre is
        /// the mean point and the radius the mean distance to it; both are added into the ref
        /// arguments, so the caller must pass zeros. For example, (1,0), (0,1), (-1,0), (0,-1) give
        /// centre (0,0) and radius 1.
        /// </summary>
        private bool ComputeCircleTestDragPos(List<Vector2> _lpos, ref Vector2 _center, ref float _radius)
        {
            if (!IsTheoremActive(Theorem.CircleToLength))
                return false;

            if (IsACircle(_lpos))
            {
                for (int i = 0; i < _lpos.Count; i++)
                {
                    _center += _lpos[i];
                }

                _center = _center / _lpos.Count;
                for (int i = 0; i < _lpos.Count; i++)
                {
                    _radius += Vector2.Distance(_center, _lpos[i]);
                }

                _radius = _radius / _lpos.Count;
                return true;
            }

            return false;
        }

        public void DragMoveMacaron()
        {
            if (macaronToDrag != null)
            {
                // Shape detection and the last pen stroke are cancelled on every move, not only at
                // grab time.
                InputShapeManager.CancelDetection = true;
                if (TouchPenManager.Instance.touches.Count != 0)
                    TouchPenManager.Instance.touches[TouchPenManager.Instance.touches.Count - 1].Cancel();
                if (macaronStartDrag == Vector2.zero)
                    macaronStartDrag = MouseController.Instance.m_CurrentEvt.m_StartRealPos;
                List<ElementMacaron> macaronGrouped =
                    LevelController.instance.elementGraphManager.elementMacaronManager.GetMacaronFromGroupID(
                        macaronToDrag.m_GroupID, macaronToDrag);
                // Each group member is placed at the pointer and then handed to the macaron
                // manager with the drag start, so the whole group follows the drag.
                for (int n = 0; n < macaronGrouped.Count; n++)
                {
                    macaronGrouped[n].SetPos(MouseController.Instance.m_CurrentEvt.m_RealPos);
                    LevelController.instance.elementGraphManager.elementMacaronManager.TransformedMacaron(
                        macaronGrouped[n],
                        macaronStartDrag);
                }
            }
        }

        /// <summary>
        /// Paths under 3 points are never segments. For each inner point it measures the angle
        /// between the point's offset from the first point and dir22. It rejects the path when any
        /// angle differs from the first measured one by more than 10 degrees; the last point is not
        /// measured.
        /// </summary>
        bool IsASegment(List<Vector2> _Lv)
        {
            if (_Lv == null || _Lv.Count < 3)
                return false;

            Vector2 dir11 = Vector2.zero;
            Vector2 dir22 = _Lv[0] * 2 - Vector2.zero - _Lv[0];
            float dotang11 = -1;
            for (int i = 1; i < _Lv.Count - 1; i++)
            {
                dir11 = _Lv[i] - _Lv[0];
                // Vector2.Angle returns 0 to 180, so -1 only marks that no reference angle has
                // been taken yet.
                if (dotang11 == -1f)
                    dotang11 = Vector2.Angle(dir11, dir22);
                float dotang22 = Vector2.Angle(dir11, dir22);
                if (Mathf.Abs(Mathf.DeltaAngle(dotang11, dotang22)) > 10.0f)
                {
                    return false;
                }
            }

            return true;
        }


        //EliminSameValue
        // + 
        //UnitePointForm
        public void CleanLPos(ref List<Vector2> LPos)
        {
            for (int i = 0; i < LPos.Count - 1; i++)
            {
                if (Vector2.Distance(LPos[i], LPos[i + 1]) < 3)
                {
                    LPos.RemoveAt(i + 1);
                    // Steps back so the same index is compared with its new neighbour; at index 0
                    // this goes to -1 and the loop increment returns it to 0.
                    --i;
                }
                else if (Vector2.Distance(LPos[i], LPos[i + 1]) > 6.0f)
                {
                    LPos.Insert(i + 1,
                        LPos[i] +
                        (LPos[i + 1] - LPos[i]).normalized * 4.5f);
                }
            }
        }


        /// <summary>
        /// Returns 1 when the path ends inside the region opposite the angle, 0 when the angle is a
        /// right angle and the path ends elsewhere, and -1 otherwise. It also returns -1 when the
        /// drag time is zero, the path is empty, OppAngles is off, the angle is null or the two
        /// opposite lines are not both in the context.
        /// </summary>
        private int ComputeOppositeAngleDragPos(ElementAngleBase Angle, List<Vector2> _lpos)
        {
            if (mouseController.m_CurrentEvt.GetDragTime() == 0f)
                return -1;


            if (_lpos == null || _lpos.Count == 0 || !IsTheoremActive(Theorem.OppAngles))
                return -1;

            if (Angle == null)
            {
                return -1;
            }

            var InitialAngle = Angle.m_AngleValue;

            var pnt = LevelController.instance.elementGraphManager.AffinePnt(Angle.m_Pnt);


            ElementCargoLine c1 =
                LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(pnt,
                    Angle.m_Seg1 * -1f);
            ElementCargoLine c2 =
                LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(pnt,
                    Angle.m_Seg2 * -1f);

            if (!ComboManager.instance.contextManager.EltArePresentInContext(true, new ElementBase[]
            {
                c1,
                c2
            }))
            {
                return -1;
            }

            ComboManager.instance.contextManager.EltArePresentInContext(true, new ElementBase[]
            {
                c1,
                c2
            });

            // Both arms are negated, so a 60-degree angle with the path end 25 degrees from one
            // negated arm and 35 from the other returns 1, since both are under 60.
            float ang1 = MathUtility.GetAngle(-Angle.m_Seg1, _lpos[_lpos.Count - 1] - pnt);
            float ang2 = MathUtility.GetAngle(-Angle.m_Seg2, _lpos[_lpos.Count - 1] - pnt);
            if (Mathf.Abs(ang1) < Mathf.Abs(InitialAngle) &&
                Mathf.Abs(ang2) < Mathf.Abs(InitialAngle))
                return 1;

            // A right angle within AreSameLength's tolerance of 90 yields side 0, which DragEnd
            // uses for the right-angle rule.
            if (EqualityUtility.AreSameLength(InitialAngle, 90))
                return 0;

            return -1;
        }


        /// <summary>
        /// Considers circles within 1000 of the centre. It keeps those whose radius differs from
        /// the target by at most 20% of their own radius, then picks the nearest centre; exact
        /// centre ties go to the closer radius. For a target radius of 50, a circle of radius 45
        /// passes (5 ≤ 9) and one of radius 70 fails (20 &gt; 14).
        /// </summary>
        private ElementCircle SelectCircle(Vector2 _circleC, float _radius)
        {
            List<ElementBase> elt = LevelController.instance.snapManager.GetSnapLEltLParams(_circleC, 1e3f,
                SnapManager.AcceptSnap.NoTarget, "ElementCircle");
            ElementCircle selectedCircle = null;
            if (elt != null && elt.Count > 0)
            {
                // Find the closest cercle by its distance to L;
                float distMinForR = 1e3f;
                float distMinForC = 1e3f;
                for (int i = 0; i < elt.Count; i++)
                {
                    if (Mathf.Abs(((ElementCircle) elt[i]).m_Radius - _radius) <= ((ElementCircle) elt[i]).m_Radius * 0.2f
                        && Vector2.Distance(_circleC, ((ElementCircle) elt[i]).m_Center) <= distMinForC)
                    {
                        if (Vector2.Distance(_circleC, ((ElementCircle) elt[i]).m_Center) == distMinForC)
                        {
                            if (Mathf.Abs(((ElementCircle) elt[i]).m_Radius - _radius) < distMinForR)
                            {
                                distMinForR = Mathf.Abs(((ElementCircle) elt[i]).m_Radius - _radius);
                                selectedCircle = (ElementCircle) elt[i];
                                distMinForC = Vector2.Distance(_circleC, ((ElementCircle) elt[i]).m_Center);
                            }
                        }
                        else
                        {
                            distMinForR = Mathf.Abs(((ElementCircle) elt[i]).m_Radius - _radius);
                            selectedCircle = (ElementCircle) elt[i];
                            distMinForC = Vector2.Distance(_circleC, ((ElementCircle) elt[i]).m_Center);
                        }
                    }
                }
            }

            return selectedCircle;
        }


        private bool IsACircle(List<Vector2> _lv)
        {
            // A path is a circle when it has at least two points, ends within 120 / zoomFactor of
            // its start (60 at zoom 2) and does not pass IsASegment.
            return _lv != null
                   && _lv.Count > 1
                   && Vector2.Distance(_lv[0], _lv[_lv.Count - 1]) < 120 / GUIUtility.zoomFactor
                   && !IsASegment(_lv);
        }


        /// <summary>
        /// Requires the last two context elements to be distinct cargo lines in the same group.
        /// Each line's support must coincide with one of the two given lines.
        /// </summary>
        private bool ValidateReciprocInterneAlterneAngle(ElementLineBase _para1, ElementLineBase _para2)
        {
            if (
                LevelController.instance.comboManager.contextManager.currentContextElements == null ||
                LevelController.instance.comboManager.contextManager.currentContextElements.Count < 2 ||
                _para1 == null ||
                _para2 == null
            )
                return false;

            if (!(LevelController.instance.comboManager.contextManager.currentContextElements[
                      LevelController.instance.comboManager.contextManager.currentContextElements.Count - 1] is
                  ElementCargoLine) ||
                !(LevelController.instance.comboManager.contextManager.currentContextElements[
                      LevelController.instance.comboManager.contextManager.currentContextElements.Count - 2] is
                  ElementCargoLine) ||
                LevelController.instance.comboManager.contextManager.currentContextElements[
                    LevelController.instance.comboManager.contextManager.currentContextElements.Count - 1] ==
                LevelController.instance.comboManager.contextManager.currentContextElements[
                    LevelController.instance.comboManager.contextManager.currentContextElements.Count - 2])
            {
                return false;
            }

            if (LevelController.instance.comboManager.contextManager.currentContextElements[
                    LevelController.instance.comboManager.contextManager.currentContextElements.Count - 1].m_GroupID !=
                LevelController.instance.comboManager.contextManager.currentContextElements[
                    LevelController.instance.comboManager.contextManager.currentContextElements.Count - 2]
                    .m_GroupID)
            {
                return false;
            }

            ElementLine cargo1line =
                ((ElementCargoLine) LevelController.instance.comboManager.contextManager.currentContextElements[
                    LevelController.instance.comboManager.contextManager.currentContextElements.Count - 1])
                .GetLineSupport();
            ElementLine cargo2line =
                ((ElementCargoLine) LevelController.instance.comboManager.contextManager.currentContextElements[
                    LevelController.instance.comboManager.contextManager.currentContextElements.Count - 2])
                .GetLineSupport();

            // Because && binds tighter than ||, this fails when either context line matches
            // neither given line.
            if (!cargo1line.IsSamePlace(_para1) && !cargo1line.IsSamePlace(_para2) ||
                !cargo2line.IsSamePlace(_para1) && !cargo2line.IsSamePlace(_para2))
                return false;

            return true;
        }

        /// <summary>
        /// Checks whether a ghost-angle drag from one vertex ended on another point that forms an
        /// alternate-interior pair with it. Both points need sub-segments along both arm
        /// directions, and an existing segment must join them.
        /// </summary>
        private bool ComputeInterneAlterneAngleDragPos(ElementAngleBase Angle, List<Vector2> _lpos)
        {
            if (mouseController.m_CurrentEvt.GetDragTime() == 0f)
                return false;

            if (!IsTheoremActive(Theorem.AltIntAngles) && !IsTheoremActive(Theorem.AltIntAnglesRec))
                return false;

            if (Angle == null)
            {
                return false;
            }


            ElementPoint pntFirst = LevelController.instance.elementGraphManager.GetPoint(Angle.m_Pnt);
            ElementPoint pntSnap =
                LevelController.instance.snapManager.GetSnapElt(_lpos[_lpos.Count - 1],
                    snapInputDistance,
                    SnapManager.AcceptSnap.NoTarget, "ElementPoint") as ElementPoint;

            if (pntFirst == null || pntSnap == null || pntFirst == pntSnap)
                return false;

            ElementLineBase angleSeg1 =
                LevelController.instance.elementGraphManager.GetSubSegFromPntDir(pntFirst.m_Pos, Angle.m_Seg1);
            ElementLineBase angleSeg2 =
                LevelController.instance.elementGraphManager.GetSubSegFromPntDir(pntFirst.m_Pos, Angle.m_Seg2);


            ElementLineBase angleSeg1Snap =
                LevelController.instance.elementGraphManager.GetSubSegFromPntDir(pntSnap.m_Pos, Angle.m_Seg1);
            ElementLineBase angleSeg2Snap =
                LevelController.instance.elementGraphManager.GetSubSegFromPntDir(pntSnap.m_Pos, Angle.m_Seg2);


            if (angleSeg1 == null || angleSeg2 == null || angleSeg1Snap == null || angleSeg2Snap == null)
                return false;

            ElementLineSegment line = new ElementLineSegment(pntFirst.m_Pos, pntSnap.m_Pos,
                ElementBase.State.Constructed);

            if (!LevelController.instance.elementGraphManager.FindIfEltAlreadyExist(line,
                SnapManager.AcceptSnap.NoTarget))
            {
                return false;
            }

            // From each point, the arm not parallel to the joining segment is taken as the
            // support; if the join runs along arm 1, arm 2 is used. The two supports must be
            // parallel.
            ElementLine support1 = new ElementLine(ElementFunction.AreLinesParallel(line, angleSeg1)
                ? angleSeg2
                : angleSeg1, ElementBase.State.Constructed);
            ElementLine support2 = null;

            support2 = new ElementLine(ElementFunction.AreLinesParallel(line, angleSeg1Snap)
                ? angleSeg2Snap
                : angleSeg1Snap, ElementBase.State.Constructed);

            if (!ElementFunction.AreLinesParallel(support1, support2))
            {
                return false;
            }

            // Tests the path end against a wedge at the snapped point spanned by the angle's arms,
            // scaled by 200.
            GeometryUtility.PntIsInsideTriangle(_lpos[_lpos.Count - 1], pntSnap.m_Pos,
                pntSnap.m_Pos + Angle.m_Seg1 * 200,
                pntSnap.m_Pos + Angle.m_Seg2 * 200);


            return false;
        }

        public bool IsTheoremActive(Theorem _Th)
        {
            return enabledTheorems.Contains(_Th);
        }

        /// <summary>
        /// Appends a node instance unless it is already in the chain. Unlike ComputeClickUp, it
        /// neither restarts the timer nor calls NewEvent.
        /// </summary>
        public void AddNode(ComboNode _node)
        {
            if (inputCombos != null && !inputCombos.Contains(_node))
            {
                inputCombos.Add(_node);
            }
        }
    }
}
