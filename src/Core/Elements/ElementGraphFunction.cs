using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements
{
    /// <summary>
    /// Graph-wide constructions run when an element is added.
    /// </summary>
    public static class ElementGraphFunction
    {
        /// <summary>
        /// New points, in the state of _Elt, where the line or circle _Elt crosses the lines and
        /// circles of the graph, the segments its cargo lines hold included (or of _Filtre when it is
        /// given). Targets cross nothing. A crossing counts only within the extent of both
        /// elements; each position is given once.
        /// </summary>
        public static List<ElementBase> DetectIntersect(ElementGraphManager _Graph, ElementBase _Elt, List<ElementBase> _Filtre)
        {
            List<ElementBase> lRes = new List<ElementBase>();
            if (!(_Elt is ElementLineBase || _Elt is ElementCircle))
                return lRes;

            List<ElementBase> lOthers = new List<ElementBase>(_Filtre ?? _Graph.GetFullElements());
            List<Vector2> lPos = new List<Vector2>();
            for (int i = 0; i < lOthers.Count; i++)
            {
                ElementBase other = lOthers[i];
                if (other == null || other == _Elt || other.IsTarget() || other.IsSamePlace(_Elt))
                    continue;

                if (_Elt is ElementLineBase && other is ElementLineBase)
                    IntersectLines(lPos, (ElementLineBase)_Elt, (ElementLineBase)other);
                else if (_Elt is ElementLineBase && other is ElementCircle)
                    IntersectLineCircle(lPos, (ElementLineBase)_Elt, (ElementCircle)other);
                else if (_Elt is ElementCircle && other is ElementLineBase)
                    IntersectLineCircle(lPos, (ElementLineBase)other, (ElementCircle)_Elt);
                else if (_Elt is ElementCircle && other is ElementCircle)
                    IntersectCircles(lPos, (ElementCircle)_Elt, (ElementCircle)other);
            }

            for (int i = 0; i < lPos.Count; i++)
            {
                lRes.Add(new ElementPoint(lPos[i], _Elt.GetState()));
            }
            return lRes;
        }

        private static void AddPos(List<Vector2> _LPos, Vector2 _Pos)
        {
            for (int i = 0; i < _LPos.Count; i++)
            {
                if (ElementFunction.IsSamePlace(_LPos[i], _Pos))
                    return;
            }
            _LPos.Add(_Pos);
        }

        private static void IntersectLines(List<Vector2> _LPos, ElementLineBase _Line1, ElementLineBase _Line2)
        {
            Vector2 res = Vector2.zero;
            if (ElementFunction.IntersectLineLine(ref res, _Line1.m_P1, _Line1.m_P2, _Line2.m_P1, _Line2.m_P2) &&
                _Line1.PntIsInSector(res) && _Line2.PntIsInSector(res))
            {
                AddPos(_LPos, res);
            }
        }

        private static void IntersectLineCircle(List<Vector2> _LPos, ElementLineBase _Line, ElementCircle _Circle)
        {
            // The foot of the perpendicular from the centre, then half a chord on each side.
            Vector2 foot = ElementFunction.PntProjectedOnLine(_Circle.m_Center, _Line.m_P1, _Line.m_P2);
            float dist = Vector2.Distance(foot, _Circle.m_Center);
            if (dist > _Circle.m_Radius)
                return;
            Vector2 dir = (_Line.m_P2 - _Line.m_P1).normalized;
            float halfChord = Mathf.Sqrt(_Circle.m_Radius * _Circle.m_Radius - dist * dist);
            Vector2[] aPos = { foot - dir * halfChord, foot + dir * halfChord };
            for (int i = 0; i < aPos.Length; i++)
            {
                if (_Line.PntIsInSector(aPos[i]))
                    AddPos(_LPos, aPos[i]);
            }
        }

        private static void IntersectCircles(List<Vector2> _LPos, ElementCircle _Circle1, ElementCircle _Circle2)
        {
            Vector2 delta = _Circle2.m_Center - _Circle1.m_Center;
            float d = delta.magnitude;
            float r1 = _Circle1.m_Radius;
            float r2 = _Circle2.m_Radius;
            if (d == 0f || d > r1 + r2 || d < Mathf.Abs(r1 - r2))
                return;
            // Distance from the first centre to the chord joining the two crossings.
            float a = (d * d + r1 * r1 - r2 * r2) / (2f * d);
            float h = Mathf.Sqrt(Mathf.Max(0f, r1 * r1 - a * a));
            Vector2 dir = delta / d;
            Vector2 mid = _Circle1.m_Center + dir * a;
            Vector2 perp = ElementFunction.ComputePerpendicular(dir);
            AddPos(_LPos, mid + perp * h);
            AddPos(_LPos, mid - perp * h);
        }
    }
}
