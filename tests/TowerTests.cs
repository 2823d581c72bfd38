using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Host;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Menus;
using TalreLin.Geometry.Menus.Levels;
using TalreLin.Geometry.Menus.Tower;
using TalreLin.Geometry.Menus.World;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The end of a chapter, played as a tester reaches it (the debug console's "openc" code on the
    /// title, swipes up the tower, the floor's level): the triangle drawn, Next, the world map's
    /// party game, and after the last chapter the end video. Then the scenes no code loads, from
    /// the script's scene command: the chapter victory, the tower and its door, the door column.
    /// </summary>
    public class TowerTests
    {
        // GUI positions: the one level button of floors 4 to 6, the Next button at the end of a chapter.
        const string FloorLevel = "click 446 428", Next = "click 512 614";

        /// <summary>The triangle of T5 to T7, drawn round from its first corner.</summary>
        static readonly string[] Triangle = Play.Stroke((412, 484), (612, 484), (512, 284), (412, 484)).Append("wait 60").ToArray();

        /// <summary>From the title: "openc N" in the console, Play, a swipe up a floor at a time, then the floor's level, won by its triangle.</summary>
        static void WinFloorLevel(int openc, int floor)
        {
            Play.OpenFloor(openc, floor, FloorLevel);
            Assert.Equal("ScPlayLevel", Play.Scene);
            DrawTriangleUntilNext();
        }

        /// <summary>Once the level lets the input go, its triangle drawn, then the wait for Next.</summary>
        static void DrawTriangleUntilNext()
        {
            Assert.True(Game.Run(() => !ComboManager.instance.inputManager.blockInput, 300));
            Script.Run(Triangle);
            Assert.True(Game.Run(() => ButtonManager.Instance.GetButton("PlayNext") != null, 300));
        }

        static Vector2 Gui(Vector3 world)
        {
            Vector3 s = Camera.main.WorldToScreenPoint(world);
            return new Vector2(s.x, Screen.height - s.y);
        }

        static string Xy(Vector2 v) => string.Format(CultureInfo.InvariantCulture, "{0:0} {1:0}", v.x, v.y);

        /// <summary>Pulls a resting potato back, away from a monster that holds still or circles, and lets it go; false when there is none.</summary>
        static bool Fling()
        {
            MonsterEyes eye = UnityEngine.Object.FindObjectsOfType<MonsterEyes>().FirstOrDefault(m => m.m_MonsterState == MonsterEyes.MonsterState.Stay || m.m_MonsterState == MonsterEyes.MonsterState.SimpleCircle);
            BossCollider boss = UnityEngine.Object.FindObjectOfType<BossCollider>();
            BoucingPotatoes potato = UnityEngine.Object.FindObjectsOfType<BoucingPotatoes>().FirstOrDefault(p => p.m_CanFly && !p.m_IsFlying);
            if (eye == null && boss == null || potato == null) return false;
            Vector3 from = potato.transform.position, dir = (eye != null ? eye.transform.position : boss.transform.position) - from;
            dir.z = 0;
            Script.Run("drag " + Xy(Gui(from)) + " " + Xy(Gui(from - dir.normalized * 20)) + " 5", "wait 30");
            return true;
        }

        /// <summary>Waits for the party to begin, then slings potatoes until its gauge is empty.</summary>
        static void PlayParty()
        {
            Assert.True(Game.Run(() => PartyGame.Instance != null && PartyGame.Instance.RemaningPotatoes() > 0, 900));
            for (int i = 0; i < 1000 && PartyGame.Instance.m_Timestart != 0; i++)
            {
                if (!Fling()) Script.Run("wait 10");
            }
            Assert.Equal(0f, PartyGame.Instance.m_Timestart);
        }

        [Fact]
        public void ChapterEndStartsThePartyGameWhoseWinOpensTheNextFloor()
        {
            WinFloorLevel(3, 4);
            Script.Run(Next, "wait 100");
            Assert.Equal("ScWorldMap", Play.Scene);
            Assert.True(Game.Run(() => PartyGame.isRunning, 600));
            Assert.Equal(5, PartyGame.Instance.m_ChapterToActive);
            Assert.Equal(11f, PartyGame.Instance.gauge.m_ActualPointValue);
            // The three pillars rise, the centre one too.
            Transform centre = GameObject.Find("PillierCentre").transform;
            Assert.True(Game.Run(() => PartyGame.Instance.m_Pillier.m_RockReady, 300));
            Assert.Equal(13f, centre.localPosition.y);

            PlayParty();
            Assert.Equal(5, ProgressionStatusManager.Instance.Status.LastChapterPlayed);
            // The pillars go down, then the next floor's level pops in, open.
            Assert.True(Game.Run(() => UnityEngine.Object.FindObjectsOfType<BT_Level>().Any(b => b.m_LvlStat.id == "T6"), 600));
            Assert.Equal(3f, centre.localPosition.y);
            Assert.False(PartyGame.isRunning);
            Assert.Equal(BT_Level.LvState.Open, Play.Button("T6").m_State);
        }

        [Fact]
        public void LastChapterEndsOnTheBossThenTheEndVideoThenTheFinishedTower()
        {
            WinFloorLevel(5, 6);
            Script.Run(Next, "wait 100");
            Assert.True(Game.Run(() => PartyGame.isRunning, 600));
            Assert.Equal(7, PartyGame.Instance.m_ChapterToActive);
            PlayParty();
            Assert.True(Game.Run(() => Play.Scene == "ScVideoEnd", 200));
            Assert.True(ProgressionStatusManager.Instance.Status.IsGameFinished);
            // After its 20.5 s, the tower again, its top in flower and the boss gone.
            float start = Time.time;
            Assert.True(Game.Run(() => Play.Scene == "ScWorldMap", 900));
            Assert.InRange(Time.time - start, 20.5f, 22f);
            Script.Run("wait 2");
            Assert.NotNull(GameObject.Find("TopTowerWithFlower"));
            Assert.Null(GameObject.Find("Boss"));
        }

        [Fact]
        public void ChapterVictoryTapLeavesForThePartyGameOfTheChapterPlayed()
        {
            // L1 won from the map (chapter 1), then the victory screen, which no code loads.
            Play.Start();
            Script.Run("click 512 438", "wait 100", "click 922 714", "wait 30", "click 206 515", "wait 60", "drag 362 384 662 384", "wait 100");
            Script.Run("scene ScChapVictory", "wait 10");
            Assert.Contains(Runtime.Draws, d => d.texture == "Fond1");
            Assert.Equal("ScChapVictory", Play.Scene);

            Script.Run("click 512 384", "wait 100");
            Assert.Equal("ScWorldMap", Play.Scene);
            Assert.True(Game.Run(() => PartyGame.isRunning, 600));
            Assert.Equal(1, PartyGame.Instance.m_ChapterToActive);
            Assert.Equal(7f, PartyGame.Instance.gauge.m_JaugePointMax);
        }

        [Fact]
        public void TowerFloorOpensItsChapterLevelMenuAndItsDoorTheBoard()
        {
            Play.Start();
            Script.Run("scene ScTower", "wait 10", "click 544 352", "wait 45");
            var tower = (ScTower)ScBase.m_ScBaseInst;
            Assert.Equal(ScTower.Mode.Chapter, tower.m_Mode);

            // The door at the foot: its board, every amulet still locked, then back to the floors.
            Script.Run("click 511 421", "wait 45");
            Assert.Equal(ScTower.Mode.Door, tower.m_Mode);
            Assert.All(tower.m_LDoorButtons, b => Assert.Equal(ScTower.ButtonDoor.StateV.Locked, b.GetState()));
            Script.Run("click 512 300", "wait 10");
            Assert.Single(LevelController.instance.elementGraphManager.GetElementFromType<ElementPoint>());
            Script.Run("click 70 65", "wait 80");
            Assert.Equal(ScTower.Mode.Chapter, tower.m_Mode);

            // The lowest floor in view is the book's last chapter.
            Script.Run("click 512 700", "wait 100");
            Assert.Equal("ScMenuLevel", Play.Scene);
            Assert.Equal("C8", LevelManager.Instance.currentChapter.name);

            // Its level from the menu: won, Next offered, the win saved; the book opens.
            Script.Run("click 199 249", "wait 60");
            DrawTriangleUntilNext();
            Assert.True(ProgressionStatusManager.Instance.Status.chapters.Single(c => c.id == "C8").levels.Single().isWon);
            Script.Run("click 964 708", "wait 30");
            Assert.True(LevelController.instance.Polydex.IsOpened());
        }

        [Fact]
        public void DoorColumnVortexLeadsToAmuletsThatOpenTheBanksPuzzles()
        {
            Play.Start();
            // The arrow keys pan up the column to its top, where the vortex is.
            Script.Run("scene ScLevelPorte", "wait 60", "key DownArrow", "wait 60", "click 479 262", "wait 60");
            var porte = (ScLevelPorte)ScBase.m_ScBaseInst;
            Assert.Equal(ScLevelPorte.Mode.Door, porte.m_Mode);

            // The first amulet opens the first level of the bank, the two points' door.
            Script.Run("click 139 110", "wait 30");
            Assert.Equal("Door2Point", LevelController.instance.level.name);
            Script.Run("drag 462 384 562 384", "wait 30");
            Assert.Single(LevelController.instance.elementGraphManager.GetElementFromType<ElementLineSegment>());

            // Out of the door, back on the column: a stage opens its chapter's level menu.
            Script.Run("click 32 736", "wait 60");
            Assert.Equal(ScLevelPorte.Mode.Chapter, porte.m_Mode);
            Script.Run("click 512 700", "wait 100");
            Assert.Equal("ScMenuLevel", Play.Scene);
            Assert.Equal("C8", LevelManager.Instance.currentChapter.name);
        }
    }
}
