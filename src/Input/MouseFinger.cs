using UnityEngine;
using TalreLin.LegacyGUIElements;

namespace TalreLin.Geometry.Input
{
	/// <summary>
	/// Pointer tests against rects in GUI pixels (origin at the top left): the mouse, or on touch
	/// screens any finger.
	/// </summary>
	public static class MouseFinger
	{
		/// <summary>
		/// Set by MouseController on touch platforms: fingers instead of the mouse.
		/// </summary>
		public static bool m_IsMultiTouch = false;

		/// <summary>
		/// True when a pointer in one of the phases (mouse: pressed this frame, held, released this
		/// frame) is inside _R.
		/// </summary>
		private static bool Test(Rect _R, bool _Mouse, params TouchPhase[] _Phases)
		{
			if (!m_IsMultiTouch)
				return _Mouse && _R.Contains(ToGUI(UnityEngine.Input.mousePosition));

			foreach (Touch touch in UnityEngine.Input.touches)
			{
				if (System.Array.IndexOf(_Phases, touch.phase) >= 0 && _R.Contains(ToGUI(touch.position)))
					return true;
			}
			return false;
		}

		private static Vector2 ToGUI(Vector2 _ScreenPos)
		{
			return new Vector2(_ScreenPos.x, Screen.height - _ScreenPos.y);
		}

		/// <summary>
		/// The pointer is over _R, pressed or not.
		/// </summary>
		public static bool TestRect(Rect _R)
		{
			return Test(_R, true, TouchPhase.Began, TouchPhase.Moved, TouchPhase.Stationary);
		}

		public static bool TestButton(Rect _R)
		{
			return Test(_R, UnityEngine.Input.GetMouseButton(0), TouchPhase.Began, TouchPhase.Moved, TouchPhase.Stationary);
		}

		public static bool TestButtonDown(Rect _R)
		{
			return Test(_R, UnityEngine.Input.GetMouseButtonDown(0), TouchPhase.Began);
		}

		/// <summary>
		/// Pressed this frame over the element, tested by the element itself in engine pixels.
		/// </summary>
		public static bool TestButtonDown(GUIElementReplacement _Elt)
		{
			if (!m_IsMultiTouch)
				return UnityEngine.Input.GetMouseButtonDown(0) && _Elt.HitTest(UnityEngine.Input.mousePosition);

			foreach (Touch touch in UnityEngine.Input.touches)
			{
				if (touch.phase == TouchPhase.Began && _Elt.HitTest(touch.position))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Released this frame over _R. A release that ends a drag (the pointer went past
		/// MouseController's drag threshold) counts only with _AfterDrag.
		/// </summary>
		public static bool TestButtonUp(Rect _R, bool _AfterDrag = false)
		{
			if (!_AfterDrag && MouseController.Instance != null)
			{
				MouseController.Type type = MouseController.Instance.m_CurrentEvt.m_Type;
				if (type == MouseController.Type.DragStart || type == MouseController.Type.DragMove || type == MouseController.Type.DragEnd)
					return false;
			}
			return Test(_R, UnityEngine.Input.GetMouseButtonUp(0), TouchPhase.Ended);
		}

		public static bool IsTouchingSomething()
		{
			if (!m_IsMultiTouch)
				return UnityEngine.Input.GetMouseButton(0);
			return UnityEngine.Input.touchCount > 0;
		}
	}
}
