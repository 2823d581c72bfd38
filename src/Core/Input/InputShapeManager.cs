/*
 * Turns a single mouse or pen drag into geometry actions on the level. Update forwards each drag
 * start, move and end event to DragStart, DragMove and DragEnd, which build a cleaned path of
 * points in real coordinates. During the drag, existing points near the path's corners can be
 * marked "stoned". At the end, ExtractEltPntPos snaps the path's corners to existing points and
 * passes them to the level's shape detector. A found triangle or quadrilateral becomes the new
 * context and is morphed from the last touch's stroke; with no shape, a matching existing line
 * between the snapped ends is highlighted.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Levels;
using UnityEngine;

using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Help;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;
using Zenject;
using Object = UnityEngine.Object;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;


namespace TalreLin.Geometry.Core.Input {
    public class InputShapeManager {
        public bool isActive = true;

        //Pnt interactions
        private readonly List<ElementPoint> stonedPoints = new List<ElementPoint>();

        /// <summary>
        /// Every point stoned at any time during the current drag; it is only cleared at DragStart,
        /// so a point pruned from stonedPoints cannot be stoned again in the same drag.
        /// </summary>
        private readonly List<ElementPoint> pointsHistory = new List<ElementPoint>();
        private readonly LevelController levelController;
        private readonly MouseController mouseUtility;
        /// <summary>
        /// The drag path in real coordinates, resampled by CleanLPos.
        /// </summary>
        private List<Vector2> points;

        //Debug field
        public static bool showDebugInfo;

        //TEMP ELEMENT
        private readonly List<ElementBase> tempElements;
        /// <summary>
        /// tempElements, elementShapeMap and timers work together: entry i of timers is the
        /// Time.time at which tempElements[i] was added, and the map holds that element's mesh
        /// GameObject. Remove deletes from all three together so the indexes stay aligned.
        /// </summary>
        private readonly Dictionary<ElementBase, GameObject> elementShapeMap;
        private const float Duration = 5;
        private readonly List<float> timers;

        /// <summary>
        /// Result of the last call to the shape detector; OnGUI uses it for the debug buttons.
        /// </summary>
        private List<List<ElementBase>> shapes;
        /// <summary>
        /// Raw corner candidates from ExtractEltPntPos, drawn by OnGUI as white dots.
        /// </summary>
        private List<Vector2> debugPoints;
        
        /// <summary>
        /// Reset to false at each DragStart; if it is true by DragEnd, shape detection is skipped
        /// for that drag.
        /// </summary>
        public static bool CancelDetection;
        public static bool AllowPointEffect = false;
        /// <summary>
        /// Index in points from which the next CleanLPos call resumes, so segments already cleaned
        /// are not rescanned.
        /// </summary>
        private int cleanIndex;

        public InputShapeManager(LevelController controller) {
            levelController = controller;
            mouseUtility = MouseController.Instance;
            points = new List<Vector2>();
            tempElements = new List<ElementBase>();
            elementShapeMap = new Dictionary<ElementBase, GameObject>();
            timers = new List<float>();
        }
        /// <summary>
        /// Removes any temporary element that is older than Duration seconds, measured from the
        /// Time.time stored when it was added.
        /// </summary>
        private void CheckTimers() {
            for (var i = 0; i < timers.Count; i++) {
                if (Time.time - timers[i] > Duration) {
                    Remove(tempElements[i]);
                    i = 0;
                }
            }
        }
        /// <summary>
        /// Runs once per frame. Input is ignored while the combo input manager blocks it or this
        /// manager is inactive. An emitted mouse event is only handled when ButtonManager.Pok
        /// returns false for its start position. Timers are checked on every frame that passes the
        /// first two checks, even with no event.
        /// </summary>
        public void Update() {
            if (ComboManager.instance.inputManager.blockInput)
                return;
            if (!isActive) {
                return;
            }
            if (mouseUtility.m_DoEmit && !MonoSingleton<ButtonManager>.Instance.Pok(mouseUtility.m_CurrentEvt.m_MouseStartPos)) {
                switch (mouseUtility.m_CurrentEvt.m_Type) {
                    case MouseController.Type.DragStart:
                        DragStart(mouseUtility.m_CurrentEvt);
                        break;
                    

                    case MouseController.Type.DragMove:
                        DragMove(mouseUtility.m_CurrentEvt);
                        break;

                    case MouseController.Type.DragEnd:
                        DragEnd(mouseUtility.m_CurrentEvt);
                        break;
                }
        
            }
            CheckTimers();
        }
        /// <summary>
        /// Turns off the stoned look of every point in stonedPoints, then empties the list;
        /// pointsHistory is left as it is.
        /// </summary>
        public void ClearLPntStoned() 
        {
            for (int i = 0; i < stonedPoints.Count; i++) {
                ((SkinPntBase)stonedPoints[i].m_SkinBase).SetIsStoned(false);
            }
            stonedPoints.Clear();
        }
        /// <summary>
        /// Resets all per-drag state and starts the path with the drag's start position and current
        /// position.
        /// </summary>
        private void DragStart(MouseController.Evt _Evt) {
            pointsHistory.Clear();
            stonedPoints.Clear();
            cleanIndex = 0;
            CancelDetection = false;
            points.Clear();
            if(shapes != null)
                shapes.Clear();
            if(debugPoints != null)
                debugPoints.Clear();
            points.Add(_Evt.m_StartRealPos);
            points.Add(_Evt.m_RealPos);
            debugPoints = new List<Vector2>();
        }

        /// <summary>
        /// Marks as stoned each point in _newLPnt that is neither stoned now nor stoned earlier in
        /// this drag, queuing an action and a sound for it. It then unmarks and drops the middle
        /// point of any three consecutive stoned points that are aligned, and checks the two
        /// triples that wrap from the end of the list to its start.
        /// </summary>
        private void ComputeDragMovePntStoned(List<ElementPoint> _newLPnt) {
 
            for (int i = 0; i < _newLPnt.Count; i++) {
                if(!stonedPoints.Contains(_newLPnt[i]) && !pointsHistory.Contains(_newLPnt[i])) {
                    ((SkinPntBase) _newLPnt[i].m_SkinBase).SetIsStoned(true);
                    levelController.actionManager.Add(new ActionPntIsStoned(_newLPnt[i]));
                    // Sound number follows how many points are already stoned: 0, 1 and 2 give b1,
                    // b2 and b3; 3 gives b1 again; 4 or more gives b4.
                    int soundIndex = System.Math.Min(4, stonedPoints.Count + 1);
                    if (stonedPoints.Count == 3)
                        soundIndex = 1;
                    string soundPathName = "Sounds/PointSounds/b" + soundIndex;
                    levelController.actionManager.Add(new ActionPlaySound(soundPathName,1,0));
                    stonedPoints.Add(_newLPnt[i]);
                    pointsHistory.Add(_newLPnt[i]);
                }           
            }
            // After i-- the same index is tested again with the next point, so a run of aligned
            // points is reduced to its two ends.
            if (stonedPoints.Count >= 3) {
                for (int i = 0; i < stonedPoints.Count - 2; i++) {
                    if (ElementFunction.PointsAreAligned_LL(stonedPoints[i].m_Pos, stonedPoints[i+1].m_Pos, stonedPoints[i+2].m_Pos)) {
                        ((SkinPntBase) stonedPoints[i+1].m_SkinBase).SetIsStoned(false);
                        
                        stonedPoints.RemoveAt(i + 1);
                        i--;

                    }
                }
                if (stonedPoints.Count >= 3 && ElementFunction.PointsAreAligned_LL(stonedPoints[stonedPoints.Count-2].m_Pos, stonedPoints[stonedPoints.Count-1].m_Pos, stonedPoints[0].m_Pos)) {
                    ((SkinPntBase) stonedPoints[stonedPoints.Count-1].m_SkinBase).SetIsStoned(false);
                    stonedPoints.RemoveAt(stonedPoints.Count - 1);
                }
                if (stonedPoints.Count >= 3 && ElementFunction.PointsAreAligned_LL(stonedPoints[stonedPoints.Count-1].m_Pos, stonedPoints[0].m_Pos, stonedPoints[1].m_Pos)) {
                    ((SkinPntBase) stonedPoints[0].m_SkinBase).SetIsStoned(false);
                    stonedPoints.RemoveAt(0);
                }
            }
        }
        /// <summary>
        /// Adds the new position and cleans the path. With AllowPointEffect on, only the path from
        /// 16 points before the previous clean index is scanned for corners; for example, a clean
        /// index of 40 gives a scan start of 24. If the start is below 10, ExtractEltPntPos scans
        /// from 10 instead.
        /// </summary>
        private void DragMove(MouseController.Evt _Evt) {
            points.Add(_Evt.m_RealPos);
            var previousIndex = cleanIndex;
            CleanLPos(ref points);
            if (AllowPointEffect) {
                ComputeDragMovePntStoned(ExtractEltPntPos(points, previousIndex - 16));
            } else {
                if (stonedPoints.Count > 0) {
                    ClearLPntStoned();
                }
            }
        }

        /// <summary>
        /// The last position is added and cleaned before detection so the path end matches where
        /// the drag was released; stoned points are cleared whether or not detection ran.
        /// </summary>
        private void DragEnd(MouseController.Evt _Evt) {
            points.Add(_Evt.m_RealPos);
            CleanLPos(ref points);
            if(!CancelDetection)
                DetectShape(this.points);
            ClearLPntStoned();
        }

        /// <summary>
        /// Resamples the path from cleanIndex onward. A point closer than 3/zoom to its predecessor
        /// is removed. A gap wider than 6/zoom gets a new point 4.5/zoom along it, and the loop
        /// then tests the gap after that new point. At zoom 1, points 0 and 10 become 0, 4.5 and
        /// 10. Points 0 and 7.2 become 0 and 4.5, because the remaining 2.7 is below 3 and the
        /// original point is dropped.
        /// </summary>
        public void CleanLPos(ref List<Vector2> _lPos) 
        {
            var minDist = 3 / GUIUtility.zoomFactor;
            var filterredDist = 6 / GUIUtility.zoomFactor;
            var miliDist = 4.5f / GUIUtility.zoomFactor;             
            for (var i = cleanIndex; i < _lPos.Count-1; i++) {
                var dist = Vector2.Distance(_lPos[i], _lPos[i + 1]);
                    if (dist < minDist) {
                        _lPos.RemoveAt(i+1);
                        i--;
                       continue;

                    }
                    if (dist > filterredDist) {
                        _lPos.Insert(i + 1, (_lPos[i] + (_lPos[i + 1] - _lPos[i]).normalized *miliDist));

                    }
            }
            // The next call resumes at the last point, so it is compared with the point that is
            // added next.
            cleanIndex = Mathf.Max(0, _lPos.Count - 1);
        }

        //Detection
        //From Points to linePass (ELementLengh) to Elements
        public List<ElementBase> GetEltBaseFromEltPoint(List<ElementPoint> LPnt) {
            var finalArray = new List<ElementBase>();
            var elementLengthArray = new List<ElementLength>();
            if (LPnt != null) {
                for (var i = 0; i < LPnt.Count; i++) {
                    for (var j = i + 1; j < LPnt.Count; j++) {
                        var elt = new ElementLength(LPnt[i].m_Pos, LPnt[j].m_Pos, ElementBase.State.Constructed);
                        elementLengthArray.Add(elt);
                    }
                }
            }
            for (var index = 0; index < elementLengthArray.Count; index++) {
                var elt = elementLengthArray[index];
                var existingElement = LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(elt, true);
                if (existingElement != null) {
                    finalArray.Add(existingElement);
                }
            }
            return finalArray;
        }

        /// <summary>
        /// Needs more than 10 path points. Corners snapped to existing points go to the shape
        /// detector, and only its first shape is used. A 3-element shape needs the level's "Tri"
        /// combo, and a 4-element shape needs "Quad" and exactly four line segments. Either case
        /// raises the related lengths to the top layer and builds the shape. Returns true only when
        /// a shape was built.
        /// </summary>
        private bool DetectShape(List<Vector2> _lPnt) {
            if (_lPnt.Count > 10) {
                var Peaks = ExtractEltPntPos(_lPnt);
                var LPnts = new List<Vector2>();
                for (var i = 0; i < Peaks.Count; i++) {
                    LPnts.Add(Peaks[i].m_Pos);
                }

                shapes = levelController.shapeDetector.DetectShape("shape", LPnts);
                if (shapes != null && shapes.Count >0) {
                    if (shapes[0].Count == 3 && (LevelController.instance.level.combos.Contains("Tri")))
                    {
                        var shape = shapes[0];
                        List<ElementLineSegment> lineSeg = new List<ElementLineSegment>();
                        for(int i = 0; i < shape.Count; i++)
                        {
                            if (shape[i] is ElementLineSegment)
                            {
                                lineSeg.Add((ElementLineSegment)shape[i]);
                            }
                        }
                        var listPnt = LevelController.instance.elementGraphManager.GetPntFromEltLineSeg(lineSeg.ToArray());
                        var LSTEltBase = GetEltBaseFromEltPoint(listPnt);
                        LevelController.instance.elementLayerManager.RestoreDefaultLayers();
                        LevelController.instance.elementLayerManager.ShowOnTop(LSTEltBase);
                        CreateTri(shapes[0]);
                        return true;
                    }
                    if (shapes[0].Count == 4 && (LevelController.instance.level.combos.Contains("Quad") ))
                    {
                        var shape = shapes[0];
                        List<ElementLineSegment> lineSeg = new List<ElementLineSegment>();
                        for(int i = 0; i < shape.Count; i++)
                        {
                            if (shape[i] is ElementLineSegment)
                            {
                                lineSeg.Add((ElementLineSegment)shape[i]);
                            }
                        }
                        var listPnt = LevelController.instance.elementGraphManager.GetPntFromEltLineSeg(lineSeg.ToArray());
                        var LSTEltBase = GetEltBaseFromEltPoint(listPnt);
                        LevelController.instance.elementLayerManager.RestoreDefaultLayers();
                        LevelController.instance.elementLayerManager.ShowOnTop(LSTEltBase);
                        if (lineSeg.Count == 4) {
                            CreateQuad(shapes[0]);
                            return true;
                        }
                    }
                } else {
                    // When no shape is found, the path's first and last positions are each snapped
                    // to a point within 80/zoom.
                    var startElt = levelController.snapManager.GetSnapPoint(_lPnt[0],(80 / GUIUtility.zoomFactor), SnapManager.AcceptSnap.NoTarget,0);
                    var endElt = levelController.snapManager.GetSnapPoint(_lPnt[_lPnt.Count - 1], (80 / GUIUtility.zoomFactor), SnapManager.AcceptSnap.NoTarget,0);
                    if (startElt != null && endElt != null) {
                        var link = new ElementLineSegment(startElt.m_Pos, endElt.m_Pos, ElementBase.State.Constructed);
                        var element = LevelController.instance.elementGraphManager.FindIfElementLineAlreadyExistAndGetElementLine(link);
                        // The line is only highlighted when one already exists in the graph
                        // between the two snapped points.
                        if (element != null && element.Count >0) {
                            var action = new ActionHighLightElt(link, 1);
                            LevelController.instance.actionManager.Add(action);
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a triangle from the first three points of the shape's line segments. If that
        /// triangle already exists, it is drawn on top and becomes the context unless it already
        /// is. If it is new, it becomes the context and the help system is told that the
        /// "TriBase_Points" rule ran with its points. The last touch's stroke is then morphed into
        /// the triangle outline.
        /// </summary>
        private void CreateTri(List<ElementBase> _shape) {
            var lineSeg = new List<ElementLineSegment>();
            for (var i = 0; i < _shape.Count; i++) {
                if (_shape[i] is ElementLineSegment) {
                    lineSeg.Add((ElementLineSegment) _shape[i]);
                }
            }

            var listPnt = LevelController.instance.elementGraphManager.GetPntFromEltLineSeg(lineSeg.ToArray());
            var element = new ElementShapeTriBase(listPnt[0].m_Pos, listPnt[1].m_Pos, listPnt[2].m_Pos, ElementBase.State.Constructed);
            if (element != null) {
                var alreadyexist = (ElementShapeBase) LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(element, false);
                if (alreadyexist != null) {
                    LevelController.instance.elementGraphManager.DrawOnTop(alreadyexist);
                }
                var arraypnt = new List<Vector2>();
                var templistpnt = element.GetPntShape();
                for (var i = 0; i < templistpnt.Count; i++) {
                    // Shape points are turned into camera space because the morph works from the
                    // touch's point history.
                    var pos = GUIUtility.V2RealToV3Cam(templistpnt[i]);
                    arraypnt.Add(new Vector2(pos.x, pos.y));
                }

                var alreadyExist = (ElementShapeBase) LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(element, false);
                if (alreadyExist == null) {
                    ComboManager.instance.contextManager.InitNewContext(new ElementBase[] {element});
                    List<ElementBase> listPntBase = new List<ElementBase>();
                    for (var i = 0; i < listPnt.Count; i++) {
                        listPntBase.Add(listPnt[i]);
                    }
                    HelpManager.NotifyRuleExecuted("TriBase_Points", listPntBase, element);
                } else if (!ElementBase.EltListComparaison(true, ComboManager.instance.contextManager.currentContextElements, new ElementBase[] {alreadyExist})) {
                    ComboManager.instance.contextManager.InitNewContext(new ElementBase[] {alreadyExist});
                }

                // The morph only runs when at least one touch is recorded; the most recent one is
                // used.
                var lastTouch = TouchPenManager.Instance.touches.Count -1;
                if(lastTouch >= 0)  {
                    var touch = TouchPenManager.Instance.touches[lastTouch];
                    (touch.m_Morpher).InitMorph(touch.m_LPointHistory, arraypnt, element);
                }
            }
        }

        /// <summary>
        /// Shows a temporary filled mesh for the element unless one is already there at the same
        /// place, and starts its timer so that CheckTimers removes it after Duration seconds.
        /// </summary>
        private void AddElt(ElementBase element) {
            if (ContainElt(element)) {
                return;
            }
            List<Vector3> LPoints = new List<Vector3>();
            var listPnts = new List<Vector2>();
            listPnts.AddRange(element.GetPntShape());
            for (var i = 0; i < listPnts.Count; i++) {
                LPoints.Add(GUIUtility.V2ToV3(listPnts[i]));
            }

            var mesh = PolyMeshUtil.CreateMesh(LPoints, "trucbidule");
            mesh.transform.position = Vector3.zero;
            elementShapeMap.Add(element, mesh);
            tempElements.Add(element);
            var mother = GameObject.Find("Shapes");
            // The parent's scale is set to 1 while the mesh is attached at the origin and is then
            // set to the zoom factor, so the mesh points, given in real units, are scaled by the
            // zoom.
            mother.transform.localScale = new Vector3(1, 1, 1);
            mesh.transform.parent = mother.transform;
            mesh.transform.localPosition = new Vector3(0, 0, 0);
            mother.transform.localScale = new Vector3(GUIUtility.zoomFactor, GUIUtility.zoomFactor, 1);
            mesh.layer = 11;
            mesh.gameObject.GetComponent<Renderer>().material = (Material) Object.Instantiate(Resources.Load("Skin/Picmin/EltQuad/QuadMat"));
            timers.Add(Time.time);
            levelController.actionManager.Add(new ActionHighLigthGO(mesh));
        }
        /// <summary>
        /// Finds corners on a path and snaps them to existing points. Index 0 is always a
        /// candidate, even when _startindex is later. Each index j from 10 (or _startindex) up to
        /// Count-16 is averaged over j-4..j+4 and compared with averages shifted by 1, 3 and 6. It
        /// becomes a candidate when both angles exceed 3 in the units that MathUtility.GetAngle
        /// returns.
        /// </summary>
        private List<ElementPoint> ExtractEltPntPos(List<Vector2> _lPnt, int _startindex = 0){      
           var range = 100f;

            var corners = new List<ElementPoint>();
            var indexes = new List<int>();

            if(debugPoints == null)
                debugPoints = new List<Vector2>();
            indexes.Add(0);
            var j = 10;
            if (_startindex >= 10) {
                j = _startindex;
            }
            var depth = 4;
            // Stopping 15 points before the end keeps the j+6+depth window inside the list.
            for (; j < _lPnt.Count - 15; j++) {
                var ave0 = GeometryUtility.GetAverage(_lPnt, j - depth, j + depth);
                var ave1 = ave0 - GeometryUtility.GetAverage(_lPnt, j + 1 - depth, j + 1 + depth);
                var ave3 = ave0 - GeometryUtility.GetAverage(_lPnt, j + 3 - depth, j + 3 + depth);
                var ave6 = ave0 - GeometryUtility.GetAverage(_lPnt, j + 6 - depth, j + 6 + depth);
                var angle_ave1 = MathUtility.GetAngle(ave1, ave3, true);
                var angle_ave2 = MathUtility.GetAngle(ave1, ave6, true);

                if (Mathf.Abs(angle_ave1) > 3f && Mathf.Abs(angle_ave2) > 3f) {
                    indexes.Add(j);
                }

            }
            // Each candidate is snapped to an existing point within 100/zoom; candidates that snap
            // to the same point give one corner, and ones with no point nearby are dropped.
            for (var i = 0; i < indexes.Count; i++) {
                debugPoints.Add(_lPnt[indexes[i]]);
                var pnt = levelController.snapManager.GetSnapPoint(_lPnt[indexes[i]],(range /GUIUtility.zoomFactor), SnapManager.AcceptSnap.NoTarget,0);
                if(pnt != null) {
                    if(!corners.Contains(pnt))
                        corners.Add(pnt);
                }
            }

            // Removes aligned middle corners in the same way as ComputeDragMovePntStoned,
            // including the two wrap-around triples, so a closed path such as a triangle keeps
            // only its real vertices.
            if (corners.Count >= 3) {
                for (var k = 0; k < corners.Count - 2; k++) {
                    if(ElementFunction.PointsAreAligned_LL(corners[k].m_Pos, corners[k+1].m_Pos, corners[k+2].m_Pos)) {
                        corners.RemoveAt(k + 1);
                        k--;
                    }
                }
                if (corners.Count >= 3 && ElementFunction.PointsAreAligned_LL(corners[corners.Count-2].m_Pos, corners[corners.Count-1].m_Pos, corners[0].m_Pos)) {
                    corners.RemoveAt(corners.Count - 1);
                }
                if (corners.Count >= 3 && ElementFunction.PointsAreAligned_LL(corners[corners.Count-1].m_Pos, corners[0].m_Pos, corners[1].m_Pos)) {
                    corners.RemoveAt(0);
                }
            }
            return corners;
        }

        /// <summary>
        /// Matches by IsSamePlace, not by reference, so an equal element built anew is still found.
        /// </summary>
        public bool ContainElt(ElementBase element) {
            for (var i = 0; i < tempElements.Count; i++) {
                if (tempElements[i].IsSamePlace(element)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes only the first temporary element at the same place, destroying its mesh and its
        /// timer entry.
        /// </summary>
        public void Remove(ElementBase element) {
            for (var i = 0; i < tempElements.Count; i++) {
                if (tempElements[i].IsSamePlace(element)) {
                    Object.Destroy(elementShapeMap[tempElements[i]]);
                    elementShapeMap.Remove(tempElements[i]);
                    tempElements.RemoveAt(i);
                    timers.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Works like CreateTri for four points, but does nothing unless exactly four points come
        /// back from the line segments, and draws an existing quadrilateral on top after the morph
        /// starts.
        /// </summary>
        private void CreateQuad(List<ElementBase> _shape) 
        {
            var listlinesegment = new List<ElementLineSegment>();
            for (int i = 0; i < _shape.Count; i++) {
                if (_shape[i] is ElementLineSegment) {
                    listlinesegment.Add((ElementLineSegment)_shape[i]);
                }
            }

            var listpnt = LevelController.instance.elementGraphManager.GetPntFromEltLineSeg(listlinesegment.ToArray());
            if (listpnt.Count == 4) 
            {
                var el = new ElementShapeQuadBase(listpnt[0].m_Pos, listpnt[1].m_Pos, listpnt[2].m_Pos, listpnt[3].m_Pos, ElementBase.State.Constructed);
                var alreadyexist = levelController.elementGraphManager.FindIfEltAlreadyExistAndGetElt(el, false);

                var arraypnt = new List<Vector2>();
                var templistpnt = el.GetPntShape();
                for (var i = 0; i < templistpnt.Count; i++) 
                {
                    var pos = GUIUtility.V2RealToV3Cam(templistpnt[i]);
                    arraypnt.Add(new Vector2(pos.x, pos.y));
                }
                // Looked up again here and cast to ElementShapeBase for the context comparison.
                var alreadyExist = (ElementShapeBase) LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(el, false);
                if (alreadyExist == null) 
                {
                    ComboManager.instance.contextManager.InitNewContext(new ElementBase[] {el});
                    List<ElementBase> listPntBase = new List<ElementBase>();
                    for (var i = 0; i < listpnt.Count; i++) {
                        listPntBase.Add(listpnt[i]);
                    }
                    // Tells the help system that the "QuadBase_Points" rule ran, passing the four
                    // corner points and the new quadrilateral.
                    HelpManager.NotifyRuleExecuted("QuadBase_Points", listPntBase, el);
                    
                } else if (!ElementBase.EltListComparaison(true, ComboManager.instance.contextManager.currentContextElements, new ElementBase[] {alreadyExist})) {
                    ComboManager.instance.contextManager.InitNewContext(new ElementBase[] {alreadyExist});
                }
                
                if (TouchPenManager.Instance.touches.Count >= 1) {
                    var touch = TouchPenManager.Instance.touches[TouchPenManager.Instance.touches.Count - 1];
                    (touch.m_Morpher).InitMorph(touch.m_LPointHistory, arraypnt, el);
                }
            
                if (alreadyexist != null) {
                    LevelController.instance.elementGraphManager.DrawOnTop(alreadyexist);
                }
            }
        }

        #region Debug tools
        /// <summary>
        /// With showDebugInfo on, draws one button per detected shape plus the raw path (cyan) and
        /// the corner candidates (white). Clicking a button resets every element to Starter and
        /// marks that shape's elements as Target.
        /// </summary>
        public void OnGUI() {
            if (showDebugInfo) {
                if(shapes != null) {
                    for (var i = 0; i < shapes.Count; i++) {
                        if (GUI.Button(GUIUtility.AdaptToScreenR(new Rect(10, 100 + (i * 25), 100, 25)), i.ToString())) {
                            AllStarter();
                            for(int j = 0 ; j < shapes[i].Count ; j++) {
                                ToTarget(shapes[i][j]);
                            }
                        }
                    }
                }

                if (points != null)
                    for (var i = 0; i < points.Count; i++) {
                        DrawUtility.DrawPoint(GUIUtility.AdaptRealToScreen(points[i]), 6, Color.cyan, DrawUtility.AdaptMode.No);
                    
                    }    
                if (debugPoints != null)
                    for (var i = 0; i < debugPoints.Count; i++) {
                        DrawUtility.DrawPoint(GUIUtility.AdaptRealToScreen(debugPoints[i]), 10, Color.white, DrawUtility.AdaptMode.No);
                    }      
            }
        }
        #endregion

        #region Elt Manipulation
        /// <summary>
        /// Sets every element in the graph to the Starter state.
        /// </summary>
        private void AllStarter() 
        {
            var l = levelController.elementGraphManager.GetFullElements();
            for(int elt = 0 ; elt < l.Count ; elt++)
            {
                l[elt].SetState(ElementBase.State.Starter);
            }
        }
        /// <summary>
        /// Lines can match several graph elements, so each match is set to Target; any other
        /// element sets only its single match.
        /// </summary>
        private void ToTarget(ElementBase e) 
        {
            if(e is ElementLineBase){
                var f = levelController.elementGraphManager.FindIfElementLineAlreadyExistAndGetElementLine((ElementLineBase)e);
                if(f != null) {
                    for(int i = 0 ; i < f.Count ; i++) {
                        f[i].SetState(ElementBase.State.Target);
                    }
                }
            }
            else {
                ElementBase test = levelController.elementGraphManager.FindIfEltAlreadyExistAndGetElt(e, true);
                if(test != null)
                    test.SetState(ElementBase.State.Target);               
            }  
        }
        /// <summary>
        /// Removes aligned middle points like the corner pruning above, but without the wrap-around
        /// checks between the list's end and start.
        /// </summary>
        private void ElimenatePnts(ref List<ElementPoint> _lpnt) {
            for (var i = 0; i < _lpnt.Count - 2; i++) {
                    if (ElementFunction.PointsAreAligned_LL(_lpnt[i].m_Pos, _lpnt[i + 1].m_Pos, _lpnt[i + 2].m_Pos)) {
                        _lpnt.RemoveAt(i + 1);
                        i--;
                    }
            }
        }
        #endregion
    }
}
