using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Display
{
	/// <summary>
	/// The game's screens as rects: the standard screen the layout is made for (in reference
	/// units), the part of the real plane on view, and the device's screen in pixels.
	/// </summary>
	public class ScreenManager
	{
		public enum RATIO
		{
			Ratio_4_3,
			Ratio_16_10,
			Ratio_16_9
		}

		public static ScreenManager m_Inst = new ScreenManager();

		/// <summary>
		/// The listed aspect nearest to the device screen's, whichever way it is held.
		/// </summary>
		public static RATIO m_Ratio
		{
			get
			{
				float aspect = Mathf.Max(Screen.width, Screen.height) / (float)Mathf.Max(1, Mathf.Min(Screen.width, Screen.height));
				if (aspect < (4f / 3f + 16f / 10f) / 2f)
					return RATIO.Ratio_4_3;
				if (aspect < (16f / 10f + 16f / 9f) / 2f)
					return RATIO.Ratio_16_10;
				return RATIO.Ratio_16_9;
			}
		}

		public static Rect ScreenStandard
		{
			get { return GetScreenStandard(); }
		}

		public static Rect GetScreenStandard()
		{
			return new Rect(0, 0, GUIUtility.RefScreen.x, GUIUtility.RefScreen.y);
		}

		/// <summary>
		/// The real rect the screen shows at the current zoom.
		/// </summary>
		public static Rect ScreenReal
		{
			get
			{
				Vector2 min = GUIUtility.AdaptScreenToReal(Vector2.zero);
				Vector2 max = GUIUtility.AdaptScreenToReal(new Vector2(Screen.width, Screen.height));
				return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
			}
		}

		public static Rect ScreenDevice
		{
			get { return new Rect(0, 0, Screen.width, Screen.height); }
		}

		/// <summary>
		/// A point of the standard screen as a fraction of it: (512, 384) gives (0.5, 0.5).
		/// </summary>
		public Vector2 PixelToPctgScreen(Vector2 _Pixel)
		{
			return new Vector2(_Pixel.x / ScreenStandard.width, _Pixel.y / ScreenStandard.height);
		}
	}
}
