/*
 * Parallelogram quadrilateral with its own face texture and character. It counts as complete only
 * when both pairs of opposite sides share a macaron, as reported by the macaron manager.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Core.Levels;

namespace TalreLin.Geometry.Core.Elements.Shapes
{
	public class ElementShapeQuadParallelogram : ElementShapeQuadBase
	{
		public ElementShapeQuadParallelogram() : base()
		{
            string _strRessource = ComboGoalManager.ImageNameFromType(ComboGoalManager.ComboType.Paralg, "Normal", 1);

            m_FaceTex = (Texture2D)Resources.Load(_strRessource);
		}

        public ElementShapeQuadParallelogram(Vector2 _P1, Vector2 _P2, Vector2 _P3, Vector2 _P4, State _State)
            : base(_P1, _P2, _P3, _P4, _State)
        {
            string _strRessource = ComboGoalManager.ImageNameFromType(ComboGoalManager.ComboType.Paralg, "Normal", 1);

            m_FaceTex = (Texture2D)Resources.Load(_strRessource);
        }

		public override ElementBase Clone()
		{
			ElementShapeQuadParallelogram _elt = new ElementShapeQuadParallelogram();
			_elt.Copy(this);
			return _elt;
		}
		#region overridden
		public override ElementCharacterBase CreateCharacter ()
		{
			ElementCharacterParall newChar = new ElementCharacterParall(this);
			
			Vector2 _middle = m_RctFace.center;
			
			float _size = m_RctFace.width / 2f;

			newChar.Init(_middle, _size);

			return newChar;
		}

		/// <summary>
		/// Builds temporary segments for the four edges in point order, so m_LPnt must hold at
		/// least four points. Edges 0-1 and 2-3 must share a macaron, and so must edges 1-2 and
		/// 3-0.
		/// </summary>
		public override bool AllMyPropertiesArePresent ()
		{
			ElementLineSegment elt1 = new ElementLineSegment(m_LPnt[0],m_LPnt[1],ElementBase.State.Constructed);
			ElementLineSegment elt2 = new ElementLineSegment(m_LPnt[1],m_LPnt[2],ElementBase.State.Constructed);
			ElementLineSegment elt3 = new ElementLineSegment(m_LPnt[2],m_LPnt[3],ElementBase.State.Constructed);
			ElementLineSegment elt4 = new ElementLineSegment(m_LPnt[3],m_LPnt[0],ElementBase.State.Constructed);

			if (!LevelController.instance.elementGraphManager.elementMacaronManager.LinesGetSameMacaron(new ElementLineBase[]{elt1,elt3}))
				return false;
			// Runs only when the first pair already matched, since a mismatch returns immediately.
			if (!LevelController.instance.elementGraphManager.elementMacaronManager.LinesGetSameMacaron(new ElementLineBase[]{elt2,elt4}))
				return false;
			return true;
		}
		#endregion
	}
}
