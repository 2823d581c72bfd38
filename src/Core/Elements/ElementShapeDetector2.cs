/*
 * Finds polygons formed by an ElementGraphManager's points and turns each into a closed chain of
 * ElementLineSegment. DetecShape builds a neighbour map of point IDs and walks it depth-first from
 * every point. A next-point test prunes each step, and a final test accepts each closed cycle,
 * which is recorded as its IDs joined by '-'. The Detect_* methods must set the shared
 * m_ShapeNbSegment and m_ShapeAngle before calling DetecShape, because the test callbacks read
 * them. InitDetect stores the points used by Detect_Mediatrice and Detect_Parallele, and EndDetect
 * clears them after a non-empty first shape.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements
{
    public class ElementShapeDetector2
    {
        /// <summary>
        /// Maps each point ID to its neighbours' IDs and is rebuilt on every DetecShape run.
        /// </summary>
        private Dictionary<string, List<string>> m_DVoisinage;

        private readonly LevelController levelController;
        /// <summary>
        /// Points captured by InitDetect. The bisector and parallel checks need exactly two of
        /// them.
        /// </summary>
        private List<ElementPoint> m_LOriginPnt = new List<ElementPoint>();
        /// <summary>
        /// Vertex count the tests require, or -1 for any count. m_ShapeAngle is the required angle
        /// in degrees at each walked vertex, or -1 for no limit.
        /// </summary>
        private int m_ShapeNbSegment;
        private float m_ShapeAngle;

        public ElementShapeDetector2(LevelController _inst)
        {
            levelController = _inst;
        }

        public void InitDetect(ElementGraphManager graphManager)
        {
            m_LOriginPnt = graphManager.GetLPoint();
        }

        public void EndDetect()
        {
            m_LOriginPnt.Clear();
        }

        /// <summary>
        /// Receives a closed path of point IDs and decides whether it is kept.
        /// </summary>
        public delegate bool FinalPolyFunc(List<string> _lSz);

        /// <summary>
        /// Receives the current path and a candidate next ID and decides whether the walk may move
        /// to it.
        /// </summary>
        public delegate bool NextPointPolyFunc(List<string> _lSz, string _sz);

        /// <summary>
        /// Each axis is compared with a tolerance of 0.01, so the match region is a square. For
        /// example, (1.005, 2.009) matches (1, 2).
        /// </summary>
        private bool ListContainPnt(List<Vector2> _l, Vector2 _pnt)
        {
            for (int i = 0; i < _l.Count; i++)
            {
                if (Mathf.Abs(_l[i].x - _pnt.x) < 0.01f && Mathf.Abs(_l[i].y - _pnt.y) < 0.01f)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Runs only when _lPnt is null or has at most four entries; a longer list gives an empty
        /// result. When points are given, they are mapped in place through AffinePnt, which changes
        /// the caller's list. Only graph points that match one of them start a walk.
        /// </summary>
        public List<string> DetecShape(ElementGraphManager graphManager, FinalPolyFunc _finalTest, NextPointPolyFunc _nextVoisinTest, List<Vector2> _lPnt = null)
        {
            List<string> _lPolygonResult = new List<string>();
            if (_lPnt == null || _lPnt.Count <= 4)
            {
                m_DVoisinage = new Dictionary<string, List<string>>();
                List<ElementPoint> LPoint = graphManager.GetLPoint();
                if (_lPnt != null && _lPnt.Count > 0)
                {
                    for (int _i = 0; _i < _lPnt.Count; _i++)
                    {
                        _lPnt[_i] = graphManager.AffinePnt(_lPnt[_i]);
                    }
                    for (int _i = 0; _i < LPoint.Count; _i++)
                    {
                        // Decrementing _i after RemoveAt keeps the next point from being skipped.
                        if (!ListContainPnt(_lPnt, LPoint[_i].m_Pos))
                        {
                            LPoint.RemoveAt(_i);
                            _i--;
                        }
                    }
                }

                graphManager.GenerateVoisin(ref m_DVoisinage, _lPnt);

                for (int _i = 0; _i < LPoint.Count; _i++)
                {
                    // Every remaining point is used as a start, so one cycle is met from several
                    // starts and in both directions. PolygonAlreadyExist keeps only one copy.
                    ParcourVoisin(ref _lPolygonResult, m_DVoisinage, new List<string>(), LPoint[_i].m_ID, _finalTest, _nextVoisinTest);
                }
            }
            return _lPolygonResult;
        }

        /// <summary>
        /// Extends _parcour with _pnt and tries each neighbour. Reaching the start closes a cycle,
        /// which is recorded only if it is new and _finalTest accepts it; with a null test nothing
        /// is recorded. Every ID reached must be a key of _voisinage, or the indexer throws.
        /// </summary>
        private void ParcourVoisin(ref List<string> _lPolygonResult, Dictionary<string, List<string>> _voisinage, List<string> _parcour, string _pnt, FinalPolyFunc _finalTest, NextPointPolyFunc _nextVoisinTest)
        {
            _parcour.Add(_pnt);

            for (int _i = 0; _i < _voisinage[_pnt].Count; _i++)
            {
                // Going straight back to the point just left would make a single edge count as a
                // cycle.
                if (_parcour.Count > 1)
                {
                    if (_voisinage[_pnt][_i] == _parcour[_parcour.Count - 2])
                        continue;
                }
                if (_voisinage[_pnt][_i] == _parcour[0])
                {
                    if (!PolygonAlreadyExist(_lPolygonResult, _parcour))
                    {
                        if (_finalTest != null)
                        {
                            if (_finalTest(_parcour))
                            {
                                _lPolygonResult.Add(string.Join("-", _parcour.ToArray()));
                            }
                        }
                    }
                }
                // Visited points, including the start, are not entered again, so each path stays
                // simple.
                if (_parcour.Contains(_voisinage[_pnt][_i]))
                    continue;
                // A neighbour that has at most one neighbour is a dead end and cannot lie on a
                // cycle.
                if (_voisinage[_voisinage[_pnt][_i]].Count <= 1)
                    continue;

                // A null next-point test stops all extension. Each branch gets its own copy of the
                // path because sibling branches share _parcour.
                if (_nextVoisinTest != null)
                {
                    if (_nextVoisinTest(_parcour, _voisinage[_pnt][_i]))
                    {
                        List<string> _nextParcour = new List<string>();
                        _nextParcour.AddRange(_parcour);
                        ParcourVoisin(ref _lPolygonResult, _voisinage, _nextParcour, _voisinage[_pnt][_i], _finalTest, _nextVoisinTest);
                    }
                }
            }
        }


        /// <summary>
        /// Compares vertex sets, not their order. The new path and each stored string are sorted
        /// and rejoined, so A-B-C and a stored C-A-B both give A-B-C. Two different polygons over
        /// the same vertices therefore count as one, and the first one found is kept.
        /// </summary>
        private bool PolygonAlreadyExist(List<string> _lResultPolygon, List<string> _lPntNewPolygon)
        {
            List<string> _lNew = new List<string>();
            _lNew.AddRange(_lPntNewPolygon);
            _lNew.Sort();
            string _ns = string.Join("-", _lNew.ToArray());
            List<string> _os = new List<string>();
            for (int _i = 0; _i < _lResultPolygon.Count; _i++)
            {
                _os = _lResultPolygon[_i].Split('-').ToList();
                _os.Sort();
                if (string.Join("-", _os.ToArray()) == _ns)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Runs regular-shape detection with the given side count and angle, where -1 lifts that
        /// limit. Returns one list of segments per polygon.
        /// </summary>
        public List<List<ElementBase>> DetectBasicShape(int _NbrSide = -1, float _Angle = -1, List<Vector2> _lPnt = null)
        {
            List<List<ElementBase>> _result = new List<List<ElementBase>>();
            List<string> LSzShape = new List<string>();
            LSzShape = Detect_RegularShape(_NbrSide, _Angle, _lPnt);
            _result = ExtractEltShape(LSzShape);
            if (_result.Count > 0 && _result[0].Count > 0)
            {
                EndDetect();
            }
            return _result;
        }

        /// <summary>
        /// Splits each ID string and joins consecutive points, then the last point back to the
        /// first: A-B-C gives AB, BC and CA. A pair where either lookup returns null is skipped.
        /// Each ID must name an ElementPoint, or the cast throws.
        /// </summary>
        private List<List<ElementBase>> ExtractEltShape(List<string> _lShape)
        {
            List<List<ElementBase>> _result = new List<List<ElementBase>>();
            if (_lShape != null && _lShape.Count > 0)
            {
                for (int _i = 0; _i < _lShape.Count; _i++)
                {
                    List<string> _LSz = _lShape[_i].Split('-').ToList();
                    _result.Add(new List<ElementBase>());

                    ElementPoint _ePnt1 = null, _ePnt2 = null;
                    for (int _j = 0; _j < _LSz.Count - 1; _j++)
                    {
                        _ePnt1 = (ElementPoint)levelController.elementGraphManager.GetEltByID(_LSz[_j]);
                        _ePnt2 = (ElementPoint)levelController.elementGraphManager.GetEltByID(_LSz[_j + 1]);
                        if (_ePnt1 != null && _ePnt2 != null)
                        {
                            _result[_result.Count - 1].Add(
                                new ElementLineSegment(_ePnt1.m_Pos, _ePnt2.m_Pos, ElementBase.State.Constructed));
                        }
                    }

                    _ePnt1 = (ElementPoint)levelController.elementGraphManager.GetEltByID(_LSz[_LSz.Count - 1]);
                    _ePnt2 = (ElementPoint)levelController.elementGraphManager.GetEltByID(_LSz[0]);
                    if (_ePnt1 != null && _ePnt2 != null)
                    {
                        _result[_result.Count - 1].Add(
                            new ElementLineSegment(_ePnt1.m_Pos, _ePnt2.m_Pos, ElementBase.State.Constructed));
                    }
                }
            }

            return _result;
        }

        /// <summary>
        /// Chooses a detector by name. Bissector, axiale and centrale reuse the equilateral
        /// triangle search. Mediatrice, Length and parallele each add one ready-made list. An
        /// unknown name leaves the result empty. rectangle uses the common final test, so it
        /// constrains angles and crossings but not side lengths.
        /// </summary>
        public List<List<ElementBase>> DetectShape(string _shape, List<Vector2> _lPnt = null)
        {
            List<List<ElementBase>> _result = new List<List<ElementBase>>();
            List<string> LSzShape = new List<string>();

            switch (_shape)
            {
                case "TriEquil":
                    LSzShape = Detect_TriangleEqui(_lPnt);
                    break;
                case "Mediatrice":
                    _result.Add(Detect_Mediatrice());
                    break;
                case "Bissector":
                    LSzShape = Detect_TriangleEqui(_lPnt);
                    break;
                case "Length":
                    _result.Add(Detect_Segment());
                    break;
                case "axiale":
                    LSzShape = Detect_TriangleEqui(_lPnt);
                    break;
                case "centrale":
                    LSzShape = Detect_TriangleEqui(_lPnt);
                    break;
                case "hexagone":
                    LSzShape = Detect_Hexagone(_lPnt);
                    break;
                case "rectangle":
                    LSzShape = Detect_RegularShape(4, 90, _lPnt);
                    break;
                case "carre":
                    LSzShape = Detect_Square(_lPnt);
                    break;
                case "isocele":
                    // Three vertices and no angle limit; the side lengths are checked by the final
                    // test.
                    m_ShapeNbSegment = 3;
                    m_ShapeAngle = -1;
                    LSzShape = DetecShape(levelController.elementGraphManager, TestFinal_IsoceleShape, TestNextPoint_RegularShape, _lPnt);
                    break;
                case "pentagone":
                    LSzShape = Detect_Pentagone(_lPnt);
                    break;
                case "parallele":
                    _result.Add(Detect_Parallele());
                    break;
                case "shape":
                    LSzShape = Detect_RegularShape(_lPnt);
                    break;
            }
            _result.AddRange(ExtractEltShape(LSzShape));
            // The captured points are cleared only when the first list holds something; otherwise
            // they stay for another attempt.
            if (_result.Count > 0 && _result[0].Count > 0)
            {
                EndDetect();
            }
            return _result;
        }

        public List<ElementBase> Detect_Segment()
        {
            return levelController.elementGraphManager.GetLSubEltFromCargo();
        }

        public List<ElementBase> Detect_Mediatrice()
        {
            // Needs exactly two captured points; otherwise nothing is found.
            if (m_LOriginPnt.Count != 2)
            {
                return new List<ElementBase>();
            }

            Vector2 _s1 = default(Vector2);
            Vector2 _s2 = default(Vector2);

            // ComputeMediatrice fills _s1 and _s2, which define the line searched for below.
            ElementFunction.ComputeMediatrice(ref _s1, ref _s2, m_LOriginPnt[0].m_Pos, m_LOriginPnt[1].m_Pos);

            List<ElementCargoBase> _LCargo = levelController.elementGraphManager.GetLCargo();

            // Returns the existing sub-elements of the first cargo line that has at least two
            // points and whose line through its first two points coincides with that line.
            for (int _i = 0; _i < _LCargo.Count; _i++)
            {
                if (_LCargo[_i] is ElementCargoLine)
                {
                    if (_LCargo[_i].GetNbPoint() < 2)
                        continue;
                    if (ElementFunction.AreLinesSame(_s1, _s2, _LCargo[_i].GetPoint(0).m_Pos, _LCargo[_i].GetPoint(1).m_Pos))
                    {
                        return ((ElementCargoLine)_LCargo[_i]).GetLExistingSubElt();
                    }
                }
            }
            return new List<ElementBase>();
        }

        public List<ElementBase> Detect_Parallele()
        {
            if (m_LOriginPnt.Count != 2)
            {
                return new List<ElementBase>();
            }

            Vector2 _s1 = m_LOriginPnt[0].m_Pos;
            Vector2 _s2 = m_LOriginPnt[1].m_Pos;

            List<ElementCargoBase> _LCargo = levelController.elementGraphManager.GetLCargo();

            // Looks for the first cargo line whose first two points give a line parallel to the
            // line through the captured points, but not the same line.
            for (int _i = 0; _i < _LCargo.Count; _i++)
            {
                if (_LCargo[_i] is ElementCargoLine)
                {
                    if (_LCargo[_i].GetNbPoint() < 2)
                        continue;
                    if (ElementFunction.AreLinesParallel(_s1, _s2, _LCargo[_i].GetPoint(0).m_Pos, _LCargo[_i].GetPoint(1).m_Pos))
                    {
                        if (!ElementFunction.AreLinesSame(_s1, _s2, _LCargo[_i].GetPoint(0).m_Pos, _LCargo[_i].GetPoint(1).m_Pos))
                        {
                            return ((ElementCargoLine)_LCargo[_i]).GetLExistingSubElt();
                        }
                    }
                }
            }
            return new List<ElementBase>();
        }

        /// <summary>
        /// Checks the vertex count when one is set. Then each side between consecutive path entries
        /// must be within 1 of the first such side. Sides 10, 10.8 and 9.5 pass, since their
        /// differences of 0.8 and 0.5 are at most 1, while a side of 11.2 would fail.
        /// </summary>
        private bool TestFinal_RegularShape(List<string> _lPnt)
        {
            if (m_ShapeNbSegment != -1)
            {
                if (_lPnt.Count != m_ShapeNbSegment)
                {
                    return false;
                }
            }
            float _length = 0;
            for (int _i = 0; _i < _lPnt.Count - 1; _i++)
            {
                ElementPoint _pnt1 = (ElementPoint)levelController.elementGraphManager.GetEltByID(_lPnt[_i]);
                ElementPoint _pnt2 = (ElementPoint)levelController.elementGraphManager.GetEltByID(_lPnt[_i + 1]);
                if (_i == 0)
                {
                    _length = Vector2.Distance(_pnt1.m_Pos, _pnt2.m_Pos);
                }
                else
                {
                    float _l = Vector2.Distance(_pnt1.m_Pos, _pnt2.m_Pos);
                    if (Mathf.Abs(_length - _l) > 1)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Needs three vertices with at least two sides within 1 of each other. Sides 5, 5.6 and 8
        /// pass on the first pair. Equilateral triangles pass too.
        /// </summary>
        private bool TestFinal_IsoceleShape(List<string> _lPnt)
        {
            if (_lPnt.Count != 3)
            {
                return false;
            }
            Vector2 _a = levelController.elementGraphManager.GetPointByID(_lPnt[0]).m_Pos;
            Vector2 _b = levelController.elementGraphManager.GetPointByID(_lPnt[1]).m_Pos;
            Vector2 _c = levelController.elementGraphManager.GetPointByID(_lPnt[2]).m_Pos;
            float _ab = Vector2.Distance(_a, _b);
            float _bc = Vector2.Distance(_b, _c);
            float _ca = Vector2.Distance(_c, _a);
            return Mathf.Abs(_ab - _bc) <= 1 || Mathf.Abs(_bc - _ca) <= 1 || Mathf.Abs(_ca - _ab) <= 1;
        }

        /// <summary>
        /// Checks the vertex count when one is set, then rebuilds the closed outline. The shape is
        /// rejected if any two edges cross at a point more than 0.001 from all four of their ends.
        /// Adjacent edges meeting at their shared vertex do not reject it on their own.
        /// </summary>
        private bool TestFinal_CommonShape(List<string> _lPnt)
        {
            if (m_ShapeNbSegment != -1)
            {
                if (_lPnt.Count != m_ShapeNbSegment)
                {
                    return false;
                }
            }
            List<ElementLineSegment> _result = new List<ElementLineSegment>();

            ElementPoint _pnt1 = null;
            ElementPoint _pnt2 = null;
            for (int _i = 0; _i < _lPnt.Count - 1; _i++)
            {
                _pnt1 = levelController.elementGraphManager.GetPointByID(_lPnt[_i]);
                _pnt2 = levelController.elementGraphManager.GetPointByID(_lPnt[_i + 1]);
                _result.Add(new ElementLineSegment(_pnt1.m_Pos, _pnt2.m_Pos, ElementBase.State.Constructed));
            }
            _pnt1 = levelController.elementGraphManager.GetPointByID(_lPnt[0]);
            _pnt2 = levelController.elementGraphManager.GetPointByID(_lPnt[_lPnt.Count - 1]);
            _result.Add(new ElementLineSegment(_pnt1.m_Pos, _pnt2.m_Pos, ElementBase.State.Constructed));

            Vector2 _IntersectPnt = Vector2.zero;
            bool _SegmentIntersectionButNotAnExtremity = false;
            for (int _i = 0; _i < _result.Count; _i++)
            {
                for (int _j = _i + 1; _j < _result.Count; _j++)
                {
                    if (ElementFunction.IntersectSegmentSegment(ref _IntersectPnt, _result[_i].m_P1, _result[_i].m_P2, _result[_j].m_P1, _result[_j].m_P2))
                    {
                        if (!EqualityUtility.AreSamePoint(_IntersectPnt, _result[_i].m_P1, 0.001f)
                            && !EqualityUtility.AreSamePoint(_IntersectPnt, _result[_i].m_P2, 0.001f)
                            && !EqualityUtility.AreSamePoint(_IntersectPnt, _result[_j].m_P1, 0.001f)
                            && !EqualityUtility.AreSamePoint(_IntersectPnt, _result[_j].m_P2, 0.001f))
                        {
                            _SegmentIntersectionButNotAnExtremity = true;
                            break;
                        }
                    }
                    if (_SegmentIntersectionButNotAnExtremity)
                        break;
                }
            }
            if (_SegmentIntersectionButNotAnExtremity)
                return false;

            return true;
        }

        /// <summary>
        /// Refuses to continue once the path holds more than m_ShapeNbSegment IDs. From two IDs on,
        /// the unsigned angle at the last point, between the previous point and the candidate, must
        /// be within 1 degree of m_ShapeAngle. For example, previous (0,0), last (10,0) and
        /// candidate (10,10) give 90, which a square accepts.
        /// </summary>
        private bool TestNextPoint_RegularShape(List<string> _lPnt, string _sz)
        {
            if (m_ShapeNbSegment != -1)
            {
                if (_lPnt.Count > m_ShapeNbSegment)
                {
                    return false;
                }
            }
            if (_lPnt.Count >= 2)
            {
                ElementPoint _pnt1 = (ElementPoint)levelController.elementGraphManager.GetEltByID(_sz);
                ElementPoint _pnt2 = (ElementPoint)levelController.elementGraphManager.GetEltByID(_lPnt[_lPnt.Count - 1]);
                ElementPoint _pnt3 = (ElementPoint)levelController.elementGraphManager.GetEltByID(_lPnt[_lPnt.Count - 2]);

                Vector2 _v1 = _pnt1.m_Pos - _pnt2.m_Pos;
                Vector2 _v2 = _pnt3.m_Pos - _pnt2.m_Pos;
                float _angle = Mathf.Abs(Vector2.Angle(_v1, _v2));

                if (m_ShapeAngle != -1)
                {
                    if (Mathf.Abs(_angle - m_ShapeAngle) > 1)
                    {
                        return false;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// A side count of -1 takes the count from _lPnt, or leaves it unlimited when no list is
        /// given. The common final test then checks only the count and crossings.
        /// </summary>
        public List<string> Detect_RegularShape(int _NbrSide, float _Angle, List<Vector2> _lPnt = null)
        {
            m_ShapeNbSegment = _NbrSide;
            if (m_ShapeNbSegment == -1)
            {
                m_ShapeNbSegment = (_lPnt != null) ? _lPnt.Count : -1;
            }
            m_ShapeAngle = _Angle;
            return DetecShape(levelController.elementGraphManager, TestFinal_CommonShape, TestNextPoint_RegularShape, _lPnt);
        }

        /// <summary>
        /// Same as above, with no angle limit.
        /// </summary>
        public List<string> Detect_RegularShape(List<Vector2> _lPnt = null)
        {
            m_ShapeNbSegment = (_lPnt != null) ? _lPnt.Count : -1;
            m_ShapeAngle = -1;
            return DetecShape(levelController.elementGraphManager, TestFinal_CommonShape, TestNextPoint_RegularShape, _lPnt);
        }

        /// <summary>
        /// These four methods use regular-polygon interior angles: 60, 90, 108 and 120 degrees.
        /// </summary>
        public List<string> Detect_TriangleEqui(List<Vector2> _lPnt = null)
        {
            m_ShapeNbSegment = 3;
            m_ShapeAngle = 60;
            return DetecShape(levelController.elementGraphManager, TestFinal_RegularShape, TestNextPoint_RegularShape, _lPnt);
        }

        public List<string> Detect_Square(List<Vector2> _lPnt = null)
        {
            m_ShapeNbSegment = 4;
            m_ShapeAngle = 90;
            return DetecShape(levelController.elementGraphManager, TestFinal_RegularShape, TestNextPoint_RegularShape, _lPnt);
        }


        /// <summary>
        /// A five-point list exceeds DetecShape's limit of four entries, so this returns no shapes
        /// when a list is given; the hexagon case behaves the same way.
        /// </summary>
        public List<string> Detect_Pentagone(List<Vector2> _lPnt = null)
        {
            m_ShapeNbSegment = 5;
            m_ShapeAngle = 108;
            return DetecShape(levelController.elementGraphManager, TestFinal_RegularShape, TestNextPoint_RegularShape, _lPnt);
        }

        public List<string> Detect_Hexagone(List<Vector2> _lPnt = null)
        {
            m_ShapeNbSegment = 6;
            m_ShapeAngle = 120;
            return DetecShape(levelController.elementGraphManager, TestFinal_RegularShape, TestNextPoint_RegularShape, _lPnt);
        }
    }
}
