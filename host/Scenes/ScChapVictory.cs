// The chapter victory screen: the background and the jingle, and the amulet whose tap leaves for
// the world map's party game (or the end video after the last chapter). No code of the game loads it.
using TalreLin.Geometry.Menus.Levels;
using UnityEngine;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("ScChapVictory")]
        static void ChapVictory()
        {
            Context();
            Camera();
            Systems();
            Obj("ScChapVictory").Add<ScChapVictory>();
            Obj("Amulette").Add<AmuletVictory>(a => a.m_CameraParticle = Prefabs.OtherCamera("CamParticle"));
        }
    }
}
