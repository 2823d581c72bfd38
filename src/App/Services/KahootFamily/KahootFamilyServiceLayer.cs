/*
 * Service layer for the Kahoot family mode. It reports the profile of the current session and
 * turns on rate-app, the external service button, the external parent gate and the parent zone
 * button. The parent area opens the Kahoot profile menu. Rate-app requests show a modal, ask the
 * dialog manager to rate, then close the modal.
 */
using System;
using Kahoot.Family;
using Kahoot.Profiles;
using UniRx;
using UnityEngine;
using VALROVIA.Glocalization;
using Kahoot.Family.UserDialogSystem;
using Cysharp.Threading.Tasks;
using Kahoot.Profiles.Session;

namespace TalreLin.Geometry.App.Services.KahootFamily {
    public class KahootFamilyServiceLayer : IAppContextServiceLayer {
        KahootFamilyManager Kahoot { get; }
        /// <summary>
        /// Reads the current session on each access, so the value follows profile switches.
        /// </summary>
        public IProfile SelectedProfile => Kahoot.ProfileSessionManager.GetCurrent().Profile;
        public bool IsRequestRateAppEnabled => true;
        public bool HasExternalServiceOptionButton => true;
        public bool UsesExternalParentGate => true;
        public bool ShowParentZoneButton => true;
        public ServiceLayer Type => ServiceLayer.Kahoot;

        public KahootFamilyServiceLayer(KahootFamilyManager kahoot) {
            this.Kahoot = kahoot;
        }

        public void GoToParentArea() {
            Kahoot.GoToProfileMenu();
        }

        public IObservable<Unit> RequestRateApp() {
            // Emits one Unit and completes once the dialog manager's rate request yields a result,
            // closing the modal first. Disposing the subscription also closes the modal.
            return Observable.Create<Unit>(o => {
                var disposable = Kahoot.ShowUIModal(Kahoot.UserDialogManager)
                    .ToObservable()
                    .Subscribe(asyncUnit => {
                        Kahoot.UserDialogManager.RequestRateApp()
                            .Select(r => Unit.Default)
                            .Subscribe(unit => {
                                KahootFamilyManager.Instance.CloseUIModal(Kahoot.UserDialogManager).Forget();
                                o.OnNext(unit);
                                o.OnCompleted();
                            });
                    });
                return Disposable.Create(() => {
                    KahootFamilyManager.Instance.CloseUIModal(Kahoot.UserDialogManager).Forget();
                });
            });
        }
    }
}
