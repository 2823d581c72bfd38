/*
 * Builds save file paths under the persistent data folder's "data" directory: profile_{id}.json
 * for each profile and app.json for app settings.
 */
using UnityEngine;

namespace TalreLin.Geometry.App.Storage {
    public class StorageUtility {
        public static string GetProfileSavePath(string profileId) {
            return System.IO.Path.Combine(Application.persistentDataPath, "data", "profile_" + profileId + ".json");
        }

        public static string GetAppSavePath() {
            return System.IO.Path.Combine(Application.persistentDataPath, "data", "app.json");
        }
    }
}
