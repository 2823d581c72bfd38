/*
 * Scene-loading command whose Execute only forwards to the base load with the given cancellation
 * token and progress, adding no steps of its own. Its asset menu entry lets it be created as a
 * Geometry command asset.
 */
using System;
using System.Threading;
using TalreLin.Commands;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using UnityEngine.SceneManagement;
using VALROVIA.Glocalization;
using Cysharp.Threading.Tasks;
using TalreLin.Geometry.Localization;
using Zenject;
using TalreLin.SceneFieldUtility;

namespace TalreLin.Geometry.App.Services.KahootFamily {
	[CreateAssetMenu(menuName = "Kahoot/Commands/Geometry/Create " + nameof(StartProfileCommand), fileName = nameof(StartProfileCommand), order = 0)]
	public class StartProfileCommand : LoadSceneCommandScriptableObject {
		public override UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null) {
			return base.Execute(cancellationToken, progress);
		}
	}
}
