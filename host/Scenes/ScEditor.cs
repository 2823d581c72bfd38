// The level editor: the editor script and the "GUI" object its GUIKeeper button shows and hides;
// a level tried from the editor is played with the profile's Polydex, so its camera and text too,
// and the help button's popup.
using TalreLin.Geometry.Menus.Levels;
using UnityEngine;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("ScEditor")]
        static void Editor()
        {
            Context();
            // The Polydex's layer is shown by its own camera only.
            Camera().cullingMask = ~(1 << PolydexLayer);
            Systems();
            Obj("GUI");
            PolydexCamera();
            Obj("ScEditor").Add<ScEditor>();
            // After the editor's script, as in the level screen: it starts once the level controller is made.
            LevelHelpPopup();
        }
    }
}
