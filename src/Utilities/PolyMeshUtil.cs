using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Utilities
{
public static class PolyMeshUtil
{
	/// <summary>
	/// A new object holding a flat mesh of the polygon whose outline is _LPnt (in order, in the
	/// x-y plane, convex or not), cut into triangles facing -z. Without _LUV the texture is
	/// stretched over the polygon's bounding box. The renderer gets no material.
	/// </summary>
	public static GameObject	CreateMesh(List<Vector3>	_LPnt, string	_Name, List<Vector2>	_LUV = null)
	{
		GameObject	go	=	new GameObject(_Name);
		Mesh		mesh	=	go.AddComponent<MeshFilter>().mesh;
		go.AddComponent<MeshRenderer>();

		mesh.vertices	=	_LPnt.ToArray();
		mesh.triangles	=	Triangulate(_LPnt).ToArray();

		if (_LUV == null)
		{
			Vector2	min	=	_LPnt.Count > 0 ? (Vector2)_LPnt[0] : Vector2.zero;
			Vector2	max	=	min;
			foreach (Vector3 p in _LPnt)
			{
				min	=	Vector2.Min(min, p);
				max	=	Vector2.Max(max, p);
			}
			Vector2	size	=	Vector2.Max(max - min, new Vector2(1e-6f, 1e-6f));
			_LUV	=	new List<Vector2>();
			foreach (Vector3 p in _LPnt)
				_LUV.Add(((Vector2)p - min) / size);
		}
		mesh.uv	=	_LUV.ToArray();

		return go;
	}

	/// <summary>
	/// Ear clipping: cuts off, one at a time, a convex corner with no other vertex inside its
	/// triangle. Flat corners go without a triangle; if no ear is left (a self-crossing outline)
	/// the rest is closed as a fan.
	/// </summary>
	private static List<int>	Triangulate(List<Vector3>	_LPnt)
	{
		List<int>	tris	=	new List<int>();
		List<int>	idx		=	new List<int>();
		float		area	=	0;

		for (int i = 0; i < _LPnt.Count; i++)
		{
			idx.Add(i);
			Vector3	a	=	_LPnt[i],
					b	=	_LPnt[(i + 1) % _LPnt.Count];
			area += a.x * b.y - b.x * a.y;
		}
		// Corners turn the same way as the whole outline when their cross product has its sign.
		float	sign	=	area < 0 ? -1 : 1;

		while (idx.Count > 3)
		{
			bool	found	=	false;
			for (int i = 0; i < idx.Count && !found; i++)
			{
				int		ip	=	idx[(i + idx.Count - 1) % idx.Count],
						ic	=	idx[i],
						inx	=	idx[(i + 1) % idx.Count];
				float	cross	=	Cross(_LPnt[ip], _LPnt[ic], _LPnt[inx]) * sign;

				if (cross < 0)
					continue;
				if (cross > 0)
				{
					bool	empty	=	true;
					foreach (int j in idx)
					{
						if (j != ip && j != ic && j != inx
						    && GeometryUtility.PntIsInsideTriangle(_LPnt[j], _LPnt[ip], _LPnt[ic], _LPnt[inx]))
						{
							empty	=	false;
							break;
						}
					}
					if (!empty)
						continue;
					AddTriangle(tris, ip, ic, inx, sign);
				}
				idx.RemoveAt(i);
				found	=	true;
			}
			if (!found)
				break;
		}

		for (int i = 1; i + 1 < idx.Count; i++)
			AddTriangle(tris, idx[0], idx[i], idx[i + 1], sign);

		return tris;
	}

	private static float	Cross(Vector2	_P0, Vector2	_P1, Vector2	_P2)
	{
		return (_P1.x - _P0.x) * (_P2.y - _P1.y) - (_P1.y - _P0.y) * (_P2.x - _P1.x);
	}

	/// <summary>
	/// Clockwise as seen from -z, the side the engine draws.
	/// </summary>
	private static void	AddTriangle(List<int>	_Tris, int	_A, int	_B, int	_C, float	_Sign)
	{
		_Tris.Add(_A);
		if (_Sign > 0)
		{
			_Tris.Add(_C);
			_Tris.Add(_B);
		}
		else
		{
			_Tris.Add(_B);
			_Tris.Add(_C);
		}
	}
}

}
