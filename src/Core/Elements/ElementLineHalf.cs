/*
 * A half-line, or ray, starts at m_P1 and runs through m_P2 and beyond. It keeps ElementLineBase's
 * data and skin, but its touch, sector and snap tests accept any point on m_P2's side of m_P1,
 * however far. GetPntShape returns only the two defining points.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Skins;

namespace TalreLin.Geometry.Core.Elements
{
    public class ElementLineHalf : ElementLineBase
    {

        public ElementLineHalf()
        {

        }

        public ElementLineHalf(Vector2 _P1, Vector2 _P2, ElementBase.State _State) : base(_P1, _P2, _State)
        {
	        if (!(m_SkinBase is SkinLineBase))
	        {
		        Debug.Log("Tobin!");
	        }
        }

        public override ElementBase Clone()
        {
            ElementLineHalf el = new ElementLineHalf();
            el.Copy(this);
            return el;
        }

        public override bool IsSamePlace(ElementBase _Src)
        {
            // Another half-line is at the same place when its origin lies within 1 unit of this
            // line, on the line and near this origin, and its direction differs by less than 0.2
            // degrees.
            if (_Src is ElementLineHalf)
            {
                ElementLine l1 = new ElementLine(m_P1, m_P2, State.Constructed);
                if (!l1.DoTouch((_Src as ElementLineHalf).m_P1, 1f))
                {
                    return false;
                }
                if (Vector2.Distance(m_P1, (_Src as ElementLineHalf).m_P1) > 1f)
                {
                    return false;
                }

                float angle = Vector2.Angle(m_P2 - m_P1, ((_Src as ElementLineHalf).m_P2 - (_Src as ElementLineHalf).m_P1));
                if (angle > -0.2f && angle < 0.2f)
                {
                    return true;
                }
            }
            return false;
        }

        public override bool DoTouch(Vector2 _P, float _Dist)
        {
            if (!ElementFunction.LineTouchPnt(_P, m_P1, m_P2, _Dist))
            {
                return false;
            }

            // A non-negative dot product keeps only points on m_P2's side of m_P1, including
            // points past m_P2.
            return (Vector2.Dot(m_P2 - m_P1, _P - m_P1) >= 0);
            
        }

        public override bool PntIsInSector(Vector2 _P)
        {
            return (Vector2.Dot(_P - m_P1, m_P2 - m_P1) >= 0);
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
            string res;
            res = Json.Json.Serialize(this.GetData(), true);
            return res;
        }

        public override Vector2 Snap(Vector2 _pos)
        {
            Vector2 res = Vector2.zero;
            res = ElementFunction.PntProjectedOnLine(_pos, m_P1, m_P2);
            Vector2 deltaV = Vector2.zero;
            deltaV = res - m_P2;
            // This is the same test ElementLineBase.Snap uses for projections before m_P1. That
            // base method's second check is left out here, so projections past m_P2 are kept.
            if (deltaV.sqrMagnitude > (m_P2 - m_P1).sqrMagnitude)
            {
                Vector2 vac;
                vac = deltaV.normalized;
                Vector2 add = m_P2 - m_P1;
                vac = vac + add.normalized;
                if (vac.magnitude < 0.2f)
                {
                    return Vector2.zero;
                }
            }
            return res;
        }

        public override List<Vector2> GetPntShape()
        {
            // The drawing gets only the origin and the point the ray passes through.
            var Lres = new List<Vector2>();
            Lres.Add(m_P1);
            Lres.Add(m_P2);

            return Lres;
        }
    }
}
