using UnityEngine;
using TalreLin.Geometry.Display;
using TalreLin.LegacyGUIElements;

namespace TalreLin.Geometry.Utilities
{
/// <summary>
/// Conversions between the three spaces the game draws in:
/// - Screen: pixels of the real screen, origin at the top left as in OnGUI;
/// - Ipad (also called Std or Ref): the 1024x768 reference screen the layout is made for,
///   stretched on each axis to the real screen, so its corners are the screen's corners;
/// - Real: the plane of the level. zoomPosition is the real point at the centre of the screen,
///   and one real unit is zoomFactor * Screen.width / 1024 pixels on both axes, so at zoom 1 the
///   screen shows 1024 real units across.
/// </summary>
public static class GUIUtility
{
	public static readonly Vector2	IpadScreen	=	new Vector2(1024, 768);
	public static readonly Vector2	RefScreen	=	IpadScreen;

	public static float		zoomFactor		=	1f;
	/// <summary>
	/// A field, so callers can move one coordinate. It starts on the reference screen's centre,
	/// where the real plane and the reference screen coincide at zoom 1.
	/// </summary>
	public static Vector2	zoomPosition	=	new Vector2(512, 384);

	public enum ResizeType { None, AdaptWidth, AdaptHeight, KeepRatio }

	public static float	AdaptScreenWidthFactor()
	{
		return Screen.width / RefScreen.x;
	}

	public static float	AdaptScreenHeightFactor()
	{
		return Screen.height / RefScreen.y;
	}

	public static Vector2	GetZoomScreen()
	{
		return new Vector2(AdaptScreenWidthFactor(), AdaptScreenHeightFactor());
	}

	/// <summary>
	/// The uniform scale at which the whole reference screen fits on the screen.
	/// </summary>
	public static float	GetScreenRefRatio()
	{
		return Mathf.Min(AdaptScreenWidthFactor(), AdaptScreenHeightFactor());
	}

	/// <summary>
	/// Reference point to screen pixels. A point lands at the same place in both modes; the mode
	/// only changes sizes (see AdaptToScreenR).
	/// </summary>
	public static Vector2	AdaptToScreen(this Vector2	_Pos, bool	_AdaptWidth = true)
	{
		return new Vector2(_Pos.x * AdaptScreenWidthFactor(), _Pos.y * AdaptScreenHeightFactor());
	}

	/// <summary>
	/// Reference rect to screen pixels. Adapting the width stretches it with the screen on both
	/// axes, so the whole reference screen covers the whole screen. Otherwise the rect keeps its
	/// proportions at the height scale, centred where the stretch puts its centre.
	/// </summary>
	public static Rect	AdaptToScreenR(this Rect	_R, bool	_AdaptWidth = true)
	{
		float	fw	=	AdaptScreenWidthFactor(),
				fh	=	AdaptScreenHeightFactor();

		if (_AdaptWidth)
			return new Rect(_R.x * fw, _R.y * fh, _R.width * fw, _R.height * fh);

		Rect	R	=	new Rect(0, 0, _R.width * fh, _R.height * fh);
		R.center	=	_R.center.AdaptToScreen();
		return R;
	}

	/// <summary>
	/// Scales the whole reference screen by GetScreenRefRatio and centres it on the screen, so a
	/// layout keeps its proportions; the spare strips stay on the sides or at top and bottom.
	/// </summary>
	public static Rect	AdaptToScreenRKeepRatio(this Rect	_R)
	{
		float	f	=	GetScreenRefRatio();
		float	x0	=	(Screen.width - RefScreen.x * f) / 2;
		float	y0	=	(Screen.height - RefScreen.y * f) / 2;

		return new Rect(x0 + _R.x * f, y0 + _R.y * f, _R.width * f, _R.height * f);
	}

	/// <summary>
	/// Resizes a reference rect so that, once stretched by AdaptToScreenR, it shows with its own
	/// proportions: the width (_AdaptWidth) or the height keeps its stretch and the other side
	/// follows it. The position is kept.
	/// </summary>
	public static Rect	ResizeRectToKeepRatio(this Rect	_R, bool	_AdaptWidth)
	{
		float	ratio	=	AdaptScreenWidthFactor() / AdaptScreenHeightFactor();

		if (_AdaptWidth)
			_R.height	*=	ratio;
		else
			_R.width	/=	ratio;

		return _R;
	}

