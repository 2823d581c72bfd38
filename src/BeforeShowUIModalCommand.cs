/*
 * Command asset run before a UI modal shows: it disables intro GUI input first, so input stays
 * blocked even on the early returns. It then makes sure the Intro scene is loaded, unless the
 * active scene is a Kahoot Family scene or Intro is already loaded.
 */
using TalreLin.Commands;
using TalreLin.Geometry.Menus;
using TalreLin.Geometry.Menus.Intro;
using Kahoot.Family;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Zenject.SceneContextHierarchy;
using Kahoot.Synchronization;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(menuName = "Kahoot/Commands/BeforeShowUIModalCommand", fileName = nameof(BeforeShowUIModalCommand))]
public class BeforeShowUIModalCommand : CommandScriptableObject
{
    private const string INTRO_SCENE = "Intro";

    public override async UniTask Execute(CancellationToken cancellationToken = default, System.IProgress<float> progress = null)
    {
        Debug.Log(nameof(BeforeShowUIModalCommand));
        ScIntro.DisableGUI = true;
        if (SceneManager.GetActiveScene().IsKahootFamilyScene())
        {
            return;
        }

        if (SceneManager.GetSceneByName(INTRO_SCENE).isLoaded)
        {
            return;
        }

        ScBase.m_ScBaseInst.LoadLevel(INTRO_SCENE, true);
        if (ScBase.m_Loader != null)
        {
            // Without a loader this wait is skipped, so the method may return before Intro
            // finishes loading; the wait stops early if the token is cancelled.
            await UniTask.WaitUntil(() => SceneManager.GetSceneByName(INTRO_SCENE).isLoaded, PlayerLoopTiming.Update, cancellationToken);
        }
        Debug.Log("FadeLevelComplete");
    }
}
