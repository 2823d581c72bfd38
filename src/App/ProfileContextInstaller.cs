/*
 * Binds per-profile services into a Zenject container. It builds a JSON file storage whose path
 * and id come from the injected profile's Id, and registers it as the IFullDataStorage with id
 * "Profile". The same storage instance is passed to a singleton ProgressionStatusManager, and
 * Polydex is bound as a singleton.
 */
using Zenject;
using UnityEngine;
using Kahoot.Profiles;
using System.IO;
using TalreLin.AccountServices.Storage;
using Kahoot.CloudStorage;
using VALROVIA.Persistence;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Menus.Polydex;

namespace TalreLin.Geometry.App {
	public class ProfileContextInstaller : Installer<ProfileContextInstaller> {
		[Inject] public IProfile profile;
		[Inject] public ISerializor<string> dataSerializer;

		public override void InstallBindings() {
			// This path has the same shape as StorageUtility.GetProfileSavePath, so files written
			// by the migrator are read here.
			var persistenceDataPath = Path.Combine(Application.persistentDataPath, "data", "profile_" + profile.Id + ".json");
			var dataStorage = new FileBaseStorageWithId(new ObjectFileStorer(dataSerializer, persistenceDataPath), profile.Id);
			this.Container
					.Bind<IFullDataStorage>()
					.WithId("Profile")
					.FromInstance(dataStorage);

			this.Container
				.BindInterfacesAndSelfTo<ProgressionStatusManager>()
				.AsSingle().WithArguments(dataStorage);

			this.Container
				.Bind<Polydex>()
				.AsSingle();
		}
	}
}
