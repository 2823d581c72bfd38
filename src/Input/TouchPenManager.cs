using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Input
{
	/// <summary>
	/// The strokes the player draws, one TouchPen per drag of MouseController's pointer, newest
	/// last. A stroke stays while its morph plays; one that no morph takes goes m_KeepDuration
	/// seconds after its drag ends.
	/// </summary>
	public class TouchPenManager
	{
		public static TouchPenManager Instance { get; } = new TouchPenManager();

		public List<TouchPen> touches = new List<TouchPen>();

		private bool m_IsActive = true;
		private readonly float m_KeepDuration = 0.5f;

		/// <summary>
		/// While inactive, drags draw nothing.
		/// </summary>
		public void SetActive(bool _Active)
		{
			m_IsActive = _Active;
		}

		private TouchPen GetDrawingPen()
		{
			return touches.Count > 0 && touches[touches.Count - 1].m_IsDrawing ? touches[touches.Count - 1] : null;
		}

		public bool IsDrawing()
		{
			return GetDrawingPen() != null;
		}

		public void DragStart()
		{
			// A stroke left open by a drag that never reported its end is closed first.
			DragEnd();
			if (!m_IsActive)
				return;

			TouchPen pen = new TouchPen();
			touches.Add(pen);
			pen.Begin(MouseController.Instance.m_CurrentEvt.m_MousePos);
		}

		public void DragUpdate()
		{
			TouchPen pen = GetDrawingPen();
			if (pen != null && m_IsActive)
				pen.AddPoint(MouseController.Instance.m_CurrentEvt.m_MousePos);
		}

		public void DragEnd()
		{
			TouchPen pen = GetDrawingPen();
			if (pen != null)
				pen.End();
		}

		/// <summary>
		/// Plays the morphs and drops the strokes that are gone.
		/// </summary>
		public void Update()
		{
			foreach (TouchPen pen in touches.ToArray())
			{
				if (pen.m_Morpher.isMorphing)
					pen.m_Morpher.MorphUserShape();
				else if (!pen.m_IsDrawing && Time.time - pen.m_EndTime > m_KeepDuration)
					pen.Cancel();

				if (!pen.m_IsDrawing && pen.m_CurrentShapeDrawnByUser == null)
					touches.Remove(pen);
			}
		}
	}
}
