// Stand-ins for the engine's services: Time, Screen, Application, Debug, Input and Event.
// Time runs in fixed steps of 1/targetFrameRate; input comes from the host's script.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Time
    {
        static float s_Time;

        public static float unscaledDeltaTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
        public static float deltaTime => unscaledDeltaTime;
        public static float time => s_Time;
        public static float realtimeSinceStartup => s_Time;
        public static float fixedTime => s_Time;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            s_Time += deltaTime;
        }

        internal static void Reset()
        {
            s_Time = 0f;
            frameCount = 0;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
        public static Rect safeArea => new Rect(0, 0, width, height);

        /// <summary>Sets the size of the screen the host plays.</summary>
        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
        }
    }

    public static class Application
    {
        static string s_DataPath, s_PersistentDataPath;

        /// <summary>The folder that holds Resources/: by default the program's folder.</summary>
        public static string dataPath
        {
            get => s_DataPath ?? AppContext.BaseDirectory.TrimEnd('/', '\\');
            set => s_DataPath = value;
        }

        /// <summary>Where saves go: the GEOMETRY_DATA setting, else "persistent" under the program's folder.</summary>
        public static string persistentDataPath
        {
            get => s_PersistentDataPath ?? Environment.GetEnvironmentVariable("GEOMETRY_DATA")
                ?? Path.Combine(AppContext.BaseDirectory, "persistent");
            set => s_PersistentDataPath = value;
        }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor { get; set; }
        public static int targetFrameRate { get; set; } = 30;
        public static string version { get; set; } = "1.0";
        /// <summary>The machine's language, from the user's culture (LANG/LC_ALL), as the engine reads the OS's.</summary>
        public static SystemLanguage systemLanguage => Locale.SystemLanguageOf(System.Globalization.CultureInfo.CurrentUICulture);

        public static void LoadLevel(string name) => Runtime.QueueLoad(name, SceneManagement.LoadSceneMode.Single);

        public static AsyncOperation LoadLevelAsync(string levelName) =>
            Runtime.LoadAsync(levelName, SceneManagement.LoadSceneMode.Single);

        public static void OpenURL(string url) => Runtime.OpenURL(url);

        public static void Quit() => Runtime.Quit();
    }

    public static class Debug
    {
        public static void Log(object message) => Runtime.Log(LogType.Log, message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Runtime.Log(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogError(object message) => Runtime.Log(LogType.Error, message?.ToString() ?? "Null");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Runtime.Log(LogType.Exception, exception.ToString());
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Input as the host's script feeds it: one mouse (button 0..2) and the keyboard.</summary>
    public static class Input
    {
        static Vector2 s_Mouse, s_PendingMouse;
        static readonly bool[] s_Held = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
        static readonly Queue<(int button, bool down)> s_ButtonQueue = new Queue<(int, bool)>();
        static readonly HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> m_KeysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
        static readonly Queue<(KeyCode key, bool down, char c)> s_KeyQueue = new Queue<(KeyCode, bool, char)>();
        /// <summary>The character typed this frame ('\0': none).</summary>
        internal static char m_Character;

        /// <summary>Mouse position in screen pixels, origin at the bottom left as Unity has it.</summary>
        public static Vector3 mousePosition => new Vector3(s_Mouse.x, s_Mouse.y, 0f);

        /// <summary>Mouse position in GUI pixels, origin at the top left.</summary>
        internal static Vector2 GuiMousePosition => new Vector2(s_Mouse.x, Screen.height - s_Mouse.y);
        public static Touch[] touches => new Touch[0];
        public static int touchCount => 0;

        public static bool GetMouseButton(int button) => s_Held[button];
        public static bool GetMouseButtonDown(int button) => s_Down[button];
        public static bool GetMouseButtonUp(int button) => s_Up[button];

        public static bool GetKey(KeyCode key) => s_KeysHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => m_KeysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_KeysUp.Contains(key);
        public static bool anyKey => s_KeysHeld.Count > 0 || s_Held[0] || s_Held[1] || s_Held[2];
        public static bool anyKeyDown => m_KeysDown.Count > 0 || s_Down[0] || s_Down[1] || s_Down[2];
        public static bool GetButtonUp(string buttonName) => buttonName == "Fire1" && (s_Up[0] || GetKeyUp(KeyCode.LeftControl));

        // No wheel nor other axis is fed.
        public static float GetAxis(string axisName) => 0f;

        // ---- fed by the host

        /// <summary>Moves the mouse to a point given in GUI pixels (origin at the top left).</summary>
        public static void SimulateMove(float x, float y) => s_PendingMouse = new Vector2(x, Screen.height - y);

        /// <summary>Presses or releases a mouse button; each change takes effect at its own frame.</summary>
        public static void SimulateButton(int button, bool down) => s_ButtonQueue.Enqueue((button, down));

        public static void SimulateKey(KeyCode key, bool down) => s_KeyQueue.Enqueue((key, down, '\0'));

        /// <summary>Types a character: its key goes down and up, the character going to the GUI's focused text field.</summary>
        public static void SimulateChar(char c)
        {
            // Letters, digits, space and , - . / have their key codes at their (lower case) character codes.
            char l = char.ToLowerInvariant(c);
            KeyCode key = l >= 'a' && l <= 'z' || l >= '0' && l <= '9' || " ,-./".IndexOf(l) >= 0 ? (KeyCode)l : KeyCode.None;
            s_KeyQueue.Enqueue((key, true, c));
            s_KeyQueue.Enqueue((key, false, '\0'));
        }

        /// <summary>True while input events wait for their frame.</summary>
        public static bool SimulationPending => s_ButtonQueue.Count > 0 || s_KeyQueue.Count > 0;

        internal static void BeginFrame()
        {
            s_Mouse = s_PendingMouse;
            if (s_ButtonQueue.Count > 0)
            {
                var (button, down) = s_ButtonQueue.Dequeue();
                if (s_Held[button] != down)
                {
                    s_Held[button] = down;
                    if (down) s_Down[button] = true;
                    else s_Up[button] = true;
                }
            }
            if (s_KeyQueue.Count > 0)
            {
                var (key, down, c) = s_KeyQueue.Dequeue();
                if (down && s_KeysHeld.Add(key)) m_KeysDown.Add(key);
                m_Character = c;
                if (!down && s_KeysHeld.Remove(key)) s_KeysUp.Add(key);
            }
        }

        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) s_Down[i] = s_Up[i] = false;
            m_KeysDown.Clear();
            s_KeysUp.Clear();
            m_Character = '\0';
        }

        internal static void Reset()
        {
            EndFrame();
            for (int i = 0; i < 3; i++) s_Held[i] = false;
            s_ButtonQueue.Clear();
            s_KeyQueue.Clear();
            s_KeysHeld.Clear();
            s_Mouse = s_PendingMouse = Vector2.zero;
        }
    }

    /// <summary>The GUI event being processed by OnGUI.</summary>
    public class Event
    {
        public static Event current { get; set; } = new Event { type = EventType.Layout };

        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }

        public void Use() => type = EventType.Used;
    }
}
