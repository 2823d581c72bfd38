// Stand-in for the studio transitions kit: a behaviour that plays a transition in (Intro) and out (Outro).
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TalreLin.Transitions
{
    public abstract class MonoTransitioner : MonoBehaviour
    {
        public abstract UniTask Intro();
        public abstract UniTask Outro();
    }

    /// <summary>Covers a scene change: shown and kept across the load by Intro, hidden by Outro.</summary>
    public class SceneMonoTransitioner : MonoTransitioner
    {
        public override UniTask Intro()
        {
            DontDestroyOnLoad(gameObject);
            gameObject.SetActive(true);
            return UniTask.CompletedTask;
        }

        public override UniTask Outro()
        {
            gameObject.SetActive(false);
            return UniTask.CompletedTask;
        }
    }
}
