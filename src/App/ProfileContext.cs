/*
 * Singleton MonoBehaviour that exposes the injected profile, storage manager, progression and
 * Polydex to code that is not injected. The first instance to wake registers the profile's storage
 * under the profile id and survives scene loads; Dispose undoes that registration and tears the
 * instance down.
 */
using TalreLin.AccountServices.Storage;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Menus.Polydex;
using Kahoot.Profiles;
using UnityEngine;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.Geometry.App {
    
    public class ProfileContext : MonoBehaviour {

        public static ProfileContext Instance;
        /// <summary>
        /// Reads through Instance, so it requires a live ProfileContext.
        /// </summary>
        public static Polydex Polydex => Instance.polydex;

        [Inject] public IProfile profile;
        [Inject] public DataStorageManager dataStorageManager;
        [Inject(Id = "Profile")] private IFullDataStorage profileStorage;
        [Inject] public ProgressionStatusManager progressionStatusManager;
        [Inject] public Polydex polydex;
        
        private bool isDuplicate;
        
        public IProfile Profile => profile;
        public ProgressionStatusManager ProgressionStatusManager { get => progressionStatusManager; }

        private void Awake() {
            // Later copies only mark isDuplicate and skip registration; they are not destroyed
            // here.
            if (Instance) {
                isDuplicate = true;
                return;
            }

            Instance = this;
            // Profile storage is registered under Profile.Id, which ties the stored data to this
            // profile.
            dataStorageManager.InitializeAndAdd(profileStorage, Profile.Id);
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Dispose removes the storage, destroys the GameObject of Instance (which may not be this
        /// object), clears Instance, and then disposes progression.
        /// </summary>
        public void Dispose() {
            dataStorageManager.Remove(profileStorage);
            Destroy(Instance.gameObject);
            Instance = null;
            ProgressionStatusManager.Dispose();
        }
    }
}
