// Stand-in for the studio commands kit's scene command: loads its serialized scene and completes once the scene is loaded.
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.SceneFieldUtility;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalreLin.Commands
{
    public class LoadSceneCommandScriptableObject : CommandScriptableObject
    {
        public SceneField scene;

        public override async UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null)
        {
            await SceneManager.LoadSceneAsync(scene).ToUniTask(progress, cancellationToken: cancellationToken);
        }
    }
}
