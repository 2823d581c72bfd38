/*
 * Draws a bubble trail effect that follows the pointer during a drag. DragStart spawns the trail
 * at the pointer's camera-space position, DragUpdate moves it, and DragUpdate destroys it as soon
 * as an anchor point is supplied. The trail object and point histories are static, so they are
 * shared by all instances.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Elements;
using UnityEngine;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
namespace TalreLin.Geometry.Core.Display
{
	public class SwipeTrail
	{
		public static GameObject m_GO;
		private Vector3 m_Pos3D;
		public static List<Vector2> m_LPointHistory = new List<Vector2>();
		public static List<float> m_LPointTime = new List<float>();

		/// <summary>
		/// Layer given to the spawned trail; -1 keeps the prefab's layer.
		/// </summary>
		public int m_ForceLayer = -1;

		public SwipeTrail(int _forceLayer = -1)
		{
			m_ForceLayer = _forceLayer;
		}

		public void DragStart(MouseController.Evt _Evt)
		{
			DragStart(_Evt.m_MousePos, true);
		}

		public void DragStart(Vector3 _Pos, bool _IsMouseInput = true)
		{
			m_LPointHistory.Clear();
			m_LPointTime.Clear();

			m_Pos3D = GUIUtility.V2ScreenToV3Cam(_Pos);

			// The position is divided by 10, the same scale DragUpdate uses when moving the trail.
			m_GO = Object.Instantiate(Resources.Load("Fx/FxBubbleTrail") as GameObject, m_Pos3D / 10, Quaternion.identity);

			m_GO.GetComponent<TrailRenderer>().time = 3f;

			if(m_ForceLayer != -1)
				m_GO.layer = m_ForceLayer;
		}

		public void DragUpdate(ElementPoint _PtAnchor_1, MouseController.Evt _Evt)
		{
			DragUpdate(_PtAnchor_1, _Evt.m_MousePos);
		}

		public void DragUpdate(ElementPoint _PtAnchor_1, Vector3 _Pos)
		{
			m_Pos3D = GUIUtility.V2ScreenToV3Cam(_Pos);

			// A non-null anchor ends the trail; otherwise it keeps following the pointer.
			if (_PtAnchor_1 != null && m_GO != null)
			{
				Object.Destroy(m_GO);
				m_GO = null;
			}
			else
			{
				if (m_GO != null)
				{
					m_GO.transform.position = m_Pos3D / 10;
				}
			}
		}

        public void DestroyTrail()
        {
			if(m_GO != null)
            {
                Object.Destroy(m_GO);
                m_GO = null;
			}
		}

		public void DragEnd()
		{
		}
	}
}
