using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The level editor and the chapter edition, played as the editor runs them: the developer menu
    /// reached from the title (debug console code "prod"), files written under a copy of the data.
    /// </summary>
    public class EditorTests : IDisposable
    {
        readonly string m_DataPath = Path.Combine(Path.GetTempPath(), "geometry-editor-" + Guid.NewGuid().ToString("N"));

        public EditorTests()
        {
            Application.isEditor = true;
            Game.UseDataPath(m_DataPath);
        }

        public void Dispose()
        {
            Application.isEditor = false;
            Application.dataPath = null;
            Directory.Delete(m_DataPath, true);
        }

        string LevelFile(string name) => Path.Combine(m_DataPath, "Resources", "LD", "Level", name + ".txt");

        static LevelController Controller => LevelController.instance;

        /// <summary>Backspaces enough to empty a field, then types the text.</summary>
        static string[] Retype(string text) => Enumerable.Repeat("key Backspace", 10).Append("type " + text).ToArray();

        /// <summary>From the title: the console's tap sequence, "prod", then a developer menu button.</summary>
        static void OpenFromDevMenu(string button)
        {
            Play.Console("prod");
            Assert.Contains("ScEditor", Play.Texts);
            Script.Run(button, "wait 100");
        }

        /// <summary>In the editor: the draw mode, two points and the segment between them.</summary>
        static void DrawSegment()
        {
            Script.Run("click 949 613", "click 949 613", "click 400 400", "click 600 400", "wait 5", "drag 400 400 600 400 20", "wait 10");
        }

        [Fact]
        public void LevelBuiltInTheEditorIsSavedLoadedBackAndPlayed()
        {
            Play.Start();
            OpenFromDevMenu("click 150 290");
            Assert.Equal("ScEditor", Play.Scene);
            // The help button opens its popup, then closes it.
            Script.Run("click 512 38", "wait 10");
            Assert.Contains("Next rule", Play.Texts);
            Script.Run("click 512 38", "wait 10");
            Assert.DoesNotContain("Next rule", Play.Texts);

            DrawSegment();
            // A stray point, every element a starter, the segment a target, the stray point deleted.
            Script.Run("click 500 550", "wait 5", "click 65 307", "click 65 367", "click 455 367", "click 65 307",
                       "click 75 269", "click 140 300", "click 140 419", "click 225 419", "click 140 449", "click 375 449", "click 75 269");
            Assert.Equal(2, Controller.elementGraphManager.GetLPoint().Count);
            // The info layer; Combo mode shows the goals (one added, then removed); Button mode the undo buttons.
            Script.Run("click 65 307", "click 65 337", "click 65 307", "click 461 449", "click 985 535");
            Assert.Contains("1 Length -1", Play.Texts);
            // Undo takes the deletion back: the stray point returns.
            Script.Run("click 910 535", "click 461 449", "click 790 57");
            Assert.Equal(3, Controller.elementGraphManager.GetLPoint().Count);
            Script.Run("click 880 57");
            Assert.Equal(2, Controller.elementGraphManager.GetLPoint().Count);
            // Back to Rule mode, the Segment tool and the Tri combo on; tried, it starts at no move.
            Script.Run("click 461 449", "click 323 38", "click 323 128", "click 323 38", "click 863 38", "click 863 158", "click 863 38", "click 1000 645", "wait 10");
            Assert.Contains("0 / 1", Play.Texts);
            Script.Run("drag 400 400 600 400 20", "wait 60");
            Assert.Contains("1 / 1", Play.Texts);
            // Back to the editor, the level named and saved.
            Script.Run(new[] { "click 1000 645", "wait 10", "click 562 737" }.Concat(Retype("Seg7")).Append("click 410 737").ToArray());

            Level saved = LevelBank.LoadLevel("LD/Level/Seg7");
            Assert.Equal(new List<string> { "Segment" }, saved.tools);
            Assert.Equal(new List<string> { "Tri" }, saved.combos);
            Assert.Equal(LevelController.InputMode.Rule, saved.inputMode);
            Assert.Equal(new[] { ElementBase.State.Starter, ElementBase.State.Starter, ElementBase.State.Starter },
                         saved.elements.Select(e => e.GetState()));
            Assert.Contains("{\"m_Name\":\"ElementLineSegment\",\"m_State\":\"Target\"", File.ReadAllText(LevelFile("Seg7")));
            // A rule spell written in the file, which the editor has no list of.
            File.WriteAllText(LevelFile("Seg7"), File.ReadAllText(LevelFile("Seg7")).Replace("\"m_LActiveRuleSpells\":[]", "\"m_LActiveRuleSpells\":[\"Spell1\"]"));

            // Loaded back into a fresh editor, then tried: drawing the segment wins.
            Script.Run(new[] { "click 512 707" }.Concat(Retype("Seg7")).Concat(new[] { "click 410 707", "wait 100" }).ToArray());
            Assert.Equal(2, Play.Output.Count(o => o == "scene ScEditor"));
            Assert.Equal("Seg7", Controller.level.name);
            Script.Run("click 1000 645", "wait 10");
            Assert.Equal(LevelController.Mode.Play, Controller.mode);
            Assert.Equal(LevelController.State.Started, Controller.state);
            Script.Run("drag 400 400 600 400 20", "wait 60");
            Assert.Equal(LevelController.State.Won, Controller.state);
            Script.Run("click 1000 645", "wait 10");
            Assert.Equal(LevelController.Mode.Editor, Controller.mode);
            Assert.Equal(3, Controller.elementGraphManager.GetEltCount());
            // Saved again after the test, over the file: the toggles are still those of the level.
            Script.Run("click 410 737", "click 637 399");
            saved = LevelBank.LoadLevel("LD/Level/Seg7");
            Assert.Equal(new List<string> { "Segment" }, saved.tools);
            Assert.Equal(new List<string> { "Tri" }, saved.combos);
            Assert.Equal(new List<string> { "Spell1" }, saved.ruleSpells);
            Script.Run("click 984 40", "wait 10");
            Assert.Equal("ScChapterEdition", Play.Scene);
            Assert.Contains("Seg7", Play.Texts);
        }

        [Fact]
        public void ChapterEditionSavesAChapterAndBooksHoldingItWhichTheNextStartPlays()
        {
            File.WriteAllText(LevelFile("Seg7"), File.ReadAllText(LevelFile("L1")).Replace("\"L1\"", "\"Seg7\""));
            Play.Start();
            OpenFromDevMenu("click 150 350");
            Assert.Equal("ScChapterEdition", Play.Scene);

            // A new chapter, Seg7 added to it, applied.
            // The new chapter comes last in the row of chapters, scrolled into view and chosen by its label.
            Script.Run(new[] { "click 440 54", "click 102 384", "click 102 409" }.Concat(Retype("Cap7"))
                       .Concat(new[] { "click 102 434", "wait 2", "drag 900 222 100 222 20" }).ToArray());
            Rect cap7 = UnityEngine.StandIn.Runtime.Draws.Last(d => d.text == "Cap7").rect;
            Script.Run(new[] { $"click {(int)cap7.center.x} {(int)cap7.y}", "click 410 422", "click 410 447", "click 560 447" }
                       .Concat(Retype("Seg7")).Concat(new[] { "click 710 447", "wait 2", "click 768 653", "wait 2" }).ToArray());
            // A new book, the chapter added to it, applied.
            Script.Run(new[] { "click 220 54", "click 102 384", "click 102 409" }.Concat(Retype("Book4"))
                       .Concat(new[] { "click 102 434", "wait 2", "click 782 222", "click 410 422", "click 410 447", "click 560 447" })
                       .Concat(Retype("Cap7")).Concat(new[] { "click 710 447", "wait 2", "click 768 653", "wait 2" }).ToArray());

            // The game reads them back: the book, its chapter, the chapter's level.
            BookBank.Instance.Load("LD/Book");
            Book book = BookBank.Instance.GetBook("Book4");
            Assert.Equal(new List<string> { "Cap7" }, book.chapterNames);
            LevelManager.Instance.SetBookAndLoadChapters(book);
            Level level = LevelManager.Instance.GetLevelsFromChapter(ChapterBank.Instance.GetChapter("Cap7")).Single();
            Assert.Equal("Seg7", level.name);
            Assert.Equal(3, level.elements.Count);

            // The shipped book 1 (Normal), the chapter added at its end, applied: its own file is rewritten.
            Script.Run(new[] { "click 302 222", "click 410 422", "click 410 647", "click 560 647" }.Concat(Retype("Cap7"))
                       .Concat(new[] { "click 710 647", "wait 2", "click 768 653", "wait 2" }).ToArray());
            Assert.Equal(new[] { "Book0", "Book1", "Book2", "Book3", "Book4" },
                         Directory.GetFiles(Path.Combine(m_DataPath, "Resources", "LD", "Book")).Select(Path.GetFileNameWithoutExtension).OrderBy(n => n));
            Assert.EndsWith("\"C8\",\"Cap7\"]}", File.ReadAllText(Path.Combine(m_DataPath, "Resources", "LD", "Book", "Book1.txt")));

            Script.Run("click 40 40", "wait 200");
            Assert.Equal("Intro", Play.Scene);

            // The next start plays it: the title's Play takes book 1, now ending on Cap7.
            Play.Start();
            Script.Run("click 512 438", "wait 100");
            Assert.Equal("ScWorldMap", Play.Scene);
            Assert.Equal("Book1", LevelManager.Instance.currentBook.name);
            Assert.Equal("Cap7", LevelManager.Instance.currentBook.chapterNames.Last());
        }

        [Fact]
        public void UndoStopsAtTheFirstStepAndANewActionDropsTheRedo()
        {
            Play.Start();
            OpenFromDevMenu("click 150 290");
            Script.Run("click 949 613", "click 949 613", "click 300 300", "click 500 300", "click 700 300", "click 500 500", "wait 5");
            UndoManager undo = Controller.undoManager;
            ElementGraphManager graph = Controller.elementGraphManager;
            // A deletion is a step, as the selector's Delete button records it.
            void Delete(int i) { graph.RemoveElt(graph.GetLPoint()[i], true); undo.AddNewEvent(); }

            Delete(3);
            Delete(2);
            undo.Undo();
            Assert.Equal(3, graph.GetLPoint().Count);
            // Each point drawn is a step too: past the deletions, undo takes the last one drawn away.
            undo.Undo();
            undo.Undo();
            Assert.Equal(3, graph.GetLPoint().Count);
            for (int i = 0; i < 4; i++) undo.Undo();
            // Past the first step the board stays as the editor opened it.
            Assert.Equal(0, undo.m_CurrentIndex);
            Assert.Equal(0, graph.GetEltCount());
            undo.Redo();
            Assert.Equal(1, graph.GetLPoint().Count);

            // A new action after an undo drops the undone step: redo has nothing left to do.
            Delete(0);
            undo.Redo();
            Assert.Equal(0, graph.GetLPoint().Count);
            undo.Undo();
            Assert.Equal(1, graph.GetLPoint().Count);
        }

        [Fact]
        public void TriedWithTheHalfLineToolAloneAStrokeThroughBothPointsDrawsNoFullLine()
        {
            Play.Start();
            OpenFromDevMenu("click 150 290");
            // Two points made starters, the HalfLine tool alone switched on, tried.
            Script.Run("click 949 613", "click 949 613", "click 400 400", "click 600 400", "wait 5",
                       "click 65 307", "click 65 367", "click 455 367", "click 65 307",
                       "click 65 307", "click 65 337", "click 65 307", "click 323 38", "click 323 158", "click 323 38",
                       "click 1000 645", "wait 10");
            Assert.Equal(new List<string> { "HalfLine" }, Controller.level.tools);
            // From beyond one point to beyond the other: a full line, which the level does not offer.
            Script.Run("drag 300 400 700 400 20", "wait 30");
            Assert.Empty(Controller.elementGraphManager.GetLSubEltFromCargo());
            // From the first point to beyond the second: the half line.
            Script.Run("drag 400 400 700 400 20", "wait 30");
            Assert.Equal(1, ((ElementCargoLine)Controller.elementGraphManager.GetLCargo().Single()).GetNbHalfLine());
        }

        [Fact]
        public void LengthToEquilTakesNoSegmentTwice()
        {
            Play.Start();
            OpenFromDevMenu("click 150 290");
            DrawSegment();
            // The rules menu's length tools: Create Length on the segment, then Length To Equil (on the
            // category's second page) with the segment tapped three times: no triangle is made of it.
            Script.Run("click 65 307", "click 65 397", "click 195 397", "click 195 457", "wait 20", "click 500 400", "wait 20");
            Assert.Single(LevelController.GetEltLengthMgr().m_LEltLength);
            Script.Run("click 195 397", "click 195 577", "click 195 547", "wait 20",
                       "click 500 400", "wait 10", "click 500 400", "wait 10", "click 500 400", "wait 30");
            Assert.Empty(Controller.elementGraphManager.GetElementFromType<ElementShapeBase>());
        }

        [Fact]
        public void CopyLengthGivesAParallelSegmentOfTheSameLengthItsGroupAndEquilToLengthIsListed()
        {
            Play.Start();
            OpenFromDevMenu("click 150 290");
            DrawSegment();
            Script.Run("click 400 500", "click 600 500", "wait 5", "drag 400 500 600 500 20", "wait 10");
            // Create Length on the first segment, then Copy Length from it to the one below.
            Script.Run("click 65 307", "click 65 397", "click 195 397", "click 195 457", "wait 20", "click 500 400", "wait 20",
                       "click 195 397", "click 195 487", "wait 20", "click 500 400", "wait 10", "click 500 500", "wait 30");
            var lengths = LevelController.GetEltLengthMgr().m_LEltLength;
            Assert.Equal(2, lengths.Count);
            Assert.Equal(lengths[0].m_GroupID, lengths[1].m_GroupID);
            // The length tools' last page.
            Script.Run("click 195 397", "click 195 577", "click 195 577");
            Assert.Contains("Equil To Length", Play.Texts);
        }

        [Fact]
        public void SavingOverALevelAsksFirst()
        {
            Play.Start();
            OpenFromDevMenu("click 150 290");
            DrawSegment();
            Script.Run(new[] { "click 562 737" }.Concat(Retype("Seg7")).Append("click 410 737").ToArray());
            string first = File.ReadAllText(LevelFile("Seg7"));

            // The same name again: the overwrite prompt; Cancel keeps the file, Yes writes it.
            Script.Run("click 500 550", "wait 5", "click 949 613", "click 410 737");
            Assert.Contains("File already exists. Overwrite?", Play.Texts);
            Script.Run("click 692 399");
            Assert.DoesNotContain("File already exists. Overwrite?", Play.Texts);
            Assert.Equal(first, File.ReadAllText(LevelFile("Seg7")));
            Script.Run("click 410 737", "click 637 399");
            Assert.Equal(3, LevelBank.LoadLevel("LD/Level/Seg7").elements.Count(e => e is ElementPoint));
        }
    }
}
