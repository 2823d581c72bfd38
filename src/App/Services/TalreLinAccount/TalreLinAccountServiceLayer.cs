/*
 * Service layer for the account-based mode. It reports the profile of the current session and
 * turns off rate-app, the external service button, the external parent gate and the parent zone
 * button. GoToParentArea and RequestRateApp throw NotSupportedException, so callers must check the
 * flags first.
 */
using System;
using TalreLin.AccountServices.Login;
using Kahoot.Profiles;
using Kahoot.Profiles.Session;
using UniRx;
using VALROVIA.Glocalization;

namespace TalreLin.Geometry.App.Services.TalreLinAccount {
	public class TalreLinAccountServiceLayer : IAppContextServiceLayer {
		public IProfile SelectedProfile => profileSessionManager.GetCurrent().Profile;
		public bool IsRequestRateAppEnabled => false;
		public bool HasExternalServiceOptionButton => false;
		public bool UsesExternalParentGate => false;
		public bool ShowParentZoneButton => false;
		public ServiceLayer Type => ServiceLayer.TalreLin;
		readonly IProfileSessionManager profileSessionManager;

		public TalreLinAccountServiceLayer(IProfileSessionManager profileSessionManager) {
			this.profileSessionManager = profileSessionManager;
		}

		public void GoToParentArea() {
			throw new NotSupportedException();
		}

		public IObservable<Unit> RequestRateApp() {
			throw new NotSupportedException();
		}
	}
}
