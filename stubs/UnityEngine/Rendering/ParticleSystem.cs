// Stand-in for UnityEngine.ParticleSystem (the pre-module properties the game sets): play state over Time.time and the settings; no particle is simulated.
namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        // Unity plays a system from its creation (playOnAwake); a looping one plays until stopped.
        float m_PlayedAt = Time.time, m_PausedAt;
        bool m_Playing = true, m_Paused;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public float playbackSpeed { get; set; } = 1f;
        public bool enableEmission { get; set; } = true;

        /// <summary>True from Play until Stop, or until a one-shot system's duration and its particles' lifetime have passed.</summary>
        public bool isPlaying =>
            m_Playing && !m_Paused && (loop || (Time.time - m_PlayedAt) * playbackSpeed < duration + startLifetime);

        public void Play()
        {
            if (m_Paused) m_PlayedAt += Time.time - m_PausedAt;
            else if (!isPlaying) m_PlayedAt = Time.time;
            m_Playing = true;
            m_Paused = false;
        }
    }
}
