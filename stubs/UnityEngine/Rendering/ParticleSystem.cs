// Stand-in for UnityEngine.ParticleSystem (the pre-module properties the game sets): the settings; no particle is simulated.
namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float playbackSpeed { get; set; } = 1f;
        public bool enableEmission { get; set; } = true;

        public void Play()
        {
        }
    }
}
