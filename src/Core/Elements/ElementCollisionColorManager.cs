using System.Collections.Generic;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using UnityEngine;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Core.Elements
{
    /// <summary>
    /// Colour map used to pick elements: every element that takes part is painted with its colour
    /// ID, and a position reads back the colour of the topmost element covering it, or black.
    /// The map holds the elements as they were when it was last computed: it is recomputed in
    /// LateUpdate while m_ComputeCollision asks for it (one request per frame), or every frame
    /// while m_ComputeMapCollision is set.
    /// </summary>
    public class ElementCollisionColorManager
    {
        // Debug: recompute the map every frame.
        public static bool m_ComputeMapCollision = false;
        // Debug: draw the map over the level.
        public static bool m_PrintCollisionMode = false;

        // Pending recomputations, each one done on a later frame.
        public int m_ComputeCollision = 0;

        // Angle meshes are fans of this radius, before the level's angle zoom.
        private const float c_AngleRadius = 70f;

        private readonly ElementGraphManager m_Graph;
        // Painted in this order, so the last one covering a position is the one seen there.
        private readonly List<ElementBase> m_LEltMap = new List<ElementBase>();
        // While lengths are being measured, they are painted over the other elements.
        private bool m_DrawLength = false;

        public ElementCollisionColorManager(ElementGraphManager _Graph)
        {
            m_Graph = _Graph;
        }

        public void Update()
        {
            if (m_ComputeMapCollision && m_ComputeCollision == 0)
            {
                m_ComputeCollision = 1;
            }
        }

        public void LateUpdate()
        {
            if (m_ComputeCollision > 0)
            {
                ComputeMap();
                m_ComputeCollision--;
            }
        }

        public void SetDrawLength(bool _b)
        {
            if (m_DrawLength != _b)
            {
                m_DrawLength = _b;
                m_ComputeCollision++;
            }
        }

        /// <summary>
        /// Gives the element its colour ID and the collision material painted with it.
        /// </summary>
        public void GenerateColorFromID(ElementBase _Elt)
        {
            _Elt.AssignColorID();
            _Elt.ComputeCollisionMaterial();
        }

        /// <summary>
        /// Colour of the map at a real position: the colour ID of the topmost element there, or
        /// black where there is none.
        /// </summary>
        public Color GetMouseCollisionColor(Vector2 _Pos)
        {
            for (int i = m_LEltMap.Count - 1; i >= 0; i--)
            {
                if (Covers(m_LEltMap[i], _Pos))
                {
                    return m_LEltMap[i].GetColorID();
                }
            }
            return Color.black;
        }

        /// <summary>
        /// The element of _LElt whose colour ID is _Col, compared as 8-bit channels; black is no
        /// element.
        /// </summary>
        public ElementBase GetEltFromHashColor(Color _Col, List<ElementBase> _LElt)
        {
            Color32 col = _Col;
            if (col.r == 0 && col.g == 0 && col.b == 0)
                return null;
            for (int i = 0; i < _LElt.Count; i++)
            {
                Color32 eltCol = _LElt[i].GetColorID();
                if (eltCol.r == col.r && eltCol.g == col.g && eltCol.b == col.b)
                {
                    return _LElt[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Paints the map over the level in print mode. Only the elements drawn in IMGUI
        /// (macarons and shape faces) show; angles and lengths are meshes.
        /// </summary>
        public void Draw()
        {
            if (!m_PrintCollisionMode)
                return;
            for (int i = 0; i < m_LEltMap.Count; i++)
            {
                if (m_LEltMap[i].m_CollisionMaterial != null)
                {
                    m_LEltMap[i].DrawCollision(m_LEltMap[i].m_CollisionMaterial, m_LEltMap[i].GetColorID());
                }
            }
        }

        /// <summary>
        /// Shapes first, then lengths, angles and macarons, as the level draws them; lengths go
        /// last while they are being measured. Hidden elements and those out of collision are left
        /// out.
        /// </summary>
        private void ComputeMap()
        {
            m_LEltMap.Clear();
            List<ElementBase> lElt = new List<ElementBase>(m_Graph.GetFullElements(false));
            List<ElementBase> lShape = new List<ElementBase>();
            List<ElementBase> lLength = new List<ElementBase>();
            List<ElementBase> lAngle = new List<ElementBase>();
            List<ElementBase> lMacaron = new List<ElementBase>();
            for (int i = 0; i < lElt.Count; i++)
            {
                ElementBase elt = lElt[i];
                if (elt == null || !elt.m_DrawCollision || !elt.m_DrawElt)
                    continue;
                if (elt is ElementShapeBase)
                    lShape.Add(elt);
                else if (elt is ElementLength)
                    lLength.Add(elt);
                else if (elt is ElementAngleBase)
                    lAngle.Add(elt);
                else if (elt is ElementMacaron)
                    lMacaron.Add(elt);
            }
            m_LEltMap.AddRange(lShape);
            if (!m_DrawLength)
                m_LEltMap.AddRange(lLength);
            m_LEltMap.AddRange(lAngle);
            m_LEltMap.AddRange(lMacaron);
            if (m_DrawLength)
                m_LEltMap.AddRange(lLength);
        }

        /// <summary>
        /// The area each element paints: a length its ribbon, an angle its fan, a macaron its
        /// rect, a shape its collision face (80% of the face rect).
        /// </summary>
        private bool Covers(ElementBase _Elt, Vector2 _Pos)
        {
            if (_Elt is ElementLength)
            {
                ElementLength length = (ElementLength)_Elt;
                // The ribbon reaches its width on each side of the segment.
                float halfWidth = length.m_SkinBase != null ? length.m_SkinBase.GetWidth() * length.m_SkinBase.GetWidthMeshFactor() : ElementBase.m_BaseWidth;
                return GeometryUtility.DistPntSegment(_Pos, length.m_P1, length.m_P2) <= halfWidth;
            }
            if (_Elt is ElementAngleBase)
            {
                ElementAngleBase angle = (ElementAngleBase)_Elt;
                float radius = c_AngleRadius * (LevelController.instance != null ? LevelController.instance.level.zoomAngle : 1f);
                return Vector2.Distance(_Pos, angle.m_Pnt) <= radius &&
                       GeometryUtility.PntIsInsideAngle(_Pos, angle.m_Pnt, angle.m_Pnt + angle.m_Seg1, angle.m_Pnt + angle.m_Seg2);
            }
            if (_Elt is ElementMacaron)
            {
                return ((ElementMacaron)_Elt).m_Rct.Contains(_Pos);
            }
            if (_Elt is ElementShapeBase)
            {
                ElementShapeBase shape = (ElementShapeBase)_Elt;
                Rect rct = shape.m_RctCollision;
                if (rct.width == 0f && rct.height == 0f)
                    rct = GeometryUtility.ZoomRect(shape.GetFaceRct(), 0.8f);
                return rct.Contains(_Pos);
            }
            return false;
        }
    }
}
