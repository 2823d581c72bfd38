// Plays an input script, one event a line, in GUI pixels (origin at the top left):
//   click X Y | down X Y | move X Y | up X Y | drag X1 Y1 X2 Y2 [FRAMES] | key NAME | type TEXT | wait N | screen | quit
//   scene NAME: loads a scene of the build settings by name, as the engine's entry point does (for
//   the scenes the game's code never reaches: ScLevelPorte and ScChapVictory, which nothing loads,
//   and ScTower, which only ScChapVictory's AmuletVictory loads).
//   quit, and the end of the script: the game's window closed.
// Blank lines and lines starting with # are skipped.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static class Script
    {
        /// <summary>Runs each line of a script; false once the game or the script has quit.</summary>
        public static bool Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                if (!Do(line)) return false;
            }
            return !Runtime.QuitRequested;
        }

        /// <summary>Does one line of a script; false on quit.</summary>
        public static bool Do(string line)
        {
            string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return true;
            float[] n = w.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0f).ToArray();
            switch (w[0])
            {
                case "click":
                    Input.SimulateMove(n[0], n[1]);
                    Press(true);
                    Press(false);
                    Frames(2);
                    break;
                case "down":
                    Input.SimulateMove(n[0], n[1]);
                    Press(true);
                    break;
                case "move":
                    Input.SimulateMove(n[0], n[1]);
                    Frames(1);
                    break;
                case "up":
                    Input.SimulateMove(n[0], n[1]);
                    Press(false);
                    break;
                case "drag":
                    int steps = n.Length > 4 ? Math.Max(1, (int)n[4]) : 10;
                    Input.SimulateMove(n[0], n[1]);
                    Press(true);
                    for (int i = 1; i <= steps; i++)
                    {
                        Input.SimulateMove(n[0] + (n[2] - n[0]) * i / steps, n[1] + (n[3] - n[1]) * i / steps);
                        Frames(1);
                    }
                    Press(false);
                    Frames(2);
                    break;
                case "key":
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
                    Input.SimulateKey(key, true);
                    Input.SimulateKey(key, false);
                    Frames(2);
                    break;
                case "type":
                    foreach (char c in line.Trim().Substring(4).TrimStart()) Input.SimulateChar(c);
                    Frames(2);
                    break;
                case "wait":
                    Frames(n.Length > 0 ? (int)n[0] : 1);
                    break;
                case "scene":
                    UnityEngine.SceneManagement.SceneManager.LoadScene(w[1]);
                    Frames(2);
                    break;
                case "screen":
                    Game.Output(ScreenText.Describe());
                    break;
                case "quit":
                    // As the player closing the game's window.
                    Application.Quit();
                    return false;
                default:
                    Game.Output("unknown command: " + line);
                    break;
            }
            return !Runtime.QuitRequested;
        }

        static void Press(bool down)
        {
            Input.SimulateButton(0, down);
            Frames(1);
        }

        /// <summary>Runs frames of the player loop; pending input takes one frame per event.</summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count && !Runtime.QuitRequested; i++) Runtime.Step();
            while (Input.SimulationPending && !Runtime.QuitRequested) Runtime.Step();
        }
    }
}
