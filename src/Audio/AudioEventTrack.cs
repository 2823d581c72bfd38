using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Audio
{
	/// <summary>
	/// Plays the random sound effects of the current floor and weather (from Resources/Sounds/Event),
	/// one at a time, each after a random delay and at a random volume within the SfxParams bounds.
	/// Inside a level it takes the "Ins" list and bounds instead, which only the rain fills.
	/// </summary>
	public class AudioEventTrack
	{
		private float m_FadeDuration = 0.5f;
		private bool m_IsInsideLevel = false;
		private float m_NextTime;
		private AudioSource m_CrtSfx;
		private AudioSource m_FadingSfx;
		private float m_FadeStartTime;
		private float m_FadeStartVolume;

		public void SetIsInsideLevel(bool _IsInside)
		{
			m_IsInsideLevel = _IsInside;
		}

		public void Start()
		{
			ScheduleNext();
		}

		private void ScheduleNext()
		{
			FloorAmbParams.SfxParams sfx = AudioAmbientManager.Instance.GetCurrentSfxParams();
			if (sfx == null)
				return;
			m_NextTime = Time.time + (m_IsInsideLevel ? Random.Range(sfx.m_MinSfxDelayIns, sfx.m_MaxSfxDelayIns) : Random.Range(sfx.m_MinSfxDelay, sfx.m_MaxSfxDelay));
		}

		public void Update()
		{
			if (m_FadingSfx != null)
			{
				float fade = (Time.time - m_FadeStartTime) / m_FadeDuration;
				if (fade >= 1f)
					Object.Destroy(m_FadingSfx.gameObject);
				else
					m_FadingSfx.volume = m_FadeStartVolume * (1f - fade);
			}

			if (Time.time < m_NextTime || m_CrtSfx != null)
				return;

			FloorAmbParams.SfxParams sfx = AudioAmbientManager.Instance.GetCurrentSfxParams();
			if (sfx == null)
				return;
			List<string> names = m_IsInsideLevel ? sfx.m_LSfxIns : sfx.sfxList;
			if (names.Count > 0)
			{
				float volume = m_IsInsideLevel ? Random.Range(sfx.m_MinSfxVolumeIns, sfx.m_MaxSfxVolumeIns) : Random.Range(sfx.m_MinSfxVolume, sfx.m_MaxSfxVolume);
				m_CrtSfx = AudioManager.PlayClip2D("Sounds/Event/" + names[Random.Range(0, names.Count)], volume, false);
			}
			ScheduleNext();
		}

		/// <summary>
		/// Stops the sound effect playing, fading it out or at once, and waits a new delay.
		/// </summary>
		public void StopCrtSfx(bool _Fade)
		{
			if (m_CrtSfx != null)
			{
				if (m_FadingSfx != null)
					Object.Destroy(m_FadingSfx.gameObject);
				if (_Fade)
				{
					m_FadingSfx = m_CrtSfx;
					m_FadeStartTime = Time.time;
					m_FadeStartVolume = m_CrtSfx.volume;
				}
				else
				{
					Object.Destroy(m_CrtSfx.gameObject);
				}
				m_CrtSfx = null;
			}
			ScheduleNext();
		}
	}
}
