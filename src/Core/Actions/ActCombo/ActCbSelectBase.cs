/*
 * Acts as a timer base for combo selection actions: StartAction or RestartSelection stamps
 * m_SelectStartTime, and TimerHasFinish becomes true once more than m_SelectDuration seconds (1.5
 * by default) have elapsed.
 */
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions.ActCombo
{
	public class ActCbSelectBase : TalreLin.Geometry.Actions.ActionBase
	{
		public void SetStartTime(float _time)
		{
			this.m_SelectStartTime = _time;
		}

		public float GetStartTime()
		{
			return this.m_SelectStartTime;
		}

		public override void StartAction()
		{
			this.m_SelectStartTime = UnityEngine.Time.time;
		}

		public virtual void RestartSelection()
		{
			this.m_SelectStartTime = UnityEngine.Time.time;
		}

		public bool TimerHasFinish()
		{
			return UnityEngine.Time.time - this.m_SelectStartTime > this.m_SelectDuration;
		}

		protected float m_SelectDuration = 1.5f;

		protected float m_SelectStartTime;
	}
}
