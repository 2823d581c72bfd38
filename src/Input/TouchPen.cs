using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Utilities;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Input
{
	/// <summary>
	/// One stroke drawn with the pointer: a line through its positions in the main camera's world
	/// (m_LPointHistory, with their times in m_LPointTime), which m_Morpher can turn into the shape
	/// it stands for.
	/// </summary>
	public class TouchPen
	{
		public GameObject m_CurrentShapeDrawnByUser;
		public List<Vector2> m_LPointHistory = new List<Vector2>();
		public List<float> m_LPointTime = new List<float>();
		public Morpher m_Morpher;

		internal bool m_IsDrawing;
		internal float m_EndTime;

		public TouchPen()
		{
			m_Morpher = new Morpher(this);
		}

		/// <summary>
		/// Starts the line at a screen point (GUI pixels).
		/// </summary>
		internal void Begin(Vector2 _ScreenPos)
		{
			m_CurrentShapeDrawnByUser = new GameObject("TouchPen");
			LineRenderer line = m_CurrentShapeDrawnByUser.AddComponent<LineRenderer>();
			// The morph fades the stroke out through the particle shader's tint.
			line.material = new Material(Shader.Find("Legacy Shaders/Particles/Additive"));
			line.material.SetColor("_TintColor", Color.white);
			m_IsDrawing = true;
			AddPoint(_ScreenPos);
		}

		internal void AddPoint(Vector2 _ScreenPos)
		{
			Vector3 pos = GUIUtility.V2ScreenToV3Cam(_ScreenPos);
			m_LPointHistory.Add(pos);
			m_LPointTime.Add(Time.time);

			LineRenderer line = m_CurrentShapeDrawnByUser.GetComponent<LineRenderer>();
			line.positionCount = m_LPointHistory.Count;
			line.SetPosition(m_LPointHistory.Count - 1, pos);
		}

		internal void End()
		{
			m_IsDrawing = false;
			m_EndTime = Time.time;
		}

		/// <summary>
		/// Drops the stroke: the line goes and nothing morphs from it.
		/// </summary>
		public void Cancel()
		{
			m_IsDrawing = false;
			m_Morpher.isMorphing = false;
			m_LPointHistory.Clear();
			m_LPointTime.Clear();
			Object.Destroy(m_CurrentShapeDrawnByUser);
			m_CurrentShapeDrawnByUser = null;
		}
	}
}
