/*
 * Wipes every stored preference through the PreviewLabs PlayerPrefs store and then saves the
 * emptied state. A ScriptableObject wrapper lets the command exist as an asset, building the plain
 * command lazily on its first run.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using PreviewLabs;
using UnityEngine;

namespace TalreLin.Commands
{
	public class ClearGameDataCommand : ICommand
	{
		public UniTask Execute(CancellationToken cancellationToken = default(CancellationToken), IProgress<float> progress = null)
		{
			PreviewLabs.PlayerPrefs.DeleteAll();
			PreviewLabs.PlayerPrefs.Save();
			
			// The work is synchronous, so an already completed task is returned and the token and
			// progress are not used.
			return UniTask.CompletedTask;
		}
	}

	[CreateAssetMenu(menuName = "Ralvania/Commands/ClearGameData", fileName = "ClearGameDataCommand")]
	public class ClearGameDataCommandScriptableObject : CommandScriptableObject
	{
		private ClearGameDataCommand command;

		public override UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null)
		{
			if (command == null)
			{
				command = new ClearGameDataCommand();
			}

			return command.Execute(cancellationToken, progress);
		}
	}
}
