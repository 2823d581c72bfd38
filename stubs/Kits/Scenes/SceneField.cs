// Stand-in for the studio scene-reference field: a serialized scene name usable wherever a scene name string is.
using System;
using UnityEngine;

namespace TalreLin.SceneFieldUtility
{
    [Serializable]
    public class SceneField
    {
        [SerializeField] string sceneName;

        public SceneField()
        {
        }

        public SceneField(string sceneName)
        {
            this.sceneName = sceneName;
        }

        public string SceneName => sceneName;

        public static implicit operator string(SceneField sceneField) => sceneField?.sceneName;
    }
}
