using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Input
{
	/// <summary>
	/// Records a scroll position frame by frame while it is dragged, to give the speed it had when
	/// let go.
	/// </summary>
	public class SliderController
	{
		private readonly List<float> m_LPos = new List<float>();
		private readonly List<float> m_LTime = new List<float>();

		/// <summary>
		/// Only the last part of the drag counts, so a pause before letting go stops the slide.
		/// </summary>
		private readonly float m_SpeedWindow = 0.1f;

		public void SetStartingSlidePos(float _Pos)
		{
			m_LPos.Clear();
			m_LTime.Clear();
			AddSlidePos(_Pos);
		}

		public void AddSlidePos(float _Pos)
		{
			m_LPos.Add(_Pos);
			m_LTime.Add(Time.time);
		}

		/// <summary>
		/// Units per second over the last m_SpeedWindow seconds recorded; 0 with fewer than two
		/// positions.
		/// </summary>
		public float ComputeSpeed()
		{
			int last = m_LPos.Count - 1;
			if (last < 1)
				return 0f;

			int first = last - 1;
			while (first > 0 && m_LTime[last] - m_LTime[first - 1] <= m_SpeedWindow)
				first--;

			float dt = m_LTime[last] - m_LTime[first];
			return dt > 0f ? (m_LPos[last] - m_LPos[first]) / dt : 0f;
		}
	}
}
