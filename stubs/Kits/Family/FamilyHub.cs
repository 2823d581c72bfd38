// Stand-in for the studio family hub's profile system and profile menu: the family's profiles, the
// sync of their states with the factory and triggers the game's profile system installer gives, and
// the menu where the player picks who plays (the parents may clear the old game data).
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Kahoot.Profiles;
using Kahoot.Profiles.Session;
using Kahoot.Profiles.Synchronization.State;
using Kahoot.Synchronization;
using KahootFamily.Profiles;
using Newtonsoft.Json.Linq;
using TalreLin.Commands;
using UnityEngine;

namespace Kahoot.Family
{
    public class FamilyHub : MonoBehaviour
    {
        public ProfileSystemInstaller profileSystemInstaller;
        public List<IProfile> profiles;
        ProfileStateSynchronizer m_Sync;

        public static FamilyHub Instance { get; private set; }

        public ProfileSessionManager Sessions => (ProfileSessionManager)GetComponent<KahootFamilyManager>().ProfileSessionManager;

        void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            var manager = new ProfileSystemManager(Sessions, null);
            profileSystemInstaller.Install(manager);
            m_Sync = new ProfileStateSynchronizer(manager.ProfileStateManagerFactory, manager.SynchronizationTriggers);
        }

        /// <summary>The profile's saved state as the hub syncs it.</summary>
        public ICommit State(IProfile profile) => m_Sync.State(profile).GetState();

        void OnDestroy()
        {
            m_Sync.Dispose();
            if (Instance == this) Instance = null;
        }
    }

    /// <summary>The hub's profile menu: the family's profiles with the levels their saved progression counts.</summary>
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
                string text = profile.Nickname + " (" + JObject.Parse(hub.State(profile).Metadata["progression"])["totalCompletedLevels"] + " levels)";
                if (GUI.Button(new Rect(412, 260 + i * 70, 200, 50), text)) hub.Sessions.Play(profile).Forget();
            }
            if (GUI.Button(new Rect(412, 660, 200, 40), "Clear game data")) clearGameData.Execute().Forget();
        }
    }
}
