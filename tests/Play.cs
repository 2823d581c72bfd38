using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Host;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Menus.World;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the game as the host does, with its saves in a folder of its own.</summary>
    public static class Play
    {
        public static readonly List<string> Output = new List<string>();

        public static string Start(string data = null, string cloud = null)
        {
            data ??= Path.Combine(Path.GetTempPath(), "geometry-test-" + Guid.NewGuid().ToString("N"));
            Output.Clear();
            Game.Output = Output.Add;
            // The former test's objects go first, so their teardown cannot write over what is restored.
            UnityEngine.StandIn.Runtime.Reset();
            // As in a new process: every static of the game back to what it was before the first test.
            foreach (var (field, value, empty) in s_Statics)
            {
                if (!field.IsInitOnly) field.SetValue(null, value is Array array ? array.Clone() : value);
                if (empty) field.GetValue(null).GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(field.GetValue(null), null);
            }
            Game.Start(data, cloud: cloud);
            return data;
        }

        /// <summary>The game's static fields as a new process has them (arrays copied; collections that start empty are emptied again).</summary>
        static List<(FieldInfo field, object value, bool empty)> s_Statics;

        [ModuleInitializer]
        internal static void ReadStatics() => s_Statics = typeof(AppStatusManager).Assembly.GetTypes()
            .Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral)
            .Select(f => (f, f.GetValue(null)))
            .Select(p => (p.f, p.Item2 is Array array ? array.Clone() : p.Item2, p.Item2 is System.Collections.ICollection c && !(p.Item2 is Array) && c.Count == 0))
            .ToList();

        /// <summary>A new player's data folder holding the old game's preferences (key, type, value lines).</summary>
        public static string OldPrefs(params string[] lines)
        {
            string data = Path.Combine(Path.GetTempPath(), "geometry-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            File.WriteAllLines(Path.Combine(data, "PlayerPrefs.txt"), lines);
            return data;
        }

        /// <summary>
        /// The debug console opened by its taps (left, right, left, right, centre, centre), the code typed
        /// (after erasing what the field holds) and validated with the tick.
        /// </summary>
        public static void Console(string code, int erase = 0) =>
            Script.Run(new[] { "wait 2", "click 100 384", "click 920 384", "click 100 384", "click 920 384", "click 512 300", "click 512 300", "click 600 743" }
                .Concat(Enumerable.Repeat("key Backspace", erase)).Concat(new[] { "type " + code, "click 927 760", "wait 2" }).ToArray());

        /// <summary>
        /// From the title, as a tester reaches a level: "openc N" in the console, Play, a swipe up the
        /// tower a floor at a time, then the level's button on that floor.
        /// </summary>
        public static void OpenFloor(int openc, int floors, string level)
        {
            Start();
            Console("openc " + openc);
            Script.Run("click 512 438", "wait 100");
            for (int i = 0; i < floors; i++) Script.Run("drag 512 200 512 500 5", "wait 30");
            // 100 frames after the last swipe: a swipe leaves no input pending, so the two waits add up.
            Script.Run("wait 70", level, "wait 60");
        }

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

        /// <summary>L2: from the centre to the other point, a pause there, then round the circle.</summary>
        public static readonly string[] Circle =
        {
            "down 462 384", "move 500 384", "move 540 384", "move 580 384", "move 612 384", "move 612 384",
            "move 610 410", "move 603 435", "move 592 459", "move 577 480", "up 577 480", "wait 100"
        };

        /// <summary>The world map's button of a level.</summary>
        public static BT_Level Button(string level) => UnityEngine.Object.FindObjectsOfType<BT_Level>().Single(b => b.m_LvlStat.id == level);

        public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        public static List<string> Texts => ScreenText.Texts();
    }
}
