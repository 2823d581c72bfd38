using UnityEngine;

namespace TalreLin.Geometry.Audio
{
	/// <summary>
	/// Plays the music of the current floor and weather (AudioAmbientManager.GetCurrentMusicName,
	/// from Resources/Music) on a looping source of its own under the ambient manager, at the music
	/// volume; an empty name is silence. It changes only when the name does, fading the old music
	/// out over m_FadeDuration.
	/// </summary>
	public class AudioMusicTrack
	{
		private float m_FadeDuration = 1.0f;
		private string m_CrtMusicName = "";
		private AudioSource m_Source;
		private AudioSource m_FadingSource;
		private float m_FadeStartTime;

		public void Start()
		{
		}

		public void Update()
		{
			if (m_Source != null)
				m_Source.volume = AudioManager.m_MusicVol;

			if (m_FadingSource != null)
			{
				float fade = (Time.time - m_FadeStartTime) / m_FadeDuration;
				if (fade >= 1f)
					Object.Destroy(m_FadingSource.gameObject);
				else
					m_FadingSource.volume = AudioManager.m_MusicVol * (1f - fade);
			}
		}

		public void ResetIfMusicChanged()
		{
			string name = AudioAmbientManager.Instance.GetCurrentMusicName();
			if (name == m_CrtMusicName)
				return;

			StopMusic(true);
			m_CrtMusicName = name;
			if (name != "")
			{
				GameObject go = new GameObject("Music " + name);
				go.transform.parent = AudioAmbientManager.Instance.transform;
				m_Source = go.AddComponent<AudioSource>();
				m_Source.clip = Resources.Load<AudioClip>("Music/" + name);
				m_Source.loop = true;
				m_Source.volume = AudioManager.m_MusicVol;
				m_Source.Play();
			}
		}

		/// <summary>
		/// Stops the music, fading it out or at once; the next ResetIfMusicChanged starts it again.
		/// </summary>
		public void StopMusic(bool _Fade)
		{
			m_CrtMusicName = "";
			if (m_Source == null)
				return;

			if (m_FadingSource != null)
				Object.Destroy(m_FadingSource.gameObject);
			if (_Fade)
			{
				m_FadingSource = m_Source;
				m_FadeStartTime = Time.time;
			}
			else
			{
				Object.Destroy(m_Source.gameObject);
			}
			m_Source = null;
		}
	}
}
