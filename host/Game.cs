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

        /// <summary>The service layer the build is made for (--layer): it picks the build's first scene and project context.</summary>
        public static ServiceLayer Layer = ServiceLayer.Default;

        /// <summary>The scene the engine loads first, as the build settings list it.</summary>
        public static string FirstScene => Scenes.FirstScene(Layer);

        /// <summary>The storage manager asset, which the app context installer and the family hub's profile system both hold.</summary>
        public static DataStorageManagerScriptableProxy StorageProxy;

        /// <summary>
        /// Starts the game with its saves under the given folder (by default the engine's
        /// persistent data path) and runs the frames until the title screen (or the layer's sign-in
        /// or profile menu) is up.
        /// </summary>
        public static void Start(string persistentDataPath = null, bool log = false, string cloud = null)
        {
            // The folder standing for the cloud copy of the profiles' states: the data folder's own, or one shared with another.
            Kahoot.Profiles.Synchronization.State.ProfileStateSynchronizer.CloudFolder = cloud;
            // Exceptions always show; the game's own log lines only when asked for.
            Runtime.LogHandler = (type, message) =>
            {
                if (log || type == LogType.Exception) Console.Error.WriteLine("[" + type + "] " + message);
            };
            Screen.SetResolution(1024, 768, false);
            // The game is played as its desktop player build.
            Application.platform = RuntimePlatform.WindowsPlayer;
            if (persistentDataPath != null) Application.persistentDataPath = persistentDataPath;
            // Level data and texts are text assets: a missing one is missing, not a blank picture; a sound is a blank clip.
            Runtime.PlaceholderType = path => path.StartsWith("LD/") || path.StartsWith("Std/Text/") ? null
                : path.StartsWith("Sounds/") ? typeof(AudioClip) : typeof(Texture2D);
            Runtime.OnSceneLoaded = name => Output("scene " + name);
            Runtime.OnUrlOpened = url => Output("url " + url);
            Runtime.RegisterPrefab("ProjectContext", ProjectContextPrefab);
            // The game's prefabs are in Resources for every scene, as in the engine, not only for those that build them.
            Prefabs.Register();
            StorageProxy = ScriptableObject.CreateInstance<DataStorageManagerScriptableProxy>();
            Scenes.Register();
            Runtime.LoadSceneNow(FirstScene);
            Run(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == Scenes.StartScreen(Layer), 300);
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

        /// <summary>
        /// Makes a folder the engine's data path (where the editors write Resources/LD); a folder
        /// without Resources/ gets a copy of the program's, so the shipped data is never written.
        /// </summary>
        public static void UseDataPath(string dir)
        {
            string from = Path.Combine(AppContext.BaseDirectory, "Resources"), to = Path.Combine(dir, "Resources");
            if (!Directory.Exists(to))
            {
                foreach (string file in Directory.EnumerateFiles(from, "*", SearchOption.AllDirectories))
                {
                    string copy = Path.Combine(to, Path.GetRelativePath(from, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
            }
            Application.dataPath = Path.GetFullPath(dir);
        }

        /// <summary>The project context as its prefab holds it: the app context installer asset and its fields.</summary>
        static GameObject ProjectContextPrefab()
        {
            var go = new GameObject("ProjectContext");
            var installer = ScriptableObject.CreateInstance<AppContextScriptableInstaller>();
            installer.Set("serviceLayer", ServiceLayer.Default)
                     .Set("serviceLayerSelections", Scenes.ServiceLayerSelections())
                     .Set("settings", new DataStorageManager.Settings())
                     .Set("dataStorageManagerScriptableProxy", StorageProxy);
            var context = go.AddComponent<ProjectContext>();
            context.ScriptableObjectInstallers.Add(installer);
            // The account build's project context also holds the account kit's installer and the game's profile-state installer.
            if (Layer == ServiceLayer.TalreLin)
            {
                context.ScriptableObjectInstallers.Add(Scenes.AccountKit());
                context.ScriptableObjectInstallers.Add(ScriptableObject.CreateInstance<TalreLin.Geometry.App.Synchronization.ProfileStateManagerInstaller>());
            }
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
