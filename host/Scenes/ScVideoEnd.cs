// The end video, shown once the last chapter's party game is won: the plane the film plays on and
// its sound track, both off until the scene starts them; the world map comes back after its time.
using TalreLin.Geometry.Menus.Video;
using UnityEngine;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("ScVideoEnd")]
        static void VideoEnd()
        {
            Context();
            Camera();
            Systems();
            GameObject plane = Quad("VideoPlane", null, 512, 384, 1024, 768, "Video/End");
            plane.SetActive(false);
            GameObject go = Obj("ScVideoEnd");
            go.Add<AudioSource>(a => { a.clip = Resources.Load<AudioClip>("Sounds/Video/End"); a.enabled = false; });
            // Back leaves the video for the map, as its end does.
            go.Add<ScVideoEnd>(v => { v.VideoPlane = plane; v.m_SceneToLoadBack = "ScWorldMap"; });
        }
    }
}
