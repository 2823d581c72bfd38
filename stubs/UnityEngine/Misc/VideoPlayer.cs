// Stand-in for UnityEngine.Video.VideoPlayer: whether it plays, as the game starts and stops it; no video is decoded.
namespace UnityEngine.Video
{
    public partial class VideoPlayer : Behaviour
    {
        bool m_Playing;

        /// <summary>True from Play until Stop while the component is enabled (the video's own length is not known here).</summary>
        public bool isPlaying => m_Playing && isActiveAndEnabled;

        public void Play() => m_Playing = true;
        public void Stop() => m_Playing = false;
    }
}
