/*
 * Diamond quadrilateral that takes its face texture from the diamond combo image and creates a
 * diamond character. It counts as complete when its edge lengths are either all absent or found on
 * at least four edges.
 */
using System;
using UnityEngine;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements.Characters;

namespace TalreLin.Geometry.Core.Elements.Shapes
{
	public class ElementShapeQuadDiamond : ElementShapeQuadBase
	{
		/// <summary>
		/// Both constructors load the face texture after the base has run, so m_FaceTex is set
		/// before the first Draw.
		/// </summary>
		public ElementShapeQuadDiamond() : base()
		{
			
            string _strRessource = ComboGoalManager.ImageNameFromType (ComboGoalManager.ComboType.Diamond, "Normal", 1);
            m_FaceTex = (Texture2D)Resources.Load(_strRessource);
		}
        public ElementShapeQuadDiamond(Vector2 _P1, Vector2 _P2, Vector2 _P3, Vector2 _P4, State _State)
            : base(_P1, _P2, _P3, _P4, _State)
        {
            string _strRessource = ComboGoalManager.ImageNameFromType(ComboGoalManager.ComboType.Diamond, "Normal", 1);
            m_FaceTex = (Texture2D)Resources.Load(_strRessource);
        }

		public override ElementBase Clone()
		{
			ElementShapeQuadDiamond _elt = new ElementShapeQuadDiamond();
			_elt.Copy(this);
			return _elt;
		}
		#region overridden
		public override ElementCharacterBase CreateCharacter ()
		{
			ElementCharacterDiamond newChar = new ElementCharacterDiamond(this);
			
			Vector2 _middle = m_RctFace.center;
			
			float _size = m_RctFace.width / 2f;

			newChar.Init(_middle, _size);

			return newChar;
		}


		/// <summary>
		/// Passes when no edge lengths exist or when at least four are found. For example, 2 found
		/// lengths fail, while 0 or 4 pass.
		/// </summary>
		public override bool AllMyPropertiesArePresent ()
		{
			var list = this.GetListLength ();
			if (list.Count > 0)
				if (list.Count < 4)
					return false;
			return true;
		}

		#endregion
	}
}
