/*
 * Fallback service layer that returns fixed answers: an "auto" profile, no rate-app prompt, no
 * external service button or parent gate, a shown parent zone button, and no-op actions.
 */
using System;
using Kahoot.Profiles;
using UniRx;

namespace TalreLin.Geometry.App {

    public class DefaultServiceLayer : IAppContextServiceLayer {
        public IProfile SelectedProfile { get; } = new Profile("auto", "auto");
        
        public bool IsRequestRateAppEnabled {
            get {
                return false;
            }
        }

        public bool HasExternalServiceOptionButton {
            get {
                return false;
            }
        }

        public bool UsesExternalParentGate {
            get {
                return false;
            }
        }

        public bool ShowParentZoneButton {
            get {
                return true;
            }
        }

        public ServiceLayer Type {
            get {
                return ServiceLayer.Default;
            }
        }

        /// <summary>
        /// Intentionally empty for this layer.
        /// </summary>
        public void GoToParentArea() {
        }

        /// <summary>
        /// The observable completes at once without emitting, so subscribers get only OnCompleted.
        /// </summary>
        public IObservable<Unit> RequestRateApp() {
            return Observable.Empty<Unit>();
        }
    }
}
