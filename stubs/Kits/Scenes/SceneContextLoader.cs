// Stand-in for the studio scene-context hierarchy kit: loads a scene whose SceneContext becomes a child of the loader's container.
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace TalreLin.Zenject.SceneContextHierarchy
{
    public interface ISceneContextLoader
    {
        UniTask LoadSceneAsync(string sceneName);
    }

    /// <summary>Bound in a container (e.g. BindInterfacesTo&lt;SceneContextLoader&gt;().AsSingle()), it gets that container as the parent for the loaded scene.</summary>
    public class SceneContextLoader : ISceneContextLoader
    {
        readonly global::Zenject.DiContainer m_Container;

        public SceneContextLoader(global::Zenject.DiContainer container)
        {
            m_Container = container;
        }

        public async UniTask LoadSceneAsync(string sceneName)
        {
            global::Zenject.SceneContext.NextParentContainer = m_Container;
            await SceneManager.LoadSceneAsync(sceneName);
            // A scene without a SceneContext leaves the parent unclaimed; it must not pass to a later scene.
            if (global::Zenject.SceneContext.NextParentContainer == m_Container)
                global::Zenject.SceneContext.NextParentContainer = null;
        }
    }
}
