/*
 * On Start, runs the optional transitioner's intro, loads the scene in sceneField through
 * SceneManager, and then runs the outro, all in one fire-and-forget UniTask.
 */
using Cysharp.Threading.Tasks;
using TalreLin.SceneFieldUtility;
using TalreLin.Transitions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalreLin.Numbers.App.ServiceLayers.RalvaniaFamily
{
    public class SceneMonoLoader : MonoBehaviour
    {
        [SerializeField] private SceneMonoTransitioner transitioner; 
        [SerializeField] private SceneField sceneField;

        public void Start()
        {
            StartAsync().Forget();
        }

        private async UniTask StartAsync()
        {
            // Without a transitioner, the scene loads with no intro or outro.
            if(transitioner)
                await ((MonoTransitioner)transitioner).Intro();
            
            await SceneManager.LoadSceneAsync(sceneField).ToUniTask();

            if(transitioner)
                await ((MonoTransitioner)transitioner).Outro();
        }
    }
}
