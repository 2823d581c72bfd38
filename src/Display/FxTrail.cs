/*
 * Builds a flat ribbon mesh along a 2D polyline for this object's MeshFilter. Each point gets a
 * unit normal from its neighbours, is offset both ways by that normal times m_Width to form a
 * two-vertex section, and gets a texture coordinate from its distance along the line. Consecutive
 * sections are joined by two triangles. Start builds the mesh once, so CreateRibbonMesh must be
 * called again after SetLPnt or a field change.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.Geometry.Utilities;
namespace TalreLin.Geometry.Display
{
	public class FxTrail : MonoBehaviour
	{
		public class TrailSection
		{
			public float m_Coord;
			public Color m_Col;
			public Vector3 p0;
			public Vector3 p1;
		}

		public List<Vector2> m_LPnt;  //Your data
		
		public List<Vector2> m_LOrtho;
		public TrailSection[] ASection;

		private Mesh m_TheMesh;
		
		//Some arrays needed for Mesh class
		private Vector3[] m_Vertices;
		private Color[] m_Colors;
		private Vector2[] m_UV;
		private int[] m_Triangles;

		public float m_Width = 10;
		public float m_PatchLength = -1;
		public Color m_Color = Color.white;
		public float UV0;
		public float UVEnd = 1; // correspond to the end "UV" of the trail 

		void Start()
		{	
			MeshFilter _MF = (MeshFilter)GetComponent("MeshFilter");
			m_TheMesh = _MF.mesh;
			CreateRibbonMesh();
		}

		public void SetLPnt(List<Vector2> _LPnt)
		{
			m_LPnt.Clear();
			m_LPnt.AddRange(_LPnt);
		}

		private Vector2 ComputeOrthoNormalized(Vector2 _V0)
		{
			Vector2 _Ortho = new Vector2(- _V0.y, _V0.x);
			_Ortho.Normalize();
			return _Ortho;
		}


		private Vector2 ComputeSimpleOrtho(List<Vector2> _LPnt, int _Index)
		{
			// With fewer than two points there is no direction, so a fixed normal is used. With
			// two points, both share the single segment's normal.
			if (_LPnt.Count <= 1)
			{
				return new Vector2(1,0);
			}
			else if (_LPnt.Count == 2)
			{
				Vector2 _V0 = _LPnt[1] - _LPnt[0];
				return ComputeOrthoNormalized(_V0);
			}
			if (_Index == 0)
			{
				Vector2 _V0 = _LPnt[_Index + 1] - _LPnt[_Index];
				return ComputeOrthoNormalized(_V0);
			}
			else if (_Index == _LPnt.Count - 1)
			{
				Vector2 _V0 = _LPnt[_Index] - _LPnt[_Index - 1];
				return ComputeOrthoNormalized(_V0);
			}
			else
			{
				// An interior point uses the chord between its two neighbours. If those neighbours
				// coincide, the vector is zero and Normalize leaves it at zero.
				Vector2 _V0 = _LPnt[_Index + 1] - _LPnt[_Index - 1];
				return ComputeOrthoNormalized(_V0);
			}
		}

		public List<Vector2> ComputeSimpleOrtho(List<Vector2> _LPnt)
		{
			List<Vector2>  _LOrthoRes = new List<Vector2>();
			for (int i=0; i<_LPnt.Count; i++)
			{
				_LOrthoRes.Add(ComputeSimpleOrtho(_LPnt, i));
			}
			return _LOrthoRes;
		}
		public TrailSection[] CreateRibbonSection_LL(List<Vector2> _LPnt, List<Vector2> _LOrtho,
		                                             float _RibbonWidth, float _PatchLength, Color _Col)
		{
			// simple way : each point of the polyline defines a trail section 
			
			TrailSection[] _section = new TrailSection[_LPnt.Count];
			// First compute the total length 
			float totalLength = 0;
			float offsetLength = 0;
			
			for (int i = 0; i < _section.Length; i++)
			{
				if (i > 0)
				{
					totalLength += Vector2.Distance(_LPnt[i],_LPnt[i-1]);
				}
				TrailSection _Sec = new TrailSection();
				_Sec.m_Col = _Col;
				// The ribbon is 2 * width across. For points (0,0),(10,0) the normal is (0,1), so
				// a width of 10 gives p0 (0,10) and p1 (0,-10).
				_Sec.p0 = Utilities.GUIUtility.V2ToV3(_LPnt[i] + _LOrtho[i]*_RibbonWidth); 
				_Sec.p1 = Utilities.GUIUtility.V2ToV3(_LPnt[i] - _LOrtho[i]*_RibbonWidth); 
				_section[i] = _Sec;
			}

			for (int i = 0; i < _section.Length; i++)
			{
				if (i > 0)
				{
					offsetLength += Vector2.Distance(_LPnt[i],_LPnt[i-1]);
				}
				 
				// A patch length of 0 or less stretches the texture coordinate from 0 to 1 over
				// the whole line; otherwise it counts patch lengths. For (0,0),(10,0),(30,0) the
				// coords are 0, 0.33 and 1, or 0, 1 and 3 with a patch of 10.
				if (_PatchLength <= 0 )
				{
					_section[i].m_Coord = offsetLength / totalLength;
				}
				else
				{
					_section[i].m_Coord =	offsetLength/_PatchLength;
				}
			}
			return _section;
		}
		
		
		public void CreateRibbonMeshFromLSection(TrailSection[] m_ASection)
		{
			if (m_ASection == null || m_ASection.Length < 2) return;
			//init arrays
			m_Vertices = new Vector3[m_ASection.Length*2];
			m_Colors = new Color[m_ASection.Length*2];
			m_UV = new Vector2[m_ASection.Length*2];
			m_Triangles = new int[(m_ASection.Length-1)*2*3];
			
			//copy data to arrays
			TrailSection _Sec = null;
			for (int i=0; i<m_ASection.Length; i++)
			{
				_Sec = m_ASection[i];
				float fCoord = _Sec.m_Coord;
				m_UV[i*2] = new Vector2(fCoord,0);
				m_UV[i*2+1] = new Vector2(fCoord,1);
				m_Vertices[i*2] = _Sec.p0 ;
				m_Vertices[i*2+1] = _Sec.p1;
				m_Colors[i*2] = _Sec.m_Col;
				m_Colors[i*2+1] = _Sec.m_Col;
			}
			UV0 = m_UV[0].x;
			// UV0 is always 0 from the section builder. UVEnd is 1, or the total length divided by
			// the patch length.
			UVEnd = m_UV[m_UV.Length-1].x;
			//Create triangles
			for (int i=0; i<m_Triangles.Length/6; i++)
			{
				// Section i owns vertices 2i (p0, v 0) and 2i+1 (p1, v 1). Each segment is the
				// quad up to section i+1, split into two triangles.
				m_Triangles[i*6] = i*2;
				m_Triangles[i*6+1] = i*2+1;
				m_Triangles[i*6+2] = i*2+2;
				m_Triangles[i*6+3] = i*2+2;
				m_Triangles[i*6+4] = i*2+1;
				m_Triangles[i*6+5] = i*2+3;
			}
			// If Start has not yet fetched the mesh, the arrays are built but nothing is uploaded.
			if (m_TheMesh == null) return;
			// Clearing first, and setting triangles last, lets a vertex array of a new length be
			// assigned without old triangle indices pointing past it.
			m_TheMesh.Clear();
			m_TheMesh.vertices = m_Vertices;
			m_TheMesh.colors = m_Colors;
			m_TheMesh.uv = m_UV;
			m_TheMesh.triangles = m_Triangles;
		}

		public void CreateRibbonMesh()
		{
			m_LOrtho = ComputeSimpleOrtho(m_LPnt);
			ASection = CreateRibbonSection_LL (m_LPnt, m_LOrtho, m_Width, m_PatchLength, m_Color);
			CreateRibbonMeshFromLSection(ASection);
		}
	}
}
