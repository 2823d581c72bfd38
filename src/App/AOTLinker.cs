/*
 * Keeps the constructors of service, stub, logger and analytics types in ahead-of-time builds by
 * naming each one in a `new` expression inside a single static method. The objects are built from
 * nulls, empty strings and small numbers, and they are dropped at once because nothing reads them.
 * A constructor that appears as an argument to another call counts the same way, so one line can
 * keep several types. AOTPatch is private, and [Preserve] keeps it, and everything it references,
 * from being stripped.
 */
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Synchronization;
using TalreLin.AccountServices.Profiles.Synchronization.CloudStorage;
using TalreLin.AccountServices.Profiles.Synchronization.Triggers;
using TalreLin.AccountServices.AppVersion.Releases;
using TalreLin.AccountServices.Storage;
using TalreLin.AccountServices.Backend;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.UserSession;
using TalreLin.Analytics;
using TalreLin.ApplicationEvents;
using TalreLin.Diagnostics.Logs.Zenject;
using TalreLin.Diagnostics.Reports;
using TalreLin.Views.Spinners;
using TalreLin.Zenject.SceneContextHierarchy;
using Kahoot.CloudStorage.Client;
using Kahoot.CloudStorage.SasProvider;
using Kahoot.Profiles;
using Kahoot.Profiles.Service;
using Kahoot.Profiles.Session;
using Kahoot.Profiles.Synchronization;
using Kahoot.Profiles.Synchronization.State;
using Kahoot.Synchronization;
using Kahoot.Synchronization.CloudStorageSynchronizer;
using UnityEngine.Scripting;
using UniRx;
using WWTK.Backend.Analytics;
using WWTK.Backend.UserBackend;
using WWTK.Backend.UserBackend.Stubs;
using WWTK.Backend.UserBackend.Testing;
using WWTK.Persistence;
using WWTK.Backend.Authenticator;
using UserType = TalreLin.AccountServices.Login.Controllers.UserType;
using WWTK.LoginAccess;
using WWTK.Backend.OAuth;
using Zenject;

namespace TalreLin.Geometry.App {
/// <summary>
/// This class is here to instantiate all types that implement an interface so that it may be 
/// used on iOS. iOS bans usage of reflection and it seems most DI containers will use reflection.
/// Therefore we want to explicitly statically use the types as to avoid the excluded reflection code
/// from being removed as it will otherwise know dynamically when the code is used.
/// </summary>
public static class AOTLinker {

