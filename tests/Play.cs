using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Menus.Tower;
using TalreLin.Geometry.Menus.World;
using TalreLin.Geometry.Utilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the game as the host does, with its saves in a folder of its own.</summary>
    public static class Play
    {
        public static readonly List<string> Output = new List<string>();

        public static string Start(string data = null)
        {
            data ??= Path.Combine(Path.GetTempPath(), "geometry-test-" + Guid.NewGuid().ToString("N"));
            Output.Clear();
            Game.Output = Output.Add;
            // As in a new process: the app's settings are loaded again, onto volumes at zero.
            typeof(AppStatusManager).GetField("m_LoadingState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            AudioManager.m_MusicVol = AudioManager.m_SoundEffectVol = 0f;
            // and the view as it starts, unzoomed on the reference screen's centre.
            GUIUtility.zoomFactor = 1f;
            GUIUtility.zoomPosition = new UnityEngine.Vector2(512, 384);
            // and the screens the menus and the console set for the next visit: the map, the tower's start;
            // and no chapter end nor party game under way, which hide the title's buttons.
            ScWorldMap.EnableWorldMap = true;
            ScWorldMap.m_ChapMinHack = -1;
            ScTower.m_ModeToLoad = ScTower.Mode.Start;
            ScWorldMap.JustFinishChapter = PartyGame.isRunning = false;
            Game.Start(data);
            return data;
        }

        /// <summary>
        /// The debug console opened by its taps (left, right, left, right, centre, centre), the code typed
        /// (after erasing what the field holds) and validated with the tick.
        /// </summary>
        public static void Console(string code, int erase = 0) =>
            Script.Run(new[] { "wait 2", "click 100 384", "click 920 384", "click 100 384", "click 920 384", "click 512 300", "click 512 300", "click 600 743" }
                .Concat(Enumerable.Repeat("key Backspace", erase)).Concat(new[] { "type " + code, "click 927 760", "wait 2" }).ToArray());

        /// <summary>A finger stroke through the points, in moves of about 25 pixels.</summary>
        public static string[] Stroke(params (float x, float y)[] pts)
        {
            var lines = new List<string> { $"down {pts[0].x} {pts[0].y}" };
            for (int i = 1; i < pts.Length; i++)
            {
                var (a, b) = (pts[i - 1], pts[i]);
                int n = Math.Max(1, (int)(Math.Sqrt((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y)) / 25));
                for (int k = 1; k <= n; k++) lines.Add($"move {Math.Round(a.x + (b.x - a.x) * k / n)} {Math.Round(a.y + (b.y - a.y) * k / n)}");
            }
            lines.Add($"up {pts[^1].x} {pts[^1].y}");
            return lines.ToArray();
        }

        public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        public static List<string> Texts => ScreenText.Texts();
    }
}
