// Stand-in for UnityEngine.AudioSource: what it plays and how, over Time.time; no sound is made.
namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        float m_PlayedAt, m_PausedAt, m_OneShotsEnd = float.MinValue;
        bool m_Playing, m_Paused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        /// <summary>True from Play until Stop or until the clip has played through (never, when looping), or while a one-shot sounds; a disabled source plays nothing.</summary>
        public bool isPlaying =>
            isActiveAndEnabled && !m_Paused && (Time.time < m_OneShotsEnd
            || m_Playing && clip != null && (loop || (Time.time - m_PlayedAt) * Mathf.Abs(pitch) < clip.length));

        public void Play()
        {
            m_PlayedAt = Time.time;
            m_Playing = true;
            m_Paused = false;
        }

        public void Stop()
        {
            m_OneShotsEnd = float.MinValue;
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            m_Paused = true;
            m_PausedAt = Time.time;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_PlayedAt += Time.time - m_PausedAt;
            m_Paused = false;
        }

        /// <summary>Plays a clip once over whatever the source plays, leaving its clip as it is.</summary>
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            m_OneShotsEnd = Mathf.Max(m_OneShotsEnd, Time.time + clip.length / Mathf.Max(Mathf.Abs(pitch), 1e-4f));
        }
    }
}
