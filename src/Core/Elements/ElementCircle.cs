/*
 * Represents a circle built from a center and a first point on it, with the radius derived from
 * their distance. It is hit-tested as a thin ring, snapped by moving a position onto the ring
 * along the ray from the center, and drawn as a ribbon mesh created on its first draw. Only the
 * center and radius are saved and read back; m_FirstPntOnCircle sets the starting angle of the
 * outline points.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Elements
{
    public class ElementCircle : ElementBase
    {
        public Vector2 m_Center;
        public Vector2 m_FirstPntOnCircle;
        public float m_Radius;

        public ElementCircle()
        {
        }
        public ElementCircle(Vector2 _Center, Vector2 _FirstPntOnCircle, State _State)
        {
            m_Center = _Center;
            m_FirstPntOnCircle = _FirstPntOnCircle;
            // Example: center (0,0) and first point (3,4) give a radius of 5.
            m_Radius = Vector2.Distance(_Center, _FirstPntOnCircle);
            m_State = _State;
        }

        public override ElementBase Clone()
        {
            ElementCircle elementCircle = new ElementCircle();
            elementCircle.Copy(this);
            return elementCircle;
        }


        public override void Copy(ElementBase _Src)
        {
            // The source is cast without a type check, so it must be an ElementCircle.
            ElementCircle eC = (_Src as ElementCircle);
            base.Copy(eC);
            m_Center = eC.m_Center;
            m_Radius = eC.m_Radius;
            m_FirstPntOnCircle = eC.m_FirstPntOnCircle;
        }

        public override void CreateSkin()
        {
            m_SkinBase = SkinManager.Instance.GetNewSkinLine();
            m_SkinBase.element = this;
        }
        public override bool IsSamePlace(ElementBase _Src)
        {
            if (_Src is ElementCircle)
            {
                ElementCircle _circle = (ElementCircle)_Src;
                if (ElementFunction.IsSamePlace(_circle.m_Center, m_Center))
                {
                    if (ElementFunction.IsSameLength(_circle.m_Radius, m_Radius))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override bool DoTouch(Vector2 _P, float _Dist)
        {
            float dist = Vector2.Distance(m_Center, _P);
            // Hits a band of width 2*_Dist centered on the ring, so positions near the center miss
            // on a large circle.
            return Mathf.Abs(m_Radius - dist) <= _Dist;
        }
        public override void Draw()
        {
            // The mesh is built only while the time stamp is still 0, and it is then set to the
            // current time, so later draws reuse the mesh.
            if (m_TimeStamp == 0)
            {
                m_SkinBase.SetSkinInfoFromState(m_State);
                ShapeManager.Instance.CreateRibbonMeshFromSkin(m_SkinBase as SkinLineBase);
            }
            m_TimeStamp = Time.time;
            if (m_SkinBase as SkinLineBase != null)
            {
                (m_SkinBase as SkinLineBase).Draw();
            }
        }

        public override ElementBase Deserialize(Dictionary<string, object> data)
        {
            base.Deserialize(data);
            JsonRequest jsonRequest = new JsonRequest(data);
            m_Center = jsonRequest.DecodeType<Vector2>("m_Center", null);
            // m_FirstPntOnCircle is neither read here nor written by GetData.
            m_Radius = jsonRequest.OptionalFloatField("m_Radius", 0f);
            return this;
        }
        public override Dictionary<string, object> GetData()
        {
            Dictionary<string, object> data = base.GetData();
            data.Add("m_Center", m_Center.ToJson());
            data.Add("m_Radius", m_Radius);
            return data;
        }
        public override string Serialize()
        {
            return Json.Json.Serialize(GetData(), true);
        }

        public override Vector2 Snap(Vector2 _pos)
        {
            Vector2 res = Vector2.zero;
            res = _pos - m_Center;
            res = res.normalized;
            // Vector2.Angle is unsigned, from 0 to 180 degrees, so positions above the center are
            // mapped to 360 minus the angle and the sign is then flipped. Example: a position
            // straight above gives 90, then 270, then -270 degrees, whose sine is 1, so the result
            // lies at the top of the circle.
            float angle = Vector2.Angle(res, new Vector2(1.0f, 0.0f));
            if (_pos.y > m_Center.y)
            {
                angle = angle + ((180 - angle) * 2);
            }

            angle = -angle * 3.14159265f / 180.0f;
            res.x = m_Center.x + Mathf.Cos(angle) * m_Radius;
            res.y = m_Center.y + Mathf.Sin(angle) * m_Radius;
            return res;
        }

        public override List<Vector2> GetPntShape()
        {
            List<Vector2> res = new List<Vector2>();
            Vector2 _Pnt = Vector2.zero;
            // One degree in radians, so the outline has about 360 points.
            const float DELTAANGLE = 1.0f / 360.0f * 3.14159265f * 2;

            Vector2 dir = m_FirstPntOnCircle - m_Center;
            // The outline starts at the first point's angle and runs counterclockwise around the
            // full turn.
            float angleStart = Mathf.Atan2(dir.y, dir.x);

            for (float _angle = 0; _angle < Mathf.PI * 2; _angle += DELTAANGLE)
            {
                _Pnt.x = m_Center.x + Mathf.Cos(angleStart + _angle) * m_Radius;
                _Pnt.y = m_Center.y + Mathf.Sin(angleStart + _angle) * m_Radius;

                res.Add(_Pnt);
            }
            return res;
        }
    }
}
