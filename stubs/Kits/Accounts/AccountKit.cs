// Stand-in for the studio account kit's project installer and its screens around the game: the
// sign-in (no server: the player says who they are), the teacher's menu and the bar over the game
// while a profile plays. No sign-in is done.
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Kahoot.Profiles;
using Kahoot.Profiles.Session;
using Kahoot.Profiles.Synchronization.State;
using Kahoot.Synchronization;
using TalreLin.AccountServices.Commands;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.Storage;
using TalreLin.Commands;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.AccountServices
{
    /// <summary>
    /// The account kit's project installer: the account type, the profile sessions (entering a
    /// profile runs the game's start command), the scene-context loader, the locale and the
    /// profile-state sync with its triggers (the project context also holds the game's
    /// profile-state installer).
    /// </summary>
    public class AccountKitInstaller : ScriptableObjectInstaller
    {
        public CommandScriptableObject profileStartCommand;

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

    /// <summary>The sign-in: a student or a teacher signs in and their profile starts.</summary>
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

    /// <summary>The teacher's menu, where a teacher lands after quitting a profile: plays the teacher's profile again.</summary>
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
    /// The bar over the game while a profile plays: it quits the profile or resets its progression
    /// with the game's commands (nothing in the game runs them).
    /// </summary>
    public class ProfileBar : MonoBehaviour
    {
        public CommandScriptableObject quit;
        public ResetProgressionCommand reset;
        [Inject] ProfileSessionManager sessions = null;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void OnGUI()
        {
            if (sessions.GetCurrent() == null || !sessions.GetCurrent().IsPlaying()) return;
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
}