	/// <summary>
	/// Screen pixels to reference units. Stretched, each axis has its own factor, as positions
	/// need. Unstretched, both axes use the width factor, the scale of the real plane, so a
	/// movement on screen keeps its direction.
	/// </summary>
	public static Vector2	AdaptScreenToIpad(this Vector2	_ScreenPos, bool	_Stretch = true)
	{
		if (_Stretch)
			return new Vector2(_ScreenPos.x / AdaptScreenWidthFactor(), _ScreenPos.y / AdaptScreenHeightFactor());

		return _ScreenPos / AdaptScreenWidthFactor();
	}

	/// <summary>
	/// Screen point to real point for a given view: _ZoomPos is the real point shown at
	/// _ScreenCenter, with _Zoom the zoom factor of each axis.
	/// </summary>
	public static Vector2	AdaptScreenToReal_LL(Vector2	_ScreenPos, Vector2	_Zoom, Vector2	_ZoomPos, Vector2	_ScreenCenter)
	{
		float	f	=	AdaptScreenWidthFactor();

		return new Vector2(_ZoomPos.x + (_ScreenPos.x - _ScreenCenter.x) / (_Zoom.x * f),
		                   _ZoomPos.y + (_ScreenPos.y - _ScreenCenter.y) / (_Zoom.y * f));
	}

	public static Vector2	AdaptScreenToReal(Vector2	_ScreenPos)
	{
		return AdaptScreenToReal_LL(_ScreenPos, new Vector2(zoomFactor, zoomFactor), zoomPosition, new Vector2(Screen.width / 2f, Screen.height / 2f));
	}

	public static Vector2	AdaptRealToScreen(this Vector2	_RealPos)
	{
		float	f	=	zoomFactor * AdaptScreenWidthFactor();

		return new Vector2(Screen.width / 2f + (_RealPos.x - zoomPosition.x) * f,
		                   Screen.height / 2f + (_RealPos.y - zoomPosition.y) * f);
	}

	public static Rect	AdaptRealToScreen(this Rect	_R)
	{
		float	f	=	zoomFactor * AdaptScreenWidthFactor();

		return new Rect(_R.position.AdaptRealToScreen(), _R.size * f);
	}

	/// <summary>
	/// Real point to the reference screen, where the current view shows it.
	/// </summary>
	public static Vector2	AdaptRealToStd(Vector2	_RealPos)
	{
		return _RealPos.AdaptRealToScreen().AdaptScreenToIpad();
	}

	public static Rect	AdaptRealToStd(Rect	_R)
	{
		Rect	R	=	_R.AdaptRealToScreen();

		return new Rect(R.position.AdaptScreenToIpad(), R.size.AdaptScreenToIpad());
	}

	public static Vector3	V2ToV3(this Vector2	_V)
	{
		return new Vector3(_V.x, _V.y, 0f);
	}

	/// <summary>
	/// Screen point (origin at the top left) to the world point the main camera shows there, on
	/// the plane z = 0.
	/// </summary>
	public static Vector3	V2ScreenToV3Cam(Vector3	_ScreenPos)
	{
		Camera	cam	=	Camera.main;

		return cam.ScreenToWorldPoint(new Vector3(_ScreenPos.x, Screen.height - _ScreenPos.y, -cam.transform.position.z));
	}

	public static Vector3	V2RealToV3Cam(Vector2	_RealPos)
	{
		return V2ScreenToV3Cam(_RealPos.AdaptRealToScreen());
	}

	public static void	GUIDrawRect(this Rect	_R, Color	_Color)
	{
		GUIDraw.DrawRect(_R, _Color);
	}

	/// <summary>
	/// Writes a text on a GUI texture button, on the button's screen rect moved by _Offset, or on a
	/// rect of _Size centred there (both in reference units; a zero size keeps the button's),
	/// turned by _Angle degrees around its centre. The font is fitted to the rect.
	/// </summary>
	public static void	DrawButtonText(FontManager	_FontManager, GameObject	_Button, string	_Text, Vector2	_Offset, Vector2	_Size, float	_Angle, bool	_IsLocalized)
	{
		// GetScreenRect measures y from the bottom; OnGUI measures it from the top.
		Rect	R	=	_Button.GetComponent<GUITextureReplacement>().GetScreenRect();
		R.y	=	Screen.height - R.y - R.height;

		Vector2	center	=	R.center + _Offset.AdaptToScreen();
		if (_Size != Vector2.zero)
			R.size	=	_Size.AdaptToScreen();
		R.center	=	center;

		UnityEngine.GUIUtility.RotateAroundPivot(_Angle, center);
		_FontManager.GUILabel(R, _Text, 0, TextAnchor.MiddleCenter, _IsLocalized);
		UnityEngine.GUIUtility.RotateAroundPivot(-_Angle, center);
	}
}

}
