/*
 * Keeps an object pinned each frame to a fixed viewport point of a camera, optionally pulled once
 * at start inside the device safe area.
 */
using UnityEngine;

namespace TalreLin.Geometry.Display
{
	public class GUIAnchor : MonoBehaviour
	{
		public Vector3 m_ViewportPosition = Vector3.zero;

		public Camera m_Cam;

		public bool useSafeArea;
		public float maximumSafeMarginX = 0.032f;

		void Start()
		{
			if (useSafeArea)
			{
				var safeAreaMarginX = Mathf.Min(Screen.safeArea.xMin / Screen.width, maximumSafeMarginX);
				var x = Mathf.Clamp(m_ViewportPosition.x, safeAreaMarginX, Screen.safeArea.xMax / Screen.width);
				// Flipping twice is the same as clamping y between the safe area's bottom and top
				// fractions.
				var y = 1f - Mathf.Clamp(1f - m_ViewportPosition.y, 1f - Screen.safeArea.yMax / Screen.height, 1f - Screen.safeArea.yMin / Screen.height);
				m_ViewportPosition = new Vector3(x, y, m_ViewportPosition.z);
			}
		}

		void Update ()
		{
			transform.position = m_Cam.ViewportToWorldPoint(m_ViewportPosition);
		}
	}
}
