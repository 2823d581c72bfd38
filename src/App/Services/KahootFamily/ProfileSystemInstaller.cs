/*
 * Adapts the Kahoot family profile system installer to this app. Profile state managers come from
 * a factory built on the profile session manager, the scriptable data storage proxy and JSON
 * serialization. Profile state is synchronized when it changes and when the app resumes, using the
 * configured resume settings and the manager's spinner.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Storage;
using TalreLin.Geometry.App.Synchronization;
using Kahoot.CloudStorage;
using Kahoot.Profiles;
using Kahoot.Profiles.Synchronization.State;
using Kahoot.Synchronization;
using KahootFamily.Profiles;
using UnityEngine;
using VALROVIA.Persistence;

namespace TalreLin.Geometry.App.Services.KahootFamily {
	[CreateAssetMenu(menuName = "Kahoot/Create " + nameof(ProfileSystemInstaller), fileName = nameof(ProfileSystemInstaller), order = 0)]
	public class ProfileSystemInstaller : global::KahootFamily.Profiles.ProfileSystemInstaller {
		[SerializeField] ProfileSyncStorageOnResume.Settings syncStorageOnResumeTriggerSettings;

		[SerializeField] DataStorageManagerScriptableProxy dataStorageManagerScriptableProxy;

		Synchronization.ProfileStateManager.Factory factory;

		protected override IFactory<IProfile, IProfileStateManager> ResolveProfileStateManagerFactory() {
			// The factory is created on the first call and reused after that, so every resolve
			// returns the same factory.
			return factory = factory ?? new Synchronization.ProfileStateManager.Factory(ResolveProfileSessionManager(), dataStorageManagerScriptableProxy, new JsonUtilitySerializor());
		}

		protected override IEnumerable<ISynchronizationTrigger> ResolveProfileStateSynchronizerTriggers() {
			// Each call builds a new list holding new trigger instances.
			return new List<ISynchronizationTrigger> {
				new ProfileSyncStorageOnStateChanged(ResolveProfileSessionManager()),
				new ProfileSyncStorageOnResume(manager.Spinner, ResolveProfileSessionManager(), syncStorageOnResumeTriggerSettings),
			};
		}
	}
}
