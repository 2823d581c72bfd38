/*
 * Command asset run after a UI modal closes: it clears ScIntro.DisableGUI so intro input handlers
 * such as BT_Quit respond again, undoing what BeforeShowUIModalCommand set.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Commands;
using TalreLin.Geometry.Menus.Intro;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;

[CreateAssetMenu(menuName = "Kahoot/Commands/AfterCloseUIModalCommand", fileName = nameof(AfterCloseUIModalCommand))]
public class AfterCloseUIModalCommand : CommandScriptableObject
{
    private ISceneContextLoader sceneContextLoader;

    /// <summary>
    /// Contains no await, so it completes synchronously.
    /// </summary>
    public override async UniTask Execute(CancellationToken cancellationToken = default, System.IProgress<float> progress = null)
    {
        ScIntro.DisableGUI = false;
        Debug.Log(nameof(AfterCloseUIModalCommand));
    }
}
