// Stand-in for the studio family hub (the profile picker and parent area around the game): local profile sessions, recorded analytics, modals around the hub's commands.
using System.Linq;
using Cysharp.Threading.Tasks;
using Kahoot.Family.UserDialogSystem;
using Kahoot.Profiles.Session;
using TalreLin.Analytics;
using TalreLin.Commands;
using TalreLin.SceneFieldUtility;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Kahoot.Family
{
    public class KahootFamilyManager : MonoBehaviour
    {
        public static KahootFamilyManager Instance { get; private set; }

        /// <summary>Run to enter a profile (e.g. load its first scene).</summary>
        public CommandScriptableObject startProfileCommand;
        /// <summary>Run to leave the playing profile for the profile menu (loads that menu itself); without one, the menu scene is loaded.</summary>
        public CommandScriptableObject quitProfileCommand;
        /// <summary>Run before a modal shows and after it closes.</summary>
        public CommandScriptableObject beforeShowUIModalCommand;
        public CommandScriptableObject afterCloseUIModalCommand;
        /// <summary>The hub's profile menu, loaded by GoToProfileMenu.</summary>
        public SceneField profileMenuScene;

        ProfileSessionManager m_ProfileSessionManager;

        public IProfileSessionManager ProfileSessionManager => m_ProfileSessionManager
            ?? (m_ProfileSessionManager = new ProfileSessionManager(session => startProfileCommand != null ? startProfileCommand.Execute() : UniTask.CompletedTask));

        public IAnalytics Analytics => AnalyticsHelper.Recorder;

        public UserDialogManager UserDialogManager { get; } = new UserDialogManager();

        void Awake()
        {
            if (Instance == null)
                Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        /// <summary>Leaves the game for the hub: the current profile stops playing, then the quit command (or the profile menu) runs.</summary>
        public void GoToProfileMenu()
        {
            m_ProfileSessionManager?.Stop();
            if (quitProfileCommand != null)
                quitProfileCommand.Execute().Forget();
            else if (!string.IsNullOrEmpty(profileMenuScene))
                SceneManager.LoadSceneAsync(profileMenuScene);
        }

        public async UniTask ShowUIModal(IUIModal modal)
        {
            if (modal.IsShown)
                return;
            if (beforeShowUIModalCommand != null)
                await beforeShowUIModalCommand.Execute();
            modal.Show();
        }

        /// <summary>Closing a modal that is not shown does nothing.</summary>
        public async UniTask CloseUIModal(IUIModal modal)
        {
            if (!modal.IsShown)
                return;
            modal.Close();
            if (afterCloseUIModalCommand != null)
                await afterCloseUIModalCommand.Execute();
        }
    }

    public static class SceneExtensions
    {
        /// <summary>True when a KahootFamilyManager is in the scene.</summary>
        public static bool IsKahootFamilyScene(this Scene scene)
        {
            return scene.GetRootGameObjects().Any(root => root.GetComponentInChildren<KahootFamilyManager>(true) != null);
        }
    }
}
