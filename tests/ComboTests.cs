using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Menus;
using TalreLin.Geometry.Menus.Play;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static TalreLin.Geometry.Core.Combos.ComboGoalManager;

namespace Tests
{
    /// <summary>
    /// Chapter 3's combo levels, played as a tester reaches them: the debug console's "openc" code on
    /// the title, two swipes up the tower, a level button. L6 teaches drawing a triangle; EquilAngle
    /// teaches turning a triangle equilateral by tapping its three 60° angles; L7 asks for both.
    /// </summary>
    public class ComboTests
    {
        // GUI positions: the level buttons of the third floor, the help button, the back and restart
        // popups' answers, the angles of L7's triangle.
        const string Level6 = "click 293 472", EquilAngle = "click 457 395", Level7 = "click 621 318", Help = "click 512 38", NextRule = "click 391 169";
        const string Back = "click 32 54", BackNo = "click 252 194", Restart = "click 992 40", RestartYes = "click 772 180";
        static readonly string[] Angles = { "click 442 318", "wait 5", "click 582 318", "wait 5", "click 512 438", "wait 60" };

        /// <summary>L6's triangle and L7's, each drawn round from its first corner.</summary>
        static readonly string[] Triangle6 = Play.Stroke((362, 450), (662, 450), (462, 250), (362, 450));
        static readonly string[] Triangle7 = Play.Stroke((412, 300), (612, 300), (512, 473), (412, 300));

        /// <summary>The console opened by its tap sequence on the title, "openc N", Play, then two swipes up to the third floor.</summary>
        static void OpenChapter3(int openc, string level)
        {
            Play.OpenFloor(openc, 2, level);
            Assert.Equal("ScPlayLevel", Play.Scene);
            // The goals' bubbles come in, then the input is let go.
            Until(() => !ComboManager.instance.inputManager.blockInput);
        }

        static LevelController Level => LevelController.instance;

        /// <summary>Frames run until the effects have played out and the condition holds.</summary>
        static void Until(Func<bool> condition, int frames = 300) => Assert.True(Game.Run(condition, frames));

        /// <summary>L7's triangle drawn, then the wait while its goal's effect plays and holds the input.</summary>
        static void DrawTriangle7()
        {
            Script.Run(Triangle7);
            Until(() => Goal(ComboType.Tri).m_State == GoalState.Won && !ComboManager.instance.inputManager.blockInput);
        }

        static ComboGoal Goal(ComboType type) => ComboManager.instance.goalManager.comboGoals.Single(g => g.descriptor.type == type);

        static List<ElementShapeBase> Shapes => Level.elementGraphManager.GetElementFromType<ElementShapeBase>();

        [Fact]
        public void TutorialShowsTheTriangleDrawnThenThePlayerDrawsItAndWins()
        {
            OpenChapter3(1, Level6);
            Assert.Equal("L6", Level.level.name);

            // The demonstration: the hand draws the triangle while the player's input is held.
            var tutorial = ((ScPlayLevel)ScBase.m_ScBaseInst).tutorialManager;
            Until(() => tutorial.currentTutorial != null && !tutorial.currentTutorial.CanBeInterrupted());
            Assert.True(ComboManager.instance.inputManager.blockInput);
            Until(() => Play.Texts.Contains("Your turn!"), 600);
            Assert.Empty(Shapes);
            Assert.Equal(LevelController.State.Started, Level.state);

            Script.Run(Triangle6);
            Until(() => Play.Texts.Contains("Bravo!"));
            Assert.IsType<ElementShapeTriBase>(Assert.Single(Shapes));
            Until(() => Level.state == LevelController.State.Won);
            Assert.Equal(GoalState.Won, Goal(ComboType.Tri).m_State);
        }

        [Fact]
        public void SecondTutorialTapsTheAnglesThenPutsThePlainTriangleBackForThePlayer()
        {
            OpenChapter3(2, EquilAngle);
            Assert.Equal("EquilAngle", Level.level.name);

            // The demonstration taps the triangle's angles itself, which turns it equilateral, then
            // puts the plain triangle back.
            var tutorial = ((ScPlayLevel)ScBase.m_ScBaseInst).tutorialManager;
            Until(() => tutorial.currentTutorial != null && !tutorial.currentTutorial.CanBeInterrupted());
            Assert.True(ComboManager.instance.inputManager.blockInput);
            Until(() => Shapes.Any(s => s is ElementShapeTriEquil), 600);
            Until(() => Play.Texts.Contains("Your turn!"), 600);
            Assert.IsType<ElementShapeTriBase>(Assert.Single(Shapes));
            Assert.Equal(LevelController.State.Started, Level.state);
        }

