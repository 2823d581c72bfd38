// The host: plays the engine's part, starts the game and plays an input script (a file, or stdin).
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string script = null, data = null, cloud = null;
            bool log = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--cloud" && i + 1 < args.Length) cloud = args[++i];
                else if (args[i] == "--log") log = true;
                else if (args[i] == "--layer" && i + 1 < args.Length) Game.Layer = Enum.Parse<TalreLin.Geometry.App.ServiceLayer>(args[++i], true);
                else if (args[i] == "--editor") UnityEngine.Application.isEditor = true;
                else if (args[i] == "--datapath" && i + 1 < args.Length) Game.UseDataPath(args[++i]);
                else script = args[i];
            }
            Game.Start(data, log, cloud);
            using (TextReader reader = script != null ? File.OpenText(script) : Console.In)
            {
                // The script's quit stops it here, so that only the game's own quit is told.
                string line;
                while ((line = reader.ReadLine()) != null && line.Trim().Split()[0] != "quit" && Script.Do(line)) { }
            }
            if (UnityEngine.StandIn.Runtime.QuitRequested) Game.Output("quit");
            // The script's quit, or its end, closes the game's window.
            UnityEngine.Application.Quit();
            return 0;
        }
    }
}
