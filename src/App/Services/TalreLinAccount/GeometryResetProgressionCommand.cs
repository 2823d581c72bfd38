/*
 * Resets the current profile's progression. It clears and saves the ProgressionStatusManager
 * singleton, marks the profile's Id dirty and persists through the DataStorageManager, disposes
 * the profile context, and then awaits a session reload.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Commands;
using TalreLin.AccountServices.Storage;
using TalreLin.Geometry.Core.Progression;
using TalreLin.SceneFieldUtility;
using Kahoot.Profiles.Session;
using UnityEngine;
using Zenject;

namespace TalreLin.Geometry.App.Services.TalreLinAccount {
	[CreateAssetMenu(menuName = "TalreLin/Geometry/Create ResetProgressionCommand", fileName = "GeometryResetProgressionCommand")]
	public class GeometryResetProgressionCommand : ResetProgressionCommand {
		[Inject] IProfileSession profileSession;
		[Inject] DataStorageManager dataStorageManager;
		public override async UniTask Execute(CancellationToken cancellationToken = new CancellationToken(), IProgress<float> progress = null) {
			Debug.Log($"===> Reset progression for profile {profileSession.Profile}");
			ProgressionStatusManager.Instance.Reset();
			ProgressionStatusManager.Instance.Save();
			dataStorageManager.SetDirty(profileSession.Profile.Id, true);
			dataStorageManager.PersistChanges();
			// Disposal happens only after the cleared data has been persisted, and the reload is
			// awaited last.
			ProfileContext.Instance.Dispose();
			await profileSession.Reload();
		}
	}
}
