/*
 * Models a polygonal area as a list of points with a stored center, drawn as spokes from that
 * center. The constructors and Copy compute the center from the points, while Deserialize takes it
 * from the data and rebuilds the points through ElementFunction.TriPntFromShape. Hit testing uses
 * only the center, and ElementFunction.IsSameArea decides whether two areas occupy the same place.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using Zenject;
using TalreLin.Geometry.Core.Display;


namespace TalreLin.Geometry.Core.Elements
{
    public class ElementArea : ElementBase
    {
        /// <summary>
        /// Computed by ElementFunction.ComputeGravityCenter; DoTouch and Draw measure from it.
        /// </summary>
        public Vector2 m_Middle;
        public List<Vector2> m_LPnt = new List<Vector2>();

        public ElementArea()
        {
        }

        public ElementArea(List<Vector2> _LPnt, State _State)
        {
            // Copies the points, so later changes to _LPnt leave this element unchanged.
            m_LPnt.AddRange(_LPnt);
            m_State = _State;

            m_Middle = ElementFunction.ComputeGravityCenter(m_LPnt);
        }

        public ElementArea(Vector2 _P1, Vector2 _P2, Vector2 _P3, State _State)
        {
            m_LPnt.Add(_P1);
            m_LPnt.Add(_P2);
            m_LPnt.Add(_P3);
            m_State = _State;

            m_Middle = ElementFunction.ComputeGravityCenter(m_LPnt);
        }

        public ElementArea(Vector2 _P1, Vector2 _P2, Vector2 _P3, Vector2 _P4, State _State)
        {
            m_LPnt.Add(_P1);
            m_LPnt.Add(_P2);
            m_LPnt.Add(_P3);
            m_LPnt.Add(_P4);
            m_State = _State;

            m_Middle = ElementFunction.ComputeGravityCenter(m_LPnt);
        }

        public override ElementBase Clone()
        {
            var _Elt = new ElementArea();
            _Elt.Copy(this);
            return _Elt;
        }

        /// <summary>
        /// Replaces the points and recomputes the center instead of copying it.
        /// </summary>
        public void Copy(ElementArea _Src)
        {
            base.Copy(_Src);
            m_LPnt.Clear();
            m_LPnt.AddRange(_Src.m_LPnt);
            m_Middle = ElementFunction.ComputeGravityCenter(m_LPnt);
        }

        protected virtual void Init()
        {
        }


        public override bool IsSamePlace(ElementBase _Src)
        {
            if (!(_Src is ElementArea))
                return false;

            return ElementFunction.IsSameArea(m_LPnt, ((ElementArea) _Src).m_LPnt);
        }

        public override bool DoTouch(Vector2 _P, float _Dist)
        {
            if (Vector2.Distance(_P, m_Middle) <= _Dist)
                return true;

            return false;
        }

        /// <summary>
        /// Draws on every call. For each point i it draws a spoke to that point and one to the
        /// midpoint of edge i to i+1, with the last edge wrapping to point 0; a triangle gives six
        /// spokes.
        /// </summary>
        public override void Draw()
        {
            if (!m_DrawElt)
                return;

            m_SkinBase.SetSkinInfoFromState(m_State);

            for (int i = 0; i < m_LPnt.Count; i++)
            {
                DrawUtility.DrawSegment(m_Middle, m_LPnt[i], m_PntSize, m_SkinBase.GetColor(),
                    DrawUtility.AdaptMode.AdaptWidth);

                var _P = (m_LPnt[i] + m_LPnt[(i + 1) % m_LPnt.Count]) * 0.5f;
                DrawUtility.DrawSegment(m_Middle, _P, m_PntSize, m_SkinBase.GetColor(),
                    DrawUtility.AdaptMode.AdaptWidth);
            }
        }

        public override ElementBase Deserialize(Dictionary<string, object> data)
        {
            base.Deserialize(data);

            JsonRequest request = new JsonRequest(data);

            m_LPnt = request.DecodeListType<Vector2>("m_LPnt");
            // Comes from the data, not from the points; a missing key leaves it at (0, 0).
            m_Middle = request.DecodeOptionalVector2("m_Middle", Vector2.zero);

            // Overwrites the decoded list with the points TriPntFromShape derives from this
            // element.
            m_LPnt = ElementFunction.TriPntFromShape(this);

            return this;
        }

        public override Dictionary<string, object> GetData()
        {
            Dictionary<string, object> res = base.GetData();

            res.Add("m_Middle", m_Middle.ToJson());
            res.Add("m_LPnt", JsonRequest.TransformLVec2Dico(m_LPnt));

            return res;
        }

        public override string Serialize()
        {
            return Json.Json.Serialize(GetData());
        }
    }
}
