// Stand-in for the studio commands kit: asynchronous commands, as plain objects or as ScriptableObject assets.
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TalreLin.Commands
{
    public interface ICommand
    {
        UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null);
    }

    public abstract class CommandScriptableObject : ScriptableObject, ICommand
    {
        public abstract UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null);
    }
}
