/*
 * Right triangle variant that caches its right-angle vertex and the unit directions of the two
 * legs leaving it. ComputeRectPoint fills the cache, either from the point constructor or on the
 * first getter call after a parameterless construction such as Clone. The getters keep retrying
 * while no right angle has been found. AllMyPropertiesArePresent requires an angle element placed
 * on that vertex.
 */
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Core.Elements.Shapes
{
    public class ElementShapeTriRect : ElementShapeTriBase
    {
        private bool m_RctPointComputed;
        private Vector2 m_RectPoint = Vector2.zero;
        private Vector2 m_RctSeg1 = Vector2.zero;
        private Vector2 m_RctSeg2 = Vector2.zero;

        /// <summary>
        /// Leaves the cache empty; the getters compute it on first use.
        /// </summary>
        public ElementShapeTriRect()
        {
        }

        public ElementShapeTriRect(Vector2 _P1, Vector2 _P2, Vector2 _P3, ElementBase.State _State) : base(_P1, _P2, _P3, _State)
        {
            string text = ComboGoalManager.ImageNameFromType(ComboGoalManager.ComboType.TriRect, "Normal", 1);
            m_FaceTex = (Texture2D)Resources.Load(text);
            ComputeRectPoint();
        }

        public override ElementBase Clone()
        {
            ElementShapeTriRect elementShapePolygon = new ElementShapeTriRect();
            elementShapePolygon.Copy(this);
            return elementShapePolygon;
        }

        public override ElementCharacterBase CreateCharacter()
        {
            var theElement = new ElementCharacterTriRect(this);
            Vector2 center;
            float radius;
            GeometryUtility.CalculTriCercleInscrit(m_LPnt[0], m_LPnt[1], m_LPnt[2], out center, out radius);
            theElement.Init(center, radius);
            return theElement;
        }

        public Vector2 GetPntRect()
        {
            if (!m_RctPointComputed)
            {
                ComputeRectPoint();
            }
            return m_RectPoint;
        }

        public Vector2 GetRctSeg1()
        {
            if (!m_RctPointComputed)
            {
                ComputeRectPoint();
            }
            return m_RctSeg1;
        }

        public Vector2 GetRctSeg2()
        {
            if (!m_RctPointComputed)
            {
                ComputeRectPoint();
            }
            return m_RctSeg2;
        }

        /// <summary>
        /// Measures the angle at each vertex with Vector2.Angle and takes the first within 1 degree
        /// of 90, a looser test than the exact dot product used by the factory. Example: (0,0),
        /// (3,0), (0,4) gives vertex (0,0), m_RctSeg1 (0,1) and m_RctSeg2 (1,0). With no match only
        /// a log line is written, the flag stays false, and the cached vectors stay (0,0).
        /// </summary>
        public void ComputeRectPoint()
        {
            float num = Vector2.Angle(m_LPnt[2] - m_LPnt[0], m_LPnt[1] - m_LPnt[0]);
            float num2 = Vector2.Angle(m_LPnt[0] - m_LPnt[1], m_LPnt[2] - m_LPnt[1]);
            float num3 = Vector2.Angle(m_LPnt[1] - m_LPnt[2], m_LPnt[0] - m_LPnt[2]);
            if (Mathf.Abs(Mathf.Abs(num) - 90f) < 1f)
            {
                m_RctPointComputed = true;
                m_RctSeg1 = (m_LPnt[2] - m_LPnt[0]).normalized;
                m_RctSeg2 = (m_LPnt[1] - m_LPnt[0]).normalized;
                m_RectPoint = m_LPnt[0];
            }
            else if (Mathf.Abs(Mathf.Abs(num2) - 90f) < 1f)
            {
                m_RctPointComputed = true;
                m_RctSeg1 = (m_LPnt[0] - m_LPnt[1]).normalized;
                m_RctSeg2 = (m_LPnt[2] - m_LPnt[1]).normalized;
                m_RectPoint = m_LPnt[1];
            }
            else if (Mathf.Abs(Mathf.Abs(num3) - 90f) < 1f)
            {
                m_RctPointComputed = true;
                m_RctSeg1 = (m_LPnt[1] - m_LPnt[2]).normalized;
                m_RctSeg2 = (m_LPnt[0] - m_LPnt[2]).normalized;
                m_RectPoint = m_LPnt[2];
            }
            else
            {
                Debug.Log("TriangleRect : No Rect Angle detected");
            }
        }


        public override bool AllMyPropertiesArePresent()
        {
            // Scans every angle element in the level graph, not only this triangle's. An empty
            // list fails at once, and otherwise the check passes only when one angle sits within
            // 0.001 of the right-angle vertex.
            var list = LevelController.instance.elementGraphManager.GetElementFromType<ElementAngleBase>();
            if (list.Count == 0)
            {
                return false;
            }
            bool flag = false;
            Vector2 pntRect = GetPntRect();
            for (int i = 0; i < list.Count; i++)
            {
                if (EqualityUtility.AreSamePoint(list[i].m_Pnt, pntRect, 0.001f))
                {
                    flag = true;
                }
            }
            if (!flag)
            {
                return false;
            }
            return true;
        }
    }
}
