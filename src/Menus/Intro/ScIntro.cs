/*
 * Drives the title scene on top of ScBase. Awake sets up textures, the quit dialog and the static
 * instance that scene buttons such as AboutButton call into. Each frame resizes the background,
 * runs the current state and updates the age gate popup. The scene is either in Intro, where
 * clicks are handled while the gate is closed, or in Question, where the quit confirmation dialog
 * is polled and most handlers return early. The parents area is reached either through an external
 * gate from the injected service or through the hold-to-confirm age gate, and the static
 * DisableGUI flag silences most handlers.
 */
using System;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Help;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Logging;
using TalreLin.Geometry.Menus.AgeGate;
using TalreLin.Geometry.Menus.Help;
using TalreLin.Geometry.Menus.World;
using TalreLin.Geometry.Utilities;
using TalreLin.LegacyGUIElements;
using Kahoot.Profiles;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.Geometry.Menus.Intro {
    // ReSharper disable once CheckNamespace
    public class ScIntro : ScBase {
        /// <summary>
        /// Decides in OnClickLoadAboutMenu between the external parent area and the in-scene age
        /// gate.
        /// </summary>
        [Inject]
        private IAppContextServiceLayer appContextServiceLayer;

        /// <summary>
        /// Question is entered only by OnApplicationQuitConfirm, and it is left when the dialog is
        /// answered or back is pressed.
        /// </summary>
        public enum State {
            Intro,
            Question,
        }

        public State state = State.Intro;
        [SerializeField]
        private TextMesh playerNameTextMesh;


        /// <summary>
        /// Null when no ProfileContext exists; in that case OnGUIIntro leaves the name label as it
        /// is.
        /// </summary>
        private IProfile profile {
            get => ProfileContext.Instance == null ? null : ProfileContext.Instance.profile;
        }

        private string titleString = "EUCLID";

        private UserDialog userDialog;
        private Vector2 m_AvatarPos = Vector2.zero;

        /// <summary>
        /// Set in InternalAwake; other components reach the scene through it.
        /// </summary>
        public static ScIntro instance = null;

        private bool isQuitting = false;

        /// <summary>
        /// Static, so once any intro scene has awoken it stays true for the rest of the run.
        /// </summary>
        public static bool wasAwaken = false;

        /// <summary>
        /// When true, the public click handlers, OpenUrl and presses on the age gate do nothing.
        /// </summary>
        public static bool DisableGUI;

        private Texture2D m_NoAvatarTex = null;
        private Texture2D m_CurrentAvatarTex = null;
        private Rect m_TitleRect;
        private Rect m_PlayLabelRect;
        private Rect m_AvatarTexRect;

        private Rect m_AvatarNameRect;

        private Texture2D m_TexAboutBt;
        private Texture2D m_TexQuitBt;
        private Texture2D m_TexProfileBt;
        private Texture2D m_TexProfileNextBt;
        private Texture2D m_TexProfilePrevBt;
        private Texture2D m_TexPlayBt;

        private Button m_BtAbout;
        private Button m_BtQuit;
        private Button m_BtProfileEdit;
        private Button m_BtProfileNext;
        private Button m_BtProfilePrev;
        private readonly Button m_BtPlay;
        private readonly Button m_BtPlayLabel;
        private readonly Button m_BtPlayChar;

        /// <summary>
        /// Its Update is called from InternalUpdate, and its open state gates both click handling
        /// and back handling.
        /// </summary>
        public AgeGatePopUp m_AgeGatePopUp;


        protected override void InternalAwake() {
            base.InternalAwake();

            state = State.Intro;

            // The dialog draws with the scene's font manager and is started only by the quit
            // confirmation.
            userDialog = new UserDialog(fontManager);

            isQuitting = false;
            coinsPosition = new Vector2(560, 515);

            logger.SetLevel(LogLevel.Debug);

            instance = this;

            // Resources.Load returns null for a missing path, so a missing texture leaves the
            // field null rather than throwing.
            m_TexProfileBt = (Texture2D)Resources.Load("Std/Tex/Button/Crayon");

            m_TexAboutBt = (Texture2D)Resources.Load("Std/Tex/Button2/About");
            m_TexQuitBt = (Texture2D)Resources.Load("Std/Tex/Button2/Delete");
            m_TexProfileNextBt = (Texture2D)Resources.Load("Std/Tex/Button2/ArrowRight");
            m_TexProfilePrevBt = (Texture2D)Resources.Load("Std/Tex/Button2/ArrowLeft");
            m_TexPlayBt = (Texture2D)Resources.Load("Std/Tex/Button2/Play");


            // A 400-wide rect centred horizontally, placed at 7.5% of the reference height; for
            // example, a reference width of 1000 gives x from 300 to 700.
            m_TitleRect = new Rect(Utilities.GUIUtility.IpadScreen.x / 2 - 200, Utilities.GUIUtility.IpadScreen.y * 0.075f, 400, 100);


            wasAwaken = true;

            gameObject.AddComponent<DataMigration>();
        }


        /// <summary>
        /// ButtonManager is cleared here and again in Kill, so it holds no buttons from before this
        /// scene started.
        /// </summary>
        protected override void InternalStart() {
            base.InternalStart();

            MonoSingleton<ButtonManager>.Instance.ClearAllBt();

            m_SceneToLoadBackOnReturn = "Intro";

            SetScreenBackgroundSize("Fond");

            // Stop ambient sounds.
            if (MonoSingleton<AudioAmbientManager>.Instance != null) {
                MonoSingleton<AudioAmbientManager>.Instance.ForceStop();
            }

            // Checking first keeps the track going when it is already playing, instead of
            // restarting it.
            if (!AudioManager.IsPlayingMusic("Discovery-m")) {
                AudioManager.PlayMusic("Music/Discovery-m");
            }
        }

        /// <summary>
        /// Sizes the named object's texture to the whole screen, centred on the origin. For
        /// example, 1024x768 gives (-512, -384, 1024, 768), and integer division rounds odd sizes
        /// toward zero. A missing object is skipped.
        /// </summary>
        private static void SetScreenBackgroundSize(string _GameObjectName) {
            var go = GameObject.Find(_GameObjectName);

            if (go != null) {
                var tex = go.GetComponent<GUITextureReplacement>();
                var m_PixelInset =
                    new Rect(
                        -Screen.width / 2,
                        -Screen.height / 2,
                        Screen.width,
                        Screen.height);

                tex.pixelInset = m_PixelInset;
            }
        }


        protected override void InternalUpdate() {
            // Runs every frame so the background follows changes in screen size.
            SetScreenBackgroundSize("Fond");
            switch (state) {
                case State.Intro:
                    UpdateIntro();
                    break;

                case State.Question:
                    UpdateQuestion();
                    break;
            }

            // Called in both states, after the state's own update.
            m_AgeGatePopUp.Update();
        }

        /// <summary>
        /// Clicks are ignored while the age gate is open, so they cannot reach the scene behind it.
        /// </summary>
        private void UpdateIntro() {
            if (!m_AgeGatePopUp.IsOpened) {
                HandleClicks();
            }
        }

        /// <summary>
        /// Answers are cleared before acting so the next question starts unanswered; yes quits and
        /// no returns to Intro.
        /// </summary>
        private void UpdateQuestion() {
            userDialog.Update();

            if (userDialog.answered) {
                var _quitting = userDialog.answeredYes;
                userDialog.ClearAnswers();

                if (_quitting) {
                    OnApplicationQuit();
                }
                else {
                    state = State.Intro;
                }
            }
        }

        /// <summary>
        /// Returns true when the back press is used up. The checks run in order: a scene already
        /// being left swallows it, an open age gate is reset, and then, on back-capable platforms,
        /// Intro asks to quit and Question returns to Intro.
        /// </summary>
        protected override bool HandleOnScBackButton() {
            if (IsLeavingScene()) {
                return true;
            }

            if (m_AgeGatePopUp.IsOpened) {
                if (IsUserTriggersBack()) {
                    m_AgeGatePopUp.Reset();
                    return true;
                }
            }

            if (CanUseBackButton() && IsUserTriggersBack()) {
                switch (state) {
                    case State.Intro:

                        // Android passes CanUseBackButton but not CanShowQuitButton, so on Android
                        // back quits without asking.
                        if (CanShowQuitButton()) {
                            OnApplicationQuitConfirm();
                        }
                        else {
                            OnApplicationQuit();
                        }

                        return true;
                    case State.Question:

                        // Breaks out of the switch, so this path ends in the final return false.
                        state = State.Intro;
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Ignored while the quit dialog is showing, so options cannot open on top of it.
        /// </summary>
        public override void OnOptionBtnClicked() {
            if (DisableGUI) {
                return;
            }

            if (state == State.Question) {
                return;
            }

            base.OnOptionBtnClicked();
        }

        private void HandleClicks() {
        }

        private void FixedUpdate() {
        }

        /// <summary>
        /// Coins and the intro labels draw in both states, and in Question the dialog is drawn
        /// last, on top.
        /// </summary>
        protected override void InternalOnGUI() {
            DrawCoinsCounter();
            OnGUIIntro();

            if (state == State.Question) {
                OnGUIQuestion();
            }
        }

        private void OnGUIIntro() {
            if (AppStatusManager.m_ShowVersion && HelpManager.GetActive()) {
                fontManager.GUILabel(new Rect(10.00f, 10.00f, 200.00f, 100.00f),
                    "Version " + appStatusManager.GetFullDisplayVersionNumber());
            }

            // Looked up by name once and cached in the field for later frames.
            if (playerNameTextMesh == null) {
                playerNameTextMesh = GameObject.Find("TXT_PlayerName").GetComponent<TextMesh>();
            }

            if (profile != null) {
                playerNameTextMesh.text = profile.Nickname;
            }

            OnGUIDevMenu();
        }

        /// <summary>
        /// The lambda captures the scene name, and that scene loads only after the age gate's
        /// three-second hold completes.
        /// </summary>
        private void OpenAgeGatePopUp(string _ScToLoad) {
            m_AgeGatePopUp.Open(() => { LoadLevel(_ScToLoad); });
        }

        /// <summary>
        /// Shown only in the editor, outside production builds and with help active. Each button
        /// sits 1.5 heights below the last, so with height 40 the y values are 150, 210, 270 and so
        /// on.
        /// </summary>
        private void OnGUIDevMenu() {
            if (AppStatusManager.m_ProdVersion || !HelpManager.GetActive() || !Application.isEditor) {
                return;
            }

            float _XPos = 50;
            var rect = new Rect(_XPos, 150, 200, 40);
            if (GUI.Button(rect.AdaptToScreenR(), "ScVideo")) {
                // Loads through Unity's Application.LoadLevel, not the scene's LoadLevel that the
                // other buttons use.
                Application.LoadLevel("ScVideo");
            }

            rect.y += rect.height * 1.5f;

            if (GUI.Button(rect.AdaptToScreenR(), "ScTest")) {
                LoadLevel("ScTest");
            }

            rect.y += rect.height * 1.5f;

            if (GUI.Button(rect.AdaptToScreenR(), "ScEditor")) {
                LoadLevel("ScEditor");
            }

            rect.y += rect.height * 1.5f;

            if (GUI.Button(rect.AdaptToScreenR(), "ScChapEdit")) {
                LoadLevel("ScChapterEdition");
            }

            rect.y += rect.height * 1.5f;

            // The proof buttons pick a book before loading the chapter menu: Easy loads 2, Normal
            // 1 and Hard 3.
            if (GUI.Button(rect.AdaptToScreenR(), "Proof Easy")) {
                LevelManager.Instance.LoadBook(2);
                OnClickLoadChapterMenuOldMenu();
                LoadLevel("ScMenuChapter");
            }
            
            rect.y += rect.height * 1.5f;

            if (GUI.Button(rect.AdaptToScreenR(), "Proof Normal")) {
                LevelManager.Instance.LoadBook(1);
                OnClickLoadChapterMenuOldMenu();
                LoadLevel("ScMenuChapter");
            }
            
            rect.y += rect.height * 1.5f;

            if (GUI.Button(rect.AdaptToScreenR(), "Proof Hard")) {
                LevelManager.Instance.LoadBook(3);
                OnClickLoadChapterMenuOldMenu();
                LoadLevel("ScMenuChapter");
            }

            rect.y += rect.height * 1.5f;

            if (GUI.Button(rect.AdaptToScreenR(), "ScreenShot")) {
                LoadLevel("ScScreenShot");
            }
        }


        private void OnGUIQuestion() {
            userDialog.OnGUI();
        }

        /// <summary>
        /// Opens the URL in the system browser unless DisableGUI is set.
        /// </summary>
        public static void OpenUrl(string _url, string _title, bool _forceNewPage) {
            if (DisableGUI) {
                return;
            }

            Application.OpenURL(_url);
        }


        /// <summary>
        /// Plays the click sound, then sends the player either to the service's parent area or to
        /// the age gate that leads to ScParentsCorner.
        /// </summary>
        public void OnClickLoadAboutMenu() {
            if (DisableGUI) {
                return;
            }

            if (state == State.Question) {
                return;
            }

            PlayClickButtonSound();

            if (appContextServiceLayer.UsesExternalParentGate) {
                appContextServiceLayer.GoToParentArea();
            }
            else {
                OpenAgeGatePopUp("ScParentsCorner");
            }
        }

        /// <summary>
        /// Stops the intro music before loading the world map; the old menu path leaves it playing.
        /// </summary>
        void OnClickLoadChapterMenu() {
            if (IsLeavingScene() || state == State.Question) {
                return;
            }

            PlayClickButtonSound();

            AudioManager.StopMusic();

            LoadLevel("ScWorldMap");
        }

        void OnClickLoadChapterMenuOldMenu() {
            if (IsLeavingScene() || state == State.Question) {
                return;
            }

            PlayClickButtonSound();

            LoadLevel("ScMenuChapter");
        }

        /// <summary>
        /// AutoPlay is set before the attempt and stays set even if loading fails; any exception is
        /// logged and not rethrown.
        /// </summary>
        public void OnClickLoadChapterMenu_ForceBook1() {
            if (DisableGUI) {
                return;
            }

            Cinematic_Intro.AutoPlay = true;

            try {
                OnClickLoadChapterMenu_ForceBook1_LL();
            }
            catch(Exception e) {
                Debug.LogError("Failure to do something");
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Loads book 1, then picks the world map or the older chapter menu according to
        /// ScWorldMap.EnableWorldMap.
        /// </summary>
        void OnClickLoadChapterMenu_ForceBook1_LL() {
            if (IsLeavingScene() || state == State.Question) {
                return;
            }

            LevelManager.Instance.LoadBook(1);

            if (ScWorldMap.EnableWorldMap) {
                OnClickLoadChapterMenu();
            }
            else {
                OnClickLoadChapterMenuOldMenu();
            }
        }


        public void OnApplicationQuitConfirm() {
            if (DisableGUI) {
                return;
            }

            if (state == State.Question) {
                return;
            }

            PlayClickButtonSound();

            // Switching to Question makes InternalUpdate poll the dialog through UpdateQuestion
            // and makes InternalOnGUI draw it.
            userDialog.Start("Intro.ConfirmQuit");
            state = State.Question;
        }

        /// <summary>
        /// Its name matches Unity's quit message, so Unity also calls it when the application shuts
        /// down. It sets the base's leaving flag before asking Unity to quit.
        /// </summary>
        void OnApplicationQuit() {
            if (isQuitting) {
                return;
            }

            Debug.Log("Quitting");

            m_IsLeavingScene = true;
            this.Quit();
        }

        private void Quit() {
            Application.Quit();
        }


        /// <summary>
        /// After the base teardown, drops references to the base and local button textures and
        /// clears ButtonManager.
        /// </summary>
        protected override void Kill() {
            base.Kill();

            m_TexBackButtonDown = null;
            m_TexBackButtonUp = null;
            m_TexOptionButtonDown = null;
            m_TexOptionButtonUp = null;
            m_TexProfileBt = null;

            MonoSingleton<ButtonManager>.Instance.ClearAllBt();
        }


        /// <summary>
        /// True on macOS and Windows standalone players and in the editor.
        /// </summary>
        public static bool CanShowQuitButton() {
            return (Application.platform == RuntimePlatform.OSXPlayer)
                   || (Application.platform == RuntimePlatform.WindowsPlayer)
                   || Application.isEditor;
        }

        /// <summary>
        /// Same platforms as CanShowQuitButton, plus Android.
        /// </summary>
        private static bool CanUseBackButton() {
            return Application.platform == RuntimePlatform.Android
                   || (Application.platform == RuntimePlatform.OSXPlayer)
                   || (Application.platform == RuntimePlatform.WindowsPlayer)
                   || Application.isEditor;
        }
    }
}
