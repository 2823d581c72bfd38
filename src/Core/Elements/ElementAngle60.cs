/*
 * Defines the fixed 60° angle element; its setup does not run the base angle setup and instead
 * picks its own texture by state.
 */
using TalreLin.Geometry.Display;
using UnityEngine;
using Zenject;
using TalreLin.Geometry.Core.Display;


namespace TalreLin.Geometry.Core.Elements
{
    public class ElementAngle60 : ElementAngleBase
    {
        public ElementAngle60()
        {
        }

        public ElementAngle60(Vector2 _Pnt, Vector2 _Seg1, Vector2 _Seg2, State _State) : base(_Pnt, _Seg1, _Seg2,
            _State)
        {
        }

        /// <summary>
        /// Skips base.Init, so m_AngleValue stays 60 and m_SnapRadius is not derived from the sides
        /// here.
        /// </summary>
        protected override void Init()
        {
            m_AngleValue = 60f;

            // 5, 5 -> angle 45
            m_TexOffset = new Vector2(10f, 7f);

            // Contextible gets the texture without the Ruban suffix, other states the one with it;
            // PostInit reads its size, so the load must succeed.
            if (m_State == State.Contextible)
                m_Texture = Resources.Load("Skin/Night/EltAngle/angle90rubis") as Texture2D;
            else
                m_Texture = Resources.Load("Skin/Night/EltAngle/angle90rubisRuban") as Texture2D;

            PostInit();
        }

        public override ElementBase Clone()
        {
            var _Elt = new ElementAngle60();
            _Elt.Copy(this);
            return _Elt;
        }
    }
}
