/*
 * Loading scene that opens ScLoading.ToLoad asynchronously with activation held back. Once
 * progress reaches 0.9, the point where Unity pauses a load whose activation is disallowed, it
 * starts the loader's fade-out and lets the scene activate, only once. ShootBackground copies the
 * current screen into a static texture that is created on the first call.
 */
using UnityEngine;
using System.Collections;
using TalreLin.Geometry.Menus.Levels;

namespace TalreLin.Geometry.Menus.Loading
{
    public class ScLoading : MonoBehaviour
    {
        public static string ToLoad = "";
        private static Texture2D m_Captured;

        AsyncOperation AO;
        public GameObject g;
        public GameObject m_FakeScreen;
        private GOLoader m_Loader;
        private bool m_Loaded;

        public static void ShootBackground()
        {
            if (m_Captured == null)
                m_Captured = new Texture2D(Screen.width, Screen.height);

            // ReadPixels copies from the active render target, so the result depends on when in
            // the frame this is called.
            m_Captured.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            m_Captured.Apply();
        }

        void Awake()
        {
            m_Loader = GameObject.Find("LoadAnim").GetComponent<GOLoader>();
        }

        void Start()
        {
            StartCoroutine("LoadCoroutine");
        }

        IEnumerator LoadCoroutine()
        {
            AO = LoadLevelAsync(ToLoad);
            AO.allowSceneActivation = false;
            yield return AO;
        }


        protected AsyncOperation LoadLevelAsync(string _LevelStr)
        {
            return Application.LoadLevelAsync(_LevelStr);
        }

        void Update()
        {
            if (AO != null)
            {
                // m_Loaded makes sure the fade-out and activation are triggered only once.
                if (!m_Loaded && AO.progress >= 0.9f)
                {
                    m_Loader.StartFadeOut();

                    AO.allowSceneActivation = true;

                    m_Loaded = true;
                }
            }

        }
    }
}
