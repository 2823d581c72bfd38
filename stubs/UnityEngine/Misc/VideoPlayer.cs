// Stand-in for UnityEngine.Video.VideoPlayer: the game starts it; no video is decoded.
namespace UnityEngine.Video
{
    public partial class VideoPlayer : Behaviour
    {
        public void Play() { }
    }
}
