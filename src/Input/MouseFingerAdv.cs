using UnityEngine;

namespace TalreLin.Geometry.Input
{
	/// <summary>
	/// The game's pointer: mouse button 0, or on touch screens (MouseFinger.m_IsMultiTouch) the
	/// master finger, the first finger down while none is. Positions are in pixels with the origin
	/// at the bottom left, as the engine gives them.
	/// </summary>
	public static class MouseFingerAdv
	{
		public static int m_MasterFinger = -1;
		public static bool m_EventRectForced = false;

		private static Vector2 m_LastPos;

		/// <summary>
		/// The master finger's position; once it is lifted, the last one it had.
		/// </summary>
		public static Vector2 InputPos()
		{
			if (!MouseFinger.m_IsMultiTouch)
				return UnityEngine.Input.mousePosition;

			foreach (Touch touch in UnityEngine.Input.touches)
			{
				if (touch.fingerId == m_MasterFinger)
					m_LastPos = touch.position;
			}
			return m_LastPos;
		}

		/// <summary>
		/// True on the frame the pointer goes down. A finger touching down while there is no master
		/// finger becomes it.
		/// </summary>
		public static bool InputButtonDown()
		{
			if (!MouseFinger.m_IsMultiTouch)
				return UnityEngine.Input.GetMouseButtonDown(0);

			foreach (Touch touch in UnityEngine.Input.touches)
			{
				if (touch.phase == TouchPhase.Began && (m_MasterFinger == -1 || m_MasterFinger == touch.fingerId))
				{
					m_MasterFinger = touch.fingerId;
					m_LastPos = touch.position;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True on the frame the pointer goes up; for a finger, also once it is gone.
		/// </summary>
		public static bool InputButtonUp()
		{
			if (!MouseFinger.m_IsMultiTouch)
				return UnityEngine.Input.GetMouseButtonUp(0);

			return m_MasterFinger != -1 && !CheckStillTouching(m_MasterFinger);
		}

		public static bool CheckStillTouching(int _FingerId)
		{
			foreach (Touch touch in UnityEngine.Input.touches)
			{
				if (touch.fingerId == _FingerId && touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
					return true;
			}
			return false;
		}
	}
}
