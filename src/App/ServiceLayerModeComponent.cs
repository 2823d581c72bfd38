/*
 * Mode component that is active only when the injected service layer's Type equals the
 * ServiceLayer chosen in the inspector.
 */
using UnityEngine;
using TalreLin.AccountServices;
using TalreLin.AccountServices.ModeComponents;
using Zenject;
using UnityEngine.SceneManagement;
using Cysharp.Threading.Tasks;
using TalreLin.Transitions;

namespace TalreLin.Geometry.App {
	public class ServiceLayerModeComponent : ModeComponent {
		[SerializeField] ServiceLayer expectedServiceLayer;
		[Inject] IAppContextServiceLayer serviceLayer;

		protected override bool ShouldBeActive() {
			return serviceLayer.Type == expectedServiceLayer;
		}
	}
}
