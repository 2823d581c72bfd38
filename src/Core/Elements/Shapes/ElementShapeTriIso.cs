/*
 * Isosceles triangle variant that tracks its apex, the vertex where the two equal sides meet, and
 * the length of those sides. The apex is computed lazily from the vertex list through GetIsoPoint
 * or GetIsoLength, or set from outside with SetIsoPoint. Both paths mark it computed, so later
 * reads reuse the cached values. The property check and the angle count use the apex to tell the
 * base vertices from the top one.
 */
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Core.Elements.Shapes
{
    public class ElementShapeTriIso : ElementShapeTriBase
    {
        private Vector2 m_IsoPoint;
        /// <summary>
        /// Set by ComputeIsoPoint and SetIsoPoint and never cleared in this class. A clone starts
        /// false and recomputes from its own vertices.
        /// </summary>
        private bool m_IsoPointComputed;
        private float m_IsoLength;

        public ElementShapeTriIso()
        {
            string text = ComboGoalManager.ImageNameFromType(ComboGoalManager.ComboType.TriIso, "Normal", 1);
            m_FaceTex = (Texture2D)Resources.Load(text);
        }

        public ElementShapeTriIso(Vector2 _P1, Vector2 _P2, Vector2 _P3, ElementBase.State _State) : base(_P1, _P2, _P3, _State)
        {
            string text = ComboGoalManager.ImageNameFromType(ComboGoalManager.ComboType.TriIso, "Normal", 1);
            m_FaceTex = (Texture2D)Resources.Load(text);
        }

        public override ElementBase Clone()
        {
            ElementShapeTriIso elementShapePolygon = new ElementShapeTriIso();
            elementShapePolygon.Copy(this);
            return elementShapePolygon;
        }

        public Vector2 GetIsoPoint()
        {
            if (!m_IsoPointComputed)
            {
                ComputeIsoPoint();
            }
            return m_IsoPoint;
        }

        public float GetIsoLength()
        {
            if (!m_IsoPointComputed)
            {
                ComputeIsoPoint();
            }
            return m_IsoLength;
        }

        /// <summary>
        /// Compares the sides opposite each vertex with a 0.001 tolerance. Equal sides meeting at
        /// P2 make P2 the apex, equal sides meeting at P0 make P0 the apex, and otherwise P1 is
        /// taken. Example: (0,0), (4,0), (2,3) has two sides of root 13 meeting at (2,3), so the
        /// apex is (2,3) and the length is root 13.
        /// </summary>
        private void ComputeIsoPoint()
        {
            m_IsoPointComputed = true;
            float num = Vector2.Distance(m_LPnt[1], m_LPnt[2]);
            float num2 = Vector2.Distance(m_LPnt[0], m_LPnt[2]);
            float num3 = Vector2.Distance(m_LPnt[0], m_LPnt[1]);
            if (EqualityUtility.AreSameLength(num, num2, 0.001f))
            {
                m_IsoPoint = m_LPnt[2];
                m_IsoLength = Vector2.Distance(m_LPnt[2], m_LPnt[0]);
            }
            else if (EqualityUtility.AreSameLength(num2, num3, 0.001f))
            {
                m_IsoPoint = m_LPnt[0];
                m_IsoLength = Vector2.Distance(m_LPnt[2], m_LPnt[0]);
            }
            else
            {
                m_IsoPoint = m_LPnt[1];
                m_IsoLength = Vector2.Distance(m_LPnt[2], m_LPnt[1]);
            }
        }

        /// <summary>
        /// The length becomes the distance to the first vertex not within 0.6 of _p. If every
        /// vertex is that close, the previous length is kept.
        /// </summary>
        public void SetIsoPoint(Vector2 _p)
        {
            m_IsoPoint = _p;
            m_IsoPointComputed = true;
            for (int i = 0; i < m_LPnt.Count; i++)
            {
                if (!EqualityUtility.AreSamePoint(m_LPnt[i], _p, 0.6f))
                {
                    m_IsoLength = Vector2.Distance(m_LPnt[i], _p);
                    break;
                }
            }
        }

        /// <summary>
        /// Counts graph angles at the non-apex vertices, each looked up with its previous and next
        /// vertex, so index 0 pairs with 2 and 1. It reads m_IsoPoint directly, so the apex must
        /// have been computed or set first, or (0,0) is used.
        /// </summary>
        public int GetNbAngleNotOnIsoPoint()
        {
            int num = 0;
            for (int i = 0; i < m_LPnt.Count; i++)
            {
                if (!(m_LPnt[i] == m_IsoPoint))
                {
                    int index = (m_LPnt.Count + i - 1) % m_LPnt.Count;
                    int index2 = (m_LPnt.Count + i + 1) % m_LPnt.Count;
                    if (LevelController.GetGraphMgr().GetAngle(m_LPnt[i], m_LPnt[index], m_LPnt[index2]) != null)
                    {
                        num++;
                    }
                }
            }
            return num;
        }

        public override ElementCharacterBase CreateCharacter()
        {
            var theElement = new ElementCharacterIso(this);
            Vector2 center;
            float radius;
            GeometryUtility.CalculTriCercleInscrit(m_LPnt[0], m_LPnt[1], m_LPnt[2], out center, out radius);
            theElement.Init(center, radius);
            return theElement;
        }

        /// <summary>
        /// Drops the angle at the apex and the first border length not touching it (the base), then
        /// fails if exactly one of either kind remains. Example: angles at the apex and one base
        /// vertex leave one angle, so the check fails, while angles at both base vertices pass.
        /// </summary>
        public override bool AllMyPropertiesArePresent()
        {
            var ListAngle = GetListAngle();
            for (int i = 0; i < ListAngle.Count; i++)
            {
                if (EqualityUtility.AreSamePoint(((ElementAngleBase)ListAngle[i]).m_Pnt, GetIsoPoint(), 0.001f))
                {
                    ListAngle.RemoveAt(i);
                    break;
                }
            }
            if (ListAngle.Count == 1)
            {
                return false;
            }
            var listLengthOnBorder = GetListLengthOnBorder();
            for (int j = 0; j < listLengthOnBorder.Count; j++)
            {
                if (!EqualityUtility.AreSamePoint(((ElementLength)listLengthOnBorder[j]).m_P1, GetIsoPoint(), 0.5f) && !EqualityUtility.AreSamePoint(((ElementLength)listLengthOnBorder[j]).m_P2, GetIsoPoint(), 0.5f))
                {
                    listLengthOnBorder.RemoveAt(j);
                    break;
                }
            }
            if (listLengthOnBorder.Count == 1)
            {
                return false;
            }
            return true;
        }
    }
}
