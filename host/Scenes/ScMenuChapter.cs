// The chapter list, the menu the game opens instead of the world map once the level menus are in use:
// one button a chapter of the current book (drawn by the menu), over the background "Fond".
using TalreLin.Geometry.Menus.Levels;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("ScMenuChapter")]
        static void MenuChapter()
        {
            Context();
            Camera();
            Systems();
            Fond("Chapters");
            Obj("ScMenuChapter").Add<ScMenuChapter>();
        }
    }
}
