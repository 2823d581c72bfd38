/*
 * Defines the 180° angle element: base setup, then a fixed value and a pivot half way down the
 * texture, plus its own hit point because the bisector vanishes.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using TalreLin.Geometry.Core.Display;


namespace TalreLin.Geometry.Core.Elements
{
    public class ElementAngleFlat : ElementAngleBase
    {
        public ElementAngleFlat()
        {
        }

        public ElementAngleFlat(Vector2 _Pnt, Vector2 _Seg1, Vector2 _Seg2, State _State) : base(_Pnt, _Seg1, _Seg2,
            _State)
        {
        }

        protected override void Init()
        {
            base.Init();
            m_AngleValue = 180f;
            // 5, 5 -> angle 45
            m_TexOffset = new Vector2(5f, 5f);
            m_TexPivotRatio = new Vector2(0f, -0.5f); //0 -1 default //0 -0.5 for flat angle
            // Reruns so the new pivot applies, e.g. m_TexHeight 40 gives m_TexPivot.y -20.
            PostInit();
        }

        public override ElementBase Clone()
        {
            var _Elt = new ElementAngleFlat();
            _Elt.Copy(this);
            return _Elt;
        }

        /// <summary>
        /// The unit sides cancel on a flat angle, so the hit point is moved off the vertex,
        /// perpendicular to the first side, by (m_PntSize + 10) / 2, e.g. 15 for size 20. Also
        /// refreshes the skin from the state.
        /// </summary>
        public override bool DoTouch(Vector2 _P, float _Dist)
        {
            m_SkinBase.SetSkinInfoFromState(m_State);

            var pDirection = ElementFunction.ComputePerpendicular(m_Seg1 / m_Seg1.magnitude);

            var w = m_PntSize + 10;
            if (Vector2.Distance(_P, m_Pnt + pDirection * w / 2f) <= _Dist)
                return true;

            return false;
        }

        public override ElementBase Deserialize(Dictionary<string, object> data)
        {
            // The base reads the data and calls the virtual Init, which restores the flat
            // settings.
            base.Deserialize(data);

            return this;
        }

        public override Dictionary<string, object> GetData()
        {
            Dictionary<string, object> res = base.GetData();

            return res;
        }

        public override string Serialize()
        {
            return Json.Json.Serialize(GetData());
        }
    }
}
