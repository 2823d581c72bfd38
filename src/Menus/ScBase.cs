/*
 * Base MonoBehaviour for menu scenes. Unity's Awake, Start, Update, FixedUpdate and OnGUI messages
 * are handled here and passed on to virtual Internal* hooks that subclasses override, while the
 * base keeps the shared scene-leaving state. Scene changes go through LoadLevel. It hands off to a
 * GOLoader found on a "LoadAnim" object when there is one; otherwise it sets m_StartLeavingScene
 * and either fades through FadeLevelManager or loads at once. Update turns that request into
 * m_IsLeavingScene once the fade manager is ready, and from then on the subclass update and GUI
 * hooks stop running.
 */
using System.Collections;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Debugging;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Logging;
using TalreLin.Geometry.Menus.Loading;
using TalreLin.Geometry.Menus.Play;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using Zenject;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
using Logger = TalreLin.Geometry.Logging.Logger;

namespace TalreLin.Geometry.Menus
{
    public class ScBase : MonoBehaviour
    {
        /// <summary>
        /// The logger is keyed on the runtime type, so messages from a subclass carry the
        /// subclass's name. Its level is Error.
        /// </summary>
        protected ScBase() { logger = LogManager.getLogger(GetType(), LogLevel.Error); }

        private void Awake()
        {
            // m_Loader is static, so a loader found by any earlier scene instance is reused and
            // the lookup is skipped.
            if (m_Loader == null)
            {
                var holder = GameObject.Find("LoadAnim");
                if (holder != null) { m_Loader = holder.GetComponent<GOLoader>(); }
            }
            // InternalAwake runs before the coin textures are set up, so an override cannot rely
            // on the coin rects yet.
            InternalAwake();
                // The coin rects are in reference-screen units and are scaled by AdaptToScreenR
                // only when drawn. With the default coinsPosition (3, 80), the background sits at
                // (3, 80), the coin at (13, 97) and the label at (48, 100) with a size of 110 x
                // 30.
                if (m_TexCoin == null)
                {
                    m_TexCoin = Resources.Load("Skin/Mario/piece") as Texture2D;
                    m_TexCoinsBg = Resources.Load("Images/Buttons/CoinsBg") as Texture2D;
                    m_RectCoinBgTex = new Rect(coinsPosition.x, coinsPosition.y, m_TexCoinsBg.width, m_TexCoinsBg.height);
                    m_RectCoinTex = new Rect(coinsPosition.x + 10, coinsPosition.y + 17, m_TexCoin.width, m_TexCoin.height);
                    m_RectCoinLabel = new Rect(coinsPosition.x + 45, coinsPosition.y + 20, 110, 30);
            }
        }

        private void Start()
        {
            // Repeats the Awake lookup, so m_Loader is set if the "LoadAnim" object can be found
            // at either point.
            if (m_Loader == null)
            {
                var holder = GameObject.Find("LoadAnim");
                if (holder != null) { m_Loader = holder.GetComponent<GOLoader>(); }
            }
            InternalStart();
            // Every menu scene re-registers the debug console buttons once its own start hook has
            // run.
            MonoSingleton<DebugConsoleManager>.Instance.AddButtons();
        }

        protected virtual void Kill() { }

        private void FixedUpdate()
        { InternalFixedUpdate(); }

        /// <summary>
        /// Kill is the subclass teardown hook, and it runs whenever this component is disabled or
        /// destroyed.
        /// </summary>
        private void OnDisable()
        { Kill(); }

        /// <summary>
        /// Subclasses that override this should call the base version. It publishes this scene as
        /// the static m_ScBaseInst and clears both leaving flags, which LoadLevel and Update depend
        /// on.
        /// </summary>
        protected virtual void InternalAwake()
        {
            m_ScBaseInst = this;
            m_IsLeavingScene = false;
            m_StartLeavingScene = false;

            m_TexOptionButtonUp = (Texture2D)(Resources.Load("Std/Tex/Button2/Options"));
            m_TexOptionButtonDown = (Texture2D)(Resources.Load("Std/Tex/Button2/Options"));

            // Places the options button 15 units from the left edge and 15 units above the bottom
            // of the reference iPad screen height, then converts the rect to the real screen.
            m_RButtonOption = GUIUtility.AdaptToScreenR(new Rect(15, GUIUtility.IpadScreen.y - m_TexOptionButtonUp.height - 15, m_TexOptionButtonUp.width, m_TexOptionButtonUp.height));

            // Clear debug text
            DebugManager.Clear();
        }

