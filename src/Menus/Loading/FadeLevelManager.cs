/*
 * Persistent singleton that runs a level change around the FadeLevelAnim on the same GameObject.
 * StartFadeLevel stores the loader callback and the level name and starts the fade-out. Once the
 * animation reports FadeWait, Update calls the loader, clears all buttons and marks the load as
 * started. Unity's level-loaded message then starts the fade-in. m_LoadLevelStarted keeps the
 * loader from running more than once per transition.
 */
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Menus.Loading
{
    public class FadeLevelManager : MonoSingleton<FadeLevelManager>
    {
        private FadeLevelAnim fadeLevelAnim;
        private bool m_LoadLevelStarted = false;
        public bool m_StartFadeIn;

        public delegate void LoadLvlFunc (string _LevelName);

        private string m_LevelName = "";
        event LoadLvlFunc m_LoadLvlFunc;

        void Awake()
        {
            // Keeps this manager alive through the scene load it triggers, so OnLevelWasLoaded
            // runs in the new scene.
            DontDestroyOnLoad(gameObject);
            // A FadeLevelAnim component must sit on the same GameObject; every public method here
            // goes through it.
            fadeLevelAnim = GetComponent<FadeLevelAnim>();
        }

        void Update()
        {
            if (fadeLevelAnim.IsWaitingForLoading() && !m_LoadLevelStarted)
            {
                m_LoadLvlFunc(m_LevelName);
                MonoSingleton<Geometry.Display.Buttons.ButtonManager>.Instance.ClearAllBt(true, false);
                // The state is already FadeWait at this point; StartWait sets it again and holds
                // it while the new level loads.
                fadeLevelAnim.StartWait();
                m_LoadLevelStarted = true;
            }
        }

        /// <summary>
        /// Unity sends this after a scene load; m_StartFadeIn limits the fade-in to loads started
        /// through StartFadeLevel and is cleared so that later loads do not fade.
        /// </summary>
        void OnLevelWasLoaded()
        {
            if (m_StartFadeIn)
            {
                fadeLevelAnim.StartFadeIn();
                m_StartFadeIn = false;
            }
        }

        /// <summary>
        /// Resets the per-transition flags before starting the animation, so a new transition can
        /// load again even if an earlier one already ran its loader.
        /// </summary>
        public void StartFadeLevel(LoadLvlFunc _Func, string _LevelName)
        {
            m_LevelName = _LevelName;
            m_LoadLvlFunc = _Func;
            m_LoadLevelStarted = false;
            m_StartFadeIn = true;
            fadeLevelAnim.StartFadeLevel();
        }

        public bool IsFadeLevelCompleted()
        {
            return fadeLevelAnim.IsFadeLevelCompleted();
        }

        public void SetTexture(Texture2D _Tex)
        { 
            fadeLevelAnim.SetTexture(_Tex);
        }

        public bool IsReadyForFade()
        {
            return fadeLevelAnim.IsReadyForFade();
        }
    }
}
