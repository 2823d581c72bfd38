using System.Collections.Generic;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Core.Elements
{
    /// <summary>
    /// Geometry predicates and constructions on board positions. Points, lengths and directions
    /// are compared with the tolerances of EqualityUtility.
    /// </summary>
    public static class ElementFunction
    {
        // A point this close to a line lies on it.
        private const float c_OnLineDist = 1f;
        // A radius may differ from the circle's by this much, as in GetLSegRadiusFromCircle.
        private const float c_RadiusDist = 1f;
        // Far enough along a line to be past any board position.
        private const float c_FarDist = 100000f;

        #region Comparisons
        public static bool IsSamePlace(this Vector2 _P1, Vector2 _P2)
        {
            return EqualityUtility.AreSamePoint(_P1, _P2);
        }

        public static bool IsSameDirection(Vector2 _Dir1, Vector2 _Dir2)
        {
            return EqualityUtility.AreSameDirection(_Dir1, _Dir2);
        }

        public static bool IsSameLength(float _Length1, float _Length2)
        {
            return EqualityUtility.AreSameLength(_Length1, _Length2);
        }

        /// <summary>
        /// Same points in any order and from any starting point; both lists must have the same
        /// count.
        /// </summary>
        public static bool IsSameArea(List<Vector2> _LPnt1, List<Vector2> _LPnt2)
        {
            if (_LPnt1 == null || _LPnt2 == null || _LPnt1.Count != _LPnt2.Count)
                return false;

            bool[] used = new bool[_LPnt2.Count];
            for (int i = 0; i < _LPnt1.Count; i++)
            {
                bool found = false;
                for (int j = 0; j < _LPnt2.Count && !found; j++)
                {
                    if (!used[j] && IsSamePlace(_LPnt1[i], _LPnt2[j]))
                    {
                        used[j] = true;
                        found = true;
                    }
                }
                if (!found)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Segment _A1-_A2 equals segment _B1-_B2, whichever way round.
        /// </summary>
        public static bool AreTwoVectorAtSamePlace(Vector2 _A1, Vector2 _A2, Vector2 _B1, Vector2 _B2)
        {
            return (IsSamePlace(_A1, _B1) && IsSamePlace(_A2, _B2)) || (IsSamePlace(_A1, _B2) && IsSamePlace(_A2, _B1));
        }

        /// <summary>
        /// The two segments share an end point without being the same segment.
        /// </summary>
        public static bool IsSegmentAdjacent(Vector2 _A1, Vector2 _A2, Vector2 _B1, Vector2 _B2)
        {
            if (AreTwoVectorAtSamePlace(_A1, _A2, _B1, _B2))
                return false;
            return IsSamePlace(_A1, _B1) || IsSamePlace(_A1, _B2) || IsSamePlace(_A2, _B1) || IsSamePlace(_A2, _B2);
        }

        /// <summary>
        /// Orders positions by x, then by y: positive when _P1 comes after _P2, 0 when equal.
        /// </summary>
        public static int ComparePosition(Vector2 _P1, Vector2 _P2)
        {
            if (_P1.x != _P2.x)
                return _P1.x > _P2.x ? 1 : -1;
            if (_P1.y != _P2.y)
                return _P1.y > _P2.y ? 1 : -1;
            return 0;
        }
        #endregion

        #region Lines
        /// <summary>
        /// Same or opposite directions. A zero vector is parallel to any direction.
        /// </summary>
        public static bool AreParallel(Vector2 _Dir1, Vector2 _Dir2)
        {
            return EqualityUtility.AreSameDirection(_Dir1, _Dir2) || EqualityUtility.AreSameDirection(_Dir1, -_Dir2);
        }

        public static bool AreLinesParallel(Vector2 _A1, Vector2 _A2, Vector2 _B1, Vector2 _B2)
        {
            return AreParallel(_A2 - _A1, _B2 - _B1);
        }

        public static bool AreLinesParallel(ElementLineBase _Line1, ElementLineBase _Line2)
        {
            return AreLinesParallel(_Line1.m_P1, _Line1.m_P2, _Line2.m_P1, _Line2.m_P2);
        }

        /// <summary>
        /// The infinite lines through _A1-_A2 and _B1-_B2 are the same line.
        /// </summary>
        public static bool AreLinesSame(Vector2 _A1, Vector2 _A2, Vector2 _B1, Vector2 _B2)
        {
            return AreLinesParallel(_A1, _A2, _B1, _B2) && AreParallel(_B1 - _A1, _A2 - _A1);
        }

        public static bool AreLinesSame(ElementLineBase _Line1, ElementLineBase _Line2)
        {
            return AreLinesSame(_Line1.m_P1, _Line1.m_P2, _Line2.m_P1, _Line2.m_P2);
        }

        public static bool PointsAreAligned_LL(Vector2 _P1, Vector2 _P2, Vector2 _P3)
        {
            return AreParallel(_P2 - _P1, _P3 - _P1);
        }

        /// <summary>
        /// _P is within _Dist of the infinite line through _L1 and _L2.
        /// </summary>
        public static bool LineTouchPnt(Vector2 _P, Vector2 _L1, Vector2 _L2, float _Dist)
        {
            return GeometryUtility.DistPntLine(_P, _L1, _L2) <= _Dist;
        }

        /// <summary>
        /// _P lies on the infinite line carrying _Line.
        /// </summary>
        public static bool LineTouchPnt(Vector2 _P, ElementLineBase _Line)
        {
            return LineTouchPnt(_P, _Line.m_P1, _Line.m_P2, c_OnLineDist);
        }

        /// <summary>
        /// How _Line2 lies on _Line1, each taken with its own extent (segment, half line or line):
        /// IntersectionState.Inclusion when all of _Line2 is on _Line1, PartialInclusion when they
        /// are on the same line and share only a part, NotIntersection otherwise.
        /// </summary>
        public static int LineIncludeLine(ElementLineBase _Line1, ElementLineBase _Line2)
        {
            if (_Line1 == null || _Line2 == null || !AreLinesSame(_Line1, _Line2))
                return IntersectionState.NotIntersection;

            Vector2 dir2 = (_Line2.m_P2 - _Line2.m_P1).normalized * c_FarDist;
            // A half line runs on past its second point, a line past both.
            bool included = _Line1.PntIsInSector(_Line2.m_P1) && _Line1.PntIsInSector(_Line2.m_P2);
            if (included && (_Line2.PntIsInSector(_Line2.m_P2 + dir2)))
                included = _Line1.PntIsInSector(_Line2.m_P2 + dir2);
            if (included && (_Line2.PntIsInSector(_Line2.m_P1 - dir2)))
                included = _Line1.PntIsInSector(_Line2.m_P1 - dir2);
            if (included)
                return IntersectionState.Inclusion;

            if (_Line1.PntIsInSector(_Line2.m_P1) || _Line1.PntIsInSector(_Line2.m_P2) ||
                _Line2.PntIsInSector(_Line1.m_P1) || _Line2.PntIsInSector(_Line1.m_P2))
                return IntersectionState.PartialInclusion;

            return IntersectionState.NotIntersection;
        }

        /// <summary>
        /// Crossing point of the infinite lines; false, with _Res unchanged, when they are parallel.
        /// </summary>
        public static bool IntersectLineLine(ref Vector2 _Res, Vector2 _A1, Vector2 _A2, Vector2 _B1, Vector2 _B2)
        {
            float t;
            float u;
            if (!IntersectParams(out t, out u, _A1, _A2, _B1, _B2))
                return false;
            _Res = _A1 + (_A2 - _A1) * t;
            return true;
        }

        /// <summary>
        /// Crossing point of the two segments, ends included; false, with _Res unchanged, when
        /// they do not cross.
        /// </summary>
        public static bool IntersectSegmentSegment(ref Vector2 _Res, Vector2 _A1, Vector2 _A2, Vector2 _B1, Vector2 _B2)
        {
            float t;
            float u;
            if (!IntersectParams(out t, out u, _A1, _A2, _B1, _B2))
                return false;
            if (t < 0f || t > 1f || u < 0f || u > 1f)
                return false;
            _Res = _A1 + (_A2 - _A1) * t;
            return true;
        }

        /// <summary>
        /// Positions of the crossing along each line: _A1 + t(_A2 - _A1) = _B1 + u(_B2 - _B1).
        /// </summary>
        private static bool IntersectParams(out float _t, out float _u, Vector2 _A1, Vector2 _A2, Vector2 _B1, Vector2 _B2)
        {
            Vector2 dA = _A2 - _A1;
            Vector2 dB = _B2 - _B1;
            float denom = GeometryUtility.VectorProduct(dA, dB);
            _t = 0f;
            _u = 0f;
            if (denom == 0f || AreParallel(dA, dB))
                return false;
            Vector2 AB = _B1 - _A1;
            _t = GeometryUtility.VectorProduct(AB, dB) / denom;
            _u = GeometryUtility.VectorProduct(AB, dA) / denom;
            return true;
        }

        public static Vector2 PntProjectedOnLine(Vector2 _P, Vector2 _L1, Vector2 _L2)
        {
            Vector2 dir = _L2 - _L1;
            if (dir.sqrMagnitude == 0f)
                return _L1;
            return _L1 + dir * (Vector2.Dot(_P - _L1, dir) / dir.sqrMagnitude);
        }

        /// <summary>
        /// Projection on the segment: points beyond an end project on that end.
        /// </summary>
        public static Vector2 PntProjectedOnSegment(Vector2 _P, Vector2 _L1, Vector2 _L2)
        {
            Vector2 dir = _L2 - _L1;
            if (dir.sqrMagnitude == 0f)
                return _L1;
            return _L1 + dir * Mathf.Clamp01(Vector2.Dot(_P - _L1, dir) / dir.sqrMagnitude);
        }

        public static bool PntIsInsideSegmentSector(Vector2 _P, Vector2 _P1, Vector2 _P2)
        {
            return GeometryUtility.PntIsInsideSegmentSector(_P, _P1, _P2);
        }

        /// <summary>
        /// The segment is a radius: one end on the centre, the other on the circle.
        /// </summary>
        public static bool IsSegmentOnCircle(Vector2 _Center, float _Radius, Vector2 _P1, Vector2 _P2)
        {
            if (IsSamePlace(_P1, _Center))
                return Mathf.Abs(Vector2.Distance(_Center, _P2) - _Radius) <= c_RadiusDist;
            if (IsSamePlace(_P2, _Center))
                return Mathf.Abs(Vector2.Distance(_Center, _P1) - _Radius) <= c_RadiusDist;
            return false;
        }
        #endregion

        #region Constructions
        public static Vector2 ComputeMiddle(Vector2 _P1, Vector2 _P2)
        {
            return (_P1 + _P2) * 0.5f;
        }

        /// <summary>
        /// _V turned a quarter counter-clockwise, same length.
        /// </summary>
        public static Vector2 ComputePerpendicular(Vector2 _V)
        {
            return new Vector2(-_V.y, _V.x);
        }

        public static Vector2 ComputePerpendicular(Vector2 _P1, Vector2 _P2)
        {
            return ComputePerpendicular(_P2 - _P1);
        }

        /// <summary>
        /// Two points of the perpendicular bisector of _P1-_P2: the middle, and the middle moved by
        /// the segment turned a quarter.
        /// </summary>
        public static void ComputeMediatrice(ref Vector2 _Out1, ref Vector2 _Out2, Vector2 _P1, Vector2 _P2)
        {
            _Out1 = ComputeMiddle(_P1, _P2);
            _Out2 = _Out1 + ComputePerpendicular(_P1, _P2);
        }

        public static Vector2 ComputeGravityCenter(List<Vector2> _LPnt)
        {
            Vector2 sum = Vector2.zero;
            if (_LPnt == null || _LPnt.Count == 0)
                return sum;
            for (int i = 0; i < _LPnt.Count; i++)
            {
                sum += _LPnt[i];
            }
            return sum / _LPnt.Count;
        }

        /// <summary>
        /// The area's points sorted ("tri") around their gravity centre, counter-clockwise from the
        /// first point, so that consecutive points are the sides of the polygon. Returns a new list.
        /// </summary>
        public static List<Vector2> TriPntFromShape(ElementArea _Area)
        {
            List<Vector2> res = new List<Vector2>(_Area.m_LPnt);
            if (res.Count < 3)
                return res;

            Vector2 center = ComputeGravityCenter(res);
            float start = Mathf.Atan2(res[0].y - center.y, res[0].x - center.x);
            res.Sort((a, b) => AngleFrom(a, center, start).CompareTo(AngleFrom(b, center, start)));
            return res;
        }

        private static float AngleFrom(Vector2 _P, Vector2 _Center, float _Start)
        {
            return Mathf.Repeat(Mathf.Atan2(_P.y - _Center.y, _P.x - _Center.x) - _Start, 2f * Mathf.PI);
        }
        #endregion
    }
}