    /// <summary>
    /// Statically instantiates any type that implements an interface to help the AOT compiler to not remove the code.
    /// </summary>
	[Preserve]
	private static void AOTPatch() {
	    // Bindings
	    new SceneContextLoader(null, new SceneContextRegistry(), new SceneContextLoader.Settings());

	    // This one expression references five constructors: SyncProfileManager, ProfileManager
	    // taking an int, ProfileUserService, UserStudentService, and ProfileSynchronizerManager
	    // with its factory stub.
	    new SyncProfileManager(new ProfileManager(10), new ProfileUserService(new UserStudentService("", null)), new ProfileSynchronizerManager(new ProfileSynchronizerFactoryStub()));

	    // Each service is paired with its stub, and every stub gets the same BackendStub,
	    // AuthenticatorStub(true) and NetworkStub trio, so the stub constructors are kept
	    // alongside the real ones.
	    new ActivityReportService(string.Empty, null);
	    new ActivityReportServiceStub(new BackendStub(), new AuthenticatorStub(true), new NetworkStub());

        // The adapter combines a UserTypeManager with both the student and the teacher user
        // services; default(UserType) is the enum's zero value and only fills the parameter.
        new LoginAccessController(null, new UserServiceAdapter(new UserTypeManager(null, null, default(UserType)), new UserStudentService(string.Empty, null), new UserTeacherService(string.Empty, null)), null, new LoginAccessController.Settings());

	    new GroupService(string.Empty, null);
	    new GroupServiceStub(new BackendStub(), new AuthenticatorStub(true), new NetworkStub());
	    new ExternalAuthorizationProviderService(string.Empty, null);
        new ExternalAuthorizationProviderStub();

	    new ProfileUserService(new UserStudentService(string.Empty, null));
	    new AppReleaseService();
	    new AppReleaseServiceStub();

	    // CloudStorageSasService needs both a SAS provider and a blob storage service, so both are
	    // built inline as arguments, which keeps all three constructors.
	    new CloudStorageSasService(new SasProviderWithAuthTokenService(string.Empty, string.Empty, 20), new BlobStorageService(20));

	    // Kahoot.CloudStorage.Stubs is not imported, so its NetworkStub and CloudStorageStub are
	    // written with the full namespace; the unqualified NetworkStub used with the backend stubs
	    // comes from the imports.
	    new AuthenticableCloudStorageServiceStub(string.Empty, new Kahoot.CloudStorage.Stubs.NetworkStub(0.05f), new Kahoot.CloudStorage.Stubs.CloudStorageStub());
	    new ProfileCloudStorageService(new Profile(), null, new OAuthenticator(null), new ExternalAuthorizationProviderService(null, null));
	    new AuthenticableCloudStorageFrontEndProxyService(null, 20);
	    new ProfileSynchronizerManager(new ProfileSynchronizerFactory(null, null));
	    new SynchronizeOnResumeTrigger(new ApplicationEventManager(null), new SynchronizeOnResumeTrigger.Settings());
	    new ProfileSessionCommandManager(null, null);
	    // ProfileManager is built here with no arguments and elsewhere with one int, so both
	    // constructor overloads are referenced.
	    new ProfileSyncStorageOnStateChanged(new ProfileSessionCommandManager(new ProfileManager(), null));
	    new ProfileUserBackendSynchronizer(null, null, null, null, null, null, null);
	    new ProfileStateCloudSynchronizer(new ApplicationBundleIdentifierCloudResourcePathProvider(), new Profile(), null, null, null, null, null);

	    // The nested Session type of ProfileSessionCommandManager is constructed directly, and
	    // ProfileStateManager is reached through Geometry.App.Synchronization, which the using
	    // directives do not import.
	    new Geometry.App.Synchronization.ProfileStateManager(new ProfileSessionCommandManager.Session(new Profile(), null, null), new DataStorageManager(null, null), new JsonUtilitySerializor());

	    new ProfileSyncStorageOnResume(null, null, null, null);
	    new ConnectionChecker(null);
	    new JsonSerializor();
	    new AuthenticatorBinder(null, null);
	    new UserPlaySessionManager(null, new UserStudentPlaySessionManager(null, null, null), new UserTeacherPlaySessionManager(null));
        // The multiplexer takes file-backed storage, a ConnectionChecker built from Settings (the
        // other ConnectionChecker call passes null instead), and the student, teacher and general
        // login controllers.
        new LoginAccessControllerMultiplexer(new FileBaseDataStorage(new ObjectFileStorer(null, null, false)), null, null, new ConnectionChecker(new ConnectionChecker.Settings()), new StudentLoginAccessController(null, null, null, null, null, null), new TeacherLoginAccessController(null, null, null, null, null), new LoginAccessController(null, null, null, null), null, null);

	    // The web request handler and both analytics implementations have parameterless
	    // constructors, so they need no arguments.
	    new ObservableWebRequestHandler();
	    new DebugLogAnalytics();
	    new AmplitudeAnalytics();

	    new ClaimService(null, null);
	    new ClaimServiceStub(new BackendStub(), new AuthenticatorStub(true), new NetworkStub());

	    // Two types named DiagnosticsFolderReportBuilder are kept: the imported one here, and the
	    // one under TalreLin.AccountServices.Diagnostics on the next line, which is picked out by
	    // its full name.
	    new DiagnosticsReporter(new DiagnosticsReporter.Settings(), new DiagnosticsFolderReportBuilder(new DiagnosticsFolderReportBuilder.Settings()));
	    new TalreLin.AccountServices.Diagnostics.DiagnosticsFolderReportBuilder(new DiagnosticsFolderReportBuilder.Settings(), null, new UserTypeManager(null, null, UserType.Teacher), new ProfileSessionManagerStub(null));
	    // Each logger is paired with its installer, so both the logger type and its installer type
	    // remain.
	    new FileLogger(null);
	    new FileLoggerInstaller(null);
	    new ApplicationLogger(null, null);
	    new ApplicationLoggerInstaller(null);
    }
}
}
