/*
 * Trapeze quadrilateral that records which pair of opposite sides is parallel and returns the two
 * parallel sides as point pairs. The pair comes either from a macaron given during creation or
 * from a test on the edges at the first request.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements.Characters;

namespace TalreLin.Geometry.Core.Elements.Shapes
{
	public class ElementShapeQuadTrapeze : ElementShapeQuadBase 
	{
        public ElementShapeQuadTrapeze()
            : base()
        {
            string _strRessource = ComboGoalManager.ImageNameFromType(ComboGoalManager.ComboType.Trapeze, "Normal", 1);

            m_FaceTex = (Texture2D)Resources.Load(_strRessource);
        }

        public ElementShapeQuadTrapeze(Vector2 _P1, Vector2 _P2, Vector2 _P3, Vector2 _P4, State _State)
            : base(_P1, _P2, _P3, _P4, _State)
        {
            string _strRessource = ComboGoalManager.ImageNameFromType(ComboGoalManager.ComboType.Trapeze, "Normal", 1);

            m_FaceTex = (Texture2D)Resources.Load(_strRessource);
        }

		public override ElementBase Clone()
		{
			ElementShapeQuadTrapeze _elt = new ElementShapeQuadTrapeze();
			_elt.Copy(this);
			return _elt;
		}
		#region overridden
		
		public override ElementCharacterBase CreateCharacter ()
		{
			ElementCharacterTrapeze newChar = new ElementCharacterTrapeze(this);
			
			Vector2 _middle = m_RctFace.center;
			
			float _size = m_RctFace.width / 2f;

			newChar.Init(_middle, _size);

			return newChar;
		}
		#endregion
		#region Creation
		/// <summary>
		/// True means edges 0-1 and 2-3 are the parallel sides; false means edges 1-2 and 3-0 are.
		/// </summary>
		bool m_ParaIsFirstPair = true;
		/// <summary>
		/// Once true, ComputeParaPair leaves the pair alone, so a pair set through
		/// SetCreatingMacaron takes priority over the geometric test.
		/// </summary>
		bool m_ParaComputed = false;
		public bool ParaIsFirstPair()
		{
			return m_ParaIsFirstPair;
		}

		/// <summary>
		/// Compares the macaron's angle with the direction from point 1 to point 0. PingPong folds
		/// the signed difference into 0..90, so a difference of 0.5, -0.5 or 179.5 degrees gives
		/// 0.5 and counts as matching edge 0-1 in either direction.
		/// </summary>
		public void SetCreatingMacaron(ElementMacaron _Elt1)
		{
			float _oldAngle = _Elt1.m_Angle;

			float _angle = Mathf.Atan2(m_LPnt[0].y - m_LPnt[1].y, m_LPnt[0].x - m_LPnt[1].x) * Mathf.Rad2Deg;
			float _angle2 = Mathf.PingPong(Mathf.DeltaAngle(_oldAngle,_angle),90 );

			if ( Mathf.Abs(_angle2) < 1  ) 
			{
				m_ParaIsFirstPair = true;
			}
			else
				m_ParaIsFirstPair = false;

			m_ParaComputed = true;
		}
		/// <summary>
		/// Picks the first pair only if edge 0-1 is parallel to edge 2-3, and otherwise falls back
		/// to the other pair without testing it.
		/// </summary>
		private void ComputeParaPair()
		{
			if (m_ParaComputed)
				return;
			m_ParaComputed = true;
			if (ElementFunction.AreParallel(this.m_LPnt[1]-m_LPnt[0], m_LPnt[3]-m_LPnt[2]))
			{
				m_ParaIsFirstPair = true;
				return;
			}
			m_ParaIsFirstPair = false;			
		}

		/// <summary>
		/// Works out the pair on first use if neither SetCreatingMacaron nor an earlier call has
		/// set it.
		/// </summary>
		public void GetFirstParallel(ref Vector2 _P1,ref Vector2 _P2)
		{
			if (!m_ParaComputed)
				ComputeParaPair();

			if (m_ParaIsFirstPair)
			{
				_P1 = m_LPnt[0];
				_P2 = m_LPnt[1];
			}
			else
			{
				_P1 = m_LPnt[1];
				_P2 = m_LPnt[2];
			}
		}

		public void GetSecondParallel(ref Vector2 _P1,ref Vector2 _P2)
		{
			if (!m_ParaComputed)
				ComputeParaPair();

			if (m_ParaIsFirstPair)
			{
				_P1 = m_LPnt[2];
				_P2 = m_LPnt[3];
			}
			else
			{
				_P1 = m_LPnt[3];
				_P2 = m_LPnt[0];
			}
		}
		
		#endregion
	}
}
