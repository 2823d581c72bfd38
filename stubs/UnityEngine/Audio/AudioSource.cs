// Stand-in for UnityEngine.AudioSource: what it plays and how, over Time.time; no sound is made.
namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        float m_PlayedAt;
        bool m_Playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        /// <summary>True from Play until Stop or until the clip has played through (never, when looping); a disabled source plays nothing.</summary>
        public bool isPlaying =>
            isActiveAndEnabled && m_Playing && clip != null && (loop || Time.time - m_PlayedAt < clip.length);

        public void Play()
        {
            m_PlayedAt = Time.time;
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
