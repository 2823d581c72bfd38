using UnityEngine;
using TalreLin.Geometry.Utilities;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Display
{
	/// <summary>
	/// A rect placed on the standard screen: its centre is at Pos (a fraction of the screen) moved
	/// by PixelInset, and its size is Size times Scale, both in standard pixels. A PixelInset of
	/// half the size puts the top-left corner at Pos instead.
	/// </summary>
	public class GUIRect
	{
		public Vector2 Pos { get; set; }
		public Vector2 Size { get; set; }
		public Vector2 PixelInset { get; set; }
		public Vector2 Scale { get; set; }

		public GUIRect(Vector2 _Pos, Vector2 _Size) : this(_Pos, _Size, Vector2.zero, Vector2.one)
		{
		}

		public GUIRect(Vector2 _Pos, Vector2 _Size, Vector2 _PixelInset) : this(_Pos, _Size, _PixelInset, Vector2.one)
		{
		}

		public GUIRect(Vector2 _Pos, Vector2 _Size, Vector2 _PixelInset, Vector2 _Scale)
		{
			Pos = _Pos;
			Size = _Size;
			PixelInset = _PixelInset;
			Scale = _Scale;
		}

		/// <summary>
		/// The rect in standard pixels.
		/// </summary>
		public Rect OriginRect
		{
			get
			{
				Vector2 size = Vector2.Scale(Size, Scale);
				Vector2 center = Vector2.Scale(Pos, GUIUtility.RefScreen) + PixelInset;
				return new Rect(center - size / 2, size);
			}
		}

		public Rect ScreenRect
		{
			get { return OriginRect.AdaptToScreenR(); }
		}
	}
}
