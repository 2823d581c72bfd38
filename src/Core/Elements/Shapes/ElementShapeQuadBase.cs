/*
 * Four-point shape that sets its face rect from the centre rect in Init. On the first Draw it
 * builds the skin mesh, material and character, then draws the face texture each frame until a
 * character exists. A m_TimeStamp of zero marks that this setup has not run yet, and each Draw
 * overwrites it with the current time.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Elements.Shapes
{
	public class ElementShapeQuadBase : ElementShapeBase 
	{
		public ElementShapeQuadBase() : base() { }
		public ElementShapeQuadBase(Vector2 _P1, Vector2 _P2, Vector2 _P3, Vector2 _P4, State _State) 
			: base(_P1,_P2,_P3,_P4, _State) 
		{		
						
			Init();
		}


		public override ElementBase Clone()
		{
			ElementShapeQuadBase _elt = new ElementShapeQuadBase();
			_elt.Copy(this);
			return _elt;
		}
		
		/// <summary>
		/// Runs from the four-point constructor and again on the first Draw. The face rect copies
		/// the centre rect that ComputeSnapeArea has just computed.
		/// </summary>
		protected override void Init()
		{			
			ComputeSnapeArea();
			
			m_RctFace = m_RctCenter;

		}

		public override void Draw ()
		{	
			if (!m_DrawElt)
			{
				return;
			}
			if (m_TextCenterBase == null)
			{
				m_TextCenterBase = (Texture2D)Resources.Load("Skin/ShapesHead/InZeGame/Quadrilatere");	
			}
			if (m_FaceTex == null)
			{			
				m_FaceTex = (Texture2D)Resources.Load("Skin/ShapesHead/InZeGame/Quadrilatere");
			}
			if (m_TimeStamp == 0)
			{
				Init();
				m_SkinBase.SetSkinInfoFromState(m_State);
				var _list = new List<Vector2> ();
				_list.Add(new Vector2(0,0));
				_list.Add(new Vector2(1,1));			
				_list.Add(new Vector2(1,0));								
				_list.Add(new Vector2(0,1));				
				ShapeManager.Instance.CreateShapeMeshFromSkin(m_SkinBase, GetPntShape(), _list, m_Middle);	

				m_SkinBase.SetEltMeshLayer(25);
				if (m_FaceTex != null)
				{										
					// The skin material is created only when a face texture was loaded.
					CreateMaterial();
				}
				CreateAndAddCharacter();
			}

			m_TimeStamp = Time.time;
			// Once a character exists the face texture is no longer drawn, so the character
			// replaces it.
			if (m_FaceTex != null && m_Character == null)
				Graphics.DrawTexture(GUIUtility.AdaptRealToScreen(m_RctFace), m_FaceTex, m_Material);
		}
		
		#region overridden
		public override List<Vector2> GetPntShape ()
		{
			return m_LPnt;
		}
		
        public override void DrawCollision (Material _mat, Color _col)
		{
			
			_mat.SetColor("_Color", _col);
			// A zero-size collision rect is derived once, as the face rect zoomed by 0.8, and
			// reused on later calls.
			if (m_RctCollision.width == 0 && m_RctCollision.height == 0)
						m_RctCollision = GeometryUtility.ZoomRect(m_RctFace, 0.8f);
				if (m_FaceTex != null)
						Graphics.DrawTexture(GUIUtility.AdaptRealToScreen(m_RctCollision), m_FaceTex, _mat);
		}

		/// <summary>
		/// The character is centred on the face rect and given half the face width as its size.
		/// </summary>
		public override ElementCharacterBase CreateCharacter ()
		{
			ElementCharacterQuad newChar = new ElementCharacterQuad(this);

			Vector2 _middle = m_RctFace.center;
			
			float _size = m_RctFace.width / 2f;

			newChar.Init(_middle, _size);

			return newChar;
		}
		#endregion
	}
	}
