/*
 * Sets up the app-wide Zenject container from a ScriptableObject asset. First it migrates stored
 * prefs, caps the frame rate and looks for a KahootFamilyManager in the loaded scenes. Next it
 * binds file-backed storage and picks one service layer. Last it binds the app managers and level
 * banks. The service layer comes from three sources, each overriding the one before: the
 * serialized or injected value, then the presence of a KahootFamilyManager, then the first scene
 * selection that matches the active scene. AppContextServiceLayerLifecycle publishes the bound
 * layer to AppContextLayerHelper on Initialize and clears it on Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Storage;
using TalreLin.Analytics;
using TalreLin.Geometry.App.Services.TalreLinAccount;
using TalreLin.Geometry.App.Services.KahootFamily;
using TalreLin.Geometry.App.Storage;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Display;
using TalreLin.SceneFieldUtility;
using Kahoot.Family;
using Kahoot.Profiles.Session;
using Zenject;
using UnityEngine;
using UnityEngine.SceneManagement;
using VALROVIA.Persistence;

namespace TalreLin.Geometry.App {
    
    [CreateAssetMenu(menuName="TalreLin/Geometry/Create AppContextScriptableInstaller", fileName = "AppContextScriptableInstaller")]
    public class AppContextScriptableInstaller : ScriptableObjectInstaller {
        /// <summary>
        /// When the container already supplies a ServiceLayer, it replaces the inspector value;
        /// otherwise the serialized value is kept.
        /// </summary>
        [InjectOptional]
        [SerializeField] private ServiceLayer serviceLayer;
        /// <summary>
        /// Entries are checked in list order, and the first one whose scenes include the active
        /// scene wins.
        /// </summary>
        [SerializeField] private List<ServiceLayerSelection> serviceLayerSelections;

        [SerializeField] private DataStorageManager.Settings settings;
        [SerializeField] private DataStorageManagerScriptableProxy dataStorageManagerScriptableProxy;

        public override void InstallBindings() {
            // IMPORTANT: This needs to be the very first thing in this Zenject installer and nothing else.
            (new PlayerPrefToFileMigrator()).TryMigrate();
            
            Application.targetFrameRate = 30;

            // Finding a KahootFamilyManager forces the Kahoot layer here, but a matching scene
            // selection in SelectAndInstallServiceLayers can still replace it.
            var kahootFamilyManager = FindObjectOfType<KahootFamilyManager>();
            if (kahootFamilyManager) {
                serviceLayer = ServiceLayer.Kahoot;
            }
            
            // The check is lowercase and substring-based, so a product id like "GeometryDev"
            // becomes "geometrydev" and turns on the dev backend settings.
            if (BuildEnv.instance.GetBuildProductId().ToLower().Contains("dev")) {
                Container.BindInstance(new BackendScriptableInstaller.Settings {isDev = true});
            }
            
            InstallStorage();
            
            SelectAndInstallServiceLayers(SceneManager.GetActiveScene(), kahootFamilyManager);
            
            Container.BindInterfacesTo<AppContextServiceLayerLifecycle>().AsSingle();
            // The proxy is not bound; it is only queued, so the container injects its fields when
            // it resolves.
            Container.QueueForInject(dataStorageManagerScriptableProxy);
            Container.BindInterfacesAndSelfTo<AppStatusManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<FontManager>().AsSingle();
            
            Container.BindInterfacesAndSelfTo<BookBank>().AsSingle();
            Container.BindInterfacesAndSelfTo<ChapterBank>().AsSingle();
            Container.BindInterfacesAndSelfTo<LevelBank>().AsSingle();
            Container.BindInterfacesAndSelfTo<LevelManager>().AsSingle();
        }

        private void InstallStorage() {
            var jsonSerializor = new JsonUtilitySerializor();
            // Data goes to persistentDataPath/data/app.json under the id "app", serialized as JSON
            // by the same serializer instance bound below.
            var persistentFileStorage = new FileBaseStorageWithId(new ObjectFileStorer(jsonSerializor,
                Path.Combine(Application.persistentDataPath, "data", "app.json"), false), "app");
            
            // Existing instances are bound instead of new ones, so the storage and serializer
            // built above are the ones that consumers receive.
            Container.BindInterfacesTo<FileBaseStorageWithId>().FromInstance(persistentFileStorage);
            Container.BindInterfacesTo<JsonUtilitySerializor>().FromInstance(jsonSerializor);
            Container.BindInterfacesAndSelfTo<DataStorageManager>().AsSingle().WithArguments(settings);
        }

        private void SelectAndInstallServiceLayers(Scene activeScene, KahootFamilyManager kahootFamilyManager) {
            // With no matching selection, serviceLayer keeps whatever the field, injection or
            // KahootFamilyManager check already set.
            var selection = serviceLayerSelections.FirstOrDefault(selection => selection.IsSelected(activeScene));
            serviceLayer = selection != null ? selection.serviceLayer : serviceLayer;

            switch (serviceLayer) {
                case ServiceLayer.TalreLin:
                    Container.BindInterfacesTo<TalreLinAccountServiceLayer>().AsSingle();
                    break;
                // This case reads members of kahootFamilyManager, so it needs one to have been
                // found in the scene.
                case ServiceLayer.Kahoot:
                    Container.BindInstance(kahootFamilyManager);
                    Container.BindInstance<IAnalytics>(kahootFamilyManager.Analytics);
                    Container.BindInterfacesTo<KahootFamilyServiceLayer>().AsSingle();
                    Container.Bind<IProfileSessionManager>().FromInstance(kahootFamilyManager.ProfileSessionManager);
                    break;
                case ServiceLayer.Default:
                    Container.BindInterfacesTo<DefaultServiceLayer>().AsSingle();
                    break;
                // Only the three known enum values bind a layer; any other value throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        [Serializable]
        public class ServiceLayerSelection {
            public List<SceneField> scenes;
            public ServiceLayer serviceLayer;

            /// <summary>
            /// Matches when any listed scene's SceneName equals the active scene's name; an empty
            /// list never matches.
            /// </summary>
            public bool IsSelected(Scene activeScene) => scenes.Any(scene => scene.SceneName == activeScene.name);
        }
    }

    /// <summary>
    /// Bridges the container-bound service layer to the static AppContextLayerHelper for code that
    /// is not injected.
    /// </summary>
    public class AppContextServiceLayerLifecycle : IInitializable, IDisposable {
        
        private readonly IAppContextServiceLayer appContextServiceLayer;

        public AppContextServiceLayerLifecycle(IAppContextServiceLayer appContextServiceLayer) {
            this.appContextServiceLayer = appContextServiceLayer;
        }

        public void Initialize() {
            // Runs in Zenject's initialize phase, so AppContextLayerHelper.API returns null before
            // this point.
            AppContextLayerHelper.implementation = appContextServiceLayer;
        }

        public void Dispose() {
            // Clearing the field on dispose stops the helper from returning a layer whose
            // container is gone.
            AppContextLayerHelper.implementation = null;
        }
    }
}
