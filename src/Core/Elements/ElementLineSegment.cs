/*
 * A line element limited to the stretch between its two endpoints. IsSamePlace matches another
 * segment or an ElementLength whose endpoints coincide in either order. DoTouch, PntIsInSector and
 * Snap pass m_P1 and m_P2 to ElementFunction segment helpers. Serialization is left to the base
 * class. Draw builds the ribbon mesh on the call where m_TimeStamp is still 0, then stamps the
 * time on every call.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Debugging;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements
{
    public class ElementLineSegment : ElementLineBase
    {
        /// <summary>
        /// CTOR default
        /// </summary>
        public ElementLineSegment() : base()
        {

        }

        public ElementLineSegment(Vector2 _P1, Vector2 _P2, State _State) : base(_P1, _P2, _State)
        {
        }

        /// <summary>
        /// Starts from a default instance and pulls all state across through Copy, so anything Copy
        /// handles is carried over.
        /// </summary>
        public override ElementBase Clone()
        {
            ElementLineSegment cloned = new ElementLineSegment();
            cloned.Copy(this);

            return cloned;
        }

        /// <summary>
        /// Endpoints are compared both straight and crossed, so a segment stored as P2→P1 still
        /// counts as the same place. Any type other than a segment or an ElementLength gives false.
        /// </summary>
        public override bool IsSamePlace(ElementBase _Src)
        {
            if (_Src is ElementLineSegment)
            {
                ElementLineSegment srcLine = (ElementLineSegment)_Src;

                //P1 to P1 check;
                bool check1_1 = ElementFunction.IsSamePlace(srcLine.m_P1, this.m_P1);
                bool check2_2 = ElementFunction.IsSamePlace(srcLine.m_P2, this.m_P2);
                if (check1_1 && check2_2)
                    return true;

                bool check1_2 = ElementFunction.IsSamePlace(srcLine.m_P1, this.m_P2);
                bool check2_1 = ElementFunction.IsSamePlace(srcLine.m_P2, this.m_P1);
                if (check1_2 && check2_1) return true;
            }
            else if (_Src is ElementLength)
            {
                return IsSamePlaceLength((ElementLength)_Src);
            }

            return false;
        }

        /// <summary>
        /// Tolerance is 0.001 per point. Each given point only has to be near one of the two
        /// endpoints, so the order of the arguments does not matter.
        /// </summary>
        public bool IsSameSeg(Vector2 _p1, Vector2 _p2)
        {
            if (EqualityUtility.AreSamePoint(_p1, this.m_P1, 0.001f) || EqualityUtility.AreSamePoint(_p1, this.m_P2, 0.001f))
                if (EqualityUtility.AreSamePoint(_p2, this.m_P1, 0.001f) || EqualityUtility.AreSamePoint(_p2, this.m_P2, 0.001f))
                    return true;

            return false;
        }

        /// <summary>
        /// Same straight-or-crossed endpoint test as IsSamePlace, applied to an ElementLength. A
        /// null element yields false.
        /// </summary>
        private bool IsSamePlaceLength(ElementLength element)
        {
            if (element != null)
            {

                //P1 to P1 check;
                bool check1_1 = ElementFunction.IsSamePlace(element.m_P1, this.m_P1);
                bool check2_2 = ElementFunction.IsSamePlace(element.m_P2, this.m_P2);
                if (check1_1 && check2_2)
                    return true;

                bool check1_2 = ElementFunction.IsSamePlace(element.m_P1, this.m_P2);
                bool check2_1 = ElementFunction.IsSamePlace(element.m_P2, this.m_P1);
                if (check1_2 && check2_1) return true;
            }

            return false;
        }

        public float GetLength()
        {
            return (m_P1 - m_P2).magnitude;
        }

        /// <summary>
        /// Both tests must pass. First the point must be within _Dist by LineTouchPnt, then it must
        /// fall inside the segment's sector. A point close to the line but lying beyond an endpoint
        /// is therefore not a touch.
        /// </summary>
        public override bool DoTouch(Vector2 _P, float _Dist)
        {
            if (!ElementFunction.LineTouchPnt(_P, m_P1, m_P2, _Dist)) return false;
            return ElementFunction.PntIsInsideSegmentSector(_P, m_P1, m_P2);
        }
        public override bool PntIsInSector(Vector2 _P)
        {
            return ElementFunction.PntIsInsideSegmentSector(_P, m_P1, m_P2);
        }

        public override ElementBase Deserialize(Dictionary<string, object> data)
        {
            base.Deserialize(data);

            return this;
        }

        public override Dictionary<string, object> GetData()
        {
            return base.GetData();
        }

        public override string Serialize()
        {
            return Json.Json.Serialize(GetData(), true);
        }

        /// <summary>
        /// The result comes from PntProjectedOnSegment with the segment's own endpoints, so
        /// snapping follows the segment and not the full line.
        /// </summary>
        public override Vector2 Snap(Vector2 _pos)
        {
            return ElementFunction.PntProjectedOnSegment(_pos, m_P1, m_P2);
        }

        /// <summary>
        /// Returns 7 points: _P1, five inner points, then _P2. Inner point i sits at length/(6-i)
        /// from _P1, so they bunch toward _P1. For a length of 60 they land at 10, 12, 15, 20 and
        /// 30. If _P1 equals _P2, the normalized direction is zero and every point equals _P1.
        /// </summary>
        public static List<Vector2> GetPntShapeLL(Vector2 _P1, Vector2 _P2)
        {
            List<Vector2> pnts = new List<Vector2>();

            pnts.Add(_P1);
            int nbp = 5;
            for (int i = 0; i < nbp; i++)
            {
                Vector2 pnt = _P1;
                pnt += (_P2 - _P1).normalized * (((_P2 - _P1).magnitude) / (nbp + 1 - i));

                pnts.Add(pnt);
            }

            pnts.Add(_P2);

            return pnts;
        }
        public override List<Vector2> GetPntShape()
        {
            return GetPntShapeLL(m_P1, m_P2);
        }

        /// <summary>
        /// On the first call the skin takes its look from m_State and a ribbon mesh is built from
        /// it, with the skin cast to SkinLineBase. After the time is stamped, later calls draw only
        /// when the skin is a SkinLineBase.
        /// </summary>
        public override void Draw()
        {
            if (m_TimeStamp == 0)
            {
                m_SkinBase.SetSkinInfoFromState(m_State);
                ShapeManager.Instance.CreateRibbonMeshFromSkin((SkinLineBase)m_SkinBase);
            }

            m_TimeStamp = Time.time;
            if (m_SkinBase is SkinLineBase)
                ((SkinLineBase)m_SkinBase).Draw();
        }
    }
}