        protected virtual void InternalStart() { }

        protected virtual void InternalFixedUpdate() { }

        [Inject] protected FontManager fontManager;

        [Inject] protected AppStatusManager appStatusManager;

        // Protected Variables

        protected readonly Logger logger;

        /// <summary>
        /// Static, so it points at whichever menu scene ran InternalAwake most recently.
        /// </summary>
        public static ScBase m_ScBaseInst = null;

        public bool m_IsFrozen = false;
        protected bool m_IsLeavingScene;

        /// <summary>
        /// Static, so it survives scene changes. The back button uses it only when it is non-empty
        /// and the current scene's BackButtonReturnsWhereItBelongs returns true.
        /// </summary>
        protected static string m_SceneToLoadBackOnReturn = "";
        /// <summary>
        /// Set by LoadLevel when a non-loader scene change begins. It blocks further LoadLevel
        /// calls until it is cleared.
        /// </summary>
        public bool m_StartLeavingScene;

        public Button backButton;

        // Buttons
        public Button m_BtOptions = null;

        // Protected Buttons
        protected Texture2D m_TexBackButtonUp = null;
        protected Texture2D m_TexBackButtonDown = null;
        protected Texture2D m_TexOptionButtonUp = null;
        protected Texture2D m_TexOptionButtonDown = null;

        protected Texture2D m_TexCoin = null;
        protected Texture2D m_TexCoinsBg = null;
        protected Rect m_RectCoinTex;
        protected Rect m_RectCoinBgTex;
        protected Rect m_RectCoinLabel;
        /// <summary>
        /// Top-left anchor of the coin counter in reference-screen units. The coin rects in Awake
        /// are derived from it.
        /// </summary>
        protected Vector2 coinsPosition = new Vector2(3, 80);

        protected Rect m_RButtonOption;

        // Public Variables

        public string m_SceneToLoadBack;

        protected Color m_Color = Color.white;

        protected GameObject godRaysFx1;
        protected GameObject godRaysFx2;

        public static GOLoader m_Loader;

        protected Polydex.Polydex polydex {
            get {
                return ProfileContext.Polydex;
            }
        }

        private ProgressionStatusManager ProgressionManager {
            get {
                return ProgressionStatusManager.Instance;
            }
        }

        //////////////////////////////////////

        /** Utility functions **/

        protected static GameObject FindAndAdaptToScreenR(string _GOName)
        {
            // Returns the object even when it has no GUITextureReplacement, and returns null if no
            // active object has that name. The component's pixelInset is rescaled in place.
            var go = GameObject.Find(_GOName);
            if (go != null)
            {
                var iss = go.GetComponent<GUITextureReplacement>();
                if (iss != null)
                { iss.pixelInset = GUIUtility.AdaptToScreenR(iss.pixelInset); }
            }

            return go;
        }

        /// <summary>
        /// Wraps the virtual call with its default argument, so it fits the parameterless InputUp
        /// handler.
        /// </summary>
        protected void CallOnButtonBackPopupButtonClicked() //avoid error pb if use OnButtonBackClicked directly
        { OnButtonBackClicked(true); }

        public virtual void OnButtonBackClicked(bool _PlaySound = true)
        {
            // Once the fade has begun, back presses are ignored so the scene is not switched
            // twice.
            if (IsLeavingScene()) { return; }
            m_Color = Color.black;

            // The shared return scene wins only if a subclass opts in. Otherwise the scene given
            // to CreateScBackButton is used.
            if (m_SceneToLoadBackOnReturn != "" && BackButtonReturnsWhereItBelongs()) { LoadLevel(m_SceneToLoadBackOnReturn); }
            else { LoadLevel(m_SceneToLoadBack); }
            if (_PlaySound)
            {
                PlayBackButtonSound();
            }
        }

