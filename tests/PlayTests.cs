using System.IO;
using System.Linq;
using Host;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Core.Rules;
using TalreLin.Geometry.Menus.World;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>From the title to the world map and through the first levels, as a player does it.</summary>
    public class PlayTests
    {
        // GUI positions: Play on the title, Skip on the intro, the first floor's level buttons,
        // the Next button of the end of a level; the levels' points are where their data puts them.
        const string PlayButton = "click 512 438", SkipIntro = "click 922 714", Level1 = "click 206 515", Next = "click 870 653";
        // L3's button on the map.
        const string Level3 = "click 709 450";

        /// <summary>L1: the segment between its two points.</summary>
        static readonly string[] Segment = { "drag 362 384 662 384", "wait 100" };

        /// <summary>L2's extra move: the same circle the other way, round the other point.</summary>
        static readonly string[] OtherCircle =
        {
            "down 612 384", "move 574 384", "move 534 384", "move 494 384", "move 462 384", "move 462 384",
            "move 464 410", "move 471 435", "move 482 459", "move 497 480", "up 497 480", "wait 100"
        };

        /// <summary>L3: its two lines, each drawn from beyond one of its points to beyond the other.</summary>
        static readonly string[] Lines = { "drag 320 384 704 384 20", "wait 30", "drag 512 200 512 568 20", "wait 100" };

        static string StartFirstLevel()
        {
            string data = Play.Start();
            Script.Run(PlayButton, "wait 100", SkipIntro, "wait 30", Level1, "wait 60");
            Assert.Equal("ScPlayLevel", Play.Scene);
            return data;
        }

        static LevelController.State State => LevelController.instance.state;

        [Fact]
        public void PlayLeavesTheTitleForTheWorldMapWhoseIntroIsSkippedThenBackLeavesForTheTitle()
        {
            Play.Start();
            Script.Run(PlayButton, "wait 100");

            Assert.Equal("ScWorldMap", Play.Scene);
            Assert.Contains("scene ScLoading", Play.Output);
            Assert.True(Cinematic_Intro.Instance.IsPlaying);
            Assert.Empty(Object.FindObjectsOfType<BT_Level>());
            // While the intro plays, the back button is hidden and Escape skips the intro only.
            Assert.False(GameObject.Find("BT_Back").GetComponent<Collider>().enabled);

            Script.Run("key Escape", "wait 30");
            Assert.Equal("ScWorldMap", Play.Scene);
            Assert.False(Cinematic_Intro.Instance.IsPlaying);
            Assert.Equal(BT_Level.LvState.Open, Play.Button("L1").m_State);
            Assert.Equal(BT_Level.LvState.Closed, Play.Button("L2").m_State);
            Assert.NotNull(GameObject.Find("CloudChap_1"));

            Script.Run("click 61 61", "wait 60");
            Assert.Equal("Intro", Play.Scene);
        }

        [Fact]
        public void FirstLevelsAreWonTheNextUnlockedAndTheProgressionKeptAfterARestart()
        {
            string data = StartFirstLevel();
            // Mistakes first: drags that start or end on no point draw nothing.
            Script.Run("drag 100 600 250 650", "drag 362 384 500 600", "drag 500 600 662 384", "wait 30");
            Assert.Equal(LevelController.State.Started, State);

            Script.Run(Segment);
            Assert.Equal(LevelController.State.Won, State);
            Assert.Contains("Level complete", Play.Texts);

            // Next tapped twice before the level changes: the next level, not the one after it.
            Script.Run(Next, Next, "wait 60");
            Assert.Equal("L2", LevelController.instance.level.name);
            Script.Run(Play.Circle);
            Assert.Equal(LevelController.State.Won, State);

            Play.Start(data);
            Script.Run(PlayButton, "wait 100");
            Assert.Equal("ScWorldMap", Play.Scene);
            Assert.False(Cinematic_Intro.Instance.IsPlaying);
            Assert.Equal(BT_Level.LvState.Finished, Play.Button("L1").m_State);
            Assert.Equal(BT_Level.LvState.Finished, Play.Button("L2").m_State);
            Assert.Equal(BT_Level.LvState.Open, Play.Button("L3").m_State);
            LevelStatus l2 = ProgressionStatusManager.Instance.Status.chapters.Single(c => c.id == "C1").levels.Single(l => l.id == "L2");
            Assert.True(l2.isWon && l2.star3);
            Assert.Contains("\\\"isWon\\\":true", File.ReadAllText(Path.Combine(data, "data", "profile_auto.json")));

            // L3 from the map, won with its two lines.
            Script.Run(Level3, "wait 60");
            Script.Run(Lines);
            Assert.Equal(LevelController.State.Won, State);
        }

        [Fact]
        public void TargetIsWonOnlyOnceCoveredWhole()
        {
            StartFirstLevel();
            LevelController level = LevelController.instance;
            RlBase segment = level.ruleManager.GetRuleByName("RlLineSegment");
            // A point in the middle of the target splits it in two halves.
            level.ruleManager.GetRuleByName("RlPoint").ExecuteRule(level.elementGraphManager, Point(512, 384));

            segment.ExecuteRule(level.elementGraphManager, Point(362, 384), Point(512, 384));
            Script.Run("wait 30");
            Assert.Equal(LevelController.State.Started, State);
            Assert.NotEmpty(level.elementGraphManager.GetElementsForState(ElementBase.State.Target, ElementBase.State.Target2));

            segment.ExecuteRule(level.elementGraphManager, Point(512, 384), Point(662, 384));
            Script.Run("wait 30");
            Assert.Equal(LevelController.State.Won, State);
        }

        [Fact]
        public void ToolTheLevelLacksDrawsNothing()
        {
            StartFirstLevel();
            Script.Run(Segment);
            Script.Run(Next, "wait 60");
            int count = LevelController.instance.elementGraphManager.GetEltCount();

            // L2 has the circle alone: a straight stroke between its points is no segment.
            Script.Run(Segment);
            Assert.Equal(count, LevelController.instance.elementGraphManager.GetEltCount());
            Assert.Equal(LevelController.State.Started, State);
        }

        [Fact]
        public void StarsComeFromTheMoveCountAndAreKeptOnAWorseReplay()
        {
            StartFirstLevel();
            // L1 and L2 ask for 1 move for three stars, 2 for two: L1 won in one move.
            Script.Run(Segment);
            Assert.Equal(3, Runtime.Draws.Count(d => d.texture == "Star"));

            // L2 with the other circle first: 2 moves, two stars.
            Script.Run(Next, "wait 60");
            Script.Run(OtherCircle);
            Script.Run(Play.Circle);
            Assert.Equal(2, Runtime.Draws.Count(d => d.texture == "Star"));
            Assert.Contains("2 / 2", Play.Texts);
            LevelStatus status = ProgressionStatusManager.Instance.currentLevel;
            Assert.True(status.star2 && !status.star3);

            // Replayed in one move, then in two again: the third star, once earned, stays.
            string[] restart = { "click 992 40", "wait 30", "click 772 180", "wait 60" };
            Script.Run(restart.Concat(Play.Circle).ToArray());
            Assert.Equal(3, Runtime.Draws.Count(d => d.texture == "Star"));
            Script.Run(restart.Concat(OtherCircle).Concat(Play.Circle).ToArray());
            Assert.Equal(2, Runtime.Draws.Count(d => d.texture == "Star"));
            status = ProgressionStatusManager.Instance.currentLevel;
            Assert.True(status.star1 && status.star2 && status.star3);
        }

        static ElementPoint Point(float x, float y) => new ElementPoint(new Vector2(x, y), ElementBase.State.Constructed);
    }
}
