/*
 * Leaves the current profile. It disposes the shared ProfileContext, then awaits loading MainMenu
 * for teacher users or ScLoginAccess for every other user type.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.Commands;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.Geometry.App.Services.TalreLinAccount {
	[CreateAssetMenu(menuName = "TalreLin/Geometry/Create ProfileQuitCommand", fileName = nameof(ProfileQuitCommand), order = 0)]
	public class ProfileQuitCommand : CommandScriptableObject {
		[Inject] IUserTypeManager userTypeManager;
		public override async UniTask Execute(CancellationToken cancellationToken = new CancellationToken(), IProgress<float> progress = null) {
			ProfileContext.Instance.Dispose();
			// The scenes are loaded by name, so both must be listed in the build settings.
			await SceneManager.LoadSceneAsync(userTypeManager.UserType == UserType.Teacher ? "MainMenu" : "ScLoginAccess");
		}
	}
}
