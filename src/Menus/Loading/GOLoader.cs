/*
 * Drives the shield animation around a scene change. LoadLevel stores the target in
 * ScLoading.ToLoad and plays LoadAnimFI with the shield shown. When that animation stops, Update
 * calls LoadLevelLL, which clears the buttons and opens the ScLoading scene. ScLoading later calls
 * StartFadeOut, which plays LoadFO while the shield's tint follows its shrinking scale. The static
 * m_IsLoading blocks new requests from the start of the fade-in until the fade-out ends.
 */
using UnityEngine;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Menus.Loading
{
    public class GOLoader : MonoBehaviour
    {
        public Camera m_Cam;

        public bool m_IsFadingIn;
        public bool m_IsFadingOut;
        public bool m_FadeFinish;
        public static bool m_IsLoading = false;

        public GameObject m_Bouclier;
        public Renderer m_BouclierRenderer;
        private float m_ScStartV;

        private string m_LevelToLoad = "";

        void Awake()
        {
            // Keeps the loader alive through ScLoading and the target scene; ScLoading finds it by
            // the name LoadAnim.
            DontDestroyOnLoad(this);
            m_BouclierRenderer.enabled = false;
            m_Bouclier.transform.localScale = Vector3.zero;
        }


        void Start()
        {
        }

        void Update()
        {
            if (m_IsFadingIn && !GetComponent<Animation>().isPlaying)
            {
                m_FadeFinish = true;
                m_IsFadingIn = false;
                LoadLevelLL();
            }

            if (m_IsFadingOut)
            {
                // Tint alpha = start scale / (current scale × 2) × 0.5. With a start scale of 2,
                // alpha is 0.25 at scale 2 and 0.5 at scale 1, so it rises as the shield shrinks.
                float Val = (m_ScStartV / (m_Bouclier.transform.localScale.y * 2) * 0.5f);
                m_BouclierRenderer.sharedMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, Val));

                if (!GetComponent<Animation>().isPlaying)
                {
                    m_FadeFinish = true;
                    m_IsFadingOut = false;
                    m_BouclierRenderer.enabled = false;
                    // Clearing this is what lets LoadLevel accept the next request.
                    m_IsLoading = false;
                }
            }

        }

        public void StartFadeIn()
        {
            GetComponent<Animation>().Play("LoadAnimFI");
            m_IsFadingIn = true;
            m_FadeFinish = false;

            m_IsLoading = true;

            m_BouclierRenderer.enabled = true;
            m_BouclierRenderer.sharedMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
        }

        public void StartFadeOut()
        {

            GetComponent<Animation>().Play("LoadFO");
            m_IsFadingOut = true;
            m_FadeFinish = false;

            // Records the shield's scale at the start of the fade-out as the reference for the
            // tint formula in Update.
            m_ScStartV = m_Bouclier.transform.localScale.y;
        }

        public void LoadLevel(string _LevelName)
        {
            if (m_IsLoading)
                return;
            if (m_IsFadingIn)
                return;

            m_LevelToLoad = _LevelName;
            ScLoading.ToLoad = m_LevelToLoad;
            StartFadeIn();
        }

        private void LoadLevelLL()
        {
            // Flags the scene as leaving and empties the button manager before the scene switch.
            ScBase.m_ScBaseInst.m_StartLeavingScene = true;
            TalreLin.Geometry.Display.Buttons.ButtonManager.Instance.ClearAllBt(false, false);
            TalreLin.Geometry.Display.Buttons.ButtonManager.Instance.ClearCache();

            Application.LoadLevel("ScLoading");

        }
    }
}
