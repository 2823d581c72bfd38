/*
 * Starts the game through Play.Start and drives it with scripted clicks, keys and console codes,
 * then checks what comes back: screen texts, logged lines, analytics events, playing sounds and
 * scene state. Each Start installs a log handler that appends every logged line to m_Log, and the
 * logger assertions read from that list. Some tests change the UI culture, the working directory
 * or the editor flag. Dispose puts all three back so the next test starts the same way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Host;
using TalreLin.Analytics;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Debugging;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Logging;
using TalreLin.Geometry.Menus;
using TalreLin.Geometry.Menus.Intro;
using TalreLin.Geometry.Menus.World;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Logger = TalreLin.Geometry.Logging.Logger;

namespace Tests
{
    /// <summary>
    /// Languages, logging, analytics, ambient sound and the developer's tools (the debug console,
    /// its panel and keys, the test and screenshot scenes), from the title as a user reaches them.
    /// </summary>
    public class LangTests : IDisposable
    {
        /// <summary>
        /// Screen positions of the title's Play button, the intro's skip button and the first
        /// level's button on the world map.
        /// </summary>
        const string PlayButton = "click 512 438", SkipIntro = "click 922 714", Level1 = "click 206 515";

        /// <summary>
        /// Field initializers run for each test instance, so these hold the culture and directory
        /// as they were before the test changed them.
        /// </summary>
        readonly CultureInfo m_Culture = CultureInfo.CurrentUICulture;
        readonly string m_Dir = Directory.GetCurrentDirectory();
        readonly List<string> m_Log = new List<string>();

        public void Dispose()
        {
            CultureInfo.CurrentUICulture = m_Culture;
            Directory.SetCurrentDirectory(m_Dir);
            Application.isEditor = false;
        }

        /// <summary>Starts the game and records the lines of its log.</summary>
        string Start(string data = null)
        {
            data = Play.Start(data);
            // Each line is stored as its log type, a space and the message, for example "Warning
            // invalid command nosuch".
            Runtime.LogHandler = (type, message) => m_Log.Add(type + " " + message);
            Script.Run("wait 2");
            return data;
        }

        /// <summary>
        /// Each playing sound as one line with its name, volume and whether it loops, such as
        /// "sound atmo_rain vol 0.20 loop".
        /// </summary>
        static string[] Sounds => ScreenText.Sounds().ToArray();

        [Fact]
        public void TextsFollowTheMachinesLanguage()
        {
            // The language is chosen at start from the UI culture. The invariant culture gives
            // English, and after a restart fr-FR gives French.
            CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            Start();
            Assert.Contains("Play", Play.Texts);

            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            Start();
            Assert.Contains("Jouer", Play.Texts);
            Script.Run("click 970 714", "wait 60");
            Assert.Contains("Langue", Play.Texts);
            Assert.Contains("Français", Play.Texts);
        }

        [Fact]
        public void UnknownKeyAndMissingTableGiveTheKeyBack()
        {
            Start();
            // An unknown key comes back unchanged.
            Assert.Equal("No.Such.Key", TextManager.Get("No.Such.Key"));
            AppStatusManager.SetCurrentLanguage(TextManager.Language.French);
            Assert.Equal("Jouer", TextManager.Get("Play"));
            // German has no table: an empty one.
            AppStatusManager.SetCurrentLanguage(TextManager.Language.German);
            // German has no entries, so Get("Play") returns the key itself, which is also the
            // English text.
            Assert.Empty(TextManager.m_Inst.GetDictionary(TextManager.Language.German));
            Assert.Equal("Play", TextManager.Get("Play"));
        }

        [Fact]
        public void TitleLoggerWritesTimedDebugLines()
        {
            Start();
            // The logger is a private instance field declared on ScBase, read by reflection from
            // the title's ScIntro object.
            var logger = (Logger)typeof(ScBase).GetField("logger", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UnityEngine.Object.FindObjectOfType<ScIntro>());
            logger.Debug("Loading scene: {0}", "ScWorldMap");
            // The expected line has the log type, the time in seconds with three decimals, then
            // tab-separated level, class name and formatted message.
            Assert.Matches(new Regex(@"^Log \d+\.\d{3}\tDEBUG:\tScIntro: Loading scene: ScWorldMap$"), m_Log.Last());
        }

        [Fact]
        public void LoggersWriteAtTheirLevelAndAbove()
        {
            Start();
            Logger logger = LogManager.getLogger(typeof(ScIntro));
            logger.Debug("d");
            logger.Info("i");
            logger.Warn("w");
            logger.Error("e {0}", 1);
            logger.SetLevel(LogLevel.Warning);
            logger.Info("i");
            logger.Warn("w");
            logger.SetLevel(LogLevel.None);
            logger.Error("e");
            // At the default level only Error passes, giving "e 1". After SetLevel(Warning), Info
            // is dropped and Warn is kept. At None even Error is dropped. Split at the first tab
            // removes the type and time.
            Assert.Equal(new[] { "ERROR:\tScIntro: e 1", "WARN:\tScIntro: w" }, m_Log.Where(l => l.Contains("ScIntro:")).Select(l => l.Split('\t', 2)[1]));

            // With the engine's log off, the lines go to the console.
            LogManager.UnityLogging = false;
            var output = new StringWriter();
            TextWriter stdout = System.Console.Out;
            System.Console.SetOut(output);
            // Console output is restored in finally, so a throwing call cannot leave it redirected
            // for later tests.
            try { LogManager.getLogger("Console").Error("e"); }
            finally { System.Console.SetOut(stdout); }
            Assert.EndsWith("\tERROR:\tConsole: e" + Environment.NewLine, output.ToString());
        }

        [Fact]
        public void LevelStartAndCompletionReachAnalytics()
        {
            Start();
            // Events from start-up are cleared, so only the level's own events are counted.
            AnalyticsHelper.Events.Clear();
            // The drag draws the first level's segment, which completes it.
            Script.Run(PlayButton, "wait 100", SkipIntro, "wait 30", Level1, "wait 60", "drag 362 384 662 384", "wait 100");

            // Both events name the same level, and the user property counts one completed level.
            Assert.Equal(new[] { "Start Level", "Complete Level" }, AnalyticsHelper.Events.Select(e => e.Name));
            foreach (AnalyticsEvent e in AnalyticsHelper.Events)
            {
                Assert.Equal("L1", e.Parameters["level_name"]);
                Assert.Equal(0, e.Parameters["level_index"]);
                Assert.Equal("Normal", e.Parameters["level_difficulty"]);
            }
            Assert.Equal(1, AnalyticsHelper.UserProperties["levels_completed"]);
        }

        [Fact]
        public void AmbientSoundFollowsTheWeatherIntoTheLevelAndStopsOnTheTitle()
        {
            Start();
            Script.Run(PlayButton, "wait 100");
            // The intro is silent; once skipped, the map starts in the rain (8 s), without music.
            Assert.DoesNotContain(Sounds, s => s.Contains("atmo"));
            Script.Run(SkipIntro, "wait 30");
            // An exact match: the rain is the only sound, with no music.
            Assert.Equal(new[] { "sound atmo_rain vol 0.20 loop" }, Sounds);

            // Then the evening: the floor's loop faded in, and its music.
            Script.Run("wait 240");
            // Sorted so the check does not depend on which sound started first.
            Assert.Equal(new[] { "sound atmo_RDC vol 0.50 loop", "sound Transience-m vol 0.50 loop" }, Sounds.OrderBy(s => s));

            // In a level the loop goes on lower, the music as it was.
            Script.Run(Level1, "wait 60");
            // The ambient loop drops from 0.50 to 0.20 inside the level.
            Assert.Contains("sound atmo_RDC vol 0.20 loop", Sounds);
            Assert.Contains("sound Transience-m vol 0.50 loop", Sounds);

            // Back to the map, whose intro plays again (the level is not won): the ambience stops.
            Script.Run("click 32 54", "wait 30", "click 132 194", "wait 100");
            Assert.True(Cinematic_Intro.Instance.IsPlaying);
            Assert.DoesNotContain(Sounds, s => s.Contains("atmo") || s.Contains("Transience"));
        }

        [Fact]
        public void ConsoleCodesOpenChaptersAndWinALevelAWrongOneDoesNothing()
        {
            Start();
            // An unknown code only logs a warning. The chapter limit stays at -1, and the
            // console's text field is closed.
            Play.Console("nosuch");
            Assert.Contains(m_Log, l => l == "Warning invalid command nosuch");
            Assert.Equal(-1, ScWorldMap.m_ChapMinHack);
            Assert.DoesNotContain(Runtime.Draws, d => d.kind == "TextField");

            // Chapter 0 counted as won: no intro, its levels finished, the next chapter open.
            Play.Console("openc 0", 6);
            Script.Run(PlayButton, "wait 100");
            Assert.Equal("ScWorldMap", Play.Scene);
            BT_Level[] buttons = UnityEngine.Object.FindObjectsOfType<BT_Level>();
            Assert.Equal(BT_Level.LvState.Finished, buttons.Single(b => b.m_LvlStat.id == "L3").m_State);
            Assert.Equal(BT_Level.LvState.Open, buttons.Single(b => b.m_LvlStat.id == "L4").m_State);

            Script.Run(Level1, "wait 60");
            // "winner" wins the level that is open, without any drawing.
            Play.Console("winner");
            Script.Run("wait 30");
            Assert.Equal(LevelController.State.Won, LevelController.instance.state);
        }

        [Fact]
        public void DebugPanelListsTheCodesAndChangesTheBook()
        {
            Start();
            Play.Console("help");
            // "help" shows the list of codes, and the button at 25 743 closes it.
            Assert.Contains("openc : OpenC [n] : Open until Chap N", Play.Texts);
            Script.Run("click 25 743", "wait 2");
            Assert.DoesNotContain("Command list", Play.Texts);

            // Four backspaces erase "help" from the field. The debug panel freezes the scene while
            // it is open.
            Play.Console("debug", 4);
            Assert.True(ScBase.m_ScBaseInst.m_IsFrozen);
            // The book field is emptied, "Book2" is typed, and the button beside the field applies
            // it.
            Script.Run(new[] { "click 202 179" }.Concat(Enumerable.Repeat("key Backspace", 7)).Concat(new[] { "type Book2", "click 327 179", "wait 2" }).ToArray());
            Assert.Equal("Book2", LevelManager.Instance.currentBook.name);
            // An unknown book leaves it.
            Script.Run(new[] { "click 202 179" }.Concat(Enumerable.Repeat("key Backspace", 5)).Concat(new[] { "type Nope", "click 327 179", "wait 2" }).ToArray());
            Assert.Equal("Book2", LevelManager.Instance.currentBook.name);

            Script.Run("click 25 743", "wait 2");
            // Closing the panel unfreezes the scene and removes its buttons.
            Assert.False(ScBase.m_ScBaseInst.m_IsFrozen);
            Assert.DoesNotContain(Runtime.Draws, d => d.text == "Draw");
        }

        [Fact]
        public void WorkVersionKeysToggleTheOverlayAndTheLanguage()
        {
            Start();
            // Before "prod" these keys do nothing.
            Script.Run("key Z", "key D");
            Assert.DoesNotContain("Last Mouse events:", Play.Texts);

            Play.Console("prod");
            // "prod" turns the production flag off, which enables the work-version keys.
            Assert.False(AppStatusManager.m_ProdVersion);
            Script.Run("key D", "wait 2");
            Assert.Contains("Last Mouse events:", Play.Texts);
            // Three presses of D from the start bring the overlay back to Nothing.
            Script.Run("key D", "key D", "wait 2");
            Assert.Equal(DebugManager.ShowDebugStatus.Nothing, DebugManager.m_ShowDebug);
            // L switches the language. The screen opened at 970 714 then shows French labels.
            Script.Run("key L", "click 970 714", "wait 60");
            Assert.Equal(TextManager.Language.French, AppStatusManager.GetCurrentLanguage());
            Assert.Contains("Langue", Play.Texts);
            // Z opens the console.
            Script.Run("key Z");
            Assert.Contains(Runtime.Draws, d => d.kind == "TextField");
        }

        [Fact]
        public void DevMenuOpensTheTestSceneWithItsMonitors()
        {
            // The editor flag is set before the game starts, and Dispose clears it.
            Application.isEditor = true;
            Start();
            Play.Console("prod");
            Script.Run("click 150 230", "wait 60");
            Assert.Equal("ScTest", Play.Scene);
            Assert.Contains("30 fps", Play.Texts);
            Assert.Contains(Play.Texts, t => t.StartsWith("MEM: 1000000/FAKE/"));

            // The saves' folder browsed; back to the title.
            Script.Run("click 150 170", "wait 2");
            Assert.Contains("app.json", Play.Texts);
            Script.Run("click 550 50", "wait 30");
            Assert.Equal("Intro", Play.Scene);
        }

        [Fact]
        public void ScreenShotToolCapturesEveryLevelOfBooksOneAndTwo()
        {
            // The screenshot tool writes under the working directory, so the test moves into a new
            // temporary folder.
            string dir = Path.Combine(Path.GetTempPath(), "geometry-shots-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            Application.isEditor = true;
            Start();
            Play.Console("prod");
            Script.Run("click 150 590");
            // Game.Run is given a limit of 20000, and its result must be true, so the tool's end
            // text has to appear within that limit. The tool must also not ask the game to quit.
            Assert.True(Game.Run(() => Play.Texts.Contains("ScreenShoot END "), 20000));
            Assert.False(Runtime.QuitRequested);

            var expected = new List<string>();
            for (int book = 1; book <= 2; book++)
            {
                LevelManager.Instance.LoadBook(book);
                List<Chapter> chapters = ChapterBank.Instance.GetChapter(LevelManager.Instance.currentBook.chapterNames);
                int n = 0;
                for (int c = 0; c < chapters.Count; c++)
                    foreach (string id in chapters[c].levelIds)
                        expected.Add(string.Format("Data/Book{0}/Chap{1}/Lv{2:00}_{3}.png", book, c, ++n, Chapter.RemoveLevelIdSubDir(id)));
            }
            // Both lists are sorted, and backslashes are turned into slashes so the paths compare
            // the same on any platform.
            Assert.Equal(expected.OrderBy(f => f), Directory.GetFiles(Path.Combine(dir, "Data"), "*.png", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(dir, f).Replace('\\', '/')).OrderBy(f => f));
            // The test leaves the folder before deleting it.
            Directory.SetCurrentDirectory(m_Dir);
            Directory.Delete(dir, true);
        }
    }
}
