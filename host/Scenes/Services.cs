// The service layers' builds: the first scene of the account kit's and of the family hub's build,
// and the scenes that hold the kits' screens (stubs/Kits/Accounts, stubs/Kits/Family).
using System.Collections.Generic;
using Kahoot.Family;
using Kahoot.Profiles;
using KahootFamily.Profiles;
using TalreLin.AccountServices;
using TalreLin.Commands;
using TalreLin.Geometry.App;
using TalreLin.Geometry.App.Services.TalreLinAccount;
using TalreLin.Numbers.App.ServiceLayers.RalvaniaFamily;
using TalreLin.SceneFieldUtility;
using UnityEngine;
using Zenject;
using static Host.Builder;
using FamilyProfileQuitCommand = TalreLin.Geometry.App.Services.KahootFamily.ProfileQuitCommand;
using FamilyProfileSystemInstaller = TalreLin.Geometry.App.Services.KahootFamily.ProfileSystemInstaller;
using StartProfileCommand = TalreLin.Geometry.App.Services.KahootFamily.StartProfileCommand;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The scene each build loads first: the game's own, or the account kit's or the family hub's.</summary>
        public static string FirstScene(ServiceLayer layer) =>
            layer == ServiceLayer.TalreLin ? "InitTalreLin" : layer == ServiceLayer.Kahoot ? "InitKahoot" : "Init";

        /// <summary>The screen a new player meets first: the title, the sign-in or the hub's profile menu.</summary>
        public static string StartScreen(ServiceLayer layer) =>
            layer == ServiceLayer.TalreLin ? "ScLoginAccess" : layer == ServiceLayer.Kahoot ? "KahootProfiles" : "Intro";

        /// <summary>The app context installer's selections: the account build's first scene picks the account layer.</summary>
        public static List<AppContextScriptableInstaller.ServiceLayerSelection> ServiceLayerSelections() =>
            new List<AppContextScriptableInstaller.ServiceLayerSelection>
            {
                new AppContextScriptableInstaller.ServiceLayerSelection
                {
                    scenes = new List<SceneField> { new SceneField("InitTalreLin") },
                    serviceLayer = ServiceLayer.TalreLin
                }
            };

        /// <summary>The account kit's installer asset, holding the game's start command for the "ProfileContext" scene.</summary>
        public static ScriptableObjectInstaller AccountKit()
        {
            var start = ScriptableObject.CreateInstance<ProfileStartCommand>().Set("profileContext", new SceneField("ProfileContext"));
            var kit = ScriptableObject.CreateInstance<AccountKitInstaller>();
            kit.profileStartCommand = start;
            return kit;
        }

        static T LoadSceneCommand<T>(string scene) where T : LoadSceneCommandScriptableObject
        {
            var command = ScriptableObject.CreateInstance<T>();
            command.scene = new SceneField(scene);
            return command;
        }

        /// <summary>The game's first scene with the sign-in after it, and the account kit's bar kept across loads.</summary>
        [Scene("InitTalreLin")]
        static void InitTalreLin()
        {
            Init();
            GameObject.Find("Loader").GetComponent<SceneMonoLoader>().Set("sceneField", new SceneField("ScLoginAccess"));
            Obj("AccountKit").Add<ProfileBar>(b =>
            {
                b.quit = ScriptableObject.CreateInstance<ProfileQuitCommand>();
                b.reset = ScriptableObject.CreateInstance<GeometryResetProgressionCommand>();
            });
        }

        /// <summary>The sign-in: a student or a teacher signs in and their profile starts.</summary>
        [Scene("ScLoginAccess")]
        static void LoginAccess()
        {
            Context();
            Camera();
            Obj("LoginAccess").Add<SignIn>();
        }

        /// <summary>The teacher's menu, where a teacher lands after quitting a profile and starts it again.</summary>
        [Scene("MainMenu")]
        static void MainMenu()
        {
            Context();
            Camera();
            Obj("MainMenu").Add<TeacherMenu>();
        }

        /// <summary>The game's first scene with the hub after it: the family hub (kept across loads) and its profile system.</summary>
        [Scene("InitKahoot")]
        static void InitKahoot()
        {
            Init();
            GameObject.Find("Loader").GetComponent<SceneMonoLoader>().Set("sceneField", new SceneField("KahootProfiles"));
            GameObject hub = Obj("KahootFamily");
            hub.Add<KahootFamilyManager>(k =>
            {
                k.startProfileCommand = LoadSceneCommand<StartProfileCommand>("ProfileContext");
                k.quitProfileCommand = LoadSceneCommand<FamilyProfileQuitCommand>("KahootProfiles");
                k.beforeShowUIModalCommand = ScriptableObject.CreateInstance<BeforeShowUIModalCommand>();
                k.afterCloseUIModalCommand = ScriptableObject.CreateInstance<AfterCloseUIModalCommand>();
                k.profileMenuScene = new SceneField("KahootProfiles");
            });
            hub.Add<FamilyHub>(h =>
            {
                h.profileSystemInstaller = ScriptableObject.CreateInstance<FamilyProfileSystemInstaller>()
                    .Set("dataStorageManagerScriptableProxy", Game.StorageProxy);
                h.profiles = new List<IProfile> { new Profile("ann", "Ann"), new Profile("ben", "Ben") };
            });
        }

        /// <summary>The hub's profile menu: the family's profiles with their saved progress.</summary>
        [Scene("KahootProfiles")]
        static void KahootProfiles()
        {
            Context();
            Camera();
            Obj("KahootProfiles").Add<FamilyProfileMenu>(m => m.clearGameData = ScriptableObject.CreateInstance<ClearGameDataCommandScriptableObject>());
        }
    }
}
