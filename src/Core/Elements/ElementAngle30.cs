/*
 * Defines the fixed 30° angle element: it runs the base angle setup, then sets its own angle value
 * and texture offset and reruns the size step.
 */
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Display;
using UnityEngine;
using Zenject;


namespace TalreLin.Geometry.Core.Elements
{
    public class ElementAngle30 : ElementAngleBase
    {
        public ElementAngle30()
        {
        }

        public ElementAngle30(Vector2 _Pnt, Vector2 _Seg1, Vector2 _Seg2, State _State) : base(_Pnt, _Seg1, _Seg2,
            _State)
        {
        }

        protected override void Init()
        {
            base.Init();
            m_AngleValue = 30f;
            m_TexOffset = new Vector2(9f, 8f);

            // PostInit runs again because base.Init ran it with a zero offset; now (9, 8) × 0.4
            // becomes m_CrtTexOffset (3.6, -3.2).
            PostInit();
        }

        public override ElementBase Clone()
        {
            var _Elt = new ElementAngle30();
            _Elt.Copy(this);
            return _Elt;
        }
    }
}
