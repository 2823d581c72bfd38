using System.Collections;
using UnityEngine;

namespace TalreLin.Geometry.Audio
{
	/// <summary>
	/// The game's sound output. Each sound effect gets an AudioSource on an object of its own,
	/// gone when the clip ends unless it loops. Music, or a background loop, plays on the one
	/// music channel of m_Instance, which lives across scenes. Clips load from Resources by path;
	/// a missing one is the engine's blank placeholder. The volumes go from 0 to 1 and start at 0
	/// until the saved preferences add theirs (AppStatusManager.LoadPrefs).
	/// </summary>
	public class AudioManager : MonoBehaviour
	{
		public static float m_MusicVol = 0f;
		public static float m_SoundEffectVol = 0f;
		public static AudioManager m_Instance;

		private AudioSource m_Music;
		private bool m_MusicPlaying;
		/// <summary>
		/// The level asked for the music, scaled by m_MusicVol when applied.
		/// </summary>
		private float m_MusicLevel = 1f;

		private static AudioManager GetInstance()
		{
			if (m_Instance == null)
			{
				GameObject go = new GameObject("AudioManager");
				DontDestroyOnLoad(go);
				m_Instance = go.AddComponent<AudioManager>();
				m_Instance.m_Music = go.AddComponent<AudioSource>();
				m_Instance.m_Music.loop = true;
			}
			return m_Instance;
		}

		public static AudioSource PlayClip2D(string _Path, float _Vol = 1f, bool _loop = false)
		{
			return PlayClip2D(Resources.Load<AudioClip>(_Path), _Vol, _loop);
		}

		public static AudioSource PlayClip2D(AudioClip _Clip, float _Vol = 1f, bool _loop = false)
		{
			GameObject go = new GameObject("Sound " + _Clip.name);
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = _Clip;
			source.volume = _Vol * m_SoundEffectVol;
			source.loop = _loop;
			source.Play();
			if (!_loop)
				Destroy(go, _Clip.length);
			return source;
		}

		/// <summary>
		/// Loops the clip at _Path on the music channel in place of what it played; an empty path
		/// leaves it silent.
		/// </summary>
		public static void PlayMusic(string _Path, float _Vol = 1f)
		{
			AudioManager inst = GetInstance();
			inst.StopAllCoroutines();
			inst.Play(_Path, _Vol);
		}

		/// <summary>
		/// Fades the music out over _Duration seconds, then loops the clip at _Path.
		/// </summary>
		public static void FadeToMusic(string _Path, float _Vol, float _Duration)
		{
			AudioManager inst = GetInstance();
			inst.StopAllCoroutines();
			inst.StartCoroutine(inst.FadeTo(_Path, _Vol, _Duration));
		}

		public static void StopMusic()
		{
			PlayMusic("");
		}

		/// <summary>
		/// _Name is the clip's name, the last part of its path.
		/// </summary>
		public static bool IsPlayingMusic(string _Name)
		{
			return m_Instance != null && m_Instance.m_MusicPlaying && m_Instance.m_Music.clip.name == _Name;
		}

		public static void SetMusicVolume(float _Vol)
		{
			AudioManager inst = GetInstance();
			inst.m_MusicLevel = _Vol;
			inst.ApplyMusicVolume(1f);
		}

		public static void AddMusicVol(float _Add)
		{
			m_MusicVol = Mathf.Clamp01(m_MusicVol + _Add);
			if (m_Instance != null)
				m_Instance.ApplyMusicVolume(1f);
		}

		public static void AddSoundEffectVol(float _Add)
		{
			m_SoundEffectVol = Mathf.Clamp01(m_SoundEffectVol + _Add);
		}

		private void ApplyMusicVolume(float _Fade)
		{
			m_Music.volume = m_MusicLevel * m_MusicVol * _Fade;
		}

		private void Play(string _Path, float _Vol)
		{
			m_Music.Stop();
			m_MusicPlaying = !string.IsNullOrEmpty(_Path);
			m_Music.clip = m_MusicPlaying ? Resources.Load<AudioClip>(_Path) : null;
			m_MusicLevel = _Vol;
			ApplyMusicVolume(1f);
			if (m_MusicPlaying)
				m_Music.Play();
		}

		private IEnumerator FadeTo(string _Path, float _Vol, float _Duration)
		{
			for (float t = 0f; t < _Duration && m_MusicPlaying; t += Time.unscaledDeltaTime)
			{
				ApplyMusicVolume(1f - t / _Duration);
				yield return null;
			}
			Play(_Path, _Vol);
		}
	}
}
