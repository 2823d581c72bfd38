/*
 * Shape element built on a polygon of points in m_LPnt. Its helpers look up the lengths, angles,
 * macarons and line segments that already exist in the level's element graph along the shape's
 * edges and corners. SetContextHSV uses those lists to pick a group for the shape, and
 * CreateMaterial turns the resulting HSV into the skin material and m_Material. ComputeSnapeArea
 * sizes a square centre rect from the first four points and moves it onto the gravity centre;
 * subclasses copy that rect into their face rect. GetShapeName maps a concrete shape type to a
 * localized name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry;
using System.Linq;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Localization;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Core.Elements.Shapes
{
	public class ElementShapeBase : ElementArea 
	{
		/// <summary>
		/// Square rect whose side is set by ComputeSnapeArea and which is centred on the shape's
		/// gravity centre.
		/// </summary>
		protected Rect m_RctCenter = new Rect( 0,0,0,0);
		protected Rect m_RctFace = new Rect(0,0,0,0);								
		/// <summary>
		/// Stays zero-sized until DrawCollision in ElementShapeQuadBase derives it from the face
		/// rect.
		/// </summary>
		public Rect m_RctCollision = new Rect(0,0,0,0);
		protected Texture2D m_TextCenterBase;		
		protected Texture2D m_FaceTex;
		protected Material m_Material;

		public ElementShapeBase() : base() { }
		
		public Material GetMaterial()
		{
			return m_Material;
		}
		public Rect GetFaceRct()
		{
			return m_RctFace;
		}
	
		public ElementShapeBase(List<Vector2> _LPnt, State _State)
		 : base(_LPnt, _State)
		{
			m_LPnt.AddRange (_LPnt);
		}

		public ElementShapeBase(Vector2 _P1, Vector2 _P2, Vector2 _P3, State _State)
		 : base(_P1,_P2,_P3, _State) 
		{
		}

		public ElementShapeBase(Vector2 _P1, Vector2 _P2, Vector2 _P3, Vector2 _P4, State _State)
		 : base(_P1,_P2,_P3,_P4, _State) 
		{
		}

		/// <summary>
		/// Returns a plain ElementShapeBase, so each subclass overrides Clone to keep its own type.
		/// </summary>
		public override ElementBase Clone()
		{
			ElementShapeBase _elt = new ElementShapeBase();
			_elt.Copy(this);
			return _elt;
		}

		public Rect GetRctFace()
		{
			return m_RctFace;
		}

		/// <summary>
		/// Needs at least four points in m_LPnt. The side is half the shortest distance from point
		/// 0 to points 1, 2 and 3. For example, (0,0),(4,0),(4,2),(0,2) give 4, about 4.47 and 2,
		/// so the rect is 1×1. The size is set before the rect is recentred, and m_LPnt is then
		/// replaced by TriPntFromShape's result.
		/// </summary>
		public virtual void ComputeSnapeArea()
		{
			m_RctCenter.width = m_RctCenter.height = Mathf.Min(new float[] { Vector2.Distance(m_LPnt[0],m_LPnt[1]), 
				Vector2.Distance(m_LPnt[0],m_LPnt[2]), Vector2.Distance(m_LPnt[0],m_LPnt[3]) }) / 2;
			
			m_RctCenter = GeometryUtility.SyncRectCenter(m_RctCenter, ElementFunction.ComputeGravityCenter(m_LPnt));
			m_LPnt = ElementFunction.TriPntFromShape(this);
		}

		/// <summary>
		/// Counts group IDs and keeps the one whose running count first exceeds the best so far, so
		/// on a tie the earlier leader wins. For example, IDs 2,3,3,2 return 3, because 3 reaches a
		/// count of 2 first and 2's later count of 2 is not greater. Returns -1 for an empty list.
		/// </summary>
		public int GetMostRecurentGroup(List<ElementBase> LLength)
		{
			int _lastG = -1;
			Dictionary<int,int> _dico = new Dictionary<int,int>();
			int _mostRec = 0;
			for(int i = 0; i < LLength.Count; i++)
			{
				if(!_dico.ContainsKey(LLength[i].m_GroupID))
					_dico[LLength[i].m_GroupID] = 1;
				else 
					_dico[LLength[i].m_GroupID] = _dico[LLength[i].m_GroupID] + 1;

				if(_dico[LLength[i].m_GroupID] > _mostRec)
				{
					_lastG = LLength[i].m_GroupID;
					_mostRec = _dico[LLength[i].m_GroupID];
				}

			}

			return _lastG;
		}

		/// <summary>
		/// Macarons vote if there are at least as many of them as of lengths and of angles.
		/// Otherwise angles vote when there are at least as many angles as lengths, and lengths
		/// vote when there are not. For example, 2 macarons, 4 lengths and 4 angles make the angles
		/// vote. The result may still be null.
		/// </summary>
		public HSV SetContextHSV()
		{
			List<ElementBase> LLength = GetListLength();
			List<ElementBase> LAngle = GetListAngle();
			List<ElementBase> LMacaron = GetListMacaron();

			if (LLength.Count != 0 || LAngle.Count != 0  || LMacaron.Count != 0)			 
			{
				if(LMacaron.Count >= LLength.Count && LMacaron.Count >= LAngle.Count)
					SetGroupID(GetMostRecurentGroup(LMacaron));
				else
					if(LLength.Count <= LAngle.Count)
					{
						SetGroupID(GetMostRecurentGroup(LAngle));
					}
					else
					if(LAngle.Count <= LLength.Count)
					{
						SetGroupID(GetMostRecurentGroup(LLength));
					}

				// If the voted group leaves no HSV, a free group is taken from the graph manager
				// instead.
				if(m_HSV == null)
				{
					SetGroupID(LevelController.instance.elementGraphManager.GetAvailableGroup());
				}
			}
			else if (m_GroupID == -1)
			{
				SetGroupID(LevelController.instance.elementGraphManager.GetAvailableGroup());
			}
			return m_HSV;
		}	

		/// <summary>
		/// The skin receives a new HSV material with the generic shape texture only when an HSV
		/// exists. m_Material is created just once, and if _hsv was null, SetContextHSV runs a
		/// second time before CreateHSVMaterial.
		/// </summary>
		public void CreateMaterial()
		{
			HSV _hsv = SetContextHSV();
			if (_hsv != null)
			{ 
				Material _mat = null;
				_mat = _hsv.CreateHSVMaterial();
				_mat.mainTexture = Resources.Load<Texture2D>("Skin/Night/Shape_Generique");
				m_SkinBase.SetMaterial(_mat);
			}
			

			if (m_Material == null)
				m_Material = (_hsv ?? SetContextHSV()).CreateHSVMaterial ();
		}
		
		/// <summary>
		/// Builds a temporary length for each consecutive edge, plus the closing edge from the last
		/// point to the first when there are more than two points. Only lengths the graph manager
		/// already holds are kept, so with two points a single edge is checked.
		/// </summary>
		public List<ElementBase> GetListLength()
		{
			List<ElementBase> _length = new List<ElementBase>();
			for (int i = 0; i < m_LPnt.Count-1; i++) 
			{
				ElementLength _elt = new ElementLength(m_LPnt[i], m_LPnt[i+1], State.Constructed, false);
                ElementBase _eltGet = LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(_elt, true);
				if(_eltGet != null)
					_length.Add(_eltGet);
			}
			
			if (m_LPnt.Count > 2)
			{
				ElementLength _elt = new ElementLength(m_LPnt[m_LPnt.Count-1], m_LPnt[0], State.Constructed, false);
                ElementBase _eltGet = LevelController.instance.elementGraphManager.FindIfEltAlreadyExistAndGetElt(_elt, true);
                if (_eltGet != null)
                    _length.Add(_eltGet);
			}		
			return _length;
		}
		
		public List<ElementBase> GetListLengthOnBorder()
		{
			List<ElementBase> _length = new List<ElementBase>();
			// The modulo index makes the last iteration test the closing edge from the last point
			// back to point 0.
			for (int i = 0; i < m_LPnt.Count; ++i) 
			{
				ElementLength _elt = LevelController.instance.elementGraphManager.elementLengthManager.FindSegmentLength(m_LPnt[i], m_LPnt[(i+1) % m_LPnt.Count]);
				if (_elt != null)
                    _length.Add(_elt);

			}
			return _length;
		}
		
		/// <summary>
		/// One edge lookup can return several existing lines, and each of them is cast and added.
		/// With exactly two points the closing edge is the same pair in reverse order, so that pair
		/// is looked up twice.
		/// </summary>
		public List<ElementLineSegment> GetListSegment()
		{
			List<ElementLineSegment> _length = new List<ElementLineSegment>();

			List<Vector2> vectors = new List<Vector2>();


			vectors.AddRange (m_LPnt);

			if (vectors.Count == 0) 
			{
				Debug.LogWarning ("m_SkinBase.GetLPntShape() call is returning an empty list!");
				return _length;
			}

			
			for (int i = 0; i < vectors.Count-1; i++) 
			{
				ElementLineSegment _elt = new ElementLineSegment(vectors[i], vectors[i+1], State.Constructed);
				List<ElementLineBase> _SegList = LevelController.instance.elementGraphManager.FindIfElementLineAlreadyExistAndGetElementLine(_elt);
				if(_SegList != null)
				{	
					for (int j = 0; j < _SegList.Count; j++) {
						_length.Add((ElementLineSegment)_SegList[j]);
					}
				}
			}
			
			if (vectors.Count >= 2)
			{
				ElementLineSegment _elt = new ElementLineSegment(vectors[vectors.Count-1], vectors[0], State.Constructed);
				List<ElementLineBase> _SegList = LevelController.instance.elementGraphManager.FindIfElementLineAlreadyExistAndGetElementLine(_elt);

				if(_SegList != null)
				{
					
					for (int j = 0; j < _SegList.Count; j++) {
						_length.Add((ElementLineSegment)_SegList[j]);
					}
				}			
			}		
			return _length;
		}

		/// <summary>
		/// Reads points from the skin's shape, not from m_LPnt, and creates new point elements
		/// instead of looking them up in the graph.
		/// </summary>
		public List<ElementBase> GetListPoint()
		{
			List<Vector2> _LVect = m_SkinBase.GetLPntShape();
			List<ElementBase> _LTotalPoint = new List<ElementBase>();
			for (int i = 0; i < _LVect.Count; i++) 
			{
				_LTotalPoint.Add(new ElementPoint(_LVect[i], State.Constructed));
			}

			return _LTotalPoint;
		}

		public List<ElementBase> GetListMacaron()
		{
			List<ElementBase> _LTotalMacaron = new List<ElementBase>();
			List<ElementMacaron> _LMacarons = new List<ElementMacaron>();
			List<ElementLine> _LLines = new List<ElementLine>();
			List <Vector2> _LVect = new List<Vector2>();
			_LVect.AddRange(m_LPnt);

			for (int i = 0; i < _LVect.Count-1; i++) 
			{
				_LLines.Add(new ElementLine(_LVect[i], _LVect[i+1], State.Constructed));	
			}
			// The closing line indexes the last point, so m_LPnt must hold at least one point.
			_LLines.Add(new ElementLine(_LVect[_LVect.Count-1], _LVect[0], State.Constructed));

			for (int i = 0; i < _LLines.Count; i++) 
			{
				_LMacarons.AddRange(LevelController.instance.elementGraphManager.elementMacaronManager.GetLMacOnLine(_LLines[i]));
			}

			for (int i = 0; i < _LMacarons.Count; i++) 
			{
				_LTotalMacaron.Add(_LMacarons[i]);
			}
			return _LTotalMacaron;
		}

		public List<ElementBase> GetListAngle()
		{
			List<ElementBase> _length = new List<ElementBase>();

			
			for (int i = 0; i < m_LPnt.Count; i++) 
			{
				// r and t are the previous and next corner, wrapping around. Adding Count keeps r
				// non-negative at i = 0; with 4 points, i = 0 gives r = 3 and t = 1.
				int r = (m_LPnt.Count + i - 1) % m_LPnt.Count;
				int t = (m_LPnt.Count + i + 1) % m_LPnt.Count;

				ElementAngleBase _elt = LevelController.GetGraphMgr().GetAngle(m_LPnt[i], m_LPnt[r], m_LPnt[t]);
				if(_elt != null)
					_length.Add(_elt);
			}
						
			return _length;
		}	

		/// <summary>
		/// Any position snaps to the shape's middle, whatever is passed in.
		/// </summary>
		public override Vector2 Snap(Vector2 _pos)
		{
			return m_Middle;
		}
		
		/// <summary>
		/// A generic shape requires nothing extra; subclasses override this to demand lengths,
		/// angles or macarons.
		/// </summary>
		public virtual bool AllMyPropertiesArePresent()
		{
			return true;
		
		}

		/// <summary>
		/// The key is chosen by the exact runtime type name, so a type missing from the table
		/// throws ArgumentException instead of falling back to its parent's name.
		/// </summary>
		public static string GetShapeName(ElementBase element)
		{
			string key = "";

			string name = element.GetType().Name;

			switch(name)
			{
			case "ElementShapeQuadBase":
				key = "Shape.Quad";
				break;
			case "ElementShapeQuadDiamond":
				key = "Shape.Loz";
				break;
			case "ElementShapeQuadParallelogram":
				key = "Shape.Parra";
				break;
			case "ElementShapeQuadRect":
				key = "Shape.Rect";
				break;
			case "ElementShapeQuadSquare":
				key = "Shape.Sqr";
				break;
			case "ElementShapeQuadTrapeze":
				key = "Shape.Trap";
				break;
			case "ElementShapeTriBase":
				key = "Shape.Tri";
				break;
			case "ElementShapeTriEquil":
				key = "Shape.TriEquil";
				break;
			case "ElementShapeTriIso":
				key = "Shape.TriIso";
				break;
			case "ElementShapeTriRect":
				key = "Shape.TriRct";
				break;
			default:
				throw new ArgumentException("no shape for " + name);
			}
			return TextManager.Get(key);
		}
	}		
	}
