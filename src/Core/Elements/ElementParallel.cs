/*
 * Holds a parallel construction: a base segment from m_S1 to m_S2 and an outside point m_Pnt. The
 * parallel through m_Pnt ends at m_Pnt plus the segment vector. IsSamePlace compares two of these
 * elements line by line. Draw recomputes a connector and two end ticks from the points on every
 * call. Snap projects onto the base segment, and the Json methods add the three points to the base
 * element's data.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements
{
    public class ElementParallel : ElementBase
    {
        #region Class Variable

        //logic
        public Vector2 m_S1 = Vector2.zero;
        public Vector2 m_S2 = Vector2.zero;
        /// <summary>
        /// Point off the base segment that the parallel passes through.
        /// </summary>
        public Vector2 m_Pnt = Vector2.zero;

        private Vector2 m_DrawP1 = Vector2.zero;

        private Vector2 m_DrawP2 = Vector2.zero;
        //draw
        private Vector2 m_DrawVec = Vector2.zero;
        /// <summary>
        /// Half of this is trimmed from each end of the connector, and it is also each tick's
        /// half-length.
        /// </summary>
        private readonly float m_DrawLength = 20;

        #endregion

        #region default

        public ElementParallel()
        {
        }

        public ElementParallel(Vector2 _PntSeg1, Vector2 _PntSeg2, Vector2 _OutSidePnt, State _State)
        {
            m_S1 = _PntSeg1;
            m_S2 = _PntSeg2;
            m_Pnt = _OutSidePnt;
            m_State = _State;
        }

        public override ElementBase Clone()
        {
            ElementParallel _inst = new ElementParallel();
            _inst.Copy(this);
            return _inst;
        }

        /// <summary>
        /// Used by Clone. The draw fields are left out because Draw recomputes them before use.
        /// </summary>
        public void Copy(ElementParallel _Src)
        {
            base.Copy(_Src);
            m_S1 = _Src.m_S1;
            m_S2 = _Src.m_S2;
            m_Pnt = _Src.m_Pnt;
        }
        #endregion

        #region Logic....................................................................
        /// <summary>
        /// Translates m_Pnt by m_S2 - m_S1, so the parallel has the base segment's length and
        /// direction. For example, m_S1 (0,0), m_S2 (4,0) and m_Pnt (1,3) give (5,3).
        /// </summary>
        public Vector2 GetFourthPoint()
        {
            Vector2 _vec = m_S2 - m_S1;
            return m_Pnt + _vec;
        }

        /// <summary>
        /// Matches when the two base lines coincide and the two parallels coincide, or when each
        /// base line coincides with the other's parallel. Any other element type gives false.
        /// </summary>
        public override bool IsSamePlace(ElementBase _Src)
        {
            if (_Src is ElementParallel)
            {
                ElementParallel _src = (ElementParallel)_Src;
                //angle dans le bon sens ?
                bool _b1 = ElementFunction.AreLinesSame(m_S1, m_S2, _src.m_S1, _src.m_S2);
                bool _b2 = ElementFunction.AreLinesSame(m_Pnt, GetFourthPoint(), _src.m_Pnt, _src.GetFourthPoint());
                if (_b1 && _b2)
                    return true;
                //angle dans l'autre bon sens ?
                _b1 = ElementFunction.AreLinesSame(m_S1, m_S2, _src.m_Pnt, _src.GetFourthPoint());
                _b2 = ElementFunction.AreLinesSame(m_Pnt, GetFourthPoint(), _src.m_S1, _src.m_S2);
                if (_b1 && _b2)
                    return true;
            }
            return false;
        }
        #endregion

        #region Drawble....................................................................
        /// <summary>
        /// The connector runs from the base segment's midpoint toward m_Pnt and is pulled in by
        /// half of m_DrawLength at each end. A midpoint of (0,0) and m_Pnt at (0,100) give a stroke
        /// from (0,10) to (0,90). The ticks follow the base segment's direction.
        /// </summary>
        private void ComputeDrawableData()
        {
            m_DrawP1 = (m_S1 + m_S2) * 0.5f;
            m_DrawP2 = m_Pnt;
            Vector2 _vec = m_DrawP2 - m_DrawP1;
            float _length = _vec.magnitude;
            // Held aside because the next line overwrites m_DrawP1, which this end is measured
            // from.
            Vector2 _oldP2 = m_DrawP1 + (_vec / _length) * (_length - m_DrawLength / 2);
            m_DrawP1 = m_DrawP2 - (_vec / _length) * (_length - m_DrawLength / 2);
            m_DrawP2 = _oldP2;

            m_DrawVec = m_S2 - m_S1;
            m_DrawVec.Normalize();
            m_DrawVec *= m_DrawLength;
        }

        /// <summary>
        /// Only the base segment is hit-tested. The point must be within _Dist of its line and pass
        /// PntIsInsideSegmentSector; the parallel through m_Pnt is not tested.
        /// </summary>
        public override bool DoTouch(Vector2 _P, float _Dist)
        {
            if (!ElementFunction.LineTouchPnt(_P, m_S1, m_S2, _Dist))
                return false;
            return ElementFunction.PntIsInsideSegmentSector(_P, m_S1, m_S2);
        }

        public override void Draw()
        {
            if (!m_DrawElt)
                return;
            ComputeDrawableData();
            m_SkinBase.SetSkinInfoFromState(m_State);
            DrawUtility.DrawSegment(m_DrawP1, m_DrawP2, 2, m_SkinBase.GetColor(), DrawUtility.AdaptMode.AdaptWidth);
            DrawUtility.DrawSegment(m_DrawP1 - m_DrawVec, m_DrawP1 + m_DrawVec, m_PntSize, m_SkinBase.GetColor(),
                DrawUtility.AdaptMode.AdaptWidth);
            DrawUtility.DrawSegment(m_DrawP2 - m_DrawVec, m_DrawP2 + m_DrawVec, m_PntSize, m_SkinBase.GetColor(),
                DrawUtility.AdaptMode.AdaptWidth);
        }
        #endregion

        #region Json....................................................................
        public override ElementBase Deserialize(Dictionary<string, object> data)
        {
            base.Deserialize(data);
            JsonRequest jr = new JsonRequest(data);
            m_S1 = jr.DecodeType<Vector2>("m_S1");
            m_S2 = jr.DecodeType<Vector2>("m_S2");
            m_Pnt = jr.DecodeType<Vector2>("m_Pnt");
            return this;
        }

        public override Dictionary<string, object> GetData()
        {
            Dictionary<string, object> data = base.GetData();
            data.Add("m_S1", m_S1.ToJson());
            data.Add("m_S2", m_S2.ToJson());
            data.Add("m_Pnt", m_Pnt.ToJson());
            return data;
        }

        public override string Serialize()
        {
            return Json.Json.Serialize(GetData(), true);
        }
        #endregion

        #region Snap....................................................................
        /// <summary>
        /// Returns the projection of _pos onto the base line only when it lies between the two
        /// ends, and Vector2.zero otherwise. With m_S1 (0,0) and m_S2 (10,0), _pos (4,7) gives
        /// (4,0), which is 6 from m_S2 and 4 from m_S1.
        /// </summary>
        public override Vector2 Snap(Vector2 _pos)
        {
            Vector2 _SnapPnt = Vector2.zero;
            //position du mouseup projeté sur l'axe qui n'est pas une extremité du segment
            _SnapPnt = ElementFunction.PntProjectedOnLine(_pos, m_S1, m_S2);
            Vector2 _vec = Vector2.zero;
            _vec = _SnapPnt - m_S2;
            // A projection farther than the segment length from m_S2 lies beyond m_S1 when its
            // direction cancels m_S2 - m_S1. For _pos (-3,5), the unit vectors (-1,0) and (1,0)
            // sum to length 0, which is below 0.2.
            if (Vector2.SqrMagnitude(_vec) > Vector2.SqrMagnitude(m_S2 - m_S1))
            {
                Vector2 _prj = _vec.normalized;
                _vec = m_S2 - m_S1;
                _vec = _prj + _vec.normalized;
                if (_vec.magnitude < 0.2f)
                {
                    return Vector2.zero;
                }
            }

            // Catches projections beyond m_S2, which get past the previous test because their
            // direction matches m_S2 - m_S1.
            _vec = _SnapPnt - m_S1;
            float _length = _vec.magnitude;
            _vec = m_S2 - m_S1;
            if (_length > _vec.magnitude)
            {
                return Vector2.zero;
            }
            return _SnapPnt;
        }

        #endregion
    }
}
