/*
 * ElementLineBase is the base for line elements defined by two points, m_P1 and m_P2. By default
 * it acts as the segment between them for touching, sector tests and snapping. Subclasses override
 * DoTouch, PntIsInSector and Snap to extend it past the endpoints. Copy, GetData and Deserialize
 * carry both points on top of ElementBase's data. Draw builds the ribbon mesh from the line skin
 * only once.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Core.Display;
using UnityEngine.SceneManagement;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Elements
{
    public class ElementLineBase : ElementBase
    {
        public Vector2 m_P1;
        public Vector2 m_P2;

        public ElementLineBase()
        {
            
        }

        public ElementLineBase(Vector2 _P1, Vector2 _P2, ElementBase.State _State)
        {
            m_P1 = _P1;
            m_P2 = _P2;
            m_State = _State;
        }

        public override ElementBase Clone()
        {
            ElementLineBase el = new ElementLineBase();
            el.Copy (this);
            return el;
        }

        public override void Copy(ElementBase _Src)
        {
            ElementLineBase src = _Src as ElementLineBase;
            base.Copy(src);
            m_P1 = src.m_P1;
            m_P2 = src.m_P2;
        }

        public override void CreateSkin()
        {
            // The old skin is released before a new line skin is attached, so a second call does
            // not leave a skin behind.
            DestroySkin();
            m_SkinBase = SkinManager.Instance.GetNewSkinLine();
            m_SkinBase.element = this;
        }
        
        public override bool IsSamePlace(ElementBase _Src)
        {
           // Any ElementLineBase subclass is compared here by its endpoints, in either order,
           // using ElementFunction.IsSamePlace.
           if (_Src is ElementLineBase)
                {
                ElementLineBase el = (ElementLineBase)_Src;
                bool TestP1 = ElementFunction.IsSamePlace(el.m_P1, m_P1);
                bool TestP2 = ElementFunction.IsSamePlace(el.m_P2, m_P2);
                if ((TestP1) && (TestP2))
                {
                    return true;
                }

                TestP1 = ElementFunction.IsSamePlace(el.m_P1, m_P2);
                TestP2 = ElementFunction.IsSamePlace(el.m_P2, m_P1);
                if ((TestP1) && (TestP2))
                {
                    return true;
                }
            }
            return false;
        }

        public override void Draw()
        {
           // The mesh is built on the first draw only. The timestamp set below marks it as built.
           if (m_TimeStamp == 0)
                {
                    ShapeManager.Instance.CreateRibbonMeshFromSkin(m_SkinBase);
                }
            m_TimeStamp = Time.time;
            }


        public override bool DoTouch(Vector2 _P, float _Dist )
        {
            if (!ElementFunction.LineTouchPnt(_P, m_P1, m_P2, _Dist))
            {
	            return false;
            }
            
			// A point near the infinite line must also fall within the segment's sector to count
			// as touching.
			return ElementFunction.PntIsInsideSegmentSector(_P, m_P1, m_P2);
        }

        /// <summary>
        /// This is virtual so that half-lines and full lines can widen the sector.
        /// </summary>
        public virtual bool PntIsInSector(Vector2 _P)
        {
            return ElementFunction.PntIsInsideSegmentSector(_P, m_P1, m_P2);
        }

        public override ElementBase Deserialize(Dictionary<string, object> data)
        {
            base.Deserialize(data);

            JsonRequest req = new JsonRequest (data);
            // Unlike ElementLength, both points are decoded with DecodeType and no default value.
            m_P1 = req.DecodeType<Vector2>("m_P1");
            m_P2 = req.DecodeType<Vector2>("m_P2");

            
            return this;
        }

        public override Dictionary<string, object> GetData()
        {
            

            Dictionary<string, object> data = base.GetData();

            data.Add("m_P1", m_P1.ToJson());
            data.Add("m_P2", m_P2.ToJson());
            return data;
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

            // This first check catches projections that lie before m_P1. They are farther from
            // m_P2 than the segment is long, and pointing back from m_P2 makes the two unit
            // vectors cancel. Example: P1 (0,0), P2 (10,0), pos (-3,2) projects to (-3,0); deltaV
            // = (-13,0), squared 169 > 100, and the unit-vector sum is 0, so the result is zero.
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
           
            // This check catches projections past m_P2. Example: pos (15,3) projects to (15,0),
            // which is 15 from P1, more than the length 10, so the result is Vector2.zero.
            deltaV = res - m_P1;
            float dist = deltaV.magnitude;
            Vector2 deltaL = m_P2 - m_P1;
            float distL = deltaL.magnitude;
            if (dist > distL)
            {
                return Vector2.zero;
            }
            
            return res;
        }

        public override string ToString()
        {
            string res = "";
            res += (this.GetType().Name + " " + m_ID + "\n");
            // Point IDs are listed only when the graph manager finds a point at both ends.
            if ((LevelController.instance.elementGraphManager.GetPoint(m_P1) != null) &&
                (LevelController.instance.elementGraphManager.GetPoint(m_P2) != null))
            {
                res += ("\tPT1 : " + LevelController.instance.elementGraphManager.GetPoint(m_P1).m_ID + " "+ m_P1 + "\n");
                res += ("\tPT2 : " + LevelController.instance.elementGraphManager.GetPoint(m_P2).m_ID + " "+ m_P2 + "\n");
            }
            res += ("\tState : " + m_State.ToString () + "\n");
            return res;
        }

        public Vector2 GetDirection(Vector2 _pntOrigine)
        {
            Vector2 wayResult = Vector2.zero;

            // Only exact equality with an endpoint counts. Any other point gives Vector2.zero.
            if(_pntOrigine == m_P1)
            {
                wayResult = (m_P2 - m_P1).normalized;
            }
            else if(_pntOrigine == m_P2)
            {
                wayResult = (m_P1 - m_P2).normalized;
            }
            
            return wayResult;
        }
    }
}
