/*
 * Holds a point element at m_Pos, drawn through a point skin taken from SkinManager. The skin is
 * rebuilt whenever the manager's style differs from LastSkin, and each rebuild is followed by
 * setting the state again; the minimized flag is pushed to every new skin. In editor mode a
 * rebuild clears the flag. Snap always returns m_Pos, and the Json methods store the position and
 * the minimized flag.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements
{
    public class ElementPoint : ElementBase
    {
        #region Class Variable
        //logic
        public Vector2 m_Pos = Vector2.zero;
        /// <summary>
        /// Style name the current skin was built for. Draw compares it with the manager's style to
        /// detect a change.
        /// </summary>
        private string LastSkin = "";
        /// <summary>
        /// Defaults to true. Deserialize keeps the current value when the key is absent.
        /// </summary>
        private bool m_IsMinimized = true;


        #endregion

        #region default
        /// <summary>
        /// Only the skin gets the Constructed state here; m_State is not assigned.
        /// </summary>
        public ElementPoint()
        {
            CreateSkin();
            LastSkin = SkinManager.Instance.GetStyle();
            ((SkinPntBase)m_SkinBase).SetState(State.Constructed);
        }

        public ElementPoint(Vector2 _Pos, State _State)
        {
            m_Pos = _Pos;
            m_State = _State;
            CreateSkin();
            LastSkin = SkinManager.Instance.GetStyle();
            ((SkinPntBase)m_SkinBase).SetState(_State);
        }

        public override ElementBase Clone()
        {
            ElementPoint _element = new ElementPoint();
            _element.Copy(this);
            return _element;
        }

        /// <summary>
        /// Casts with as, so the source is expected to be an ElementPoint. The flag goes through
        /// SetMinimized so the current skin follows it.
        /// </summary>
        public override void Copy(ElementBase _Src)
        {
            ElementPoint _elt = _Src as ElementPoint;
            base.Copy(_elt);
            m_Pos = _elt.m_Pos;
            SetMinimized(_elt.IsMinimized());
        }

        #endregion

        #region skin function
        /// <summary>
        /// A fresh skin does not know the flag, so it is pushed again. In editor mode the flag is
        /// forced to false instead.
        /// </summary>
        public override void CreateSkin()
        {
            m_SkinBase = SkinManager.Instance.GetNewSkinPnt();
            m_SkinBase.element = this;
            if (LevelController.IsInEditorMode())
            {
                SetMinimized(false);
            }
            else
            {
                SetMinimized(IsMinimized());
            }
        }
        #endregion

        #region Logic....................................................................
        public override bool IsSamePlace(ElementBase _Src)
        {
            if (_Src is ElementPoint)
            {
                if (ElementFunction.IsSamePlace(((ElementPoint)_Src).m_Pos, m_Pos))
                    return true;
            }
            return false;
        }

        #endregion

        #region Drawble....................................................................
        /// <summary>
        /// Tests an axis-aligned square of side 2*_Dist centred on _P, not a circle. Along a
        /// diagonal, a point up to _Dist·√2 away still counts as touched.
        /// </summary>
        public override bool DoTouch(Vector2 _P, float _Dist)
        {
            Rect _R = new Rect(_P.x - _Dist, _P.y - _Dist, _Dist * 2f, _Dist * 2f);
            return _R.Contains(m_Pos);
        }

        public override void Draw()
        {
            if (!m_DrawElt)
                return;
            // A rebuilt skin does not carry the old skin's state, so the state is set again from
            // m_State once the new skin exists.
            if (LastSkin != SkinManager.Instance.GetStyle())
            {
                CreateSkin();
                LastSkin = SkinManager.Instance.GetStyle();
                ((SkinPntBase)m_SkinBase).SetState(m_State);
            }

            ((SkinPntBase)m_SkinBase).Draw(m_Pos, m_FxZoom);
        }
        #endregion

        #region Json....................................................................
        public override ElementBase Deserialize(Dictionary<string, object> data)
        {
            base.Deserialize(data);
            JsonRequest jr = new JsonRequest(data);
            m_Pos = jr.DecodeType<Vector2>("m_Pos");
            m_IsMinimized = jr.DecodeOptionalBool("m_IsMinimized", m_IsMinimized);
            return this;
        }

        public override Dictionary<string, object> GetData()
        {
            Dictionary<string, object> data = base.GetData();
            data.Add("m_Pos", m_Pos.ToJson());
            data.Add("m_IsMinimized", this.m_IsMinimized);
            return data;
        }

        public override string Serialize()
        {
            return Json.Json.Serialize(GetData(), true);
        }
        #endregion

        #region Snap
        public override Vector2 Snap(Vector2 _pos)
        {
            return m_Pos;
        }

        #endregion

        #region IS MINIMIZED
        public bool IsMinimized()
        {
            return m_IsMinimized;
        }

        /// <summary>
        /// Stores the flag even when no skin exists yet. CreateSkin later passes it on to the new
        /// skin.
        /// </summary>
        public void SetMinimized(bool _b)
        {
            m_IsMinimized = _b;
            if (m_SkinBase != null && m_SkinBase is SkinPntBase)
            {
                (m_SkinBase as SkinPntBase).SetMinimized(m_IsMinimized);
            }
        }
        #endregion
    }
}
