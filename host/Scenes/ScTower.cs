// The tower: its title view (Play, options, about), its eight floors that open a chapter's level
// menu, and the door at its foot whose amulets each open a door puzzle. No code of the game loads it.
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Menus.Tower;
using UnityEngine;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("ScTower")]
        static void Tower()
        {
            DoorLevels();
            Context();
            Camera().cullingMask = ~(1 << PolydexLayer);
            Systems();
            DoorBoard();
            // Back on the tower goes to the title.
            Obj("ScTower").Add<ScTower>(t => t.m_SceneToLoadBack = "Intro");
        }

        /// <summary>What a door puzzle's board looks up besides the screen: the Polydex's camera and goal text, the shapes' collision camera.</summary>
        static void DoorBoard()
        {
            Prefabs.OtherCamera("CamCollision");
            PolydexCamera();
        }

        /// <summary>
        /// The door puzzles are read from the level bank, which only the level editor fills with the
        /// whole level folder (when it is left): the scene finds them there as the editor leaves them.
        /// </summary>
        static void DoorLevels()
        {
            if (LevelBank.Instance.GetLevel("Door2Point") != null) return;
            LevelBank.Instance.levels.Clear();
            LevelBank.Instance.Load("LD/Level");
        }
    }
}
