/*
 * Draws GUI shapes (points, filled rects, segments, lines, half-lines and circles) by tinting,
 * stretching and rotating one texture held in a static field and loaded on first use. All
 * line-like shapes go through DrawSegment_LL. It maps the endpoints through AdaptMode, lays an
 * axis-aligned rect out from the first point, and rotates the GUI matrix around that point while
 * it draws. Circles are made of short chords sent to that same method.
 */
using UnityEngine;

namespace TalreLin.Geometry.Utilities
{
public class DrawUtility
{
	/// <summary>
	/// Stays null until the first draw call. If the load finds nothing, each later call tries to
	/// load it again.
	/// </summary>
	private static Texture2D pointTexture;
	
	public enum AdaptMode {No,
                            AdaptWidth,
                            AdaptHeight,
                            AdaptScreen};
	
	static void Initialize() 
	{		
		pointTexture = (Texture2D)Resources.Load("Images/Fx/DrawLine");
	}
	
	/// <summary>
	/// AdaptScreen, and any value not listed, fall through to the same height-based adaptation as
	/// AdaptHeight.
	/// </summary>
	static Rect AdaptRect(Rect	_Src, AdaptMode	_AM) 
	{		
		switch (_AM)
		{
			case AdaptMode.No:
				return _Src;
			
			case AdaptMode.AdaptWidth:
		
				return GUIUtility.AdaptToScreenR(_Src, true);
			
			case AdaptMode.AdaptHeight:
				
				return GUIUtility.AdaptToScreenR(_Src, false);
				
		}
				
		return GUIUtility.AdaptToScreenR(_Src, false);
	}
	
	static Vector2	AdaptPoint(Vector2	_Src, AdaptMode	_AM) 
	{		
		switch (_AM)
		{
			case AdaptMode.No:
				return _Src;
			
			case AdaptMode.AdaptWidth:
				return GUIUtility.AdaptToScreen(_Src, true);
			
			case AdaptMode.AdaptHeight:
				return GUIUtility.AdaptToScreen(_Src, false);
				
		}		
		return GUIUtility.AdaptToScreen(_Src, false);
	}
	
	public static void DrawPoint(Vector2	_where, float	_size, Color	_col, AdaptMode	_AM = AdaptMode.AdaptWidth) 
	{
		if (pointTexture == null)
		{
			Initialize();
		}
		
		// The square is centred on _where before adaptation: _where (10,10) with size 4 gives
		// (8,8,4,4).
		Rect	R	=	AdaptRect(new Rect(_where.x-_size/2, _where.y-_size/2, _size, _size), _AM);
		
		// The previous GUI.color is saved and restored, so later GUI drawing keeps its tint.
		Color	C	=	GUI.color;
		GUI.color	=	_col;
		GUI.DrawTexture(R, pointTexture);		
		GUI.color	=	C;
	}
	
	public static void DrawRect(Rect	_R, Color	_col, AdaptMode	_AM = AdaptMode.AdaptWidth) 
	{		
		if (pointTexture == null)
		{
			Initialize();
		}
				
		Color	C	=	GUI.color;
		GUI.color	=	_col;
		GUI.DrawTexture( AdaptRect(_R, _AM), pointTexture);		
		GUI.color	=	C;		
	}

	public static void	DrawSegment(Vector2	_p1, Vector2	_p2, float	_Width, Color	_col, AdaptMode	_AM = AdaptMode.AdaptWidth) 
	{		
		// Passing _Width as the end border extends the quad _Width/2 past both points, which gives
		// the segment square caps.
		DrawSegment_LL(_p1, _p2, _Width, _Width, _col, null, _AM);				
	}
	
	public static void	DrawTexture(Vector2	_p1, Vector2	_p2, float	_Width, Texture2D	_tex, float	_texWidth)
	{		
		DrawSegment_LL(_p1, _p2, _Width, _Width, Color.white, _tex, AdaptMode.AdaptWidth, 0, _texWidth);	
	}
	
