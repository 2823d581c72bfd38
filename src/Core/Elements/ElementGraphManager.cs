/*
 * Maintains the set of geometric elements built during play or editing, keeps it consistent as new
 * elements arrive, and draws it in layered passes. AddElt is the central path. Lengths and
 * macarons go to their own managers. Other elements are grouped onto cargo lines, checked against
 * targets, stored with a counter-based ID and intersected with the existing graph, which adds each
 * resulting point through a nested AddElt at the next pass. On pass 0 the element is then handed
 * to the animation manager. Most lookups go through GetFullElements, which refills one static list
 * shared by every instance, so its result holds only until the next call. Each shape lacking
 * properties gets one thunder action, tracked in a map so that removing the shape can abort it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Help;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;
using System.Linq;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;


namespace TalreLin.Geometry.Core.Elements
{
    /// <summary>
    /// Manage element graph structure in Construct Phase
    /// </summary>
    public class ElementGraphManager
    {
        /// <summary>
        /// Parameterless callback type used by onElementAdded.
        /// </summary>
        public delegate void Func();
        /// <summary>
        /// Raised by AddElt after an accepted length or macaron, after a new element at pass 0, and
        /// by TestElementAddes; each raise first checks that there is a subscriber.
        /// </summary>
        public event Func onElementAdded; //event to notify combo system
        /// <summary>
        /// Single counter feeding every generated ID, which is the element's type name followed by
        /// the counter, e.g. "ElementLine12"; Reset returns it to 0.
        /// </summary>
        private int idCount;
        /// <summary>
        /// Top-level elements: points, lines, shapes, cargos and others. Lengths and macarons added
        /// through AddElt are kept by their own managers, and sub-elements inside cargos are
        /// reached through GetLSubEltFromCargo.
        /// </summary>
        private readonly List<ElementBase> elements;
        public readonly ElementLengthManager elementLengthManager; //element manager for length
        public readonly ElementMacaronManager elementMacaronManager;
        public readonly ElementCollisionColorManager elementColorCollisionManager;
        private readonly FontManager fontManager;
        /// <summary>
        /// Maps each shape to the thunder action queued for it by InitShapeProperties, so a shape
        /// is queued once and its action can be aborted when the shape is removed.
        /// </summary>
        [NonSerialized]
        private readonly Dictionary<ElementShapeBase, ActionBase> shapeActionMap = new Dictionary<ElementShapeBase, ActionBase>();
        /// <summary>
        /// Gates element drawing in Draw; the background fade is drawn before this check.
        /// </summary>
        public readonly bool drawElement = true;
        /// <summary>
        /// Static buffer refilled by GetFullElements and shared by all instances; the constructor
        /// clears it and releases its spare capacity.
        /// </summary>
        private static readonly List<ElementBase> fullElements = new List<ElementBase>();
        private Texture2D backgroundTexture;
        private Texture2D blackTexture;
        /// <summary>
        /// Chooses between an animated reveal (GenerateAction) and immediate finalisation in
        /// FinalizePass0; AddElt overrides it for the duration of each call.
        /// </summary>
        private bool withAnimation = true;
        /// <summary>
        /// Opacity parameters for the two overlays in Draw; an overlay is painted at 1 minus the
        /// value, so 1 hides it and 0 paints it opaque.
        /// </summary>
        public float alphaForeground = 1f;
        public float alphaBackGround = 1f;
        /// <summary>
        /// Group IDs handed out by GetAvailableGroup are bounded by this value.
        /// </summary>
        private static readonly int MaxGroup = 32;
        /// <summary>
        /// When set, Draw marks the mouse start position of the current event with a red dot of
        /// size 5.
        /// </summary>
        public static bool showClickedPoint = false;

        /// <summary>
        /// Sets alphaForeground to 0, which makes the final overlay in Draw fully opaque until a
        /// caller raises it, and alphaBackGround to 1, which skips the background fade. The
        /// collision colour manager receives this instance.
        /// </summary>
        public ElementGraphManager(FontManager fontManager, bool animated = true)
        {
            this.fontManager = fontManager;
            withAnimation = animated;
            elements = new List<ElementBase>();
            idCount = 0;
            elementLengthManager = new ElementLengthManager();
            elementMacaronManager = new ElementMacaronManager();
            alphaForeground = 0f;
            alphaBackGround = 1f;
            backgroundTexture = null;
            elementColorCollisionManager = new ElementCollisionColorManager(this);
            // Clearing the static buffer here also empties it for every other live instance, since
            // they all share it.
            fullElements.Clear();
            fullElements.TrimExcess();
        }
        public void Update()
        {
            elementColorCollisionManager.Update();
        }
        /// <summary>
        /// Draws in a fixed back-to-front order. First comes a background fade. Then, on Repaint
        /// events only, it draws the shape meshes, lengths, non-point elements, macarons, ordinary
        /// points with editor labels and target points, and finishes with the foreground overlay.
        /// Later passes cover earlier ones, so target points sit above every other element.
        /// </summary>
        public void Draw()
        {

            // Loaded lazily on the first draw and reused for both overlays.
            if (blackTexture == null) { blackTexture = (Texture2D)Resources.Load("Std/Tex/Simple/Black64"); }
            // Example: alphaBackGround 0.3 paints the overlay at 0.7 opacity under every element.
            if (alphaBackGround < 1f) { DrawScreenWithAlpha(blackTexture, alphaBackGround); }

            if (!drawElement) { return; }
            if (backgroundTexture == null)
            {
                backgroundTexture = SkinManager.Instance.GetSkinBackGround().GetTexBackGround();
            }

            // Element drawing runs only during Repaint; other IMGUI events, such as Layout or
            // input, skip it.
            if (Event.current.type == EventType.Repaint)
            {
                ShapeManager.Instance.Draw();

                if (elementLengthManager.m_DrawLElt) { elementLengthManager.Draw(); }
                for(int i = 0; i < elements.Count; i++ )
                {
                    // These are exact type checks, so subclasses of ElementPoint or ElementMacaron
                    // are drawn here with the other elements.
                    if( (elements[i].GetType()!= typeof(ElementPoint)) && (elements[i].GetType() != typeof(ElementMacaron)) )
                        elements[i].Draw();
                }
                // The macaron manager draws at all times in editor mode, and in play only when its
                // draw flag is on and input is in combo mode.
                if (LevelController.instance.mode == LevelController.Mode.Editor || (elementMacaronManager.m_DrawElt && LevelController.instance.inputMode == LevelController.InputMode.Combo))
                    elementMacaronManager.Draw();

                for(int i = 0; i < elements.Count;i ++)
                {
                    // Non-target points and macarons stored in the top-level list; target points,
                    // completed ones included, are held back for the last pass.
                    if ((elements[i].GetType() == typeof(ElementPoint) && !elements[i].IsTarget() && elements[i].GetState() != ElementBase.State.TargetComplete) || (elements[i].GetType() == typeof(ElementMacaron)))
                    {
                        elements[i].Draw();
                        // In editor mode, a point within 8 units of the mouse shows its ID in a
                        // 100 by 40 label placed at the point.
                        if(LevelController.instance.mode == LevelController.Mode.Editor && Vector2.Distance(((ElementPoint)elements[i]).m_Pos, LevelController.instance.mouseManager.m_CurrentEvt.m_RealPos) < 8)
                        {
                            var rect1 = GUIUtility.AdaptToScreenR(new Rect(((ElementPoint)elements[i]).m_Pos.x, ((ElementPoint)elements[i]).m_Pos.y, 100f, 40f));
                            fontManager.GUILabel(rect1, ((ElementPoint)elements[i]).m_ID, 0, TextAnchor.MiddleCenter);
                        }
                    }
                }


                // Target and completed target points are drawn last so they stay visible above
                // everything drawn before.
                for( int i = 0; i < elements.Count; i ++ )
                {
                    if (elements[i].GetType() == typeof(ElementPoint))
                    {
                        if (elements[i].IsTarget() || elements[i].GetState() == ElementBase.State.TargetComplete)
                        {
                            elements[i].Draw();
                        }
                    }
                }


                // Final overlay: alphaForeground 0 covers the screen completely, and 1 paints
                // nothing.
                DrawScreenWithAlpha(blackTexture, alphaForeground);

                if (showClickedPoint)
                {
                    DrawUtility.DrawPoint(TalreLin.Geometry.Input.MouseController.Instance.m_CurrentEvt.m_MouseStartPos , 5, Color.red, DrawUtility.AdaptMode.No);
                }
            }
        }

        /// <summary>
        /// Paints the texture across the standard screen rectangle with the GUI alpha set to 1
        /// minus _alpha, then restores the previous alpha; only the alpha channel of GUI.color
        /// changes. Example: _alpha 0.25 draws at 0.75 opacity.
        /// </summary>
        public void DrawScreenWithAlpha(Texture2D _tex, float _alpha)
        {
            
            Color lSaveColor = GUI.color;
            float lFadingAlpha = lSaveColor.a;
            lSaveColor.a = 1f - _alpha;
            GUI.color = lSaveColor;

            GUI.DrawTexture(GUIUtility.AdaptToScreenR(ScreenManager.ScreenStandard), _tex);

            lSaveColor.a = lFadingAlpha;
            GUI.color = lSaveColor;
        }

        /// <summary>
        /// Collects top-level elements first, then sub-elements held by cargos, whose state matches
        /// any of the given states; lengths and macarons are not searched.
        /// </summary>
        public List<ElementBase> GetElementsForState(params ElementBase.State[] _astate)
        {
            List<ElementBase> _LRslt = new List<ElementBase>();
            AddToListEltWithState(ref _LRslt, elements, _astate);
            List<ElementBase> _ListSub = GetLSubEltFromCargo();
            AddToListEltWithState(ref _LRslt, _ListSub, _astate);
            return _LRslt;
        }
        /// <summary>
        /// An element is appended once per matching entry in _astate, so a state listed twice
        /// yields duplicate entries, and an empty state array yields nothing.
        /// </summary>
        private void AddToListEltWithState(ref List<ElementBase> _LRslt, List<ElementBase> _List, params ElementBase.State[] _astate)
        {
            for (int i = 0; i < _List.Count; i++)
            {
                for (int j = 0; j < _astate.Length; j++)
                {
                    if (_List[i].GetState() == _astate[j])
                    {
                        _LRslt.Add(_List[i]);
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the top-level list from clones of the given elements, dropping Constructed ones
        /// unless _KeepConstructElt is set. Each clone goes through the full AddElt path, so
        /// cargos, intersections and target checks happen as for any other addition. Only the
        /// top-level list is cleared; lengths and macarons already held by their managers remain.
        /// </summary>
        public void AddStartingElt(List<ElementBase> _Lelt, bool _KeepConstructElt)
        {
            elements.Clear();
            for (int i = 0; i < _Lelt.Count; i++)
            {
                if (_KeepConstructElt || _Lelt[i].GetState() != ElementBase.State.Constructed)
                {
                    var _clone = _Lelt[i].Clone();
                    // AddElt may already have used a counter value to name this clone, so the
                    // rename below takes the next value.
                    AddElt(_clone);
                    // This renames the clone itself, whether or not it was kept in the graph.
                    _clone.SetID(_clone.GetType().Name + (idCount++).ToString());
                }
            }
        }

        /// <summary>
        /// Snapshots the existing points lying within 3 units of the cargo that already holds _EB,
        /// then resets the animation manager's frame. With no such cargo the list is empty, but
        /// InitFrame still runs. FinalizePass0 later withdraws these positions from the animation.
        /// </summary>
        private List<ElementPoint> InitAnimation(ElementBase _EB)
        {
            List<ElementPoint> _lPointTemp = new List<ElementPoint>();
            ElementCargoBase _cargo = GetCargoFromElt(_EB);
            if (_cargo != null)
            {
                _lPointTemp.AddRange(GetLPoint());
                // Removing while iterating forward needs the index stepped back after each
                // removal, or the following point would be skipped.
                for (int i = 0; i < _lPointTemp.Count; i++)
                {
                    if (!_cargo.DoTouch(_lPointTemp[i].m_Pos, 3f))
                    {
                        _lPointTemp.RemoveAt(i); i--; continue;
                    }
                }

            }

            LevelController.instance.animationManager.InitFrame();

            return _lPointTemp;
        }
        private void InitPass()
        {

        }
        /// <summary>
        /// Only lines and points take part. The element is offered to every cargo, and any
        /// acceptance counts as success. A line that no cargo accepts gets a new ElementCargoLine
        /// through its two end points. This still reports success when an equal cargo already
        /// exists, in which case the line itself is stored in no cargo. A point that no cargo
        /// accepts is left to AddPoint.
        /// </summary>
        private bool AddToCargoLine(ElementBase _EB, int _pass)
        {
            bool _NewElemAdded = false;
            if (_EB.GetType().IsSubclassOf(typeof(ElementLineBase)) || _EB.GetType() == typeof(ElementPoint))
            {
                List<ElementCargoBase> _LCargo = GetLCargo();
                for (int i = 0; i < _LCargo.Count; i++)
                {
                    if (_LCargo[i].AddElt(_EB))
                    {
                        _NewElemAdded = true;
                    }
                }
                if (!_NewElemAdded && _EB.GetType() != typeof(ElementPoint))
                {
                    ElementCargoLine _cargo = new ElementCargoLine(((ElementLineBase)_EB).m_P1, ((ElementLineBase)_EB).m_P2);
                    _NewElemAdded = true;
                    // A fresh cargo is seeded with every current point, registered through AddElt
                    // at the next pass, and only then given the line itself.
                    if (!CargotIsPresent(_cargo))
                    {
                        List<ElementPoint> _LPnt = GetLPoint();
                        for (int i = 0; i < _LPnt.Count; i++)
                        {
                            _cargo.AddElt(_LPnt[i]);
                        }
                        // This nested call runs at a higher pass, so it skips InitAnimation and
                        // FinalizePass0 and runs with animation on, the default.
                        AddElt(_cargo, _pass + 1);
                        _cargo.AddElt(_EB);
                    }
                }
            }
            return _NewElemAdded;
        }
        /// <summary>
        /// Stores a point at top level if no point sits at the same place. Points produced at
        /// deeper passes, such as intersection points, are shown minimized in play unless they are
        /// targets or already Constructed; pass-0 points and editor mode keep full size.
        /// </summary>
        private bool AddPoint(ElementBase _EB, int _pass)
        {
            if ((_EB as ElementPoint) != null && AddElt_LL(_EB))
            {
                if (!_EB.IsTarget() && _EB.GetState() != ElementBase.State.Constructed && _pass != 0 && !LevelController.IsInEditorMode())
                {
                    ((ElementPoint)_EB).SetMinimized(true);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Adds to the top-level list only when no element of the same type sits at the same place
        /// anywhere in the full list, targets included, and then names it with the next counter
        /// value.
        /// </summary>
        private bool AddElt_LL(ElementBase _EB)
        {
            bool _OneAdded = false;
            if (!FindIfEltAlreadyExist(_EB, SnapManager.AcceptSnap.All))
            {
                _OneAdded = true;
                elements.Add(_EB);
                elements[elements.Count - 1].SetID(elements[elements.Count - 1].GetType().Name + (idCount++).ToString());
            }
            return _OneAdded;
        }
        /// <summary>
        /// Targets and equilateral triangles produce no intersections. Each intersection point not
        /// already present, with targets ignored, is added at the next pass. A new one is
        /// registered with the animation manager and, when animating, hidden so the animation can
        /// reveal it.
        /// </summary>
        private void Intersection(ElementBase _EB, List<ElementBase> _filtre, int _pass)
        {
            List<ElementBase> _lPnts = new List<ElementBase>();
            if (!_EB.IsTarget() && !(_EB is ElementShapeTriEquil))
            {
                _lPnts.AddRange(ElementGraphFunction.DetectIntersect(this, _EB, _filtre));
            }
            for (int i = 0; i < _lPnts.Count; i++)
            {
                if (_lPnts[i] as ElementPoint != null)
                {
                    if (!FindIfEltAlreadyExist(_lPnts[i], SnapManager.AcceptSnap.NoTarget))
                    {
                        bool _newAddition = AddElt(_lPnts[i], _pass + 1);
                        if (_newAddition)
                        {
                            LevelController.instance.animationManager.AddPnt(((ElementPoint)_lPnts[i]).m_Pos);
                            // withAnimation here holds the outer call's value, because the nested
                            // AddElt restores it before returning.
                            if (withAnimation) { _lPnts[i].m_DrawElt = false; }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs only for pass-0 elements that are not cargos, points or targets. Points touching
        /// the element are queued for animation, minus those snapshotted by InitAnimation. Then
        /// either an animation action is generated, or the result is applied at once: target points
        /// touched within 1 unit advance a stage, and the affected points become visible.
        /// </summary>
        private void FinalizePass0(ElementBase _EB, List<ElementPoint> _LPntTemp, bool _DoTestTarget = true)
        {

            if (!_EB.GetType().IsSubclassOf(typeof(ElementCargoBase)) && _EB.GetType() != typeof(ElementPoint) && !_EB.IsTarget())
            {
                List<ElementPoint> _LPntToRemove = GetLPntOnElt(_EB);

                if (_LPntToRemove != null)
                {
                    for (int i = 0; i < _LPntToRemove.Count; i++)
                    {
                        LevelController.instance.animationManager.AddPnt(_LPntToRemove[i].m_Pos);
                    }
                }

                //Remove points form tempPnt if they're still present
                for (int i = 0; i < _LPntTemp.Count; i++)
                {
                    LevelController.instance.animationManager.RemovePnt(_LPntTemp[i].m_Pos);
                }
                // Areas always take the immediate branch, even with animation on.
                if (withAnimation && !(_EB is ElementArea))
                {
                    LevelController.instance.animationManager.GenerateAction(_EB);
                }
                else
                {

                    LevelController.instance.animationManager.StashAnimation(_EB);
                    List<ElementPoint> _LPnt = GetLPoint();
                    if (_DoTestTarget)
                    {
                        // A target point needs two touches: the first turns Target into Target2,
                        // and a second construction through it turns Target2 into TargetComplete.
                        for (int j = 0; j < _LPnt.Count; j++)
                        {
                            if (_EB.DoTouch(_LPnt[j].m_Pos, 1))
                            {
                                if (_LPnt[j].GetState() == ElementBase.State.Target)
                                {
                                    _LPnt[j].SetState(ElementBase.State.Target2);
                                }
                                else if (_LPnt[j].GetState() == ElementBase.State.Target2)
                                {
                                    _LPnt[j].SetState(ElementBase.State.TargetComplete);
                                }
                                _LPnt[j].m_DrawElt = true;
                            }
                        }
                    }
                    else
                    {
                        // With target testing off, every point is made visible, including those
                        // hidden by Intersection.
                        for (int j = 0; j < _LPnt.Count; j++)
                        {
                            _LPnt[j].m_DrawElt = true;
                        }
                    }
                    // No animation runs in this branch, so the end-of-animation callback is raised
                    // directly.
                    if (LevelController.instance.animationManager.onAnimationEnd != null)
                    {
                        LevelController.instance.animationManager.onAnimationEnd();
                    }
                }

            }
        }

        /// <summary>
        /// For a line that a cargo already owns, queues a highlight action, with argument 5, on
        /// each existing sub-segment covering it; other element kinds are ignored.
        /// </summary>
        private void HighLightElt(ElementBase element)
        {
            if (element is ElementLineBase)
            {
                List<ElementLineBase> _LLineSeg = FindIfElementLineAlreadyExistAndGetElementLine((ElementLineBase)element);
                if (_LLineSeg != null)
                {
                    for (int i = 0; i < _LLineSeg.Count; i++)
                    {
                        LevelController.instance.actionManager.Add(new ActionHighLightElt(_LLineSeg[i], 5));
                    }
                }
            }
        }

        /// <summary>
        /// Main entry for adding an element; returns whether anything was stored or activated.
        /// _pass is 0 for outside callers and rises with each nested addition, and only pass 0
        /// snapshots and finalises animation. _filtre goes to intersection detection, _DoTestTarget
        /// controls target activation, and _DoAnimation replaces withAnimation for this call only.
        /// </summary>
        public bool AddElt(ElementBase _EB, int _pass = 0, List<ElementBase> _filtre = null, bool _DoTestTarget = true, bool _DoAnimation = true)
        {
            if(_EB == null)
            {
                Debug.LogWarning("_EB is null");
                return false;
            }
            // Lengths bypass the graph. Only when the manager accepts one is the event raised, the
            // last stored length named and coloured, and a collision recomputation requested.
            if (_EB as ElementLength != null)
            {

                if (elementLengthManager.AddElement(_EB as ElementLength, false))
                {
                    if (onElementAdded != null) { onElementAdded(); }
                    elementLengthManager.m_LEltLength[elementLengthManager.m_LEltLength.Count - 1].SetID(_EB.GetType().Name + (idCount++).ToString());

                    elementColorCollisionManager.GenerateColorFromID(elementLengthManager.m_LEltLength[elementLengthManager.m_LEltLength.Count - 1]);
                    elementColorCollisionManager.m_ComputeCollision += 1;


                    InitShapeProperties();                    
                    return true;
                }
                return false;
            }
            else if (_EB as ElementMacaron != null)
            {

                // Macarons follow the same path as lengths, through their own manager.
                if (elementMacaronManager.Add(_EB as ElementMacaron))
                {
                    if (onElementAdded != null) { onElementAdded(); }
                    elementMacaronManager.m_LMac[elementMacaronManager.m_LMac.Count - 1].SetID(_EB.GetType().Name + (idCount++).ToString());

                    elementColorCollisionManager.GenerateColorFromID(elementMacaronManager.m_LMac[elementMacaronManager.m_LMac.Count - 1]);
                    elementColorCollisionManager.m_ComputeCollision += 1;


                    InitShapeProperties();                   
                    return true;
                }
                return false;

            }



            // Saved and restored at the end, so nested AddElt calls, which pass the default
            // _DoAnimation of true, leave the flag as this call found it.
            bool _SaveWithAnimation = withAnimation;
            withAnimation = _DoAnimation;
            bool _OneAdded = false;
            // With NoTarget, a target at the same place does not count as existing, so building
            // over a target continues and can activate it.
            bool _AlreadyExist = FindIfEltAlreadyExist(_EB, SnapManager.AcceptSnap.NoTarget);
            if (_AlreadyExist)
            {
                HighLightElt(_EB);
            }
            List<ElementPoint> _LPnt = null;
            // Pass 0 snapshots the points on the element's cargo before anything changes.
            if (_pass == 0) { _LPnt = InitAnimation(_EB); }
            if (_EB != null)
            {
                // Each step runs even if an earlier one succeeded, and any success makes the whole
                // call report success.
                _OneAdded = AddToCargoLine(_EB, _pass);
                if (_DoTestTarget)
                    _OneAdded = TestTargetOnNewElt(_EB) || _OneAdded;
                // For a point, AddPoint has already tried AddElt_LL; if it failed, the second
                // AddElt_LL repeats the same check and also fails.
                _OneAdded = (AddPoint(_EB, _pass) || AddElt_LL(_EB)) || _OneAdded;

                // Intersections are computed whether or not the element was new.
                Intersection(_EB, _filtre, _pass);

                if (_pass == 0)
                {
                    // Finalisation, the event and the collision request happen only for an element
                    // that is new at pass 0; deeper passes leave them to the outermost call.
                    if (_OneAdded && !_AlreadyExist)
                    {
                        FinalizePass0(_EB, _LPnt, _DoTestTarget);
                        if (onElementAdded != null) { onElementAdded(); }
                        if (_EB as ElementShapeBase != null)
                        {
                            elementColorCollisionManager.m_ComputeCollision += 1;
                        }
                    }
                }

            }
            withAnimation = _SaveWithAnimation;
            if (_OneAdded)
            {
                // Looks up the stored element of the same type at the same place and colours that
                // one; if none is found, nothing is coloured.
                ElementBase _eltAdded = FindIfEltAlreadyExistAndGetElt(_EB);
                if(_eltAdded != null)
                elementColorCollisionManager.GenerateColorFromID(_eltAdded);


                // Runs after every successful addition at any pass, so combo filters, shape
                // actions and help progress are refreshed for nested additions too.
                ComboManager.instance.contextManager.RefreshFiltre();
                InitShapeProperties();

                if (LevelController.instance.helpManager.mode == HelpManager.HelpManagerMode.HpPlay)
                {
                    LevelController.instance.helpManager.player.UpdateRuleDone();
                }
            }
            return _OneAdded;
        }

        /// <summary>
        /// True when any existing cargo occupies the same place as _cargo, as judged by the cargos'
        /// own IsSamePlace.
        /// </summary>
        public bool CargotIsPresent(ElementCargoBase _cargo)
        {
            List<ElementCargoBase> _LCargo = GetLCargo();
            for (int i = 0; i < _LCargo.Count; i++)
            {
                if (_LCargo[i].IsSamePlace(_cargo))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Raises onElementAdded without adding anything.
        /// </summary>
        public void TestElementAddes()
        {
            if (onElementAdded != null)
            {
                onElementAdded();
            }
        }

        /// <summary>
        /// Scans the top-level elements. Cargos test the element against their own contents, and
        /// the first cargo that reports a hit ends the scan. A non-cargo target at the same place
        /// reports a hit, but only circle targets change state here: they become TargetComplete and
        /// take the new circle's first point.
        /// </summary>
        public bool TestTargetOnNewElt(ElementBase element)
        {
            bool _OneActivated = false;
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i].GetType().IsSubclassOf(typeof(ElementCargoBase)))
                {
                    if (((ElementCargoBase)elements[i]).TestTargetOnNewElt(element))
                    {
                        _OneActivated = true;
                        break;
                    }
                }
                else
                {
                    if (elements[i].IsTarget())
                    {
                        if (elements[i].IsSamePlace(element))
                        {
                            if (elements[i] as ElementCircle != null)
                            {
                                elements[i].SetState(ElementBase.State.TargetComplete);
                                ((ElementCircle)elements[i]).m_FirstPntOnCircle = ((ElementCircle)element).m_FirstPntOnCircle;
                            }
                            _OneActivated = true;

                        }

                    }
                }
            }
            return _OneActivated;
        }

        /// <summary>
        /// Searches the full list (top-level elements, cargo sub-elements, lengths and macarons)
        /// for an element of identical type at the same place; with NoTarget, target elements are
        /// skipped. Each cargo in the list is also asked, so a match it holds under its own rules
        /// counts too. The loop reads the shared static buffer.
        /// </summary>
        public bool FindIfEltAlreadyExist(ElementBase element, SnapManager.AcceptSnap _AcceptedState = SnapManager.AcceptSnap.All)
        {
            List<ElementBase> di = GetFullElements();
            for (int i = 0; i < di.Count; i++)
            {
                if (di[i].GetType() == element.GetType())
                {
                    if (_AcceptedState == SnapManager.AcceptSnap.All || !di[i].IsTarget())
                    {
                        if (element.IsSamePlace(di[i]))
                        {
                            return true;
                        }
                    }
                }
                if (di[i].GetType().IsSubclassOf(typeof(ElementCargoBase)))
                {
                    if (((ElementCargoBase)di[i]).FindIfEltAlreadyExist(element, _AcceptedState))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the first match in full-list order: top-level elements, then cargo sub-elements,
        /// lengths and macarons. With _SameType false, an element of any type at the same place
        /// matches.
        /// </summary>
        public ElementBase FindIfEltAlreadyExistAndGetElt(ElementBase element, bool _SameType = true)
        {
            List<ElementBase> di = GetFullElements();
            for (int i = 0; i < di.Count; i++)
            {
                if (!_SameType || di[i].GetType() == element.GetType())
                {
                    if (element.IsSamePlace(di[i]))
                    {
                        return di[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Same as FindIfEltAlreadyExistAndGetElt but skips the sub-elements held inside cargos;
        /// top-level cargos, lengths and macarons are still searched.
        /// </summary>
        public ElementBase FindIfEltAlreadyExistAndGetEltNoLine(ElementBase element, bool _SameType = true)
        {
            List<ElementBase> di = GetFullElements(false);
            for (int i = 0; i < di.Count; i++)
            {
                if (!_SameType || di[i].GetType() == element.GetType())
                {
                    if (element.IsSamePlace(di[i]))
                    {
                        return di[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the sub-segments from the first cargo that owns the line, or null instead of an
        /// empty list when no cargo does. Every cargo is treated as an ElementCargoLine here.
        /// </summary>
        public List<ElementLineBase> FindIfElementLineAlreadyExistAndGetElementLine(ElementLineBase element)
        {
            List<ElementCargoBase> _LCargo = GetLCargo();
            List<ElementLineBase> _LRslt =  new List<ElementLineBase>();
            for (int i = 0; i < _LCargo.Count; i++)
            {
                if (((ElementCargoLine)_LCargo[i]).EltOwnToMe(element))
                {
                    _LRslt.AddRange(((ElementCargoLine)_LCargo[i]).GetLSubSegFromSeg(element));
                    break;
                }
            }

            if(_LRslt.Count > 0) { return _LRslt; }
            return null;
        }
        /// <summary>
        /// Scans top-level points and moves _PDst and DistMin to the closest point within the
        /// incoming DistMin; ties go to the later point because the test is &lt;=. Example: DistMin
        /// 10 with points at distances 6 and 4 leaves DistMin at 4 and returns true. With no point
        /// within 10, both refs stay as they were and the method returns false.
        /// </summary>
        public bool FindNearestPnt(ref Vector2 _PDst, Vector2 _P1, ref float DistMin)
        {
            float TestDist;
            bool _Found = false;
            for (int i = 0; i < elements.Count; i++)
            {
                ElementBase property = elements[i];

                if (property is ElementPoint)
                {
                    ElementPoint prop = (ElementPoint)property;
                    TestDist = Vector2.Distance(prop.m_Pos, _P1);
                    if (TestDist <= DistMin)
                    {
                        _PDst = prop.m_Pos;
                        DistMin = TestDist;
                        _Found = true;
                    }
                }
            }
            return _Found;
        }

        #region GET

        /// <summary>
        /// Searches top-level points only; other kinds and cargo sub-elements with the same ID are
        /// not matched.
        /// </summary>
        public ElementPoint GetPointByID(string _Id)
        {
            for(int i = 0; i < elements.Count ;i ++)
            {
                if(elements[i] is ElementPoint && elements[i].m_ID == _Id)
                {
                    return (ElementPoint)elements[i];
                }
            }
            
            return null;
        }
        /// <summary>
        /// Searches the full list, including cargo sub-elements, lengths and macarons, and returns
        /// the first ID match.
        /// </summary>
        public ElementBase GetEltByID(string _ID)
        {
            List<ElementBase> _LElt = GetFullElements(true);
            for (int i = 0; i < _LElt.Count; i++)
            {
                if (_LElt[i].m_ID == _ID)
                {
                    return _LElt[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the top-level points within 1 unit of the element, or null for a null element;
        /// null entries in the point list are kept.
        /// </summary>
        public List<ElementPoint> GetLPntOnElt(ElementBase element)
        {
            if (element != null)
            {
                List<ElementPoint> _LRslt = GetLPoint();
                for (int i = 0; i < _LRslt.Count; i++)
                {
                    if (_LRslt[i] == null)
                    {
                        continue;
                    }
                    if (!element.DoTouch(_LRslt[i].m_Pos, 1f))
                    {
                        _LRslt.RemoveAt(i); i--; continue;
                    }
                }
                return _LRslt;
            }
            return null;
        }

        /// <summary>
        /// Adds this graph's non-cargo elements, including cargo sub-elements, lengths and
        /// macarons, to another manager with that manager's animation turned off, then restores its
        /// flag. Cargos are skipped because the target's AddElt builds cargos from the lines.
        /// </summary>
        public void CopyEltToGraph(ElementGraphManager graphManager)
        {
            bool _WithAnimationSave = graphManager.withAnimation;
            graphManager.withAnimation = false;
            // Copied out of the shared static buffer because the target's AddElt calls
            // GetFullElements, and the buffer is shared across instances, so it would be cleared
            // mid-loop.
            List<ElementBase> _LLst = new List<ElementBase>(GetFullElements(true));
            for (int i = 0; i < _LLst.Count; i++)
            {
                if (!_LLst[i].GetType().IsSubclassOf(typeof(ElementCargoBase)))
                    graphManager.AddElt(_LLst[i]);
            }
            graphManager.withAnimation = _WithAnimationSave;
        }

        /// <summary>
        /// Clears the top-level list, the length manager and the character manager, and restarts ID
        /// numbering at 0.
        /// </summary>
        public void Reset()
        {
            elementLengthManager.Reset();
            elements.Clear();
            ElementCharacterManager.Instance.Reset();
            idCount = 0;
        }
        /// <summary>
        /// Counts top-level elements and lengths only, matching the index space of GetElt.
        /// </summary>
        public int GetEltCount()
        {
            return elements.Count + elementLengthManager.m_LEltLength.Count;
        }
        /// <summary>
        /// Indexes top-level elements first, then lengths. Example: with 5 elements and 3 lengths,
        /// index 6 returns the second length and any index of 8 or more returns null. Macarons and
        /// cargo sub-elements cannot be reached this way.
        /// </summary>
        public ElementBase GetElt(int _which)
        {
            if (_which < 0)
            {
                return null;
            }
            int _EltBefore = 0;
            int _EltAdress = elements.Count;
            if (_which < _EltAdress)
            {
                return elements[_which];
            }
            _EltBefore = _EltAdress;
            _EltAdress += elementLengthManager.m_LEltLength.Count;
            if (_which < _EltAdress)
            {
                return elementLengthManager.m_LEltLength[_which - _EltBefore];
            }
            _EltBefore = _EltAdress;
            return null;
        }
        /// <summary>
        /// Each cargo appends its existing sub-elements to one shared result list, in cargo order.
        /// </summary>
        public List<ElementBase> GetLSubEltFromCargo()
        {
            List<ElementBase> _LRslt = new List<ElementBase>();
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i].GetType().IsSubclassOf(typeof(ElementCargoBase)))
                {
                    ((ElementCargoBase)elements[i]).AddToListExistingSubElt(ref _LRslt);
                }
            }
            return _LRslt;
        }
        /// <summary>
        /// IsSubclassOf matches only derived cargo types, not ElementCargoBase itself; the same
        /// test is used throughout this class.
        /// </summary>
        public List<ElementCargoBase> GetLCargo()
        {
            List<ElementCargoBase> _LRslt = new List<ElementCargoBase>();
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i].GetType().IsSubclassOf(typeof(ElementCargoBase)))
                {
                    _LRslt.Add((ElementCargoBase)elements[i]);
                }
            }
            return _LRslt;
        }
        /// <summary>
        /// An exact type match, so subclasses of ElementPoint are left out; GetLCircle works the
        /// same way.
        /// </summary>
        public List<ElementPoint> GetLPoint()
        {
            List<ElementPoint> _LRslt = new List<ElementPoint>();
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i].GetType() == typeof(ElementPoint))
                {
                    _LRslt.Add((ElementPoint)elements[i]);
                }
            }
            return _LRslt;
        }
        /// <summary>
        /// Finds a top-level circle whose center and radius both match within EqualityUtility's
        /// tolerances, or returns null.
        /// </summary>
        public ElementCircle GetLCircle(Vector2 _center, float _radius)
        {
            List<ElementCircle> _LCircle = GetLCircle();
            for (int i = 0; i < _LCircle.Count; i++)
            {
                if (EqualityUtility.AreSamePoint(_LCircle[i].m_Center, _center))
                {
                    if (EqualityUtility.AreSameLength(_LCircle[i].m_Radius, _radius))
                    {
                        return _LCircle[i];
                    }
                }
            }
            return null;
        }
        public List<ElementCircle> GetLCircle()
        {
            List<ElementCircle> _LRslt = new List<ElementCircle>();
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i].GetType() == typeof(ElementCircle))
                {
                    _LRslt.Add((ElementCircle)elements[i]);
                }
            }
            return _LRslt;
        }

        /// <summary>
        /// Uses a cast test, so every subclass of ElementAngleBase counts.
        /// </summary>
        public List<ElementAngleBase> GetLAngle()
        {
            List<ElementAngleBase> _LRslt = new List<ElementAngleBase>();
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i] as ElementAngleBase != null)
                {
                    _LRslt.Add((ElementAngleBase)elements[i]);
                }
            }
            return _LRslt;
        }
        public int GetNbAngle()
        {
            int _count = 0;
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i] as ElementAngleBase != null)
                {
                    _count++;
                }
            }
            return _count;
        }
        /// <summary>
        /// Matches an angle at Pt whose two arms each align with one of the two given directions,
        /// in either order, so (B,A,C) and (C,A,B) find the same angle.
        /// </summary>
        public ElementAngleBase GetAngle(Vector2 Pt, Vector2 PtBefore, Vector2 PtAfter)
        {
            List<ElementAngleBase> _LRslt = GetLAngle();
            Vector2 _Seg1 = PtBefore - Pt;
            Vector2 _Seg2 = PtAfter - Pt;
            for (int i = 0; i < _LRslt.Count; i++)
            {
                if (EqualityUtility.AreSamePoint(_LRslt[i].m_Pnt, Pt))
                {
                    if (EqualityUtility.AreSameDirection(_LRslt[i].m_Seg1, _Seg1) || EqualityUtility.AreSameDirection(_LRslt[i].m_Seg1, _Seg2))
                    {
                        if (EqualityUtility.AreSameDirection(_LRslt[i].m_Seg2, _Seg1) || EqualityUtility.AreSameDirection(_LRslt[i].m_Seg2, _Seg2))
                        {
                            return _LRslt[i];
                        }
                    }
                }
            }
            return null;
        }
        public List<ElementShapeTriBase> GetLTriangle()
        {
            List<ElementShapeTriBase> _LRslt = new List<ElementShapeTriBase>();
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i] as ElementShapeTriBase != null)
                {
                    _LRslt.Add((ElementShapeTriBase)elements[i]);
                }
            }
            return _LRslt;
        }
        /// <summary>
        /// Includes segments held inside cargos as well as top-level ones.
        /// </summary>
        public List<ElementLineSegment> GetLLineSegment()
        {
            List<ElementLineSegment> _LRslt = new List<ElementLineSegment>();
            List<ElementBase> _LElt = new List<ElementBase>();
            _LElt.AddRange(elements);
            _LElt.AddRange(GetLSubEltFromCargo());
            for (int i = 0; i < _LElt.Count; i++)
            {
                if (_LElt[i] as ElementLineSegment != null)
                {
                    _LRslt.Add((ElementLineSegment)_LElt[i]);
                }
            }
            return _LRslt;
        }
        /// <summary>
        /// Returns top-level points sorted by x, then by y, by insertion: each point goes before
        /// the first existing entry that is not smaller than it. Example: (3,1), (1,5), (1,2) give
        /// (1,2), (1,5), (3,1). Points at equal positions are all kept, with the later one placed
        /// first. NoTarget leaves targets out.
        /// </summary>
        public List<ElementPoint> GetTriLPoint(SnapManager.AcceptSnap _snap = SnapManager.AcceptSnap.All)
        {
            List<ElementPoint> _LRslt = new List<ElementPoint>();
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i].GetType() == typeof(ElementPoint))
                {
                    if ( _snap == SnapManager.AcceptSnap.All || !elements[i].IsTarget())
                    {
                        ElementPoint pt = ((ElementPoint)elements[i]);
                        int _toRemove = -1;
                        for (int j = 0; j < _LRslt.Count; j++)
                        {
                            if (pt.m_Pos.x < _LRslt[j].m_Pos.x
                                || (pt.m_Pos.x == _LRslt[j].m_Pos.x && pt.m_Pos.y < _LRslt[j].m_Pos.y)
                                || (pt.m_Pos.x == _LRslt[j].m_Pos.x && pt.m_Pos.y == _LRslt[j].m_Pos.y))
                            {
                                _toRemove = j;
                                break;
                            }
                        }
                        if (_toRemove == -1)
                        {
                            _LRslt.Add(pt);
                        }
                        else { _LRslt.Insert(_toRemove, pt); }
                    }

                }
            }
            return _LRslt;
        }
        /// <summary>
        /// Delegates to the snap manager with an infinite radius around the origin, so distance
        /// does not limit the result.
        /// </summary>
        public List<ElementBase> GetElementFromType(params string[] types)
        {
            return LevelController.instance.snapManager.GetSnapElements(Vector2.zero, float.PositiveInfinity, SnapManager.AcceptSnap.All, types);
        }

        /// <summary>
        /// Filters the full list, cargo sub-elements included, by runtime type, so base classes and
        /// interfaces work as well as concrete types.
        /// </summary>
        public List<T> GetElementFromType<T>()
        {
            List<ElementBase> _LElt = GetFullElements();
            List<T> _LRslt = new List<T>();
            for (int i = 0; i < _LElt.Count; i++)
            {
                if (_LElt[i] is T)
                {
                    _LRslt.Add(Encode<T>(_LElt[i]));
                }
            }
            return _LRslt;
        }

        /// <summary>
        /// Casts after a type check and throws with the type name when the object does not match.
        /// </summary>
        private T Encode<T>(object _obj)
        {
            if (_obj is T)
            {
                return (T)_obj;
            }
            throw new Exception("Obj is not : " + typeof (T));
        }

        /// <summary>
        /// Logs the ToString output of each cargo.
        /// </summary>
        public void DebugInfo()
        {
            List<ElementCargoBase> _LCargo = GetLCargo();
            for (int i = 0; i < _LCargo.Count; i++)
            {
                Debug.Log(_LCargo[i].ToString());
            }
        }
        /// <summary>
        /// Snaps _pos to a point within 0.1 through AffinePnt, then requires exact equality, so a
        /// position farther than 0.1 from every point returns null.
        /// </summary>
        public ElementPoint GetPoint(Vector2 _pos)
        {
            Vector2 _aff = AffinePnt(_pos);
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i].GetType() == typeof(ElementPoint))
                {
                    var _point = elements[i] as ElementPoint;
                    if (_point.m_Pos == _aff)
                    {
                        return _point;
                    }
                }
            }
            return null;
        }
        #endregion GET
        /// <summary>
        /// Moving the element to the end makes it draw last within its pass in Draw; points still
        /// keep their own later passes.
        /// </summary>
        public void DrawOnTop(ElementBase element)
        {
            elements.Remove(element);
            elements.Add(element);
        }
        /// <summary>
        /// Releases the element's skin, character and shape actions first. Lengths and macarons go
        /// to their managers and return early, and a length always reports true. Any other element
        /// is removed from every cargo, and then every top-level element at the same place is
        /// removed. When anything was removed, its skin is destroyed and, if requested, all meshes
        /// are rebuilt.
        /// </summary>
        public bool RemoveElt(ElementBase element , bool _resetAllSkin = true)
        {
            if(element.m_SkinBase != null)
            {
                element.m_SkinBase.Kill();
            }

            if(element.GetCharacter() != null)
            {
                ElementCharacterManager.Instance.RemoveCharacter(element.GetCharacter());
            }


            if(element is ElementShapeBase)
            {
                RemoveShapeActProper((ElementShapeBase)element);
            }



            if (element as ElementLength != null)
            {
                elementLengthManager.RemoveElement(element as ElementLength);
                return true;
            }
            if(element as ElementMacaron != null)
            {
                return elementMacaronManager.RemoveElt((ElementMacaron)element);
            }

            bool _removedOne = false;
            for (int j = 0; j < elements.Count; j++)
            {
                if (elements[j].GetType().IsSubclassOf(typeof(ElementCargoBase)))
                {
                    if (((ElementCargoBase)elements[j]).RemoveElt(element))
                    {
                        _removedOne = true;
                    }
                }
            }
            for (int j = 0; j < elements.Count; j++)
            {
                // Stepping the index back after RemoveAt keeps the next element from being
                // skipped; no type check is made here, so more than one entry can be removed.
                if (elements[j].IsSamePlace(element))
                {
                    elements.RemoveAt(j);
                    _removedOne = true;
                    j--;
                }
            }

            if (_removedOne)
            {
                element.DestroySkin();
            }



            // ResetEltMesh clears ShapeManager and resets every skin, so its cost grows with the
            // whole graph rather than with the removed element.
            if (_removedOne&& _resetAllSkin)
            {
                ResetEltMesh();
            }

            return _removedOne;
        }
        /// <summary>
        /// Refills the static buffer with top-level elements, then cargo sub-elements if asked,
        /// then lengths and macarons, and returns that same buffer. A caller that keeps the result
        /// across another call, or adds elements while iterating over it, must copy it first, as
        /// CopyEltToGraph does.
        /// </summary>
        public List<ElementBase> GetFullElements(bool _subCargoElt = true)
        {
            fullElements.Clear();

            var senderCount = elements.Count + elementLengthManager.m_LEltLength.Count + elementMacaronManager.m_LMac.Count;

            // Capacity is reset to the expected size only when it is off by more than 5, which
            // avoids reallocating on small changes. Example: capacity 40 with 12 expected shrinks
            // to 12. Cargo sub-elements are not counted in the estimate, so AddRange may still
            // grow the buffer.
            if (Mathf.Abs(fullElements.Capacity - senderCount) > 5)
            {
                fullElements.Capacity = senderCount;
            }

            fullElements.AddRange(elements);

            if (_subCargoElt)
            {
                fullElements.AddRange(GetLSubEltFromCargo());
            }
            
            for (int i = 0; i < elementLengthManager.m_LEltLength.Count; i++)
            {
                fullElements.Add(elementLengthManager.m_LEltLength[i]);
            }

            for (int i = 0; i < elementMacaronManager.m_LMac.Count; i++)
            {
                fullElements.Add(elementMacaronManager.m_LMac[i]);
            }
            return fullElements;
        }

        /// <summary>
        /// Returns a fresh list rather than the shared buffer, without cargo sub-elements.
        /// </summary>
        public List<ElementBase> GetTopElements()
        {
            List<ElementBase> _LRslt = new List<ElementBase>();
            _LRslt.AddRange(elements);
            for (int i = 0; i < elementLengthManager.m_LEltLength.Count; i++)
            {
                _LRslt.Add(elementLengthManager.m_LEltLength[i]);
            }

            for (int i = 0; i < elementMacaronManager.m_LMac.Count; i++)
            {
                _LRslt.Add(elementMacaronManager.m_LMac[i]);
            }
            return _LRslt;
        }

        /// <summary>
        /// Removes cargos in place from the shared buffer and returns it, so the result is
        /// overwritten by the next GetFullElements call.
        /// </summary>
        public List<ElementBase> GetAllElementsNoCargo()
        {
            List<ElementBase> _LElt = GetFullElements(true);
            for (int i = 0; i < _LElt.Count; i++)
            {
                if (_LElt[i] is ElementCargoBase)
                {
                    _LElt.RemoveAt(i);
                    i--;
                }
            }
            return _LElt;
        }

        /// <summary>
        /// Maps each group ID found among non-cargo elements to a count that starts at 0 on its
        /// first occurrence, so the value is the number of occurrences minus one; GetAvailableGroup
        /// only checks which keys are present.
        /// </summary>
        private Dictionary<int, int> CountGroupOccurence()
        {
            List<ElementBase> _LElt = GetAllElementsNoCargo();
            Dictionary<int, int> _DCountGrp = new Dictionary<int, int>();
            for (int i = 0; i < _LElt.Count; i++)
            {
                ElementBase _elt = _LElt[i];
                if (_DCountGrp.ContainsKey(_elt.m_GroupID))
                {
                    _DCountGrp[_elt.m_GroupID] += 1;
                }
                else
                {
                    _DCountGrp[_elt.m_GroupID] = 0;
                }
            }
            return _DCountGrp;
        }
        /// <summary>
        /// Returns an unused group ID, starting each block of 10 at a random offset. MaxGroup 32
        /// divided by 10 gives 3 blocks, so the IDs tried run from 0 to 29. Example: offset 7 tries
        /// 7, 8, 9, then 0 to 6, then 17, 18, 19, 10 to 16, and so on. Returns -1 when all 30 are
        /// in use.
        /// </summary>
        public int GetAvailableGroup()
        {

            Dictionary<int, int> _DCountGrp = CountGroupOccurence();
            int sizeOfSmallSegment = 10;
            int _posComputation = UnityEngine.Random.Range(0, sizeOfSmallSegment);
            int nbOfSegment = MaxGroup / sizeOfSmallSegment;
            for(int i = 0; i < nbOfSegment; i ++)
            {
                for(int j = 0; j < sizeOfSmallSegment; j ++)
                {
                    int _group = ((_posComputation + j) % sizeOfSmallSegment) + i * sizeOfSmallSegment;
                    if(!_DCountGrp.ContainsKey(_group))
                    {
                        return _group % MaxGroup;
                    }
                }
            }
            Debug.Log("No more Available Groups!!!!");
            return -1;
        }

        /// <summary>
        /// Clears all shape meshes, then for every element in the full list stamps the current
        /// time, makes it visible and, except for points, resets its skin.
        /// </summary>
        public void ResetEltMesh()
        {
            List<ElementBase> _LElt = new List<ElementBase>();
            _LElt = GetFullElements(true);

            ShapeManager.Instance.ClearAll();
            for (int i = 0; i < _LElt.Count; i++)
            {
                _LElt[i].m_TimeStamp = Time.time;
                _LElt[i].m_DrawElt = true;
                if (!(_LElt[i] is ElementPoint))
                {
                    _LElt[i].ResetSkin();
                }
            }
        }

        /// <summary>
        /// Feeds every top-level point to every cargo first, so each cargo holds its points before
        /// its own second pass runs with this manager.
        /// </summary>
        public void DeserializeSecondPass()
        {
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i] is ElementPoint)
                {
                    for (int j = 0; j < elements.Count; j++)
                    {
                        if (elements[j] is ElementCargoBase)
                        {
                            ((ElementCargoBase)elements[j]).AddElt(elements[i]);
                        }
                    }
                }
            }
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i] is ElementCargoBase)
                {
                    ((ElementCargoBase)elements[i]).DeserializeSecondPass(this);
                }
            }
        }

        /// <summary>
        /// Returns the first cargo that contains the element, or null.
        /// </summary>
        public ElementCargoBase GetCargoFromElt(ElementBase element)
        {
            List<ElementCargoBase> _LCargo = GetLCargo();
            for (int i = 0; i < _LCargo.Count; i++)
            {
                if (_LCargo[i].ContainElt(element))
                {
                    return _LCargo[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Appends matching cargo lines to the given list without clearing it, and creates the list
        /// if it is null.
        /// </summary>
        public void GetCargoLineFromPnt(ElementPoint _pnt, ref List<ElementCargoLine> _lCargo)
        {
            if (_lCargo == null) { _lCargo = new List<ElementCargoLine>(); }
            List<ElementCargoBase> _LCargo = GetLCargo();
            for (int i = 0; i < _LCargo.Count; i++)
            {
                if (_LCargo[i] is ElementCargoLine)
                {
                    if (_LCargo[i].ContainElt(_pnt))
                    {
                        _lCargo.Add((ElementCargoLine)_LCargo[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an adjacency map from point IDs to the IDs of points joined to them by an
        /// existing segment along a shared cargo line. A non-empty filter restricts both the
        /// starting points and their neighbours to exact positions in the filter.
        /// </summary>
        public void GenerateVoisin(ref Dictionary<string, List<string>> _Result, List<Vector2> _lPnFiltre = null)
        {
            List<ElementPoint> _LPnt = GetLPoint();
            if (_lPnFiltre != null && _lPnFiltre.Count > 0)
            {
                for (int i = 0; i < _LPnt.Count; i++)
                {
                    if (!FiltreContainPnt(_lPnFiltre, _LPnt[i])) { _LPnt.RemoveAt(i);  i--; }
                }
            }
            for (int i = 0; i < _LPnt.Count; i++)
            {
                GenerateVoisin(_LPnt[i], ref _Result, _lPnFiltre);
            }
        }
        /// <summary>
        /// Adds the neighbours of _pnt: on each cargo line through it, every other point counts
        /// when the segment between the two is contained in the cargo. The reverse link is added
        /// only if the neighbour already has an entry; otherwise it appears only when that
        /// neighbour is processed itself. An empty, non-null filter rejects every neighbour.
        /// </summary>
        public void GenerateVoisin(ElementPoint _pnt, ref Dictionary<string, List<string>> _Result, List<Vector2> _lPnFiltre = null)
        {
            if (!_Result.ContainsKey(_pnt.m_ID))
            {
                _Result.Add(_pnt.m_ID, new List<string>());
            }
            List<ElementCargoLine> _LCargoLine = new List<ElementCargoLine>();
            GetCargoLineFromPnt(_pnt, ref _LCargoLine);
            // One probe segment is reused, with its end points overwritten for each candidate.
            ElementLineSegment _Seg = new ElementLineSegment { };
            for (int i = 0; i < _LCargoLine.Count; i++)
            {
                for (int j = 0; j < _LCargoLine[i].GetNbPoint(); j++)
                {
                    _Seg.m_P1 = _pnt.m_Pos;
                    ElementPoint _pnt2 = _LCargoLine[i].GetPoint(j);
                    if (_pnt2.m_ID != _pnt.m_ID)
                    {
                        if (FiltreContainPnt(_lPnFiltre, _pnt2))
                        {
                            _Seg.m_P2 = _pnt2.m_Pos;
                            // Neighbour IDs come from GetPoint on the neighbour's position, that
                            // is, from the top-level point at that spot.
                            if (_LCargoLine[i].ContainElt(_Seg) && !_Result[_pnt.m_ID].Contains(GetPoint(_pnt2.m_Pos).m_ID))
                            {
                                _Result[_pnt.m_ID].Add(GetPoint(_pnt2.m_Pos).m_ID);
                                if (_Result.ContainsKey(_pnt2.m_ID))
                                {
                                    if (!_Result[_pnt2.m_ID].Contains(_pnt.m_ID))
                                    {
                                        _Result[_pnt2.m_ID].Add(_pnt.m_ID);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null filter accepts every point; otherwise the coordinates must match exactly, with no
        /// tolerance.
        /// </summary>
        private bool FiltreContainPnt(List<Vector2> _lPnFiltre, ElementPoint _pnt)
        {
            if (_lPnFiltre == null)
            {
                return true;
            }
            for (int j = 0; j < _lPnFiltre.Count; j++)
            {
                if (_lPnFiltre[j].x == _pnt.m_Pos.x && _lPnFiltre[j].y == _pnt.m_Pos.y)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a Constructed probe line through _pos and _pos plus ten times _dir, and returns
        /// the first cargo line in the full list that owns it, or null.
        /// </summary>
        public ElementCargoLine GetCargoLineFromPntDirection(Vector2 _pos, Vector2 _dir)
        {
            ElementLine _line = new ElementLine(_pos, _pos + _dir * 10, ElementBase.State.Constructed);
            List<ElementCargoLine> _cargo = new List<ElementCargoLine>();
            _cargo = GetElementFromType<ElementCargoLine>();
            for (int i = 0; i < _cargo.Count; i++)
            {
                if (_cargo[i].EltOwnToMe(_line))
                {
                    return _cargo[i];
                }
            }
            return null;
        }

        /// <summary>
        /// On the cargo line through the snapped position in that direction, finds a non-target
        /// line within 10 units whose direction from _pos matches _dir within _epsilon, where -1
        /// stands for the default of 0.001. Lines that give a zero direction are skipped.
        /// </summary>
        public ElementLineBase GetSubSegFromPntDir(Vector2 _pos, Vector2 _dir, float _epsilon = -1)
        {
            Vector2 _affinePos = AffinePnt(_pos);
            ElementCargoLine _cargo = GetCargoLineFromPntDirection(_affinePos, _dir);
            if (_cargo != null)
            {

                List<ElementBase> _LElt = _cargo.GetLEltFromPos(_affinePos, 10, SnapManager.AcceptSnap.NoTarget);
                for (int i = 0; i < _LElt.Count; i++)
                {
                    if (_LElt[i] as ElementLineBase != null)
                    {
                        ElementLineBase _line = (ElementLineBase)_LElt[i];
                        Vector2 _direc = _line.GetDirection(_pos);
                        if (_epsilon == -1) { _epsilon = 0.001f; }
                        if (_direc != Vector2.zero && EqualityUtility.AreSameDirection(_direc, _dir, _epsilon))
                        {
                            return _line;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when the angle's vertex is an existing point and both arm directions lie on cargo
        /// lines that carry sub-segments leaving the vertex both along and against each arm. That
        /// means both lines pass through the vertex, so the vertically opposite angle is formed.
        /// </summary>
        public bool OppositeAngle(ElementAngleBase _angle)
        {
            Vector2 _pos = AffinePnt(_angle.m_Pnt);
            if (GetPoint(_pos) != null)
            {
                ElementCargoLine _cargo1 = GetCargoLineFromPntDirection(_pos, _angle.m_Seg1);
                ElementCargoLine _cargo2 = GetCargoLineFromPntDirection(_pos, _angle.m_Seg2);
                if (_cargo1 != null && _cargo2 != null)
                {
                    {
                        if (_cargo1.GetSubSegFromPntDir(_pos, _angle.m_Seg1) != null && _cargo2.GetSubSegFromPntDir(_pos, _angle.m_Seg2) != null)
                        {
                            if (_cargo1.GetSubSegFromPntDir(_pos, _angle.m_Seg1 * -1) != null && _cargo2.GetSubSegFromPntDir(_pos, _angle.m_Seg2 * -1) != null)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Snaps a position to the nearest top-level point when that point is closer than 0.1;
        /// otherwise returns the position unchanged. Example: a point at (10,10) snaps (10.05,10)
        /// to (10,10) but leaves (10.5,10) as it is. Points 3000 or more units away are never
        /// considered.
        /// </summary>
        public Vector2 AffinePnt(Vector2 _pos)
        {
            List<ElementPoint> pnts = GetLPoint();
            float _dist = 3000f;
            Vector2 _save = Vector2.zero;
            for (int i = 0; i < pnts.Count; i++)
            {
                if (Vector2.Distance(pnts[i].m_Pos, _pos) < _dist)
                {
                    _save = pnts[i].m_Pos;
                    _dist = Vector2.Distance(pnts[i].m_Pos, _pos);
                }
            }
            if (_dist < 0.1f)
            {
                return _save;
            }
            return _pos;
        }

        public List<ElementPoint> GetLPointFromCargo(ElementCargoLine _cargo)
        {
            return _cargo.GetLPoint();
        }

        /// <summary>
        /// Keeps the points of the first cargo that every other cargo also contains, matched by
        /// position. Null or empty input gives an empty list, and a single cargo gives all of its
        /// points.
        /// </summary>
        public List<ElementPoint> GetLPointFromCargo(params ElementCargoLine[] _cargo)
        {
            List<ElementPoint> _Lrslt = new List<ElementPoint>();
            if (_cargo != null && _cargo.Length > 0)
            {
                _Lrslt.AddRange(_cargo[0].GetLPoint());
                for (int i = 0; i < _Lrslt.Count; i++)
                {
                    bool _inEveryCargo = true;
                    for (int j = 1; j < _cargo.Length; j++)
                    {
                        if (!_cargo[j].ContainPnt(_Lrslt[i].m_Pos))
                        {
                            _inEveryCargo = false;
                        }
                    }
                    if (!_inEveryCargo)
                    {
                        { _Lrslt.RemoveAt(i); i--; }
                    }
                }
            }
            return _Lrslt;
        }

        /// <summary>
        /// Resolves each segment's end points to graph points, keeping first-seen order and
        /// dropping repeats by ID; an end with no point at its position is skipped.
        /// </summary>
        public List<ElementPoint> GetPntFromEltLineSeg(params ElementLineSegment[] _lseg)
        {

            List<string> _idPnt = new List<string>();


            List<ElementPoint> _Lpnt = new List<ElementPoint>();

            for (int i = 0; i < _lseg.Length; i++)
            {
                ElementPoint _pt = GetPoint(_lseg[i].m_P1);
                if (_pt != null)
                {
                    if (!_idPnt.Contains(_pt.m_ID))
                    {
                        _idPnt.Add(_pt.m_ID);
                        _Lpnt.Add(_pt);
                    }
                }
                _pt = null;
                _pt = GetPoint(_lseg[i].m_P2);
                if (_pt != null)
                {
                    if (!_idPnt.Contains(_pt.m_ID))
                    {
                        _idPnt.Add(_pt.m_ID);
                        _Lpnt.Add(_pt);
                    }
                }

            }
            return _Lpnt;
        }
        /// <summary>
        /// Only elements whose exact type is in _type change layer, so subclasses do not match;
        /// every match is expected to have a skin.
        /// </summary>
        public void SetLEltLayer(int _layer, params Type[] _type)
        {
            List<ElementBase> _LEltToDraw = GetFullElements(true);
            for (int i = 0; i < _LEltToDraw.Count; i++)
            {
                if (_type.Contains(_LEltToDraw[i].GetType()))
                {
                    _LEltToDraw[i].m_SkinBase.SetEltMeshLayer(_layer);
                }
            }
        }

        /// <summary>
        /// Toggles the visibility of lengths and of top-level elements other than cargos, circles
        /// and points; those three kinds keep their flag.
        /// </summary>
        public void ShowNightElt(bool _Show)
        {
            for (int i = 0; i < elementLengthManager.m_LEltLength.Count; i++)
            {
                elementLengthManager.m_LEltLength[i].m_DrawElt = _Show;
            }
            for (int i = 0; i < elements.Count; i++)
            {
                ElementBase elt = elements[i];
                if (!(elt is ElementCargoBase) && !(elt is ElementCircle) && !(elt is ElementPoint))
                {
                    elt.m_DrawElt = _Show;
                }
            }
        }
        /// <summary>
        /// Uses the same element selection as ShowNightElt and applies the alpha to each skin.
        /// </summary>
        public void SetNightEltAlpha(float _alpha)
        {
            for (int i = 0; i < elementLengthManager.m_LEltLength.Count; i++)
            {
                elementLengthManager.m_LEltLength[i].m_SkinBase.SetColorA(_alpha);
            }
            for (int i = 0; i < elements.Count; i++)
            {
                ElementBase elt = elements[i];
                if (!(elt is ElementCargoBase) && !(elt is ElementCircle) && !(elt is ElementPoint))
                {
                    elt.m_SkinBase.SetColorA(_alpha);
                }
            }
        }

        public void SetAllPntMinimizedValue(bool _value)
        {
            List<ElementPoint> lPnt = GetLPoint();
            for (int i = 0; i < lPnt.Count; i++)
            {
                lPnt[i].SetMinimized(_value);
            }
        }

        /// <summary>
        /// Collects existing segments on cargo lines through the circle's center point that have
        /// one end at the center, compared with Unity's Vector2 operator, and a length within 1
        /// unit of the radius. Returns an empty list when no point sits at the center.
        /// </summary>
        public List<ElementLineSegment> GetLSegRadiusFromCircle(ElementCircle _circle)
        {
            List<ElementLineSegment> _LRslt = new List<ElementLineSegment>();
            ElementPoint _center = GetPoint(_circle.m_Center); 

            if (_center != null)
            {
                List<ElementCargoLine> _cargoFromCenter = new List<ElementCargoLine>();
                GetCargoLineFromPnt(_center, ref _cargoFromCenter);
                List<ElementLineSegment> _LseginCargo = new List<ElementLineSegment>();
                for (int i = 0; i < _cargoFromCenter.Count; i++)
                {
                    _LseginCargo = _cargoFromCenter[i].GetLSubExistingElt<ElementLineSegment>();
                    for (int j = 0; j < _LseginCargo.Count; j++)
                    {
                        bool _alright = true;
                        if (_alright && _LseginCargo[j].m_P1 != _circle.m_Center && _LseginCargo[j].m_P2 != _circle.m_Center)
                        {
                            _alright = false;
                        }
                        if (_alright && Mathf.Abs(_LseginCargo[j].GetLength() - _circle.m_Radius) > 1f)
                        {
                            _alright = false;
                        }
                        if (!_alright)
                        {
                            _LseginCargo.RemoveAt(j); j--; continue;
                        }
                    }
                    _LRslt.AddRange(_LseginCargo);
                }
            }
            return _LRslt;
        }

        /// <summary>
        /// Finds the cargo line through the macaron's point along its direction and returns its
        /// support line, or null.
        /// </summary>
        public ElementLine GetLineFromMacaron(ElementMacaron _mac)
        {
            ElementCargoLine _cargo = GetCargoLineFromPntDirection(_mac.m_Pnt, _mac.m_Direction);
            if (_cargo != null)
            {
                return _cargo.GetLineSupport();
            }
            return null;
        }

        /// <summary>
        /// Reuses a length the manager already holds between P0 and P1 by adding it to
        /// LFoundLength. Otherwise it creates a new length with the given state and puts it in
        /// _LCreatedLength without registering it, which is left to the caller.
        /// </summary>
        public void FindOneLength(Vector2 P0, Vector2 P1, ref List<ElementLength> LFoundLength, ref List<ElementLength> _LCreatedLength, ElementBase.State _state = ElementBase.State.Constructed)
        {
            ElementLength _existing = elementLengthManager.FindSegmentLength(P0, P1);
            if (_existing != null)
            {
                LFoundLength.Add(_existing);
                return;
            }

            ElementLength _new = new ElementLength(P0, P1, _state, false);
            _LCreatedLength.Add(_new);


        }

        /// <summary>
        /// Covers each edge of the shape's outline: consecutive vertex pairs, plus a closing pair
        /// from the first vertex to the last. Example: vertices A, B, C yield AB, BC and AC. The
        /// shape needs at least one vertex.
        /// </summary>
        public void FindAndCreateSnakesOnShape(ElementShapeBase _shape, ref List<ElementLength> LFoundLength, ref List<ElementLength> _LCreatedLength, ElementBase.State _state = ElementBase.State.Constructed)
        {
            for (int i = 0; i < _shape.m_LPnt.Count - 1; i++)
            {
                FindOneLength(_shape.m_LPnt[i], _shape.m_LPnt[i + 1], ref LFoundLength, ref _LCreatedLength, _state);
            }
            FindOneLength(_shape.m_LPnt[0], _shape.m_LPnt[_shape.m_LPnt.Count - 1], ref LFoundLength, ref _LCreatedLength, _state);
        }

        /// <summary>
        /// Searches top-level and cargo segments for one matching the two end points by IsSameSeg,
        /// and returns the first or null.
        /// </summary>
        public ElementLineSegment EltLineSegmentExist(Vector2 _pnt1, Vector2 _pnt2)
        {
            List<ElementLineSegment> _LLineSeg = GetLLineSegment();
            for (int i = 0; i < _LLineSeg.Count; i++)
            {
                if (_LLineSeg[i].IsSameSeg(_pnt1, _pnt2))
                {
                    return _LLineSeg[i];
                }
            }
            return null;
        }


        /// <summary>
        /// For each shape in the full list that lacks some property and has no action yet, queues
        /// one thunder action and records it, so the repeated calls made after each addition do not
        /// queue it twice.
        /// </summary>
        public void InitShapeProperties()
        {
            List<ElementShapeBase> _LShp = GetElementFromType<ElementShapeBase>();
            for(int i = 0; i < _LShp.Count; i ++)
            {
                if(!shapeActionMap.ContainsKey(_LShp[i]) && !_LShp[i].AllMyPropertiesArePresent())
                {
                    ActionShapeThunder action =  new ActionShapeThunder(_LShp[i]);
                    LevelController.instance.actionManagerThunder.Add(action);
                    shapeActionMap.Add(_LShp[i], action);
                }
            }
        }

        /// <summary>
        /// If the shape has a recorded action, aborts that action, forgets it, and also aborts any
        /// other queued thunder action whose shape covers the same area. For a shape with no
        /// recorded action it returns false and aborts nothing.
        /// </summary>
        public bool RemoveShapeActProper(ElementShapeBase _shape)
        {
            if (shapeActionMap.ContainsKey(_shape))
            {
                List<ActionShapeThunder> elementsToKill = LevelController.instance.actionManagerThunder.GetLActFromType<ActionShapeThunder>();
                shapeActionMap[_shape].Abort();
                shapeActionMap.Remove(_shape);
                for (int i = 0; i < elementsToKill.Count; i++)
                {
                    if (ElementFunction.IsSameArea(elementsToKill[i].m_Shape.m_LPnt, _shape.m_LPnt))
                    {
                        elementsToKill[i].Abort();
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Forgets the recorded actions without aborting them, so InitShapeProperties can queue
        /// fresh ones.
        /// </summary>
        public void ClearShapeActions()
        {
            shapeActionMap.Clear();
        }
    }
}
