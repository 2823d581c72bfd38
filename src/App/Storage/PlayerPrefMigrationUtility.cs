/*
 * Reads and deletes legacy settings and player data kept in PreviewLabs.PlayerPrefs. App settings
 * sit under fixed keys. Each slot maps through "Slot{n}" to a player name; that player's status is
 * found by scanning every key for "PlayerStatus_{name}_", and the chapters are the keys containing
 * "Players/{name}/". The readers build AppStatus and LegacyPlayerStatus objects for migration, and
 * CleanPlayerPrefs then removes the same keys. Cleaning a slot depends on reading its name before
 * the "Slot{n}" key is deleted.
 */
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Core.Progression.Legacy;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.Geometry.App.Storage {
    public static class  PlayerPrefMigrationUtility {
        public static AppStatus GetAppStatus() {
            var appStatus = new AppStatus {
                languageName = PreviewLabs.PlayerPrefs.GetString("LanguageName"),
                screen = PreviewLabs.PlayerPrefs.GetInt("Screen"),
                musicVol = PreviewLabs.PlayerPrefs.GetPercentPref("MusicVol", 0.5f),
                soundEffectVol = PreviewLabs.PlayerPrefs.GetPercentPref("SoundEffectVol", 0.5f),
                slotSelected = PreviewLabs.PlayerPrefs.GetInt("SlotSelected"),
                prefsVersion = PreviewLabs.PlayerPrefs.GetInt("PrefsVersion"),
                showTutorials = PreviewLabs.PlayerPrefs.GetInt("ShowTutorials") == 1
            };
            return appStatus;
        }

        private static void CleanAppStatus() {
            PreviewLabs.PlayerPrefs.DeleteKey("LanguageName");
            PreviewLabs.PlayerPrefs.DeleteKey("Screen");
            PreviewLabs.PlayerPrefs.DeleteKey("MusicVol");
            PreviewLabs.PlayerPrefs.DeleteKey("SoundEffectVol");
            PreviewLabs.PlayerPrefs.DeleteKey("SlotSelected");
            PreviewLabs.PlayerPrefs.DeleteKey("PrefsVersion");
            PreviewLabs.PlayerPrefs.DeleteKey("ShowTutorials");
            // The "Players" key is deleted here too, although GetAppStatus does not read it.
            PreviewLabs.PlayerPrefs.DeleteKey("Players");
        }

        public static void CleanPlayerPrefs() {
            CleanAppStatus();
            // SlotCount comes from PlayerPrefToFileMigrator, so slots 0 to 9 are cleaned.
            for (var i = 0; i < PlayerPrefToFileMigrator.SlotCount; i++) {
                CleanPlayerStatus(i);
            }
            // The deletions are persisted by a single Save after all keys are removed.
            PreviewLabs.PlayerPrefs.Save();
        }

        public static LegacyPlayerStatus GetPlayerStatus(int slot) {
            var key = GetPlayerStatusKey(slot);
            // No status key matched this slot's player name.
            if (key == null) {
                return null;
            }
            LegacyPlayerStatus status = JsonUtility.FromJson<LegacyPlayerStatus>(PreviewLabs.PlayerPrefs.GetString(key));
            // The stored difficulty text must name a Difficulty member, or Enum.Parse throws.
            status.m_ChoiceDifficultyEnum = (Difficulty) System.Enum.Parse(typeof(Difficulty), status.m_ChoiceDifficulty);
            status.chapters = GetAllChaptersStatus(slot);
            status.name = GetPlayerName(slot);
            status.slot = slot;
            status.slotTextNum = PreviewLabs.PlayerPrefs.GetInt(string.Format("SlotTexNum{0}", slot));
            return status;
        }

        private static void CleanPlayerStatus(int slot) {
            // The name is read first because the status and chapter key lookups go through
            // "Slot{n}", which is deleted below.
            var playerName = GetPlayerName(slot);
            CleanLegacyPlayerStatus(slot);
            CleanAllChaptersStatus(slot);
            PreviewLabs.PlayerPrefs.DeleteKey(string.Format("Slot{0}", slot));
            PreviewLabs.PlayerPrefs.DeleteKey(string.Format("SlotTexNum{0}", slot));
            // For an empty slot the name is empty, so this deletes the key "Players/".
            PreviewLabs.PlayerPrefs.DeleteKey("Players/" + playerName);
        }

        private static void CleanLegacyPlayerStatus(int slot) {
            var key = GetPlayerStatusKey(slot);
            if (key != null) {
                PreviewLabs.PlayerPrefs.DeleteKey(key);
            }
        }

        public static List<LegacyChapterStatus> GetAllChaptersStatus(int slot) {
            var keyList = GetAllChaptersStatusKeys(slot);

            var list = new List<LegacyChapterStatus>();
            foreach (var key in keyList) {
                list.Add(GetChapterStatus(key));
            }

            return list;
        }

        private static void CleanAllChaptersStatus(int slot) {
            var chaptersKeys = GetAllChaptersStatusKeys(slot);
            foreach (var chaptersKey in chaptersKeys) {
                PreviewLabs.PlayerPrefs.DeleteKey(chaptersKey);
            }
        }

        private static List<string> GetAllChaptersStatusKeys(int slot) {
            var playerName = GetPlayerName(slot);
            // An empty name would give the template "Players//", so an empty list is returned
            // instead.
            if (playerName == string.Empty) {
                return new List<string>();
            }
            var  chapterStatusKeyTemplate = "Players/" + playerName + "/";
            // A key matches when it contains the template anywhere. The trailing slash keeps names
            // apart: for the name "Ann", "Players/Ann/ch1" matches but "Players/Anna/ch1" does
            // not.
            var value = PreviewLabs.PlayerPrefs.PlayPrefsHashtable
                .Keys
                .Where(key => key.Contains(chapterStatusKeyTemplate))
                .ToList();
            return value;
        }

        public static LegacyChapterStatus GetChapterStatus(string key) {
            var status =  JsonUtility.FromJson<LegacyChapterStatus>(PreviewLabs.PlayerPrefs.GetString(key));
            // The full prefs key becomes the chapter id.
            status.id = key;
            return status;
        }

        public static string GetPlayerName(int slot) {
            // A missing slot yields an empty string, which the callers treat as no player.
            return PreviewLabs.PlayerPrefs.GetString("Slot" + slot, string.Empty);
        }

        private static string GetPlayerStatusKey(int slot) {
            var keys = PreviewLabs.PlayerPrefs.PlayPrefsHashtable.Keys;
            // The trailing underscore separates names, so "PlayerStatus_Ann_" does not match
            // "PlayerStatus_Anna_x". The first matching key is taken, and null is returned when no
            // key matches.
            var key = keys.FirstOrDefault(k => k.Contains("PlayerStatus_" + GetPlayerName(slot) + "_"));
            return key;
        }
    }
}
