using System.Collections.Generic;
using System.Linq;
using Host;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules building on a level's graph: a toolbar rule as the player picks it, the others by
    /// name, as the help player runs them.
    /// </summary>
    public class RuleTests
    {
        /// <summary>The first level, from the title as a player opens it.</summary>
        static LevelController OpenFirstLevel()
        {
            Play.Start();
            Script.Run("click 512 438", "wait 100", "click 922 714", "wait 30", "click 206 515", "wait 60");
            return LevelController.instance;
        }

        [Fact]
        public void ToolbarLevelIsWonWithTheEquilateralTriangleToolOnItsTwoPoints()
        {
            // EquilTool, chapter 2's second level, reached as a tester does: "openc 1", Play, a swipe up a floor.
            Play.Start();
            Play.Console("openc 1");
            Script.Run("click 512 438", "wait 100", "drag 512 200 512 500 5", "wait 100", "click 457 395", "wait 60");
            LevelController level = LevelController.instance;
            Assert.Equal("EquilTool", level.level.name);
            // The toolbar shows the level's toolbar rules; the equilateral triangle is the last one.
            Assert.Equal(new[] { "Tool5Off", "Tool6Off", "Tool7Off", "Tool8Off" },
                         UnityEngine.StandIn.Runtime.Draws.Select(d => d.texture).Where(t => t != null && t.StartsWith("Tool")));

            // Used once the wrong way round (the triangle away from the target), then right: two moves, two stars.
            Script.Run("click 698 691", "wait 10", "click 612 300", "wait 10", "click 412 300", "wait 30");
            Assert.Equal(LevelController.State.Started, level.state);
            Script.Run("click 698 691", "wait 10", "click 412 300", "wait 10", "click 612 300", "wait 100");
            Assert.Equal(LevelController.State.Won, level.state);
            Assert.Contains("2 / 2", Play.Texts);
            Assert.Equal(2, UnityEngine.StandIn.Runtime.Draws.Count(d => d.texture == "Star"));
            Assert.False(ProgressionStatusManager.Instance.currentLevel.star3);
            Assert.Contains(level.elementGraphManager.GetLPoint(), p => Vector2.Distance(p.m_Pos, new Vector2(512, 473.2f)) < 0.01f);
        }

        [Fact]
        public void SegmentMiddleAndPerpendicularRulesBuildOnTheGraph()
        {
            LevelController level = OpenFirstLevel();
            ElementGraphManager graph = level.elementGraphManager;
            List<ElementPoint> starters = graph.GetLPoint();
            Assert.Equal(2, starters.Count);

            // A middle needs two points: a point and a line give nothing.
            var middleRule = level.ruleManager.GetRuleByName("RlPointMiddle");
            Assert.False(middleRule.ExecuteRule(graph, new List<ElementBase> { starters[0] }));
            Assert.True(middleRule.ExecuteRule(graph, new List<ElementBase> { starters[0], starters[1] }));
            ElementPoint middle = graph.GetLPoint().Single(p => Vector2.Distance(p.m_Pos, new Vector2(512, 384)) < 0.01f);

            // The segment between the two starting points covers the level's target.
            Assert.True(level.ruleManager.GetRuleByName("RlLineSegment").ExecuteRule(graph, new List<ElementBase> { starters[0], starters[1] }));
            var segment = graph.GetFullElements().OfType<ElementLineSegment>().First();
            Assert.Empty(graph.GetElementsForState(ElementBase.State.Target, ElementBase.State.Target2));

            // The perpendicular through the middle of the segment is vertical.
            Assert.True(level.ruleManager.GetRuleByName("RlLinePerp").ExecuteRule(graph, new List<ElementBase> { segment, middle }));
            var perpendicular = graph.GetFullElements().OfType<ElementLine>().Single();
            Assert.Equal(512f, perpendicular.m_P1.x, 2);
            Assert.Equal(512f, perpendicular.m_P2.x, 2);
            Assert.NotEqual(perpendicular.m_P1.y, perpendicular.m_P2.y);
        }

        [Fact]
        public void MediatriceCrossesTheSegmentAtItsMiddleAndAParallelKeepsItsDirection()
        {
            LevelController level = OpenFirstLevel();
            ElementGraphManager graph = level.elementGraphManager;
            List<ElementPoint> starters = graph.GetLPoint();
            level.ruleManager.GetRuleByName("RlLineSegment").ExecuteRule(graph, new List<ElementBase> { starters[0], starters[1] });

            // The mediatrice of the two points is the vertical through (512, 384); where it crosses
            // the segment the graph adds their intersection point.
            Assert.True(level.ruleManager.GetRuleByName("RlLineMed").ExecuteRule(graph, new List<ElementBase> { starters[0], starters[1] }));
            var mediatrice = graph.GetFullElements().OfType<ElementLine>().Single();
            Assert.Equal(512f, mediatrice.m_P1.x, 2);
            Assert.Equal(512f, mediatrice.m_P2.x, 2);
            Assert.Contains(graph.GetLPoint(), p => Vector2.Distance(p.m_Pos, new Vector2(512, 384)) < 0.01f);

            // The parallel to it through the first point is the vertical through that point, which
            // never crosses the mediatrice.
            int points = graph.GetLPoint().Count;
            Assert.True(level.ruleManager.GetRuleByName("RlLinePara").ExecuteRule(graph, new List<ElementBase> { mediatrice, starters[0] }));
            var parallel = graph.GetFullElements().OfType<ElementLine>().Single(l => l != mediatrice);
            Assert.Equal(362f, parallel.m_P1.x, 2);
            Assert.Equal(362f, parallel.m_P2.x, 2);
            Assert.Equal(points, graph.GetLPoint().Count);
        }
    }
}