        protected void CreateScBackButton(string _SceneToLoad)
        {
           
            m_TexBackButtonUp = (Texture2D)(Resources.Load("Images/Buttons/Retour"));
            m_TexBackButtonDown = (Texture2D)(Resources.Load("Images/Buttons/Retour"));
            int scaleX = m_TexBackButtonUp.width;
            int scaleY = m_TexBackButtonUp.height;
            // In portrait the button is enlarged 1.5 times. For example, a 64 x 40 texture becomes
            // 96 x 60, with each value truncated to an int.
            if (appStatusManager.Status.screen == (int)ScreenOrientation.Portrait)
            {
                scaleX = (int)(scaleX * 1.5);
                scaleY = (int)(scaleY * 1.5);
            }
            
            // The target scene is updated even when the button below already exists, so a later
            // call can redirect the back action.
            m_SceneToLoadBack = _SceneToLoad;

            // ButtonManager holds a single "Back" button. If one is already registered, none is
            // created and this instance's backButton field stays unchanged.
            if (MonoSingleton<ButtonManager>.Instance.GetButton("Back") == null)
            {
                var SCREEN_MARGIN = new Vector2(0f, 0f);
                var PROD_DX = new Vector2(scaleX, scaleY);
                backButton = new Button("Back", SCREEN_MARGIN, PROD_DX, m_TexBackButtonUp, null, m_TexBackButtonDown, null);
                // The inset is half the size, which centres the texture on the button position.
                backButton.PixelInset = new Vector2(PROD_DX.x / 2, PROD_DX.y / 2);
                backButton.InputUp += CallOnButtonBackPopupButtonClicked;
                MonoSingleton<ButtonManager>.Instance.AddButton(backButton);
            }
        }

        public virtual void OnOptionBtnClicked()
        {
            PlayClickButtonSound();
            LoadLevel("ScOption");
        }

        //////////////////////////////////////

        /** Back Button OnGUI **/

        protected bool IsUserTriggersBack()
        {
            return UnityEngine.Input.GetKeyDown(KeyCode.Escape);
        }

        protected virtual bool BackButtonReturnsWhereItBelongs()
        {
            return false;
        }

        protected virtual bool HandleOnScBackButton()
        {
            // Returning true while leaving makes Update skip InternalUpdate.
            if (IsLeavingScene()) { return true; }

            if (IsUserTriggersBack())
            {
                // Escape acts like a click on the back button, including the back sound.
                OnButtonBackClicked();
                return true;
            }

            return false;
        }


        //////////////////////////////////////

        public static void PlayBackButtonSound()
        {
            AudioManager.PlayClip2D("Sounds/Menu/Click_BACK");
        }

        public static void PlayClickButtonSound()
        {
            AudioManager.PlayClip2D("Sounds/Menu/Click");
        }

        public static void PlayLoadLevelSound()
        {
            AudioManager.PlayClip2D("Sounds/Menu/Click_IN");
        }

        public static void PlayLockedSound()
        {
            AudioManager.PlayClip2D("Sounds/Menu/Lock");
        }

        //////////////////////////////////////

        /** Load Level **/

        public bool IsLeavingScene()
        {
            return m_IsLeavingScene;
        }

        public void LoadLevel(string _LevelName, bool _DoFading = true)
        {
            // A request is ignored while another non-loader scene change is already under way.
            if (m_StartLeavingScene == true) { return; }

            // When a loader exists it takes over completely. The fading flag is ignored and the
            // leaving flags are left untouched.
            if (m_Loader != null)
            {
                m_Loader.LoadLevel(_LevelName);
                return;
            }

            if (IsLeavingScene() == true)
            {
                Debug.LogWarning(string.Format("Trying to load _LevelName {0} while leaving scene", _LevelName));
            }

            // Set before the load starts, so re-entrant calls from the same frame return at the
            // first check.
            m_StartLeavingScene = true;

            if (_DoFading == true)
            {
                StartFadeLevel(_LevelName);
            } else
            {
                DoLoadLevel(_LevelName);
            }
        }

