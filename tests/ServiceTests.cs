/*
 * Each test starts the game under one service layer, often with a data folder seeded by old-style
 * prefs, then drives it with scripted clicks and waits and reads back the profile files written
 * under the folder's data directory. Slot builds the prefs lines that one old save slot holds, and
 * Saved reads a profile file's "progression" entry through the game's own storage stack. Start
 * sets the static Game.Layer before Play.Start, because starting reads the layer, and Dispose puts
 * it back to Default afterwards. The cloud tests run two data folders in turn against one shared
 * temporary cloud folder, so each folder acts as a separate device.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using Kahoot.Family;
using Newtonsoft.Json.Linq;
using TalreLin.Geometry.App;
using TalreLin.Geometry.App.Synchronization;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Menus.World;
using VALROVIA.Persistence;
using Xunit;

namespace Tests
{
    /// <summary>The service layers as each build starts them, profile start and quit, reset, migration and sync.</summary>
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so this keeps one
        /// test's layer from carrying into the next.
        /// </summary>
        public void Dispose() => Game.Layer = ServiceLayer.Default;

        /// <summary>
        /// Each prefs entry is one tab-separated line of key, type and value; Slot(0, "student", 7,
        /// L1Open) gives "Slot0", a "PlayerStatus_student_0" entry with 7 coins and Hard
        /// difficulty, and a "Players/student/Book1/C1" entry that lists the levels.
        /// </summary>
        static string Slot(int slot, string name, int coins, string levels) => string.Join("\n",
            "Slot" + slot + "\tstring\t" + name,
            "PlayerStatus_" + name + "_" + slot + "\tstring\t{\"m_NbCoins\":" + coins + ",\"m_ChoiceDifficulty\":\"Hard\"}",
            "Players/" + name + "/Book1/C1\tstring\t{\"LevelsStatus\":[" + levels + "]}");

        /// <summary>
        /// Only L1, unlocked and not yet won, so the profile has no completed levels.
        /// </summary>
        const string L1Open = "{\"ID\":\"L1\",\"Locked\":false}";
        /// <summary>
        /// L1 and L2 won and L3 locked, which the game reads back as two completed levels.
        /// </summary>
        const string TwoWon = "{\"ID\":\"L1\",\"Locked\":false,\"Won\":true},{\"ID\":\"L2\",\"Locked\":false,\"Won\":true},{\"ID\":\"L3\",\"Locked\":true}";

        /// <summary>
        /// The file is data/profile_&lt;profile&gt;.json under the given folder, read with the same
        /// serializer the game writes with.
        /// </summary>
        static PlayerStatus Saved(string data, string profile) =>
            new FileBaseDataStorage(new ObjectFileStorer(new JsonUtilitySerializor(), Path.Combine(data, "data", "profile_" + profile + ".json"))).Get<PlayerStatus>("progression");

        static void Start(ServiceLayer layer, string data = null, string cloud = null)
        {
            // The layer must be set before the game starts, or the start path would pick the
            // previous one.
            Game.Layer = layer;
            Play.Start(data, cloud);
            Script.Run("wait 1");
        }

        [Fact]
        public void AccountBuildSignsInAStudentWhoseProgressionResets()
        {
            // The migrated student starts with two won levels, so the drop to zero after the reset
            // can be seen.
            string data = Play.OldPrefs(Slot(0, "student", 7, TwoWon));
            Start(ServiceLayer.TalreLin, data);
            Assert.Equal("ScLoginAccess", Play.Scene);
            Assert.Equal(ServiceLayer.TalreLin, AppContextLayerHelper.API.Type);

            // The button at height 345 signs in as the student; the theory below uses 425 for the
            // teacher.
            Script.Run("click 512 345", "wait 5");
            Assert.Equal("Intro", Play.Scene);
            Assert.Contains("Student", Play.Texts);
            Assert.Equal("student", ProfileContext.Instance.Profile.Id);
            Assert.Equal(2, ProgressionStatusManager.Instance.Status.TotalCompletedLevels);

            // The reset saves a new status one version up, and the profile starts again from it.
            Script.Run("click 574 19", "wait 10");
            Assert.Equal("Intro", Play.Scene);
            Assert.Equal(1, Saved(data, "student").version);
            Assert.Equal(1, ProgressionStatusManager.Instance.Status.version);
            Assert.Equal(0, ProgressionStatusManager.Instance.Status.TotalCompletedLevels);
        }

        /// <summary>
        /// Each row gives the sign-in button's height, the screen that quitting should show for
        /// that account type, and the id of the profile it plays.
        /// </summary>
        [Theory]
        [InlineData(345, "ScLoginAccess", "student")]
        [InlineData(425, "MainMenu", "teacher")]
        public void QuitSavesTheProfileThenShowsTheScreenOfTheAccountType(int signIn, string screen, string profile)
        {
            string data = Play.OldPrefs();
            Start(ServiceLayer.TalreLin, data);
            Script.Run("click 512 " + signIn, "wait 5");
            // The coins are changed and saved while the profile is live; finding 5 in the file
            // after the quit, once ProfileContext.Instance is null, shows that the profile's data
            // reached disk.
            ProgressionStatusManager.Instance.Status.Coins = 5;
            ProgressionStatusManager.Instance.Save();

            Script.Run("click 450 19", "wait 5");
            Assert.Equal(screen, Play.Scene);
            Assert.Null(ProfileContext.Instance);
            Assert.Equal(5, Saved(data, profile).Coins);

            // Both screens start the profile again.
            Script.Run("wait 1", "click 512 345", "wait 5");
            Assert.Equal("Intro", Play.Scene);
            Assert.Equal(profile, ProfileContext.Instance.Profile.Id);
        }

        [Fact]
        public void FamilyBuildPlaysTheProfilePickedInTheHubAndGoesBackThroughTheParentsButton()
        {
            // With no data folder, the family build opens on its hub of profiles; the entry at
            // height 285 plays the first profile.
            Start(ServiceLayer.Kahoot);
            Assert.Equal("KahootProfiles", Play.Scene);
            Assert.Equal(ServiceLayer.Kahoot, AppContextLayerHelper.API.Type);

            Script.Run("click 512 285", "wait 5");
            Assert.Equal("Intro", Play.Scene);
            Assert.Equal("ann", ProfileContext.Instance.Profile.Id);

            // The parents button at (90, 54) ends the profile context and returns to the hub,
            // where the entry at 355 plays another profile.
            Script.Run("click 90 54", "wait 5");
            Assert.Equal("KahootProfiles", Play.Scene);
            Assert.Null(ProfileContext.Instance);

            Script.Run("click 512 355", "wait 5");
            Assert.Equal("Intro", Play.Scene);
            Assert.Contains("Ben", Play.Texts);
        }

        [Fact]
        public void TheHubReadsTheProfileStateAndItsCommitsWhilePlaying()
        {
            // Before any play the metadata shows generation 0 and a progression summary holding
            // only the completed-level total, 2 from TwoWon.
            Start(ServiceLayer.Kahoot, Play.OldPrefs(Slot(0, "ann", 3, TwoWon)));
            Assert.Contains("Ann (2 levels)", Play.Texts);
            var state = FamilyHub.Instance.State(FamilyHub.Instance.profiles[0]);
            Assert.Equal(UnityEngine.Application.version, state.Metadata["app_version"]);
            Assert.Equal("0", state.Metadata["data_generation"]);
            Assert.Equal("1", state.Metadata["data_format_int"]);
            Assert.Equal("{\"totalCompletedLevels\":2}", state.Metadata["progression"]);

            // A level won and saved while Ann plays (as a level's end does) makes a new commit.
            Script.Run("click 512 285", "wait 5");
            // The third level of the first chapter is marked won, and PersistChanges writes the
            // storage to its file, so the hub counts 3 levels once the parents button brings it
            // back.
            ProgressionStatusManager.Instance.Status.chapters[0].levels[2].isWon = true;
            ProgressionStatusManager.Instance.Save();
            ProfileContext.Instance.dataStorageManager.PersistChanges();
            Script.Run("click 90 54", "wait 5", "wait 1");
            Assert.Contains("Ann (3 levels)", Play.Texts);
        }

        /// <summary>Two devices (data folders) share one cloud: B's older profile takes A's when it is entered, and gives A's nothing back.</summary>
        [Theory]
        [InlineData(ServiceLayer.TalreLin, "click 512 345", "student")]
        [InlineData(ServiceLayer.Kahoot, "click 512 285", "ann")]
        public void AnOlderDeviceTakesTheProgressionWonOnAnotherThroughTheCloud(ServiceLayer layer, string enter, string profile)
        {
            // Both devices hold the same profile with only L1 open but different coins, 12 on a
            // and 7 on b, so the coin label shown on b tells whose data it has.
            string cloud = Path.Combine(Path.GetTempPath(), "geometry-test-" + Guid.NewGuid().ToString("N")), a = Play.OldPrefs(Slot(0, profile, 12, L1Open)), b = Play.OldPrefs(Slot(0, profile, 7, L1Open));
            Start(layer, a, cloud);
            // Enter, Play, skip the intro, open L1 and draw its segment: L1 is won and a saves one
            // completed level.
            Script.Run(enter, "wait 5", "click 512 438", "wait 100", "click 922 714", "wait 30", "click 206 515", "wait 60", "drag 362 384 662 384", "wait 100");
            Assert.Equal(1, Saved(a, profile).TotalCompletedLevels);
            string saveA = File.ReadAllText(Path.Combine(a, "data", "profile_" + profile + ".json"));

            // Starting again on folder b with the same cloud plays the second device; its file
            // ends equal to a's, and the cloud still records one completed level.
            Start(layer, b, cloud);
            Script.Run(enter, "wait 5");
            Assert.Contains("x 12", Play.Texts);
            Script.Run("click 512 438", "wait 100");
            Assert.Equal(BT_Level.LvState.Finished, Play.Button("L1").m_State);
            Assert.Equal(saveA, File.ReadAllText(Path.Combine(b, "data", "profile_" + profile + ".json")));
            var stored = JObject.Parse(File.ReadAllText(Path.Combine(cloud, "profile_" + profile + ".json")));
            Assert.Equal("{\"totalCompletedLevels\":1}", (string)stored["metadata"]["progression"]);
        }

        /// <summary>A higher commit that reaches the cloud while the profile plays (another device's reset) is not put back then, nor overwritten.</summary>
        [Fact]
        public void TheCloudCommitIsNotRestoredWhileTheProfilePlays()
        {
            // A first device signs in and resets, which puts a higher-generation commit in the
            // cloud; its text is kept and the file deleted, so device b enters with an empty
            // cloud.
            string cloud = Path.Combine(Path.GetTempPath(), "geometry-test-" + Guid.NewGuid().ToString("N")), store = Path.Combine(cloud, "profile_student.json");
            Start(ServiceLayer.TalreLin, Play.OldPrefs(), cloud);
            Script.Run("click 512 345", "wait 5", "click 574 19", "wait 10");
            string reset = File.ReadAllText(store);
            File.Delete(store);

            string b = Play.OldPrefs(Slot(0, "student", 7, L1Open));
            Start(ServiceLayer.TalreLin, b, cloud);
            Script.Run("click 512 345", "wait 5", "click 512 438", "wait 100", "click 922 714", "wait 30", "click 206 515", "wait 60");
            // The reset commit is put back only after b has opened L1, so it arrives while the
            // profile plays; winning L1 still saves locally, and the cloud file keeps the reset
            // text unchanged.
            File.WriteAllText(store, reset);
            Script.Run("drag 362 384 662 384", "wait 100");
            Assert.Equal(1, Saved(b, "student").TotalCompletedLevels);
            Assert.Equal(reset, File.ReadAllText(store));
        }

        [Fact]
        public void CommitsRankByGenerationThenCompletedLevels()
        {
            // Builds a commit whose progression has the given generation as its version and three
            // levels, of which the first `won` are won.
            ProfileStateManager.Commit Commit(int generation, int won)
            {
                var chapter = new ChapterStatus { id = "C1", levels = new System.Collections.Generic.List<LevelStatus>() };
                for (int i = 0; i < 3; i++) chapter.levels.Add(new LevelStatus { id = "L" + i, isWon = i < won });
                var model = new DataPersistenceObjectModel();
                model.GetData()["progression"] = new PlayerStatus { version = generation, chapters = { chapter } };
                return new ProfileStateManager.Commit(model);
            }

            // Generation outranks completed levels: generation 2 with none won sorts before
            // generation 1 with all three won.
            Assert.True(Commit(2, 0).CompareTo(Commit(1, 3)) < 0);
            // Same generation: the one with more completed levels comes first.
            Assert.True(Commit(2, 3).CompareTo(Commit(2, 1)) < 0);
            Assert.True(Commit(2, 1).CompareTo(Commit(2, 3)) > 0);
            Assert.Equal(0, Commit(2, 1).CompareTo(Commit(2, 1)));
        }

        [Fact]
        public void FirstStartMovesTheOldPrefsToFiles()
        {
            // The family default user's slot becomes the "auto" profile and the other slot keeps
            // its name; MusicVol 30 and ShowTutorials 1 become app settings.
            string data = Play.OldPrefs(Slot(0, "default_k_family_user", 12, TwoWon), Slot(1, "Ann", 3, TwoWon),
                "MusicVol\tint\t30", "ShowTutorials\tint\t1");
            Start(ServiceLayer.Default, data);

            // The default slot's 12 coins show on the title, music volume 30 reads back as 0.3,
            // and the prefs file is left empty.
            Assert.Contains("x 12", Play.Texts);
            Assert.Equal(2, Saved(data, "auto").TotalCompletedLevels);
            Assert.Equal(Difficulty.Hard, Saved(data, "Ann").Difficulty);
            var app = new FileBaseDataStorage(new ObjectFileStorer(new JsonUtilitySerializor(), Path.Combine(data, "data", "app.json"))).Get<AppStatus>("AppStatus");
            Assert.Equal(0.3f, app.musicVol);
            Assert.True(app.showTutorials);
            Assert.Equal("", File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")));
        }

        [Fact]
        public void MigrationIsSkippedOnceAppSettingsExistAndTheHubClearsTheOldPrefs()
        {
            // An app.json that already exists, even with no entries, counts as a finished
            // migration: no profile file is made from the slot, the hub shows 0 levels, and the
            // prefs keep Slot0 until the hub's button at (512, 680) clears them.
            string data = Play.OldPrefs(Slot(0, "ann", 3, TwoWon));
            Directory.CreateDirectory(Path.Combine(data, "data"));
            File.WriteAllText(Path.Combine(data, "data", "app.json"), "{\"entries\":[]}");
            Start(ServiceLayer.Kahoot, data);

            Assert.False(File.Exists(Path.Combine(data, "data", "profile_ann.json")));
            Assert.Contains("Ann (0 levels)", Play.Texts);
            Assert.Contains("Slot0", File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")));

            Script.Run("click 512 680", "wait 1");
            Assert.Equal("", File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")));
        }
    }
}
