/*
 * Interpol maps an Equations value to its curve, and Linear or any value without a case ends at
 * Linear. Each curve divides t by d, or by d / 2 for the two halves of an InOut curve, shapes that
 * fraction, scales it by c and adds b. The methods keep no state. BounceEaseIn and BounceEaseInOut
 * are built by mirroring and splitting BounceEaseOut.
 */
using UnityEngine;

namespace TalreLin.Geometry.Utilities
{
/// <summary>
/// Easing equations in Robert Penner's form: t is the time since the start, b the start value, c
/// the change (end minus start) and d the duration, so every equation gives b at t = 0 and b + c
/// at t = d. Elastic and Back overshoot on the way; the others stay between b and b + c.
/// </summary>
public static class InterpolationUtility
{
	public enum Equations
	{
		Linear,
		QuadEaseIn, QuadEaseOut, QuadEaseInOut,
		CubicEaseIn, CubicEaseOut, CubicEaseInOut,
		QuartEaseIn, QuartEaseInOut,
		QuintEaseOut,
		SineEaseIn, SineEaseOut,
		ExpoEaseOut,
		ElasticEaseIn, ElasticEaseOut,
		BackEaseOut, BackEaseInOut,
		BounceEaseIn, BounceEaseOut, BounceEaseInOut
	}

	public static float	Interpol(Equations	_Eq, float	t, float	b, float	c, float	d)
	{
		switch (_Eq)
		{
			case Equations.QuadEaseIn:		return QuadEaseIn(t, b, c, d);
			case Equations.QuadEaseOut:		return QuadEaseOut(t, b, c, d);
			case Equations.QuadEaseInOut:	return QuadEaseInOut(t, b, c, d);
			case Equations.CubicEaseIn:		return CubicEaseIn(t, b, c, d);
			case Equations.CubicEaseOut:	return CubicEaseOut(t, b, c, d);
			case Equations.CubicEaseInOut:	return CubicEaseInOut(t, b, c, d);
			case Equations.QuartEaseIn:		return QuartEaseIn(t, b, c, d);
			case Equations.QuartEaseInOut:	return QuartEaseInOut(t, b, c, d);
			case Equations.QuintEaseOut:	return QuintEaseOut(t, b, c, d);
			case Equations.SineEaseIn:		return SineEaseIn(t, b, c, d);
			case Equations.SineEaseOut:		return SineEaseOut(t, b, c, d);
			case Equations.ExpoEaseOut:		return ExpoEaseOut(t, b, c, d);
			case Equations.ElasticEaseIn:	return ElasticEaseIn(t, b, c, d);
			case Equations.ElasticEaseOut:	return ElasticEaseOut(t, b, c, d);
			case Equations.BackEaseOut:		return BackEaseOut(t, b, c, d);
			case Equations.BackEaseInOut:	return BackEaseInOut(t, b, c, d);
			case Equations.BounceEaseIn:	return BounceEaseIn(t, b, c, d);
			case Equations.BounceEaseOut:	return BounceEaseOut(t, b, c, d);
			case Equations.BounceEaseInOut:	return BounceEaseInOut(t, b, c, d);
		}
		// Reached by Linear and by any enum value not listed above, such as one cast from an
		// out-of-range int.
		return Linear(t, b, c, d);
	}

	private static float	Linear(float	t, float	b, float	c, float	d)
	{
		return c * t / d + b;
	}

	private static float	QuadEaseIn(float	t, float	b, float	c, float	d)
	{
		t /= d;
		return c * t * t + b;
	}

	public static float	QuadEaseOut(float	t, float	b, float	c, float	d)
	{
		t /= d;
		return -c * t * (t - 2) + b;
	}

	public static float	QuadEaseInOut(float	t, float	b, float	c, float	d)
	{
		// Time becomes [0, 2]: below 1 is the first half, reaching c / 2; t-- shifts the second
		// half to [0, 1]. At t = d / 2, t becomes 1 then 0, giving -c / 2 * (0 - 1) + b = b + c /
		// 2.
		t /= d / 2;
		if (t < 1)
			return c / 2 * t * t + b;
		t--;
		return -c / 2 * (t * (t - 2) - 1) + b;
	}

	private static float	CubicEaseIn(float	t, float	b, float	c, float	d)
	{
		t /= d;
		return c * t * t * t + b;
	}

	private static float	CubicEaseOut(float	t, float	b, float	c, float	d)
	{
		// Shifting t to [-1, 0] makes t³ + 1 run from 0 to 1.
		t = t / d - 1;
		return c * (t * t * t + 1) + b;
	}

	private static float	CubicEaseInOut(float	t, float	b, float	c, float	d)
	{
		t /= d / 2;
		if (t < 1)
			return c / 2 * t * t * t + b;
		t -= 2;
		return c / 2 * (t * t * t + 2) + b;
	}

