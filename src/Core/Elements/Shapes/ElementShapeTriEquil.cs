/*
 * Equilateral triangle variant. It reuses the base triangle's geometry and drawing, swaps in the
 * equilateral face texture and character, and defines when its required properties are present in
 * the level graph.
 */
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Core.Elements.Shapes
{
    public class ElementShapeTriEquil : ElementShapeTriBase
    {
        /// <summary>
        /// One material shared by every instance, created on the first parameterless construction.
        /// </summary>
        private static Material m_Mat;

        public ElementShapeTriEquil()
        {
            if (m_Mat == null)
            {
                m_Mat = new Material(Shader.Find("Legacy Shaders/Particles/Additive"));
            }
        }

        public ElementShapeTriEquil(Vector2 _P1, Vector2 _P2, Vector2 _P3, ElementBase.State _State) : base(_P1, _P2, _P3, _State)
        {
            string text = ComboGoalManager.ImageNameFromType(ComboGoalManager.ComboType.TriEquil, "Normal", 1);
            m_FaceTex = (Texture2D)Resources.Load(text);
        }

        public override ElementCharacterBase CreateCharacter()
        {
            var theElement = new ElementCharacterEquil(this);
            Vector2 center;
            float radius;
            GeometryUtility.CalculTriCercleInscrit(m_LPnt[0], m_LPnt[1], m_LPnt[2], out center, out radius);
            theElement.Init(center, radius);
            return theElement;
        }

        public override ElementBase Clone()
        {
            ElementShapeTriEquil elementShapePolygon = new ElementShapeTriEquil();
            elementShapePolygon.Copy(this);
            return elementShapePolygon;
        }

        /// <summary>
        /// Fails when the level holds any angle element but this triangle does not list all three
        /// of its angles, or when it has one or two lengths. No lengths, or three or more, pass.
        /// </summary>
        public override bool AllMyPropertiesArePresent()
        {
            if (LevelController.instance.elementGraphManager.GetElementFromType<ElementAngleBase>().Count > 0 && GetListAngle().Count != 3)
            {
                return false;
            }
            int num = GetListLength().Count;
            if (num > 0 && num < 3)
            {
                return false;
            }
            return true;
        }
    }
}
