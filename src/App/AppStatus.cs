/*
 * Serializable record of user preferences that AppStatusManager saves and loads under one storage
 * key.
 */
using System;

namespace TalreLin.Geometry.App {
    
    /// <summary> Embodies all user-persisted data. </summary>
    [Serializable]
    public class AppStatus {
        public string languageName;
        public int screen;
        public float musicVol;
        public float soundEffectVol;
        public int slotSelected;
        public int prefsVersion;
        public bool showTutorials;
        
        /// <summary>
        /// This overloads Equals(AppStatus) rather than overriding object.Equals, so code that
        /// calls object.Equals still compares by reference; float fields use float.Equals, so NaN
        /// equals NaN.
        /// </summary>
        public bool Equals(AppStatus other) {
            if (other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }
            
            return languageName == other.languageName && screen == other.screen && musicVol.Equals(other.musicVol) && soundEffectVol.Equals(other.soundEffectVol) && slotSelected == other.slotSelected && prefsVersion == other.prefsVersion && showTutorials == other.showTutorials;
        }
    }
}
