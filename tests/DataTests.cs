/*
 * Reads a level from JSON text into a Level, checks its fields, then writes it back and reads that
 * again to compare the data. Also feeds the translation-table parser comment lines, a blank line
 * and a line without '='.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Localization;
using Xunit;

namespace Tests
{
    /// <summary>The level files and translation tables the game reads.</summary>
    public class DataTests
    {
        /// <summary>
        /// Two starter points and a target segment joining their positions; the x of 700.5 checks
        /// that fractional coordinates are kept as floats.
        /// </summary>
        const string LevelText = @"{
            ""m_Name"": ""L1"", ""m_Difficulty"": 2, ""m_NbMovesMin1"": 1, ""m_NbMovesMin2"": 3,
            ""m_LActiveTool"": [""Segment""], ""m_StartInputMode"": ""Rule"", ""m_ZoomAngle"": 0.5,
            ""m_LStartingElt"": [
                { ""m_Name"": ""ElementPoint"", ""m_State"": ""Starter"", ""m_Pos"": { ""x"": 300, ""y"": 400 } },
                { ""m_Name"": ""ElementPoint"", ""m_State"": ""Starter"", ""m_Pos"": { ""x"": 700.5, ""y"": 400 } },
                { ""m_Name"": ""ElementLineSegment"", ""m_State"": ""Target"", ""m_P1"": { ""x"": 300, ""y"": 400 }, ""m_P2"": { ""x"": 700.5, ""y"": 400 } }
            ] }";

        [Fact]
        public void LevelReadFromJsonIsWrittenBackTheSame()
        {
            var level = new Level().Deserialize((Dictionary<string, object>)Json.Deserialize(LevelText));

            Assert.Equal("L1", level.name);
            Assert.Equal(new List<string> { "Segment" }, level.tools);
            Assert.Equal(3, level.elements.Count);
            var segment = Assert.IsType<ElementLineSegment>(level.elements[2]);
            Assert.Equal(ElementBase.State.Target, segment.GetState());
            Assert.Equal(700.5f, segment.m_P2.x);
            // A missing optional field keeps the level's own default, a present one is read.
            Assert.Equal(1f, level.zoomStart);
            Assert.Equal(0.5f, level.zoomAngle);

            // Comparing the JSON of both levels' GetData shows any field that Serialize drops or
            // changes.
            var again = new Level().Deserialize((Dictionary<string, object>)Json.Deserialize(level.Serialize()));
            Assert.Equal(Json.Serialize(level.GetData()), Json.Serialize(again.GetData()));
        }

        [Fact]
        public void TranslationTableSkipsCommentsAndKeepsEqualsInValues()
        {
            // The '#' line, the '//' line, the blank line and "broken line" (which has no '=')
            // give no entry, so two remain. A line is split at its first '=' only, and the escaped
            // \n becomes a real newline.
            var table = TranslationParser.parse("# comment\n// other\n\nIntro.Play=Play\nbroken line\nA.B=x=y\\nz\n");

            Assert.Equal(2, table.Count);
            Assert.Equal("Play", table["Intro.Play"]);
            Assert.Equal("x=y\nz", table["A.B"]);
        }
    }
}
