// The level grid of the current chapter: previews with stars, locks and coin prices (drawn by the
// menu), over the background "Fond" that the chapter's own background replaces.
using TalreLin.Geometry.Menus.Levels;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("ScMenuLevel")]
        static void MenuLevel()
        {
            Context();
            Camera();
            Systems();
            Fond("Levels");
            Obj("ScMenuLevel").Add<ScMenuLevel>();
        }
    }
}
