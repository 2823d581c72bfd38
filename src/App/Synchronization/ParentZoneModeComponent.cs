/*
 * Mode component that is active exactly when the injected service layer says the parent zone
 * button should show.
 */
using TalreLin.AccountServices.ModeComponents;
using Zenject;

namespace TalreLin.Geometry.App.Synchronization {
	public class ParentZoneModeComponent: ModeComponent {
		[Inject] IAppContextServiceLayer appContextServiceLayer;

		protected override bool ShouldBeActive() {
			return appContextServiceLayer.ShowParentZoneButton;
		}
	}
}
