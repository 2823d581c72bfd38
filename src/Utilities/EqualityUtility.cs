/*
 * Tolerance-based equality tests for directions, lengths and points, plus an exact comparison of
 * HSV values.
 */
using UnityEngine;

namespace TalreLin.Geometry.Utilities
{
public static class	EqualityUtility
{
	public	const float	RadianEpsilon = 0.001f;
	private	const float LengthEpsilon = 0.001f; 
	private	const float	PointEpsilon = 0.001f;
	
	public static bool	AreSameDirection(Vector2	_Dir1, Vector2	_Dir2, float	_RadianEpsilon = RadianEpsilon) 
	{
		// Vector2.Angle gives 0 to 180 degrees, converted here to radians. Opposite directions
		// differ by π and never match.
		return (Vector2.Angle(_Dir1, _Dir2)*Mathf.Deg2Rad < _RadianEpsilon);

	}

	public static bool	AreSameLength(float	_Length1, float	_Length2, float	_LengthEpsilon = LengthEpsilon) 
	{
		return (Mathf.Abs(_Length1-_Length2) < _LengthEpsilon);
	}

	public static bool	AreSamePoint(Vector2	_pnt1, Vector2	_pnt2, float	_PntEpsillon = PointEpsilon)
	{
		return (Vector2.Distance(_pnt1, _pnt2) < _PntEpsillon);
	}

	public static bool	AreSameHSV(TalreLin.Geometry.Display.HSV _hsv1, TalreLin.Geometry.Display.HSV _hsv2) 
	{
        // Only h and s are compared, and a null on either side gives false.
        if (_hsv1 == null || _hsv2 == null || _hsv1.h != _hsv2.h || _hsv1.s != _hsv2.s)
		{
			return false;
		}	
		
		return true;
	}
}
}
