/*
 * Models a triangle shape element. The GetSpeTri overloads all end in the four-point version,
 * which picks a subclass from three vertices by testing equilateral, then isosceles, then
 * right-angled. Init sizes a face square from the center and radius returned by
 * CalculTriCercleInscrit and loads the face texture. ComputeSnapeArea derives a smaller snap
 * circle and square from the same circle. Draw builds the mesh, material and character on its
 * first call. Init, ComputeSnapeArea and CreateCharacter read the first three entries of m_LPnt,
 * and Snap and GetMidPos depend on the snap area having been computed.
 */
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Elements.Shapes
{
    public class ElementShapeTriBase : ElementShapeBase
    {
        /// <summary>
        /// Zero means the snap area is not computed yet. Draw and Snap recompute while it stays
        /// zero, so a snap center lying exactly on the origin is recomputed on every call.
        /// </summary>
        private Vector2 m_SnapCenter = Vector2.zero;
        private float m_SnapRadius;

        public ElementShapeTriBase()
        {
        }

        public ElementShapeTriBase(Vector2 _P1, Vector2 _P2, Vector2 _P3, ElementBase.State _State) : base(_P1, _P2, _P3, _State)
        {
            Init();
        }

        /// <summary>
        /// Also runs from the base constructor, where GetType() already names the concrete
        /// subclass. Example: circle center (5,5) with radius 2 gives an m_RctFace at (3,3) sized 4
        /// by 4.
        /// </summary>
        public virtual void Init()
        {
            Vector2 center = Vector2.zero;
            float radius = 0f;
            GeometryUtility.CalculTriCercleInscrit(m_LPnt[0], m_LPnt[1], m_LPnt[2], out center, out radius);
            m_RctFace.width = m_RctFace.height = radius * 2f;
            m_RctFace.x = center.x - m_RctFace.width / 2f;
            m_RctFace.y = center.y - m_RctFace.height / 2f;
            string text = "";
            ComboGoalManager.ComboType comboType = ComboGoalManager.ComboType.Tri;
            string name = GetType().Name;
            // Any other type name, such as a further subclass, makes Init throw ArgumentException,
            // which also surfaces from the constructor and from Draw.
            switch (name)
            {
                case "ElementShapeTriBase":
                    comboType = ComboGoalManager.ComboType.Tri;
                    break;
                case "ElementShapeTriEquil":
                    comboType = ComboGoalManager.ComboType.TriEquil;
                    break;
                case "ElementShapeTriIso":
                    comboType = ComboGoalManager.ComboType.TriIso;
                    break;
                case "ElementShapeTriRect":
                    comboType = ComboGoalManager.ComboType.TriRect;
                    break;
                default:
                    throw new ArgumentException("triangle type for " + name + " not found");
            }

            text = ComboGoalManager.ImageNameFromType(comboType, "Normal", 1);
            m_FaceTex = (Texture2D)Resources.Load(text);
        }

        /// <summary>
        /// The parameterless constructor skips Init. Copy carries over the face texture and rect,
        /// while the private snap fields start at zero and are rebuilt on demand.
        /// </summary>
        public override ElementBase Clone()
        {
            ElementShapeTriBase elementShapePolygon = new ElementShapeTriBase();
            elementShapePolygon.Copy(this);
            return elementShapePolygon;
        }

        public void Copy(ElementShapeTriBase _Src)
        {
            base.Copy(_Src);
            m_FaceTex = _Src.m_FaceTex;
            m_RctFace = _Src.m_RctFace;
        }

        /// <summary>
        /// Any index outside 0 to 2 returns Vector2.zero instead of throwing, e.g. GetPoint(3)
        /// gives (0,0).
        /// </summary>
        public Vector2 GetPoint(int _index)
        {
            if (_index < 0 || _index > 2) return Vector2.zero;

            return m_LPnt[_index];
        }

        public override List<Vector2> GetPntShape()
        {
            var list = new List<Vector2>();

            list.AddRange(m_LPnt);

            return list;
        }

        /// <summary>
        /// The radius is halved for snapping, and the center square is 0.8 of that halved radius.
        /// Example: radius 10 gives m_SnapRadius 5 and a 4 by 4 m_RctCenter centered on
        /// m_SnapCenter.
        /// </summary>
        public override void ComputeSnapeArea()
        {
            GeometryUtility.CalculTriCercleInscrit(m_LPnt[0], m_LPnt[1], m_LPnt[2], out m_SnapCenter, out m_SnapRadius);
            m_SnapRadius *= 0.5f;
            m_RctCenter.width = m_RctCenter.height = m_SnapRadius * 0.8f;
            m_RctCenter = GeometryUtility.SyncRectCenter(m_RctCenter, m_SnapCenter);
        }

        /// <summary>
        /// An m_TimeStamp of 0 marks a first draw, and only then are Init, the skin, mesh, layer,
        /// material and character set up. The stamp then holds Time.time; if Time.time is itself 0
        /// at that moment, the setup runs again on the next call.
        /// </summary>
        public override void Draw()
        {
            if (m_TextCenterBase == null)
            {
                m_TextCenterBase = (Texture2D)Resources.Load("Images/sun");
            }
            if (m_SnapCenter == Vector2.zero)
            {
                ComputeSnapeArea();
            }
            if (m_TimeStamp == 0f)
            {
                Init();
                m_SkinBase.SetSkinInfoFromState(m_State);
                List<Vector2> lPntUVs = new List<Vector2>
                {
                    new Vector2(0f, 0f),
                    new Vector2(1f, 0f),
                    new Vector2(0f, 1f)
                };
                ShapeManager.Instance.CreateShapeMeshFromSkin(m_SkinBase, m_SkinBase.GetLPntShape(), lPntUVs, m_Middle);
                float defaultLayer = LevelController.instance.elementLayerManager.GetDefaultLayer(this);
                m_SkinBase.SetEltMeshLayer(defaultLayer);
                if (m_FaceTex != null)
                {
                    CreateMaterial();
                }

                CreateAndAddCharacter();
            }
            m_TimeStamp = Time.time;
        }

        /// <summary>
        /// Returns null for any count other than three, before any point is read.
        /// </summary>
        public static ElementShapeTriBase GetSpeTri(List<ElementPoint> _lPnt, ElementBase.State _State)
        {
            if (_lPnt.Count != 3) return null;

            return GetSpeTri(_lPnt[0].m_Pos, _lPnt[1].m_Pos, _lPnt[2].m_Pos, _State);
        }

        public static ElementShapeTriBase GetSpeTri(List<Vector2> _lPnt, ElementBase.State _State)
        {
            return GetSpeTri(_State, _lPnt.ToArray());
        }

        public static ElementShapeTriBase GetSpeTri(ElementBase.State _State, params Vector2[] _lPnt)
        {
            if (_lPnt.Length != 3) return null;

            return GetSpeTri(_lPnt[0], _lPnt[1], _lPnt[2], _State);
        }

        /// <summary>
        /// The order of tests decides overlaps. An isosceles right triangle such as (0,0), (1,0),
        /// (0,1) becomes ElementShapeTriIso, so only right triangles with no two sides equal reach
        /// ElementShapeTriRect.
        /// </summary>
        public static ElementShapeTriBase GetSpeTri(Vector2 _P1, Vector2 _P2, Vector2 _P3, ElementBase.State _State)
        {
            ElementShapeTriBase elementShapeTriBase = null;
            if (IsItEquil(_P1, _P2, _P3))
            {
                elementShapeTriBase = new ElementShapeTriEquil(_P1, _P2, _P3, _State);
            }
            else if (IsItIso(_P1, _P2, _P3))
            {
                elementShapeTriBase = new ElementShapeTriIso(_P1, _P2, _P3, _State);
            }
            else if (IsItRect(_P1, _P2, _P3))
            {
                elementShapeTriBase = new ElementShapeTriRect(_P1, _P2, _P3, _State);
            }
            else
            {
                elementShapeTriBase = new ElementShapeTriBase(_P1, _P2, _P3, _State);
            }
            return elementShapeTriBase;
        }

        private static bool IsItEquil(Vector2 _P1, Vector2 _P2, Vector2 _P3)
        {
            float num = Vector2.Distance(_P1, _P2);
            float num2 = Vector2.Distance(_P1, _P3);
            float num3 = Vector2.Distance(_P2, _P3);
            if (Mathf.Abs(num - num2) < 0.0001f && Mathf.Abs(num - num3) < 0.0001f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when exactly two sides agree within 0.0001 and the third differs by more. Sides 5,
        /// 5 and 6 pass, while 5, 5 and 5 fail.
        /// </summary>
        private static bool IsItIso(Vector2 _P1, Vector2 _P2, Vector2 _P3)
        {
            float num = Vector2.Distance(_P1, _P2);
            float num2 = Vector2.Distance(_P1, _P3);
            float num3 = Vector2.Distance(_P2, _P3);
            if ((Mathf.Abs(num - num2) < 0.0001f && Mathf.Abs(num - num3) > 0.0001f)
                || (Mathf.Abs(num - num3) < 0.0001f && Mathf.Abs(num - num2) > 0.0001f)
                || (Mathf.Abs(num2 - num3) < 0.0001f && Mathf.Abs(num2 - num) > 0.0001f))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests for a zero dot product at each vertex: P1 through vector and vector2, P3 through
        /// vector2 and vector3, and P2 through vector and vector3. The comparison is exact, so
        /// (0,0), (3,0), (0,4) passes, but a right angle whose dot product rounds to a tiny nonzero
        /// float does not.
        /// </summary>
        private static bool IsItRect(Vector2 _P1, Vector2 _P2, Vector2 _P3)
        {
            Vector2 vector = _P2 - _P1;
            Vector2 vector2 = _P3 - _P1;
            Vector2 vector3 = _P3 - _P2;
            if (
                Vector2.Dot(vector, vector2) == 0f
                || Vector2.Dot(vector2, vector3) == 0f
                || Vector2.Dot(vector, vector3) == 0f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Projects _pos onto the snap circle along the direction from m_SnapCenter, and keeps that
        /// point only when it is nearer to _pos than the center is. That holds once _pos lies more
        /// than half the snap radius from the center; otherwise, including when _pos equals the
        /// center, the center is returned. Example: center (0,0), radius 2 and _pos (5,0) give
        /// (2,0), while _pos (1,0) is 1 from both and returns the center.
        /// </summary>
        public override Vector2 Snap(Vector2 _pos)
        {
            if (m_SnapCenter == Vector2.zero)
            {
                ComputeSnapeArea();
            }
            var vector = Vector2.zero;
            vector = _pos - m_SnapCenter;
            vector = vector.normalized;
            float num = Vector2.Angle(vector, new Vector2(1f, 0f));
            // Vector2.Angle is unsigned, from 0 to 180. For points above the center this turns an
            // angle a into 360 minus a, and the negation below makes that equivalent to plus a,
            // while points at or below the center get minus a.
            if (_pos.y > m_SnapCenter.y)
            {
                num += (180f - num) * 2f;
            }
            num = -(num * 3.14159274f) / 180f;
            vector.x = m_SnapCenter.x + Mathf.Cos(num) * m_SnapRadius;
            vector.y = m_SnapCenter.y + Mathf.Sin(num) * m_SnapRadius;
            if (!(Vector2.Distance(vector, _pos) < Vector2.Distance(m_SnapCenter, _pos)))
            {
                return m_SnapCenter;
            }
            return vector;
        }

        /// <summary>
        /// Loads the face texture through Init when it is missing. The collision rect is taken from
        /// m_RctFace zoomed by 0.8, and only while its size is still zero.
        /// </summary>
        public override void DrawCollision(Material _mat, Color _col)
        {
            if (m_FaceTex == null)
            {
                Init();
            }
            if (m_RctCollision.width == 0f && m_RctCollision.height == 0f)
            {
                m_RctCollision = GeometryUtility.ZoomRect(m_RctFace, 0.8f);
            }
            _mat.SetColor("_Color", _col);
            Graphics.DrawTexture(GUIUtility.AdaptRealToScreen(m_RctCollision), m_FaceTex, _mat);
        }

        /// <summary>
        /// Reflects this triangle only after ComputeSnapeArea has set m_RctCenter.
        /// </summary>
        public Vector2 GetMidPos()
        {
            return m_RctCenter.center;
        }

        public override ElementCharacterBase CreateCharacter()
        {
            var theElement = new ElementCharacterTriangle(this);
            Vector2 center;
            float radius;
            GeometryUtility.CalculTriCercleInscrit(m_LPnt[0], m_LPnt[1], m_LPnt[2], out center, out radius);
            theElement.Init(center, radius);
            return theElement;
        }
    }
}
