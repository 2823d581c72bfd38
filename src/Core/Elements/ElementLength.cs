/*
 * Each ElementLength is a measured length between m_P1 and m_P2, drawn as a ribbon that snakes
 * along the segment. Constructors and ColorSnakes place it in a group from the level's graph
 * manager, and SetSkinColor picks its material from its state. Draw builds the ribbon mesh only on
 * the first call, from the points that GetPntShape returns. GetData and Deserialize save and
 * restore both points and the group ID. IsSameLength and CompareColor compare two lengths by
 * group, measured length and skin colour.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;


namespace TalreLin.Geometry.Core.Elements
{
	public class ElementLength : ElementBase
	{
		// Field required

		public Vector2 m_P1;
		public Vector2 m_P2;

		// function C# Generic

		public ElementLength()
			{
		}

		public ElementLength(bool _CreateNewColor = false)
		{
			// With no running LevelController the element keeps its default group and skin. Clone
			// avoids this path by using the parameterless constructor and then Copy.
			if (LevelController.instance == null)
				return;
			
				SetGroupID(LevelController.instance.elementGraphManager.GetAvailableGroup ());
				SetSkinColor(Color.black);
		}

		public ElementLength(Vector2 _P1, Vector2 _P2, ElementBase.State _State, bool _CreateNewColor = true)
		{
			m_P1 = _P1;
			m_P2 = _P2;
			m_State = _State;

			if (LevelController.instance == null)
				return;

			// A fresh group comes from the graph manager only when _CreateNewColor is true.
			// Otherwise the group stays as it is until ColorSnakes or Deserialize sets it.
			if (_CreateNewColor)
				SetGroupID(LevelController.instance.elementGraphManager.GetAvailableGroup());
			
			SetSkinColor(Color.black);
		}


		public ElementLength(ElementLineSegment _Seg, ElementBase.State _State, bool _CreateNewColor = true) : this
			(_Seg.m_P1, _Seg.m_P2, _State, _CreateNewColor) {
		}

		// function Heritage

		public override ElementBase Clone()
		{
			ElementLength el = new ElementLength ();
			el.Copy (this);
			return el;
		}

		public override void Copy(ElementBase _Src)
		{
			ElementLength src = _Src as ElementLength;
			base.Copy(src);
			m_P1 = src.m_P1;
			m_P2 = src.m_P2;
		}

		public override void CreateSkin()
		{
			m_SkinBase = SkinManager.Instance.GetNewSkinLength ();
			m_SkinBase.element = this;
		}

		public override void SetSkinColor(Color _Col)
		{
			// The material's colours come from m_HSV, and the texture depends only on state:
			// Contextible lengths get one texture and every other state gets the ribbon texture.
			Material ml = m_HSV.CreateHSVMaterial();
			if (m_State == ElementBase.State.Contextible)
			{
				ml.mainTexture =  Resources.Load<Texture2D>("Skin/Night/snakes/gris");
			}
			else
			{
                ml.mainTexture = Resources.Load<Texture2D>("Skin/Night/snakes/grisRuban");
			}
			m_SkinBase.SetMaterial(ml);
		}
		public override bool DoTouch(Vector2 _P, float _Dist)
		{
			// The tolerance is twice the one ElementLineBase.DoTouch uses. Even then, a point near
			// the infinite line only counts if it also lies within the segment's sector.
			if (!ElementFunction.LineTouchPnt(_P, m_P1, m_P2, 2*_Dist)) {
				return false;
			}

			
			return ElementFunction.PntIsInsideSegmentSector (_P, m_P1, m_P2);
		}

		public override List<Vector2> GetPntShape()
		{
			var Pt = new List<Vector2>();
			Vector2 Dir = m_P2 - m_P1;
			Vector2 Perp = ElementFunction.ComputePerpendicular(Dir);
			Perp /= Perp.magnitude;
			Perp *= 5; // Correspond à la moitié de la Grosseur du SerpenSin
			int N = Mathf.CeilToInt(Dir.magnitude / 10) + 1; // Tous les 10 unités, on créer un segment supplémentaire
			Vector2 VtV;

			Vector2 StartEndSegment = Dir*0.05f; // Taille de la petite ligne avant et après le serpenSin
			float DistSnake = Dir.magnitude - StartEndSegment.magnitude*4;
			// N / 15 is integer division, so the divisor is 1 while N < 15. Example with length
			// 100: each end piece is 5 long, DistSnake = 100 - 20 = 80 and N = 11, so nbrLap = 80
			// and the sine phase steps 2π/10 per point, giving one full wave. The list then holds
			// 11 + 4 = 15 points.
			float nbrLap = DistSnake / (N / 15 + 1);

			Pt.Add(m_P1+StartEndSegment);
			Pt.Add(m_P1+ StartEndSegment*2);
			for (int k=0; k<N; k++)
			{ 
				VtV = m_P1 + StartEndSegment*2 + Dir * DistSnake / (Dir.magnitude) *(k+0.5f)/ N + Perp*Mathf.Sin((k) * (DistSnake / nbrLap) *(Mathf.PI)*2/(N-1));
					Pt.Add(VtV);
			}
			Pt.Add(m_P2-StartEndSegment*2);
			Pt.Add(m_P2-StartEndSegment);
			return Pt;	
		}

		public override void Draw()
		{
			// Hidden lengths, such as the extra ones CreateLengthOnShape adds, are never drawn.
			if (!m_DrawElt) return ;
        
			// The mesh, layer and material are built only while m_TimeStamp is still 0. Setting
			// the stamp afterwards keeps later calls from building them again.
			if (m_TimeStamp == 0)
			{ 
				m_SkinBase.SetSkinInfoFromState(m_State);		
				ShapeManager.Instance.CreateRibbonMeshFromSkin(m_SkinBase);

                float layer = LevelController.instance.elementLayerManager.GetDefaultLayer(this);
                m_SkinBase.SetEltMeshLayer(layer);
                SetSkinColor(Color.black);
            }
			m_TimeStamp = Time.time;      
		}
		public override ElementBase Deserialize(Dictionary<string, object> data)
		{
			base.Deserialize(data);
			JsonRequest req = new JsonRequest(data);
			
			// If a key is missing, that point falls back to the origin and the group falls back to
			// -1.
			m_P1 = req.DecodeOptionalVector2 ("m_P1", Vector2.zero);
			m_P2 = req.DecodeOptionalVector2 ("m_P2", Vector2.zero);

			SetGroupID(req.DecodeOptionalInt ("m_GroupID", -1));
			return this;
		}

		public override Dictionary<string, object> GetData()
		{
			Dictionary<string, object> data = base.GetData();
			data.Add ("m_P1", m_P1.ToJson());
			data.Add ("m_P2", m_P2.ToJson());
			data.Add ("m_GroupID", m_GroupID);
			return data;
		}

		public override string Serialize()
		{
			string res;
			res = Json.Json.Serialize(this.GetData(), true);
			return res;
		}

		public override Vector2 Snap(Vector2 _pos)
		{
			return ElementFunction.PntProjectedOnSegment(_pos, m_P1, m_P2);
		}


		// Funciton Specific

		public int CompareColor(Color _c1, Color _c2)
		{
			// Colours are ordered by r, then g, then b, and the larger channel comes first.
			// Example: _c1.r = 0.8 and _c2.r = 0.5 returns -1, so _c1 sorts before _c2.
			if (_c2.r < _c1.r)
				return -1;
			if (_c2.r > _c1.r)
				return 1;

			if (_c2.g < _c1.g)
				return -1;
			if (_c2.g > _c1.g)
				return 1;

			if (_c2.b < _c1.b)
				return -1;
			if (_c2.b > _c1.b)
				return 1;

			return 0;
		}

		public int CompareColor(ElementLength _l2)
		{
			return CompareColor(this.m_SkinBase.GetColor(), _l2.m_SkinBase.GetColor());
		}
        public bool IsSameLength(ElementLength _Len)
        {
            // Two lengths count as the same only if they share a group and
            // ElementFunction.IsSameLength accepts their measured lengths.
            return _Len.m_GroupID == m_GroupID && ElementFunction.IsSameLength(GetLength(), _Len.GetLength());
        }

		public float GetLength()
		{
			return (m_P1 - m_P2).magnitude;
		}

		public Vector2 GetMidPos()
		{
			return (m_P1 + m_P2) / 2f;
		}

		#region Static Functions

		public static void ColorSnakes(List<ElementLength> _LSnake, int _GroupID)
        {
			for (int k = 0; k < _LSnake.Count; k++)
			{
				_LSnake[k].SetGroupID(_GroupID);

				_LSnake[k].SetSkinColor(Color.black);
				
			}
		}
		#endregion



		public override bool IsSamePlace(ElementBase _Src)
		{
			ElementLength Seg = _Src as ElementLength; 
			if (Seg == null)
				return false;
			
			// The endpoints are matched within 0.1 units, first in the same order and then
			// swapped, so a reversed copy also counts as the same place.
			if (EqualityUtility.AreSamePoint(m_P1, Seg.m_P1, 0.1f) &&
			    EqualityUtility.AreSamePoint(m_P2, Seg.m_P2, 0.1f))
				return true;

			if (EqualityUtility.AreSamePoint(m_P2, Seg.m_P1, 0.1f) &&
			    EqualityUtility.AreSamePoint(m_P1, Seg.m_P2, 0.1f))
				return true;
			return false;
		}

        public override void ComputeCollisionMaterial()
        {
            base.ComputeCollisionMaterial();
            // The colour ID assigned here becomes the collision material's _Color, so the
            // collision mask can tell this element apart from others.
            AssignColorID();

            Color c = GetColorID();
            m_CollisionMaterial.SetColor("_Color", c);
            m_CollisionMaterial.mainTexture = (Texture2D)Resources.Load("Images/LengthCollisionMask");
        }
    } 
}
