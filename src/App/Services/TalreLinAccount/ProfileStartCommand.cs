/*
 * Starts a profile. It sets the app language from the locale manager's current UI culture,
 * destroys any existing ProfileContext object, and loads the profileContext scene through the
 * scene context loader.
 */
using System;
using System.Threading;
using TalreLin.Commands;
using TalreLin.Geometry.Localization;
using TalreLin.SceneFieldUtility;
using Zenject;
using TalreLin.Zenject.SceneContextHierarchy;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using VALROVIA.Glocalization;

namespace TalreLin.Geometry.App.Services.TalreLinAccount {
	[CreateAssetMenu(menuName = "TalreLin/Geometry/Create ProfileStartCommand", fileName = nameof(ProfileStartCommand), order = 0)]
	public class ProfileStartCommand : CommandScriptableObject {
		[Inject] ISceneContextLoader sceneContextLoader;
		[Inject] LocaleManager localeManager;
		[SerializeField] SceneField profileContext;
		[SerializeField] SceneField main;

		public override async UniTask Execute(CancellationToken cancellationToken = new CancellationToken(), IProgress<float> progress = null) {
			AppStatusManager.SetCurrentLanguage(TextManager.GetLanguageFromCultureInfo(localeManager.CurrentLocaleUI));
			if (ProfileContext.Instance != null) {
				// Unity defers Destroy to the end of the frame, so the old context can still exist
				// while the new scene load begins.
				Destroy(ProfileContext.Instance.gameObject);
			}
			await sceneContextLoader.LoadSceneAsync(profileContext.SceneName);
		}
	}
}
