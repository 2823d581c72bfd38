/*
 * Loads AppStatus from the injected storage on Initialize, then applies its volumes and language
 * to AudioManager and the static language field. SavePrefs copies the live audio and language
 * values back into Status and saves it, while Dispose saves Status unchanged. The loading state
 * and current language are static, so they are shared by every instance.
 */
using System;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.Geometry.App {
    
    /// <summary> Contains app status. </summary>
    public class AppStatusManager : IInitializable, IDisposable {
        public const string StorageKey = "AppStatus";

        private enum LoadingState {
            Unloaded,
            Loading,
            Loaded
        }

        public enum Screen {
            Large,
            Small,
            Max
        }

        public AppStatus Status { get; private set; }

        private readonly IFullDataStorage dataStorage;
        
        // Pref settings
        public static bool m_ProdVersion = true;
        public static bool m_DebugText = true;
        public static bool m_ShowFunFactorMenu = false;
        public static bool m_ShowRuleSpellMenu = false;
        public static bool m_ForceComputeGoalAuto = true;
        /// <summary>
        /// Static fields initialize in textual order, so this is false while m_ProdVersion starts
        /// true, and it does not follow later changes to m_ProdVersion.
        /// </summary>
        public static bool m_ShowVersion = !m_ProdVersion;
        private static readonly bool m_GameTrackingEnabled = true;
        
        // Pref version to check if data needs to be converted to a new format
        private static readonly int prefsVersion = 2;

        // Keeps track of initialization status
        private static LoadingState m_LoadingState = LoadingState.Unloaded;
        /// <summary>
        /// Until LoadPrefs or SetCurrentLanguage runs, this holds the enum's zero value.
        /// </summary>
        private static Localization.TextManager.Language m_CurrentLanguage;

        public void Initialize() {
            // The state is static, so once any instance has started loading, later instances
            // return here with their Status left unset.
            if (m_LoadingState != LoadingState.Unloaded) {
                return;
            }

            // Load runs before the state moves to Loading, so if Load throws the state stays
            // Unloaded and a later Initialize tries again.
            Load();
            
            m_LoadingState = LoadingState.Loading;
            Debug.Log("Starting: " + GetFullDisplayVersionNumber());
            // If LoadPrefs throws, the state stays Loading and every later Initialize call returns
            // early.
            try {
                LoadPrefs();
            } catch (Exception e) {
                Debug.LogError("Failed loading prefs");
                Debug.LogException(e);
                throw e;
            }
            
            m_LoadingState = LoadingState.Loaded;
        }

        public AppStatusManager(IFullDataStorage dataStorage) {
            this.dataStorage = dataStorage;
        }

        private void Load() {
            // With no saved key, a new AppStatus is used: zero volumes, a null languageName,
            // version 0 and tutorials off.
            Status = dataStorage.HasKey(StorageKey) ? dataStorage.Get<AppStatus>(StorageKey) : new AppStatus();
        }

        private void Save() {
            dataStorage.Set(StorageKey, Status);
        }

        public string GetFullDisplayVersionNumber() {
            return BuildEnv.instance.GetFullVersionNumber() ?? "";
        }

        public static void NextLanguage() {

            // The count is fixed rather than read from the enum; for example, language 24 gives
            // (24 + 1) % 25 = 0, which wraps to the first value.
            int numLanguages = 25;
            SetCurrentLanguage((Localization.TextManager.Language)((int)(m_CurrentLanguage + 1) % numLanguages));

        }

        public static void SetCurrentLanguage(TalreLin.Geometry.Localization.TextManager.Language _which) {
            m_CurrentLanguage = _which;
        }

        public static Localization.TextManager.Language GetCurrentLanguage() {
            return m_CurrentLanguage;
        }

        private void LoadPrefs() {
            AudioManager.AddMusicVol(Status.musicVol);
            AudioManager.AddSoundEffectVol(Status.soundEffectVol);

            // The saved language comes back; with none saved, the system default.
            SetCurrentLanguage(LanguageUtility.StringToLanguage(Status.languageName, LanguageUtility.DefaultSystemLanguage()));
        }

        public void SavePrefs() {
            // Stamps the current format version, 2, onto every save.
            Status.prefsVersion = prefsVersion;
            Status.musicVol = AudioManager.m_MusicVol;
            Status.soundEffectVol = AudioManager.m_SoundEffectVol;
            // The language is stored as its enum name, and LoadPrefs turns it back with
            // StringToLanguage.
            Status.languageName = m_CurrentLanguage.ToString();
            
            Save();
        }

        public bool VideoFeatureEnabled() {
            return true;
        }

        public bool IsSchoolVersion() {
            return false;
        }

        public void Dispose() {
            // Unlike SavePrefs, this writes Status as it stands, without first copying the audio
            // and language values into it.
            Save();
        }
    }
}
