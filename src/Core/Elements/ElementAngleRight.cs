/*
 * Defines the right-angle element, fixed at 90° with a metal texture chosen by state and its own
 * collision mask. Its setup does not run the base angle setup.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using TalreLin.Geometry.Core.Display;


namespace TalreLin.Geometry.Core.Elements
{
    public class ElementAngleRight : ElementAngleBase
    {
        public ElementAngleRight()
        {
        }

        public ElementAngleRight(Vector2 _Pnt, Vector2 _Seg1, Vector2 _Seg2, State _State) : base(_Pnt, _Seg1, _Seg2,
            _State)
        {
        }

        /// <summary>
        /// Without base.Init, m_AngleValue is not taken from the sides and m_SnapRadius keeps its
        /// current value, 10 on a new instance.
        /// </summary>
        protected override void Init()
        {
            m_AngleValue = 90f;
            // 5, 5 -> angle 45
            m_TexOffset = new Vector2(9f, 8f);

            // Contextible gets the texture with the Ruban suffix here, other states the plain one;
            // PostInit reads its size.
            if (m_State == State.Contextible)
                m_Texture = Resources.Load("Skin/Night/EltAngle/angle90MetalRuban") as Texture2D;
            else
                m_Texture = Resources.Load("Skin/Night/EltAngle/angle90Metal") as Texture2D;

            PostInit();
        }

        public override ElementBase Clone()
        {
            var _Elt = new ElementAngleRight();
            _Elt.Copy(this);
            return _Elt;
        }

        public override ElementBase Deserialize(Dictionary<string, object> data)
        {
            // Only delegates; the base Deserialize calls Init, which resolves to this override.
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

        /// <summary>
        /// Same as the base collision setup but with the 90° mask texture.
        /// </summary>
        public override void ComputeCollisionMaterial()
        {
            base.ComputeCollisionMaterial();
            AssignColorID();

            var mat = GetColorID();
            m_CollisionMaterial.SetColor("_Color", mat);

            m_CollisionMaterial.mainTexture =
                (Texture2D) Resources.Load("Images/AngleCollisionMask90");
        }
    }
}