        public void StartFadeLevel(string _LevelName)
        {
            // FadeLevelManager receives DoLoadLevel as a callback together with the scene name,
            // and it performs the load once its fade allows.
            MonoSingleton<FadeLevelManager>.Instance.StartFadeLevel(DoLoadLevel, _LevelName);
        }

        private IEnumerator LoadLevelAfterFading(string _LevelStr)
        {
            while (IsFadeLevelCompleted()==false)
            {
                yield return new WaitForSeconds(0.05f);
            }

            DoLoadLevel(_LevelStr);
        }

        private void DoLoadLevel(string _LevelStr)
        {
            logger.Debug("Loading scene: {0}", _LevelStr);
            // Uses the legacy synchronous scene load, which replaces the current scene and
            // destroys this component unless it is kept alive elsewhere.
            Application.LoadLevel(_LevelStr);
        }

        private bool IsFadeLevelCompleted()
        {
            // An exception from the fade manager is logged and reported as not completed, so a
            // polling loop keeps waiting rather than failing.
            try
            {
                return MonoSingleton<FadeLevelManager>.Instance.IsFadeLevelCompleted();
            } catch (System.Exception e)
            {
                logger.Error("Failure to load level: {0}", e);
                return false;
            }
        }

        //////////////////////////////////////

        /** Update & OnGUI **/

        void Update()
        {
            if (m_StartLeavingScene == true)
            {
                // The leaving state becomes visible only when the fade manager is ready. Until
                // then, the scene keeps updating normally after LoadLevel is called.
                if (MonoSingleton<FadeLevelManager>.Instance.IsReadyForFade() == true)
                { m_IsLeavingScene = true; }
            }

            // Back-key handling runs first each frame. A handled back press, an active scene
            // change or m_IsFrozen all keep InternalUpdate from running.
            if (HandleOnScBackButton() == true || IsLeavingScene() || m_IsFrozen) { return; }

            InternalUpdate();
        }

        protected virtual void InternalUpdate() { }

        protected virtual void InternalOnGUI() { }

        protected virtual void DrawCoinsCounter()
        {
            // Nothing is drawn when no progression manager exists or the player has zero coins.
            // With 12 coins the label reads "x 12".
            if (ProgressionManager == null) { return; }
            var coins = ProgressionManager.Status.Coins;
            if (coins == 0) { return; }

            GUI.DrawTexture(GUIUtility.AdaptToScreenR(m_RectCoinBgTex), m_TexCoinsBg);
            GUI.DrawTexture(GUIUtility.AdaptToScreenR(m_RectCoinTex), m_TexCoin);
            fontManager.SetStyle("Slappy");
            fontManager.GUILabel(GUIUtility.AdaptToScreenR(m_RectCoinLabel), "x " + System.Convert.ToString(coins), Color.black, 2, TextAnchor.MiddleLeft);
            // Restores the default style so later labels in the same OnGUI pass are not drawn in
            // "Slappy".
            fontManager.SetDefaultStyle();
        }

        public virtual void OnLevelComplete() { }

        private void OnGUI()
        {
            // Debug output and subclass GUI are hidden both while leaving and while frozen.
            if (IsLeavingScene() || m_IsFrozen) { return; }

            DebugManager.OnGUI();
            InternalOnGUI();
        }

        public void CheckGodRaysFx()
        {
            // God rays are shown for every skin except the Mondrian style. A missing effect object
            // is simply skipped.
            if (godRaysFx1 != null)
            {
                godRaysFx1.SetActive(!SkinManager.Instance.IsMondrianStyle());
            }
            if (godRaysFx2 != null)
            {
                godRaysFx2.SetActive(!SkinManager.Instance.IsMondrianStyle());
            }
        }

        public void SetActivePolydex(bool _active)
        {
            // This does nothing when no level controller or level Polydex exists, so menus can
            // call it outside a level.
            if (LevelController.instance != null && LevelController.instance.Polydex != null) { LevelController.instance.Polydex.SetActive(_active); }
        }

        public void SetActivePolydexBtOpen(bool _active)
        {
            if (LevelController.instance != null && LevelController.instance.Polydex != null) { LevelController.instance.Polydex.SetBtOpenActive(_active); }
        }
    }
}
