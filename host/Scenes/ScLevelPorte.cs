// The door column: each chapter of the book a stage that opens its level menu, and at the top the
// vortex that leads to the door, whose amulets each open one of the bank's puzzles. No code of the
// game loads it.
using TalreLin.Geometry.Menus.Levels;
using UnityEngine;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("ScLevelPorte")]
        static void LevelPorte()
        {
            DoorLevels();
            Context();
            Camera().cullingMask = ~(1 << PolydexLayer);
            Systems();
            DoorBoard();
            Obj("ScLevelPorte").Add<ScLevelPorte>();
        }
    }
}
