/*
 * Square quadrilateral with its own face texture and character, requiring corner angles and, if
 * any are present, a full set of edge lengths.
 */
using System;
using UnityEngine;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements.Characters;

namespace TalreLin.Geometry.Core.Elements.Shapes
{
    public class ElementShapeQuadSquare : ElementShapeQuadBase
    {
        public ElementShapeQuadSquare()
            : base()
        {
            string _strRessource = ComboGoalManager.ImageNameFromType(ComboGoalManager.ComboType.Square, "Normal", 1);

            m_FaceTex = (Texture2D)Resources.Load(_strRessource);
        }

        public ElementShapeQuadSquare(Vector2 _P1, Vector2 _P2, Vector2 _P3, Vector2 _P4, State _State)
            : base(_P1, _P2, _P3, _P4, _State)
        {
            string _strRessource = ComboGoalManager.ImageNameFromType(ComboGoalManager.ComboType.Square, "Normal", 1);

            m_FaceTex = (Texture2D)Resources.Load(_strRessource);
        }

		public override ElementBase Clone()
		{
			ElementShapeQuadSquare _elt = new ElementShapeQuadSquare();
			_elt.Copy(this);
			return _elt;
		}
		#region overridden
		public override ElementCharacterBase CreateCharacter()
		{
			ElementCharacterSquare newChar = new ElementCharacterSquare(this);

			Vector2 _middle = m_RctFace.center;

			float _size = m_RctFace.width / 2f;

			newChar.Init(_middle, _size);

			return newChar;
		}

        /// <summary>
        /// All four corners need an angle. Lengths may be absent altogether, but if any edge has
        /// one, at least four must be found; four angles with three lengths fail.
        /// </summary>
        public override bool AllMyPropertiesArePresent()
        {
        	if (this.GetListAngle ().Count < 4)
        		return false;
        	var list = this.GetListLength ();
        	if (list.Count > 0)
        		if (list.Count < 4)
        			return false;
        	return true;
        }
		#endregion
	}
}
