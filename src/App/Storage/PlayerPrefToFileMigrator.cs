/*
 * Moves legacy PlayerPrefs data into JSON files once. If the app save file already exists, nothing
 * happens. Otherwise, each of the 10 slots that has a name and a status is written to a profile
 * file under the key "progression", app settings go to the app file under "AppStatus", and the
 * legacy prefs are then deleted.
 */
using TalreLin.Geometry.Core.Progression;
using System.IO;
using UnityEngine;
using VALROVIA.Persistence;

namespace TalreLin.Geometry.App.Storage {
    public class PlayerPrefToFileMigrator {
        private const string DefaultKahootFamilyUserName = "default_k_family_user";
        public const int SlotCount = 10;

        public void TryMigrate() {
            if (File.Exists(StorageUtility.GetAppSavePath())) {
                Debug.Log("already migrated");
                return;
            }
            // The app file is written after the slots and its existence marks migration as done.
            // If slot migration throws, the file stays absent and the next call runs the migration
            // again.
            MigrateSlots();
            MigratePrefManager();
            PlayerPrefMigrationUtility.CleanPlayerPrefs();
        }

        private void MigratePrefManager(){
            var appStatus = PlayerPrefMigrationUtility.GetAppStatus();
            var appDataStorage = new FileBaseDataStorage(new ObjectFileStorer(new JsonUtilitySerializor(), StorageUtility.GetAppSavePath()));
            appDataStorage.Set("AppStatus", appStatus);
            appDataStorage.Save();
        }

        private void MigrateSlots() {
            for (int i = 0; i < SlotCount; i++) {
                var playerName = PlayerPrefMigrationUtility.GetPlayerName(i);
                if (!string.IsNullOrEmpty(playerName)) {

                    var playerStatus = PlayerPrefMigrationUtility.GetPlayerStatus(i);
                    if(playerStatus == null) {
                        continue;
                    }
                    // The default family user's data is saved under the profile id "auto", so its
                    // file is profile_auto.json.
                    if (playerName == DefaultKahootFamilyUserName) {
                        playerName = "auto";
                    }
                    var path = StorageUtility.GetProfileSavePath(playerName);
                    var objectFileStorer = new ObjectFileStorer(new JsonUtilitySerializor(), path);
                    objectFileStorer.GetPath(true);
                    var storage = new FileBaseDataStorage(objectFileStorer);
                    storage.Set("progression", playerStatus.ToPlayerStatus());
                    storage.Save();
                }
            }
            PreviewLabs.PlayerPrefs.Save();
        }
    }
}
