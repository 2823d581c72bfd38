using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Utilities;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Input
{
	/// <summary>
	/// The fingers on the screen, in the order they touched down, each followed as a
	/// MouseController.Evt: positions in GUI pixels and real units, start positions from the moment
	/// it touched down.
	/// </summary>
	public class MouseMultiTouch
	{
		public class Finger
		{
			public MouseController.Evt m_CurrentEvt = new MouseController.Evt();
		}

		public List<Finger> m_LTouch = new List<Finger>();
		public int m_NbrTouch;

		public void Update()
		{
			Touch[] touches = UnityEngine.Input.touches;

			// Lifted fingers leave the list first, so the fingers still down keep their order.
			m_LTouch.RemoveAll(_Finger => !MouseFingerAdv.CheckStillTouching(_Finger.m_CurrentEvt.m_FingerID));

			foreach (Touch touch in touches)
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					continue;

				Vector2 pos = new Vector2(touch.position.x, Screen.height - touch.position.y);
				Finger finger = m_LTouch.Find(_Finger => _Finger.m_CurrentEvt.m_FingerID == touch.fingerId);
				if (finger == null)
				{
					finger = new Finger();
					finger.m_CurrentEvt.m_FingerID = touch.fingerId;
					finger.m_CurrentEvt.m_MouseStartPos = pos;
					finger.m_CurrentEvt.m_StartRealPos = GUIUtility.AdaptScreenToReal(pos);
					finger.m_CurrentEvt.m_Time = Time.time;
					m_LTouch.Add(finger);
				}
				finger.m_CurrentEvt.m_MousePos = pos;
				finger.m_CurrentEvt.m_RealPos = GUIUtility.AdaptScreenToReal(pos);
				finger.m_CurrentEvt.m_RecordTime = Time.time;
			}

			m_NbrTouch = m_LTouch.Count;
		}

		/// <summary>
		/// The middle of the fingers, in GUI pixels; zero with none.
		/// </summary>
		public Vector2 GetMousePos()
		{
			Vector2 sum = Vector2.zero;
			foreach (Finger finger in m_LTouch)
				sum += finger.m_CurrentEvt.m_MousePos;
			return m_LTouch.Count > 0 ? sum / m_LTouch.Count : Vector2.zero;
		}

		public Vector2 GetRealPos()
		{
			return GUIUtility.AdaptScreenToReal(GetMousePos());
		}

		/// <summary>
		/// Marks each finger with a square, for the debug view.
		/// </summary>
		public void Draw()
		{
			foreach (Finger finger in m_LTouch)
				new Rect(finger.m_CurrentEvt.m_MousePos.x - 20, finger.m_CurrentEvt.m_MousePos.y - 20, 40, 40).GUIDrawRect(Color.blue);
		}

		public override string ToString()
		{
			string text = "Touches: " + m_NbrTouch;
			foreach (Finger finger in m_LTouch)
				text += "\n" + finger.m_CurrentEvt;
			return text;
		}
	}
}
