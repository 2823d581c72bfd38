// Starts the game as the engine would: the project context from its prefab, the first scene, then
// frame after frame of the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using Kahoot.Profiles;
using TalreLin.AccountServices.Storage;
using TalreLin.Geometry.App;
using UnityEngine;
using UnityEngine.StandIn;
using Zenject;

namespace Host
{
    public static class Game
    {
        /// <summary>Written to for every scene loaded and URL opened.</summary>
        public static Action<string> Output = Console.WriteLine;

        /// <summary>The scene the engine loads first, as the build settings list it.</summary>
        public const string FirstScene = "Init";

        /// <summary>The service layer the app context installer holds.</summary>
        public static ServiceLayer Layer = ServiceLayer.Default;

        /// <summary>
        /// Starts the game with its saves under the given folder (by default the engine's
        /// persistent data path) and runs the frames until the title screen is up.
        /// </summary>
        public static void Start(string persistentDataPath = null, bool log = false)
        {
            Runtime.Reset();
            // Exceptions always show; the game's own log lines only when asked for.
            Runtime.LogHandler = (type, message) =>
            {
                if (log || type == LogType.Exception) Console.Error.WriteLine("[" + type + "] " + message);
            };
            Screen.SetResolution(1024, 768, false);
            // The game is played as its desktop player build.
            Application.platform = RuntimePlatform.WindowsPlayer;
            if (persistentDataPath != null) Application.persistentDataPath = persistentDataPath;
            // Level data and texts are text assets: a missing one is missing, not a blank picture.
            Runtime.PlaceholderType = path => path.StartsWith("LD/") || path.StartsWith("Std/Text/") ? null : typeof(Texture2D);
            Runtime.OnSceneLoaded = name => Output("scene " + name);
            Runtime.OnUrlOpened = url => Output("url " + url);
            Runtime.RegisterPrefab("ProjectContext", ProjectContextPrefab);
            Scenes.Register();
            Runtime.LoadSceneNow(FirstScene);
            Run(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Intro", 300);
        }

        /// <summary>Runs frames until the condition holds or the frame budget is spent; false if it never held.</summary>
        public static bool Run(Func<bool> until, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !Runtime.QuitRequested; i++)
            {
                if (until()) return true;
                Runtime.Step();
            }
            return until();
        }

        /// <summary>The project context as its prefab holds it: the app context installer asset and its fields.</summary>
        static GameObject ProjectContextPrefab()
        {
            var go = new GameObject("ProjectContext");
            var installer = ScriptableObject.CreateInstance<AppContextScriptableInstaller>();
            installer.Set("serviceLayer", Layer)
                     .Set("serviceLayerSelections", new List<AppContextScriptableInstaller.ServiceLayerSelection>())
                     .Set("settings", new DataStorageManager.Settings())
                     .Set("dataStorageManagerScriptableProxy", ScriptableObject.CreateInstance<DataStorageManagerScriptableProxy>());
            go.AddComponent<ProjectContext>().ScriptableObjectInstallers.Add(installer);
            return go;
        }
    }

    /// <summary>
    /// Hands the profile the service layer selected to the profile context; nothing in the game binds
    /// it, the account kit's parent context would.
    /// </summary>
    public class SelectedProfileInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IProfile>().FromInstance(AppContextLayerHelper.API.SelectedProfile);
        }
    }
}
