using System.Linq;
using Host;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rules building on a level's graph: a toolbar rule as the player picks it.</summary>
    public class RuleTests
    {
        [Fact]
        public void ToolbarLevelIsWonWithTheEquilateralTriangleToolOnItsTwoPoints()
        {
            // EquilTool, chapter 2's second level, reached as a tester does: "openc 1", Play, a swipe up a floor.
            Play.OpenFloor(1, 1, "click 457 395");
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
    }
}
