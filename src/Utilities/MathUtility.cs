using UnityEngine;

namespace TalreLin.Geometry.Utilities
{
public static class MathUtility
{
	/// <summary>
	/// Angle in degrees between two direction vectors, turning from _From to _To. Unsigned it is
	/// in [0, 180]; signed it is in (-180, 180], positive counter-clockwise (x toward y), so
	/// GetAngle((1,0), _Dir, true) is the direction angle of _Dir. Opposite vectors give +180, and
	/// a zero vector gives 0.
	/// </summary>
	public static float GetAngle(Vector2 _From, Vector2 _To, bool _Signed = false)
	{
		float _Cross = _From.x * _To.y - _From.y * _To.x;
		float _Dot = _From.x * _To.x + _From.y * _To.y;
		float _Angle = Mathf.Atan2(Mathf.Abs(_Cross), _Dot) * Mathf.Rad2Deg;
		if (_Signed && _Cross < 0f)
			return -_Angle;
		return _Angle;
	}

	/// <summary>
	/// Clamps a fraction to [0, 1]. NaN (such as 0/0 from a zero duration) gives 0.
	/// </summary>
	public static float AsPercent(float _Value)
	{
		if (!(_Value > 0f))
			return 0f;
		if (_Value > 1f)
			return 1f;
		return _Value;
	}
}

}