        [Fact]
        public void ComboLevelIsWonByDrawingItsTriangleThenTappingTheThreeAngles()
        {
            OpenChapter3(2, Level7);
            Assert.Equal("L7", Level.level.name);

            DrawTriangle7();
            Assert.Equal(GoalState.Open, Goal(ComboType.TriEquil).m_State);
            Assert.Equal(LevelController.State.Started, Level.state);

            // A tapped angle flashes a lightning beam from the triangle to it.
            Script.Run(Angles.Take(2).ToArray());
            Assert.Contains(Runtime.Draws, d => d.texture == "lightning5");
            Script.Run(Angles.Skip(2).ToArray());
            Until(() => Level.state == LevelController.State.Won);
            Assert.IsType<ElementShapeTriEquil>(Assert.Single(Shapes));
            Assert.Equal(GoalState.Won, Goal(ComboType.TriEquil).m_State);
        }

        [Fact]
        public void HelpShowsTheNextRuleOfTheRecordedSolution()
        {
            OpenChapter3(2, Level7);

            // Nothing drawn yet: the record's first step, the triangle drawn through its points.
            Script.Run(Help, "wait 10", NextRule, "wait 30");
            Assert.True(Level.Polydex.IsOpened());
            Assert.Contains("Triangle of 3 points", Play.Texts);
            Script.Run("key Escape", "wait 10");
            Assert.False(Level.Polydex.IsOpened());
        }

        [Fact]
        public void BackPopupAnsweredNoGoesOnAndRestartAnsweredYesStartsTheLevelAgain()
        {
            OpenChapter3(2, Level7);

            Script.Run(Back, "wait 30");
            Assert.Contains("Back to the map?", Play.Texts);
            Script.Run(BackNo, "wait 30");
            Assert.DoesNotContain("Back to the map?", Play.Texts);
            Assert.Equal("ScPlayLevel", Play.Scene);

            DrawTriangle7();

            Script.Run(Restart, "wait 30");
            Assert.Contains("Restart the level?", Play.Texts);
            Script.Run(RestartYes, "wait 60");
            Until(() => !ComboManager.instance.inputManager.blockInput);
            Assert.Equal("L7", Level.level.name);
            Assert.Empty(Shapes);
            Assert.Equal(GoalState.Open, Goal(ComboType.Tri).m_State);
            Assert.Equal(2, Play.Output.Count(o => o == "scene ScPlayLevel"));
        }

        [Fact]
        public void CombosOnAShapeThatDoesNotAllowThemChangeNothing()
        {
            OpenChapter3(2, Level7);
            int count = Level.elementGraphManager.GetEltCount();

            // The angles tapped with no triangle to turn equilateral.
            Script.Run(Angles);
            Assert.Empty(Shapes);
            Assert.Equal(count, Level.elementGraphManager.GetEltCount());

            // A double tap on a plain triangle: it has no reciprocal to break it into.
            DrawTriangle7();
            count = Level.elementGraphManager.GetEltCount();
            Script.Run("click 512 360", "wait 5", "click 512 360", "wait 60");
            Assert.IsType<ElementShapeTriBase>(Assert.Single(Shapes));
            Assert.Equal(count, Level.elementGraphManager.GetEltCount());
            Assert.Equal(GoalState.Open, Goal(ComboType.TriEquil).m_State);
        }

        [Fact]
        public void GoalCountsAShapeOnceAndOnlyForItsOwnGroup()
        {
            OpenChapter3(2, Level7);
            ComboGoalManager goals = ComboManager.instance.goalManager;

            // Met once: the same triangle drawn again, or another one, adds nothing to a full goal.
            DrawTriangle7();
            Script.Run(Triangle7);
            goals.ComputeGoalComplete(Triangle(2), 1, false);
            Script.Run("wait 60");
            Assert.Equal(1, Goal(ComboType.Tri).descriptor.crtNb);

            // Two triangle goals of groups 1 and 2: a triangle of group 2 meets the second one only.
            goals.InitGoal(new List<ComboDescriptor> { new ComboDescriptor(ComboType.Tri, 1, 1), new ComboDescriptor(ComboType.Tri, 1, 2) });
            goals.ComputeGoalComplete(Triangle(2), 1, false);
            Script.Run("wait 30");
            Assert.Equal(new[] { GoalState.Open, GoalState.Won }, goals.comboGoals.Select(g => g.m_State));
            Assert.Equal(new[] { 0, 1 }, goals.comboGoals.Select(g => g.descriptor.crtNb));

            // An angle goal is met by an angle of any value.
            goals.InitGoal(new List<ComboDescriptor> { new ComboDescriptor(ComboType.Angle, 1, -1) });
            goals.ComputeGoalComplete(new ElementAngle60(new Vector2(650, 300), new Vector2(850, 300), new Vector2(750, 127), ElementBase.State.Constructed), 1, false);
            Script.Run("wait 30");
            Assert.Equal(GoalState.Won, Assert.Single(goals.comboGoals).m_State);
        }

        /// <summary>A triangle of the group given, beside L7's.</summary>
        static ElementShapeTriBase Triangle(int group)
        {
            var triangle = new ElementShapeTriBase(new Vector2(650, 300), new Vector2(850, 300), new Vector2(750, 450), ElementBase.State.Constructed);
            triangle.SetGroupID(group);
            return triangle;
        }
    }
}
