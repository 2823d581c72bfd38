// The screenshot tool's scene: its driver, kept across loads, plays every level of books 1 and 2 in turn and captures each.
using System.Collections.Generic;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Menus;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("ScScreenShot")]
        static void ScreenShot()
        {
            Context();
            Camera();
            Systems();
            // Its chapter status as the scene file saves it: an empty level list.
            Obj("ScScreenShot").Add<ScScreenShot>(s => s.chapterStatus.levels = new List<LevelStatus>());
        }
    }
}
