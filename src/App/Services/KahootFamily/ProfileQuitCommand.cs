/*
 * Scene-loading command that first disposes the shared ProfileContext instance. It then runs the
 * base scene load with the same cancellation token and progress reporter, so the old profile
 * context is gone before loading starts.
 */
using Cysharp.Threading.Tasks;
using TalreLin.Commands;
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.Geometry.App.Services.KahootFamily {
	[CreateAssetMenu(menuName = "Kahoot/Commands/Geometry/Create " + nameof(ProfileQuitCommand), fileName = nameof(ProfileQuitCommand), order = 0)]
	public class ProfileQuitCommand : LoadSceneCommandScriptableObject {
		public override UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null) {
			ProfileContext.Instance.Dispose();
			return base.Execute(cancellationToken, progress);
		}
	}
}
