using System.Collections.Generic;
using System.Linq;
using Host;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rule classes building on a level's graph, by name, as the help player runs them.</summary>
    public class RuleTests
    {
        [Fact]
        public void SegmentMiddleAndPerpendicularRulesBuildOnTheGraph()
        {
            Play.Start();
            Script.Run("click 512 438", "wait 100", "click 922 714", "wait 30", "click 206 515", "wait 60");
            LevelController level = LevelController.instance;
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
    }
}