	static	void	DrawSegment_LL(Vector2	_p1, Vector2	_p2, float	_Width, float	_borderAtEnd, Color	_col, Texture2D	_tex = null, 
									AdaptMode	_AM = AdaptMode.AdaptWidth, float	_decal=0, float	_texWidth = -1)
	{		
		if (pointTexture == null)
		{
			Initialize();
		}
		
		_p1	=	AdaptPoint(_p1, _AM);
		_p2	=	AdaptPoint(_p2, _AM);
			
		if (_tex == null)
		{
			_tex = pointTexture;
		}
		
		// -1 means no width was given, so one copy of the texture spans its own pixel width along
		// the segment.
		if (_texWidth == -1)
		{
			_texWidth	=	(float)_tex.width;
		}
		
		float	dist	=	Vector2.Distance(_p1, _p2);
		float	Angle	=	Mathf.Atan2(_p2.y-_p1.y, _p2.x-_p1.x)*Mathf.Rad2Deg;		
		// The rect lies along +x from _p1, starting _borderAtEnd/2 before it and centred
		// vertically on it. Rotating by Angle around _p1 then turns it toward _p2.
		Rect	R	=	new Rect(_p1.x - _borderAtEnd/2, _p1.y-_Width/2, dist+_borderAtEnd, _Width);

		
		UnityEngine.GUIUtility.RotateAroundPivot(Angle, _p1);
		// The UV rect repeats the texture every _texWidth units and shifts it by _decal. For
		// example, a rect 100 wide with _texWidth 25 gets a UV width of 4.
		Graphics.DrawTexture(R, _tex, new Rect(_decal,0,	R.width/_texWidth, 1), 0, 0, 0, 0, _col);						
		// Rotating back around the same pivot restores the GUI matrix; without this, every later
		// GUI call would be drawn rotated.
		UnityEngine.GUIUtility.RotateAroundPivot(-Angle, _p1);
	}
	
	public static void	DrawHalfLine(Vector2	_p1, Vector2	_p2, float	_Width, Color	_col, AdaptMode	_AM = AdaptMode.AdaptWidth) 
	{
		Vector2	dirLine	=	_p2 - _p1;		
		// ptg scales dirLine to a length of GUIUtility.IpadScreen.x, so _p2 is pushed that far
		// further along the direction. _p1 and _p2 must differ, or this divides by zero.
		float	ptg	=	GUIUtility.IpadScreen.x / dirLine.magnitude;
		
		DrawSegment(_p1, _p2 + dirLine*ptg, _Width, _col, _AM);
	}
	
	public static void	DrawLine(Vector2	_p1, Vector2	_p2, float	_Width, Color	_col, AdaptMode	_AM = AdaptMode.AdaptWidth) 
	{
		Vector2	dirLine	=	_p2 - _p1;		
		float	ptg	=	GUIUtility.IpadScreen.x / dirLine.magnitude;
		
		DrawSegment(_p1 - dirLine*ptg, _p2 + dirLine*ptg, _Width, _col, _AM);		
	}

	public static void	DrawCircle(Vector2	_Center, float	_Radius, float	_Width, Color 	_Color, 
                                   AdaptMode	_AM = AdaptMode.AdaptWidth, float	_ptg = 1) 
	{
		DrawCircle_LL(_Center, _Radius, _Width, _Color, _AM, _ptg);		
	}
	
	public static void	DrawCircle(Vector2	_Center, float	_Radius, float	_Width, Texture2D	_tex, float	_texW = -1)
	{
		DrawCircle_LL(_Center, _Radius, _Width, Color.white, AdaptMode.AdaptWidth, 1, _tex, _texW);		
	}
	
	
	private static void	DrawCircle_LL(Vector2	_Center, float	_Radius, float	_Width, Color 	_Color, AdaptMode	_AM = AdaptMode.AdaptWidth, float	_ptg = 1, 
                                      Texture2D	_tex = null, float	_texW = -1) 
	{		
		// There is one step per unit of radius: radius 10 gives 10 steps of 36 degrees. With _ptg
		// 1, endInt keeps nbPts+1 points, so the last repeats the first and closes the circle.
		// With _ptg 0.5 it keeps (int)5.5 = 5 points, which is four chords over 144 degrees.
		int		nbPts	=	Mathf.CeilToInt(_Radius);				
		int 	endInt	=	(int)((nbPts+1)*_ptg);
		
		Vector2	pnt1	=	new Vector2();
		Vector2	pnt2;
		float	decal	=	0;
		
		for (int i=0; i<endInt; i++) 
		{			
			float	c	=	Mathf.Cos	(	i*Mathf.PI*2/nbPts	);
			float	s	=	Mathf.Sin	(	i*Mathf.PI*2/nbPts	);			
			pnt2	=	new Vector2(_Center.x+c*_Radius, _Center.y+s*_Radius);		
			
			if (i>0)
			{
				// decal advances the UV offset by each chord's length over _texW, so a texture
				// continues around the circle instead of restarting.
				DrawSegment_LL(pnt1, pnt2, _Width, 0.5f, _Color, _tex, _AM, decal);
				decal	+=	Vector2.Distance(pnt2, pnt1)/_texW;
			}
			
			pnt1	=	pnt2;
		}		
	}
}
}
