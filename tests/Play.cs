using System;
using System.Collections.Generic;
using System.IO;
using Host;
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
            Game.Start(data);
            return data;
        }

        public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        public static List<string> Texts => ScreenText.Texts();
    }
}