	private static float	QuartEaseIn(float	t, float	b, float	c, float	d)
	{
		t /= d;
		return c * t * t * t * t + b;
	}

	private static float	QuartEaseInOut(float	t, float	b, float	c, float	d)
	{
		t /= d / 2;
		if (t < 1)
			return c / 2 * t * t * t * t + b;
		t -= 2;
		return -c / 2 * (t * t * t * t - 2) + b;
	}

	private static float	QuintEaseOut(float	t, float	b, float	c, float	d)
	{
		t = t / d - 1;
		return c * (t * t * t * t * t + 1) + b;
	}

	private static float	SineEaseIn(float	t, float	b, float	c, float	d)
	{
		return -c * Mathf.Cos(t / d * (Mathf.PI / 2)) + c + b;
	}

	private static float	SineEaseOut(float	t, float	b, float	c, float	d)
	{
		return c * Mathf.Sin(t / d * (Mathf.PI / 2)) + b;
	}

	private static float	ExpoEaseOut(float	t, float	b, float	c, float	d)
	{
		// At t = d, 2^-10 is about 0.001, so without this case the curve would stop about 0.001 c
		// short of b + c.
		return (t == d) ? b + c : c * (-Mathf.Pow(2, -10 * t / d) + 1) + b;
	}

	/// <summary>
	/// Period 0.3 d and amplitude c: the curve winds up around b before springing to b + c.
	/// </summary>
	private static float	ElasticEaseIn(float	t, float	b, float	c, float	d)
	{
		if (t == 0)
			return b;
		t /= d;
		if (t == 1)
			return b + c;
		float	p	=	d * 0.3f;
		// s shifts the sine by a quarter period, so the phase at the endpoint is -π/2 and the sine
		// is -1.
		float	s	=	p / 4;
		t -= 1;
		// After t -= 1, the end has t = 0, and -(c * 1 * -1) + b = b + c.
		return -(c * Mathf.Pow(2, 10 * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p)) + b;
	}

	public static float	ElasticEaseOut(float	t, float	b, float	c, float	d)
	{
		if (t == 0)
			return b;
		t /= d;
		if (t == 1)
			return b + c;
		float	p	=	d * 0.3f;
		float	s	=	p / 4;
		// At t = 0, 2^0 * sin(-π/2) = -1, so -c + c + b = b.
		return c * Mathf.Pow(2, -10 * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) + c + b;
	}

	/// <summary>
	/// Overshoots b + c by about 10 % before settling (overshoot constant 1.70158).
	/// </summary>
	private static float	BackEaseOut(float	t, float	b, float	c, float	d)
	{
		float	s	=	1.70158f;
		t = t / d - 1;
		return c * (t * t * ((s + 1) * t + s) + 1) + b;
	}

	private static float	BackEaseInOut(float	t, float	b, float	c, float	d)
	{
		// 1.525 widens the overshoot because each half of the curve covers only c / 2.
		float	s	=	1.70158f * 1.525f;
		t /= d / 2;
		if (t < 1)
			return c / 2 * (t * t * ((s + 1) * t - s)) + b;
		t -= 2;
		return c / 2 * (t * t * ((s + 1) * t + s) + 2) + b;
	}

	private static float	BounceEaseIn(float	t, float	b, float	c, float	d)
	{
		// Runs BounceEaseOut backwards in time and flips it, so the bounces come at the start. At
		// t = 0 this is c - c + b = b.
		return c - BounceEaseOut(d - t, 0, c, d) + b;
	}

	public static float	BounceEaseOut(float	t, float	b, float	c, float	d)
	{
		t /= d;
		// Four parabolic arcs with breaks at 1, 2 and 2.5 over 2.75. Their lows are 0.75, 0.9375
		// and 0.984375 of c. 7.5625 is 2.75², so the first arc reaches exactly c at t = 1 / 2.75.
		if (t < 1 / 2.75f)
			return c * (7.5625f * t * t) + b;
		if (t < 2 / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return c * (7.5625f * t * t + 0.75f) + b;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return c * (7.5625f * t * t + 0.9375f) + b;
		}
		t -= 2.625f / 2.75f;
		// At t = 1 the offset is 0.125 / 2.75, giving 0.015625 + 0.984375 = 1.
		return c * (7.5625f * t * t + 0.984375f) + b;
	}

	public static float	BounceEaseInOut(float	t, float	b, float	c, float	d)
	{
		// The first half plays BounceEaseIn at double speed up to c / 2. The second half plays
		// BounceEaseOut from c / 2 to c.
		if (t < d / 2)
			return BounceEaseIn(t * 2, 0, c, d) * 0.5f + b;
		return BounceEaseOut(t * 2 - d, 0, c, d) * 0.5f + c * 0.5f + b;
	}
}

}
