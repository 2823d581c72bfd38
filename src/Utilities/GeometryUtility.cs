/*
 * Plane geometry helpers. They cover Rect extensions for growing, scaling, centring and overlap,
 * point tests against lines, segments, angles, triangles and convex polygons, and a triangle
 * incircle. Curves come from CreateSpline: the list-only overload estimates end tangents, the
 * tangent overload splits the list into consecutive pairs with interior tangents from CalcTangent,
 * and the two-point overload samples a cubic offset from each pair's chord.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.Geometry.Core.Elements;

namespace TalreLin.Geometry.Utilities
{
public static class GeometryUtility
{
	private static Vector2	ComputeOrtho(Vector2	_V0) 
	{
		return new Vector2(-_V0.y, _V0.x);
	}

	public static bool	RectContainsPnt(Rect	_R, Vector2	_Pos, float	_Dist)
	{
		Rect	Real	=	_R;
		
		// Grows the rect by _Dist on every side: (0,0,10,10) with 2 becomes (-2,-2,14,14).
		Real.x -= _Dist; 
		Real.y -= _Dist;
		Real.width += 2 * _Dist;
		Real.height += 2 * _Dist;
		
		return Real.Contains(_Pos);
	}
	
	public static float	DistToRect(Rect	_R, Vector2	_Pos)
	{
		float	dx	=	0,
					dy	=	0;
		
		float	M	=	_R.x+_R.width;
		
		if (_Pos.x < _R.x )
		{
			dx	=	_R.x-_Pos.x;
		} 
		else if (_Pos.x > M)
		{
			dx	=	_Pos.x-M;
		}
		
		M	=	_R.y+_R.height;
		
		if (_Pos.y < _R.y )
		{
			dy	=	_R.y-_Pos.y;
		} 
		else if (_Pos.y > M)
		{
			dy	=	_Pos.y-M;
		}
		
		// Per-axis gaps are zero inside the rect, and the larger one is returned rather than the
		// Euclidean distance. For example, (13,14) against (0,0,10,10) gives max(3,4) = 4, not 5.
		return Mathf.Max(dx, dy);
	}
	
	public static Rect	Union(Rect	_R1, Rect	_R2)
	{
		Rect	R	=	new Rect();
		
		R.x			=	Mathf.Min(_R1.x, _R2.x);
		R.y			=	Mathf.Min(_R1.y, _R2.y);
		R.width		=	Mathf.Max(_R1.x+_R1.width, _R2.x+_R2.width) - R.x;
		R.height	=	Mathf.Max(_R1.y+_R1.height, _R2.y+_R2.height) - R.y;
		
		return R;
	}
	
	public static bool	RctCrossRct(Rect	_rct1, Rect	_rct2)
		{
			Rect	U	=	Union(_rct1, _rct2);
			
			float	w	=	_rct1.width+_rct2.width,
						h	=	_rct1.height+_rct2.height;
			
			// Rects overlap only when their summed sizes exceed the union on both axes. Touching
			// rects such as (0,0,10,10) and (10,0,10,10) give 20, which is not above 20, so they
			// count as apart.
			if (w > U.width && h > U.height)
			{
				return true;
			}
			
			return false;
		}
		
	
	public static Rect	ZoomRect(this Rect	_Src, float	_Fact)
	{
		Rect	R	=	_Src;
		
		R.width		*= _Fact;
		R.height	*= _Fact;
		
		// Shifting by half the size change keeps the centre: (0,0,10,10) zoomed by 0.5 gives
		// (2.5,2.5,5,5).
		R.x	+=	(_Src.width-R.width)/2;
		R.y	+=	(_Src.height-R.height)/2;
		
		return R;
	}
	
	public static Rect	ZoomRect(this Rect	_Src, float	_FactW, float	_FactH)
	{
		Rect	R	=	_Src;
		
		R.width		*= _FactW;
		R.height	*= _FactH;
		
		R.x	+=	(_Src.width-R.width) / 2;
		R.y	+=	(_Src.height-R.height) / 2;
		
		return R;
	}
	
	public static Rect	ExpandRect(Rect	_Src, float	_Dist)
	{
		Rect	R	=	_Src;
		
		R.width		+=	2*_Dist;
		R.height	+=	2*_Dist;
		R.x			-=	_Dist;
		R.y			-=	_Dist;
		
		return R;
	}
	
	public static Rect	SyncRectCenter(this Rect	_ToSync, Vector2	_Center) 
	{
		Rect	R	=	_ToSync;
		
		R.x	=	_Center.x - _ToSync.width / 2;
		R.y	=	_Center.y - _ToSync.height / 2;
		
		return R;
	}
	
	public static Vector2	GetPosFromRect(this Rect	_rct) 
	{
		return new Vector2(_rct.x, _rct.y);
	}
	
	public static Vector2	GetSizeFromRect(this Rect	_rct) 
	{
		return new Vector2(_rct.width, _rct.height);
	}
	
	public static Vector2	GetPosition(this Rect	_rct) 
	{
		return GetPosFromRect(_rct);
	}
	
	public static Vector2	GetSize(this Rect	_rct) 
	{
		return GetSizeFromRect(_rct);
	}
	
	/// <summary>
	/// Moves the rect itself (it is passed by reference) so its top-left corner is at _Pos.
	/// </summary>
	public static void	SetPosition(this ref Rect	_rct, Vector2	_Pos) 
	{
		_rct.x	=	_Pos.x;
		_rct.y	=	_Pos.y;
	}
	
	


	/// <summary>
	/// Samples a cubic in chord coordinates: t runs along V01, and w(t) offsets along its
	/// perpendicular, which has the chord's length. The coefficients give w(0) = w(1) = 0, w'(0) =
	/// w0 and w'(1) = w1, so the curve leaves and arrives along the tangent angles. Only the angles
	/// of _V0 and _V1 matter, and since tan repeats every π, a reversed tangent gives the same
	/// curve.
	/// </summary>
	public static List<Vector2>		CreateSpline(Vector2	_P0, Vector2	_V0, Vector2	_P1, Vector2	_V1, 
		                                         float	_LengthBetweenPoints) 
	{
		List<Vector2>	LvOut	=	new List<Vector2>();
	
		LvOut.Add(_P0);
		
		Vector2	V01		=	_P1	-	_P0;
		
		Vector2	bitan	=	ComputeOrtho(V01);
		
		float	al		=	Mathf.Atan2(V01.y, V01.x);
		float	a0		=	Mathf.Atan2(_V0.y, _V0.x);
		float	a1		=	Mathf.Atan2(_V1.y, _V1.x);
		
		float w0 = Mathf.Tan(a0-al);
		float w1 = Mathf.Tan(a1-al);
		
		float	m0		=	(w0+w1);
		float	m1		=	(-2*w0-w1);
		float	m2		=	(w0);
		
		// lng interior samples sit at t = i/(lng+1). A chord of 10 with spacing 3 gives lng 4, t
		// from 0.2 to 0.8, and six points in all.
		float lng = Mathf.Ceil(V01.magnitude/_LengthBetweenPoints);
		
		for (int i=1 ; i<=lng ; i++) 
		{						
			// i runs from 1 to lng, so P0 and P1 are only added once each (above and below).
			float	t	=	i/(lng+1);

			float	w	=	m0*t*t*t + m1*t*t + m2*t;
            Vector2	T;
            T	=	new Vector2();
							
			T	=	_P0	+	t*V01	+	w*bitan;
			
			LvOut.Add(T);
		}
		
		LvOut.Add(_P1);
		
		return LvOut;
	}
	
	public static List<Vector2>		CreateSpline(List<Vector2>	_LPnt, Vector2	_V0, Vector2	_VN, float	_LengthBetweenPoints)
	{
		List<Vector2>	Lpnts	=	new List<Vector2>();
		
		if (_LPnt.Count > 2)
		{
			//Premier morceau
			List<Vector2>	Ltangents	=	CreateSpline(_LPnt[0], _V0, _LPnt[1], _LPnt[2] - _LPnt[0], _LengthBetweenPoints);
			
			// Each piece ends on the point the next piece starts with, so its last sample is
			// dropped. Only the final piece keeps its end.
			Ltangents.RemoveAt(Ltangents.Count -1);
			Lpnts.AddRange(Ltangents);									
			
			//Morceaux centraux
			for (int i=1; i<_LPnt.Count-2; i++)
			{				
				// Middle pieces start at indices 1 to Count-3. With 4 points the pieces are [0,1],
				// [1,2] and [2,3]; with 3 points there are no middle pieces.
				Vector2	V1	=	CalcTangent(_LPnt[i-1], _LPnt[i], _LPnt[i+1]);
				Vector2	V2	=	CalcTangent(_LPnt[i], _LPnt[i+1], _LPnt[i+2]);
				
				Ltangents	=	CreateSpline(_LPnt[i], V1, _LPnt[i+1], V2, _LengthBetweenPoints);	
				Ltangents.RemoveAt(Ltangents.Count -1);				
				
				Lpnts.AddRange(Ltangents);			
			}						
		
			//Dernier morceau					
			int	lastMorceau	=	_LPnt.Count-1;
			Vector2	dernierMorceau	=	CalcTangent(_LPnt[lastMorceau-2], _LPnt[lastMorceau-1], _LPnt[lastMorceau]);
			
			Ltangents	=	CreateSpline(_LPnt[lastMorceau-1], dernierMorceau, _LPnt[lastMorceau], _VN, _LengthBetweenPoints);											
			Lpnts.AddRange(Ltangents);			
		}
		
		
		if (_LPnt.Count != 0)
		{
			if (_LPnt.Count == 1)
			{
				Lpnts.Add(_LPnt[0]);			
			}		    
			else if (_LPnt.Count == 2)
			{
				Lpnts	=	CreateSpline(_LPnt[0], _V0, _LPnt[1], _VN, _LengthBetweenPoints);
			}			
		}
		
		return Lpnts;
	}
	
    public static Vector2	CalcTangent(Vector2	_P0, Vector2	_P1, Vector2	_P2)
	{
        float a1 = Mathf.Atan2(_P0.y - _P1.y, _P0.x - _P1.x);
        float a2 = Mathf.Atan2(_P2.y - _P1.y, _P2.x - _P1.x);

        // A cosine above about zero means the arms from _P1 meet at under 90 degrees, and the
        // result is the unit vector at their average angle. Otherwise it is the unnormalised chord
        // _P2 - _P0, e.g. (2,0) for (-1,0), (0,0), (1,0).
        if (Mathf.Cos(a2 - a1) > Mathf.Cos(Mathf.PI/2))
        {
            float a3 = (a1 + a2) / 2;
            return new Vector2(Mathf.Cos(a3), Mathf.Sin(a3));
        }

        return (_P2 - _P0);
	}
	
	public static List<Vector2>	CreateSpline(List<Vector2>	_LPnt, float	_LengthBetweenPoints) 
	{
		if (_LPnt.Count > 2)
		{
			Vector2	V02		=	_LPnt[2] - _LPnt[0];
			float	a02		=	Mathf.Atan2(V02.y, V02.x);
			
			Vector2	V01		=	_LPnt[1] - _LPnt[0];
			float	a01		=	Mathf.Atan2(V01.y, V01.x);
			
			// This equals a01 + (a01 - a02)/8, which pushes the start angle an eighth further from
			// the second chord: 40° and 30° give 41.25°. The end vectors point backwards, which
			// the tangent overload accepts.
			float	newA0	=	(9*a01 - a02)/8;
			Vector2	V0		=	new Vector2(Mathf.Cos(newA0), Mathf.Sin(newA0));
			
			int	lastInt		  =	_LPnt.Count-1;
			Vector2	V_nmoins2N	=	_LPnt[lastInt-2] - _LPnt[lastInt];
			float	a_nmoins2N	=	Mathf.Atan2(V_nmoins2N.y, V_nmoins2N.x);

			Vector2	V_nmoins1N	=	_LPnt[lastInt-1] - _LPnt[lastInt];
			float	a_nmoins1N	=	Mathf.Atan2(V_nmoins1N.y, V_nmoins1N.x);
			
			float	newA_n	=	(9*a_nmoins1N - a_nmoins2N)/8;
			Vector2	VN		=	new Vector2(Mathf.Cos(newA_n), Mathf.Sin(newA_n));			
			
			return CreateSpline(_LPnt, V0, VN, _LengthBetweenPoints);			
		}
		List<Vector2>	Lpnts	=	new List<Vector2>();
		
		if (_LPnt.Count != 0)
		{
			if (_LPnt.Count == 1)
			{
				Lpnts.Add(_LPnt[0]);			
			}		    
			else if (_LPnt.Count == 2)
			{
				// Both tangents are the chord itself, so w0 = w1 = 0 and the samples lie on the
				// straight segment.
				Lpnts	=	CreateSpline(_LPnt[0], _LPnt[1]-_LPnt[0], _LPnt[1], _LPnt[1] - _LPnt[0], _LengthBetweenPoints);
			}			
		}
		return Lpnts;
	}
	
	//Calcul la distance entre un point et une droite
	public static float	DistPntLine(Vector2	_P, Vector2	_L1, Vector2	_L2) 
	{
		Vector2	V21		=	_L2 - _L1;
		Vector2	Vp1		=	_P - _L1;
		
		// The cross product's magnitude over the base length is the parallelogram height: (0,3)
		// against (0,0)-(4,0) gives 12/4 = 3. _L1 must differ from _L2.
		return (Mathf.Abs(V21.x*Vp1.y - V21.y*Vp1.x) / V21.magnitude);	
	}
	
	//Calcul la distance entre un point et un segment
	public static float	DistPntSegment(Vector2	_P, Vector2	_L1, Vector2	_L2) 
	{
		if (_L1 == _L2)
		{
			return Vector2.Distance(_P, _L1);
		}	
		
		if (PntIsInsideSegmentSector(_P, _L1, _L2))
		{
			return DistPntLine(_P, _L1, _L2);
		}	
		
		float	d1	=	Vector2.Distance(_P, _L1);
		float	d2	=	Vector2.Distance(_P, _L2);
					
		return (Mathf.Min(d1, d2));
	}
	
	public static bool	PntIsInsideSegmentSector(Vector2	_P, Vector2	_P1, Vector2	_P2) 
	{
		float	dot1	=	Vector2.Dot(_P - _P1, _P2 - _P1);
		float	dot2	=	Vector2.Dot(_P - _P2, _P1 - _P2);
		
		// Both dot products being non-negative means P projects onto the segment, endpoints
		// included. For example, (12,3) against (0,0)-(10,0) has dot2 = -20, so the result is
		// false.
		return	(dot1 >= 0 && dot2 >= 0		);
	}
	
	public static	bool	IsASegment(List<Vector2>	_Lv, int	_indexS = 0, int	_indexE = -1) 
	{
		if (_indexE == -1)
		{
			_indexE	=	_Lv.Count;
		}
		
		Vector2	givenVect	=	Vector2.zero;
		// This reduces to _Lv[_indexS] itself, and _indexE is exclusive. Vector2.Angle is
		// unsigned, so each offset's angle to RefVect is compared by size with the first one's,
		// within 10 degrees. Fewer than two points give true.
		Vector2	RefVect		=	_Lv[_indexS]*2 - Vector2.zero - _Lv[_indexS];
		float	refAngle	=	-1;								
			
		for (int i=_indexS+1; i<_indexE; i++) 
		{		
			givenVect	=	_Lv[i] - _Lv[_indexS];			
			
			if (refAngle==-1)
			{
				refAngle	=	Vector2.Angle(givenVect, RefVect);
			}						
						
			float	currentAngle	=	Vector2.Angle(givenVect, RefVect);
			
			if (Mathf.Abs(Mathf.DeltaAngle(refAngle, currentAngle)) > 10)
			{
				return false;
			}									
		}				
		return true;
	}
	
	//Calcul le produit vectoriel entre deux vecteurs donnés dans le plan
	public static float		VectorProduct(Vector2	p1, Vector2	p2)
	{
	  // The z of the 3D cross product; it is positive when p2 turns counter-clockwise from p1,
	  // e.g. (1,0),(0,1) gives 1.
	  return p1.x*p2.y - p2.x*p1.y;
	}
	
	//Permet de savoire si un point se trouve à l'interieur de 2 vecteur entre eux avec un sommet
	public static	bool	PntIsInsideAngle(Vector2	_pt, Vector2 _sommit, Vector2	_v1, Vector2	_v2) 
	{
		float	f1	=	VectorProduct(_pt - _sommit, _v1 - _sommit);
		float	f2	=	VectorProduct(_v2 - _sommit, _pt - _sommit);
		
		// _v1 and _v2 are points on the arms. Matching signs put _pt between the arms or in the
		// opposite vertical angle, and s2 keeps only the side facing the arms' midpoint.
		// Mathf.Sign(0) is 1.
		bool	s1	=	Mathf.Sign(f1) == Mathf.Sign(f2);
		
		bool	s2	=	Vector2.Dot(_pt-_sommit, (_v1 + _v2)/2 - _sommit) >= 0;
		return	(s1 && s2);
	}
	
	
	//N.B. si le point est du même coté que le troisieme sommet, c'est qu'il est dans le triangle
	public static	bool	PntIsInsideTriangle(Vector2 pt, Vector2 v1, Vector2 v2, Vector2 v3)
	{
		bool	b1, b2;
	
		float	f1	=	VectorProduct(pt - v1, v2 - v1);
		
		if (f1 == 0)
		{
			return PntIsInsideSegmentSector(pt, v1, v2);
		}
		
		// Both other edges must share f1's sign, so either winding order works, and points on
		// those edges count as inside.
		b1	=	(VectorProduct(pt - v2, v3 - v2) * f1 >= 0);
		b2	=	(VectorProduct(pt - v3, v1 - v3) * f1 >= 0);
		
		return (b1 && b2);  
	}
	
	public static	bool	PntIsInsideConvexPolygon(Vector2	pt, List<Vector2>	_LP) 
	{
		// Fans triangles out from _LP[0]; fewer than three vertices give false.
		for (int i=2; i<_LP.Count; i++) 
		{
			if (PntIsInsideTriangle(pt, _LP[0], _LP[i-1], _LP[i]))
			{
				return true;
			}
		}
		
		return false;
	}	
	
	public static	Vector2	GetAverage(List<Vector2>	_lPnt, int	_indexS, int	_indexE) 
	{
		Vector2	pOut	=	Vector2.zero;
		// Cpt counts the summed points; an empty range returns zero. An empty list would index -1.
		int		Cpt	=	0;
		
		// The start is clamped to [0, Count-1] and _indexE is inclusive: indices 1 to 2 average
		// two points.
		for (int i=Mathf.Min(Mathf.Max(0, _indexS), _lPnt.Count-1); i<_lPnt.Count && i<=_indexE; i++) 
		{		
			pOut	+=	_lPnt[i];
			Cpt++;
		}		
		
		return Cpt > 0 ? pOut/Cpt : pOut;
	}
	
	public	static	float	GetTriSurface(Vector2	_P1, Vector2	_P2, Vector2	_P3)
	{
		float	dist	=	0;
		
		dist = Mathf.Abs(VectorProduct(_P2 - _P1, _P3 - _P1));
		// Half the magnitude of the cross product of the two edges from _P1.
		return (dist/2);
	}
	
	//Rayon = 2 Sfond / P --- Centre = Intersection( M1M3, M2Q)
	public	static	void	CalculTriCercleInscrit(Vector2	_P1, Vector2	_P2, Vector2	_P3, 
	                                             out Vector2	_center, out float	_radius) 
	{
		float	Sfond	=	GetTriSurface(_P1, _P2, _P3);
		
		float	Ncote	=	Vector2.Distance(_P1, _P2) + Vector2.Distance(_P2, _P3) + Vector2.Distance(_P1, _P3);
		
		Vector2	Dir31	=	(_P3 - _P1).normalized;
		Vector2	Dir21	=	(_P2 - _P1).normalized;
		
		// The sum of the two unit edge directions lies along the bisector of the angle at _P1,
		// scaled by the longer adjacent side. Q13 does the same at _P3, and the bisectors meet at
		// the incentre.
		Vector2	Q21		=	_P1 + (Dir31 + Dir21) * Mathf.Max(Vector2.Distance(_P1, _P2), Vector2.Distance(_P1, _P3));
		
		Vector2	Dir23	=	(_P2 - _P3).normalized;
		Vector2	Dir13	=	(_P1 - _P3).normalized;
		
		Vector2	Q13		=	_P3 + (Dir23 + Dir13) * Mathf.Max(Vector2.Distance(_P3, _P2), Vector2.Distance(_P1, _P3));
		
		Vector2	center	 = new Vector2();
		
		// _center takes whatever value this call leaves in center.
		ElementFunction.IntersectSegmentSegment(ref center, _P1, Q21, _P3, Q13);
		
		_center	=	center;				
		// Area over semiperimeter: a 3-4-5 triangle has area 6 and perimeter 12, so the radius is
		// 1.
		_radius	=	2 * Sfond / Ncote;  
	}
}
}
