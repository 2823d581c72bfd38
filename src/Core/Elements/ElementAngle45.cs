/*
 * Defines the fixed 45° angle element on top of the base angle setup, with its own angle value and
 * texture offset.
 */
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Display;
using UnityEngine;
using Zenject;


namespace TalreLin.Geometry.Core.Elements
{
    public class ElementAngle45 : ElementAngleBase
    {
        public ElementAngle45()
        {
        }

        public ElementAngle45(Vector2 _Pnt, Vector2 _Seg1, Vector2 _Seg2, State _State) : base(_Pnt, _Seg1, _Seg2,
            _State)
        {
        }

        protected override void Init()
        {
            base.Init();
            m_AngleValue = 45f;
            m_TexOffset = new Vector2(5f, 5f);

            // PostInit reruns so the (5, 5) offset becomes (2, -2) after the 0.4 scale and the y
            // flip.
            PostInit();
        }

        public override ElementBase Clone()
        {
            // Copy ends by calling the virtual Init, so the clone gets this class's values.
            var _Elt = new ElementAngle45();
            _Elt.Copy(this);
            return _Elt;
        }
    }
}
