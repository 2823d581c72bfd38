// The service layers' builds: the first scene of the account kit's and of the family hub's build,
// and their stand-in screens (sign-in, teacher's menu, the hub's profile menu, the kits' in-game bar).
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Kahoot.Family;
using Kahoot.Profiles;
using Kahoot.Profiles.Session;
using Kahoot.Profiles.Synchronization.State;
using Kahoot.Synchronization;
using KahootFamily.Profiles;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.Storage;
using TalreLin.Commands;
using TalreLin.Geometry.App;
using TalreLin.Geometry.App.Services.TalreLinAccount;
using TalreLin.Geometry.App.Synchronization;
using TalreLin.Numbers.App.ServiceLayers.RalvaniaFamily;
using TalreLin.SceneFieldUtility;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using VALROVIA.Glocalization;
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

    /// <summary>The signed-in school account's type, which the sign-in sets.</summary>
    public class UserTypeManager : IUserTypeManager
    {
        public UserType UserType { get; set; }
    }

    /// <summary>
    /// Stand-in for the account kit's project installer: the account type, the profile sessions
    /// (entering a profile runs the game's start command), the scene-context loader, the locale and
    /// the profile-state sync with its triggers (the project context also holds the game's
    /// ProfileStateManagerInstaller).
    /// </summary>
    public class AccountKitInstaller : ScriptableObjectInstaller
    {
        public ProfileStartCommand profileStartCommand;

        public override void InstallBindings()
        {
            Container.QueueForInject(profileStartCommand);
            Container.BindInterfacesAndSelfTo<UserTypeManager>().AsSingle();
            Container.BindInterfacesTo<SceneContextLoader>().AsSingle();
            Container.Bind<LocaleManager>().AsSingle();
            var sessions = new ProfileSessionManager(session => profileStartCommand.Execute());
            Container.BindInterfacesAndSelfTo<ProfileSessionManager>().FromInstance(sessions);
            Container.BindInterfacesAndSelfTo<ProfileStateSynchronizer>().AsSingle().WithArguments(new List<ISynchronizationTrigger>
            {
                new ProfileSyncStorageOnStateChanged(sessions),
                new ProfileSyncStorageOnResume(null, sessions, new ProfileSyncStorageOnResume.Settings())
            });
        }
    }

    /// <summary>The account kit's sign-in stand-in: no server, the player says who they are.</summary>
    public class SignIn : MonoBehaviour
    {
        [Inject] UserTypeManager users = null;
        [Inject] ProfileSessionManager sessions = null;

        void OnGUI()
        {
            GUI.Label(new Rect(412, 250, 200, 40), "Sign in");
            if (GUI.Button(new Rect(412, 320, 200, 50), "Student")) Enter(UserType.Student, new Profile("student", "Student"));
            if (GUI.Button(new Rect(412, 400, 200, 50), "Teacher")) Enter(UserType.Teacher, new Profile("teacher", "Teacher"));
        }

        void Enter(UserType type, IProfile profile)
        {
            users.UserType = type;
            sessions.Play(profile).Forget();
        }
    }

    /// <summary>The account kit's teacher menu stand-in: plays the teacher's profile again.</summary>
    public class TeacherMenu : MonoBehaviour
    {
        [Inject] ProfileSessionManager sessions = null;

        void OnGUI()
        {
            GUI.Label(new Rect(412, 250, 200, 40), "Teacher");
            if (GUI.Button(new Rect(412, 320, 200, 50), "Play")) sessions.Play(sessions.GetCurrent().Profile).Forget();
        }
    }

    /// <summary>
    /// The account kit's bar over the game while a profile plays: it quits the profile or resets its
    /// progression with the game's commands (nothing in the game runs them).
    /// </summary>
    public class ProfileBar : MonoBehaviour
    {
        public ProfileQuitCommand quit;
        public GeometryResetProgressionCommand reset;
        [Inject] ProfileSessionManager sessions = null;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void OnGUI()
        {
            if (ProfileContext.Instance == null || sessions.GetCurrent() == null) return;
            if (GUI.Button(new Rect(392, 4, 116, 30), "Quit profile")) Quit().Forget();
            if (GUI.Button(new Rect(516, 4, 116, 30), "Reset progress")) ResetProgression().Forget();
        }

        async UniTask Quit()
        {
            ProjectContext.Instance.Container.Inject(quit);
            await quit.Execute();
            sessions.Stop();
        }

        /// <summary>The reset command is the playing profile's: it is given that profile's session.</summary>
        UniTask ResetProgression()
        {
            var profile = new DiContainer(ProjectContext.Instance.Container);
            profile.BindInstance<IProfileSession>(sessions.GetCurrent());
            profile.Inject(reset);
            return reset.Execute();
        }
    }

    /// <summary>
    /// The family hub's profile system stand-in: the family's profiles, and the sync of their states
    /// with the factory and triggers the game's profile system installer gives.
    /// </summary>
    public class FamilyHub : MonoBehaviour
    {
        public FamilyProfileSystemInstaller profileSystemInstaller;
        public List<IProfile> profiles;
        ProfileSystemManager m_Manager;
        ProfileStateSynchronizer m_Sync;

        public static FamilyHub Instance { get; private set; }

        public ProfileSessionManager Sessions => (ProfileSessionManager)GetComponent<KahootFamilyManager>().ProfileSessionManager;

        void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            m_Manager = new ProfileSystemManager(Sessions, null);
            profileSystemInstaller.Install(m_Manager);
            m_Sync = new ProfileStateSynchronizer(m_Manager.ProfileStateManagerFactory, m_Manager.SynchronizationTriggers);
        }

        /// <summary>The profile's saved state as the hub syncs it.</summary>
        public ProfileStateManager.Commit State(IProfile profile) => new ProfileStateManager.Commit(m_Sync.State(profile).GetState());

        void OnDestroy()
        {
            m_Sync.Dispose();
            if (Instance == this) Instance = null;
        }
    }

    /// <summary>The family hub's profile menu stand-in: pick who plays; the parents may clear the old game data.</summary>
    public class FamilyProfileMenu : MonoBehaviour
    {
        public CommandScriptableObject clearGameData;

        void OnGUI()
        {
            FamilyHub hub = FamilyHub.Instance;
            GUI.Label(new Rect(412, 200, 200, 40), "Who is playing?");
            for (int i = 0; i < hub.profiles.Count; i++)
            {
                IProfile profile = hub.profiles[i];
                string text = profile.Nickname + " (" + hub.State(profile).Progression.totalCompletedLevels + " levels)";
                if (GUI.Button(new Rect(412, 260 + i * 70, 200, 50), text)) hub.Sessions.Play(profile).Forget();
            }
            if (GUI.Button(new Rect(412, 660, 200, 40), "Clear game data")) clearGameData.Execute().Forget();
        }
    }
}
