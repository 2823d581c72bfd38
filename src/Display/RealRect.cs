using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Display
{
	/// <summary>
	/// A rect of the real plane, shared by reference: whoever holds it sees it move.
	/// </summary>
	public class RealRect
	{
		public Rect OriginRect { get; private set; }

		/// <summary>
		/// Where the current view shows it, in screen pixels.
		/// </summary>
		public Rect ScreenRect
		{
			get { return GUIUtility.AdaptRealToScreen(OriginRect); }
		}

		public RealRect(Rect _R)
		{
			OriginRect = _R;
		}

		public void SetOriginRect(Rect _R)
		{
			OriginRect = _R;
		}
	}
}
