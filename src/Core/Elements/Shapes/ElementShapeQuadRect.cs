/*
 * Rectangle quadrilateral with its own face texture and character, counted as complete once an
 * angle exists at each of its four corners.
 */
using System;
using UnityEngine;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements.Characters;

namespace TalreLin.Geometry.Core.Elements.Shapes
{
	public class ElementShapeQuadRect : ElementShapeQuadBase
	{
        public ElementShapeQuadRect()
            : base()
		{
            string _strRessource = ComboGoalManager.ImageNameFromType(ComboGoalManager.ComboType.Rectangle, "Normal", 1);

            m_FaceTex = (Texture2D)Resources.Load(_strRessource);
		}

        public ElementShapeQuadRect(Vector2 _P1, Vector2 _P2, Vector2 _P3, Vector2 _P4, State _State)
            : base(_P1, _P2, _P3, _P4, _State)
        {
            string _strRessource = ComboGoalManager.ImageNameFromType(ComboGoalManager.ComboType.Rectangle, "Normal", 1);

            m_FaceTex = (Texture2D)Resources.Load(_strRessource);
        }

		public override ElementBase Clone()
		{
			ElementShapeQuadRect _elt = new ElementShapeQuadRect();
			_elt.Copy(this);
			return _elt;
		}
		#region overridden
		public override ElementCharacterBase CreateCharacter ()
		{
			ElementCharacterRect newChar = new ElementCharacterRect(this);
			
			Vector2 _middle = m_RctFace.center;
			
			float _size = m_RctFace.width / 2f;

			newChar.Init(_middle, _size);

			return newChar;
		}

		/// <summary>
		/// GetListAngle adds one entry per corner whose angle already exists in the graph, so any
		/// missing corner angle makes the count fall below four.
		/// </summary>
		public override bool AllMyPropertiesArePresent ()
		{
			if (this.GetListAngle ().Count < 4)
				return false;
			return true;
		}
		#endregion
	}
}
