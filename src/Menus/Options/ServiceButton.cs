/*
 * Two options-screen components. OptionsButton labels itself only on the press-start screen,
 * removes itself when the app context supplies its own options button, hides its renderers and
 * colliders while an intro cinematic, a party game or a chapter end is active, and passes clicks
 * to the intro scene. OptionsMenu lays out 25 language flags in a grid of six per row and music
 * and sound plus and minus buttons with widened hit areas. Its InternalUpdate handles clicks and
 * eases text and button colours back each frame, SetLanguage rewrites the labels after every
 * change, InternalOnGUI draws the flags, and preferences are saved when the menu is destroyed.
 */
using System.Collections.Generic;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Debugging;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Menus.World;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using Zenject;

namespace TalreLin.Geometry.Menus.Options
{
    public class OptionsButton : MonoBehaviour
    {
        /// <summary>
        /// Zenject fills this field by injection, and Start reads it, so injection must be done
        /// before Start runs.
        /// </summary>
        [Inject] private IAppContextServiceLayer contextServiceLayer;

        void Start()
        {
            TextMesh MyText = GetComponentInChildren<TextMesh>();

            // The label shows localized text only when the active scene base is PressStart; on
            // every other scene it is blanked.
            if (ScBase.m_ScBaseInst is Geometry.Menus.Intro.PressStart)
            {
                MyText.text = TextManager.Get("Options");
            }
            else
            {
                MyText.text = "";
            }
            // Deactivating the GameObject also stops Update and click handling for this button.
            if(contextServiceLayer.HasExternalServiceOptionButton)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The checks run in order and each later true condition overwrites the earlier result;
        /// only the cinematic check can turn a renderer back on, and when none applies the renderer
        /// keeps its state from the last frame.
        /// </summary>
        void Update()
        {
            foreach (var myRender in GetComponentsInChildren<Renderer>())
            {
                if (Cinematic_Intro.Instance)
                    myRender.enabled =
                        !Cinematic_Intro.Instance
                             .IsPlaying;

                if (PartyGame.isRunning)
                    myRender.enabled =
                        !PartyGame
                             .isRunning;

                if (PartyGame.Instance != null)
                {
                    if (PartyGame.Instance.m_Timestart != 0f)
                    {
                        myRender.enabled =
                            false;
                    }
                }

                if (ScWorldMap.JustFinishChapter)
                {
                    myRender.enabled =
                        false;
                }
                // The collider follows the renderer so a hidden button cannot be clicked.
                if (myRender.GetComponent<Collider>())
                {
                    myRender.GetComponent<Collider>().enabled = myRender.enabled;
                }
            }
        }

        /// <summary>
        /// Clears Cinematic_Intro.AutoPlay before the intro scene handles the click.
        /// </summary>
        void OnMouseUpAsButton()
        {
            Cinematic_Intro.AutoPlay = false;

            Intro.ScIntro.instance.OnOptionBtnClicked();
        }
    }


    public class OptionsMenu : ScBase
    {
        /// <summary>
        /// Text components registered by FindAndResize; ResetFont resizes them and InternalUpdate
        /// fades their material colours toward white.
        /// </summary>
        private readonly List<GUITextReplacement> m_LGO = new List<GUITextReplacement>();

        //VARIABLE EDITOR
        private List<Texture2D> m_LFlag = new List<Texture2D>();
        /// <summary>
        /// Click rectangles for the 25 flags, one for each TextManager.Language index from 0 to 24.
        /// </summary>
        private readonly List<Rect> m_LRFlag = new List<Rect>();
        /// <summary>
        /// Drawing rectangles, each being its click rectangle shrunk to 80% and inset by 10% on
        /// each side so that it stays centred.
        /// </summary>
        private readonly List<Rect> m_LRFlag2 = new List<Rect>();
        /// <summary>
        /// Flags per grid row; 25 flags fill four rows and put one flag on a fifth.
        /// </summary>
        readonly int m_NbFlagPerLine = 6;

        /// <summary>
        /// Colour that a clicked volume button jumps to before easing back.
        /// </summary>
        readonly Color m_ColorAction = Color.red;

        /// <summary>
        /// Tint for every flag except the current language, and the colour the volume buttons ease
        /// toward.
        /// </summary>
        readonly Color UnselectedFlagColor = new Color(0.6f, 0.6f, 0.6f, 0.9f);

        /// <summary>
        /// Debug toggling in InternalUpdate is offered only when this returns true, which is when
        /// AppStatusManager.m_ProdVersion is false.
        /// </summary>
        private bool IsWorkVersion()
        {
            return !AppStatusManager.m_ProdVersion;
        }

        private TextMesh m_LanguageVal;
        private UnityEngine.GameObject m_MusicPlus;
        private UnityEngine.GameObject m_MusicMinus;
        private UnityEngine.GameObject m_SoundPlus;
        private UnityEngine.GameObject m_SoundMinus;
        private TextMesh m_LanguageTxt;
        private TextMesh m_MusicTxt;
        private TextMesh m_SoundTxt;
        private UnityEngine.GameObject m_MusicVal;
        private UnityEngine.GameObject m_SoundVal;
        private Rect m_RFlag;
        private Rect m_RMusicMinus;
        private Rect m_RMusicPlus;
        private Rect m_RSoundMinus;
        private Rect m_RSoundPlus;

        protected override void InternalStart()
        {
            // The IntroScene Awake() reset the static scene variable "wasAwaken" to true at the end of his execution.
            // However, if the IntroScene is loaded trough the CardScene, the awakening is triggered after the Start of this component,
            // which cause the UI to be disable ("forcedEventRect" only set from the intro scene to Options)
            if (Intro.ScIntro.wasAwaken == false)
            {
                MouseFingerAdv.m_EventRectForced = false;
            }

            FindAndAdaptToScreenR("Background");
            FindAndAdaptToScreenR("Background2");

            m_LanguageTxt = UnityEngine.GameObject.Find("LanguageTxt").GetComponentInChildren<TextMesh>();
            m_LanguageVal = UnityEngine.GameObject.Find("LanguageVal").GetComponentInChildren<TextMesh>();
            m_MusicTxt = UnityEngine.GameObject.Find("MusicTxt").GetComponentInChildren<TextMesh>();
            m_SoundTxt = UnityEngine.GameObject.Find("SoundTxt").GetComponentInChildren<TextMesh>();
            // FindAndResize registers these objects in m_LGO when they carry a GUITextReplacement.
            m_MusicVal = FindAndResize("MusicVal");
            m_SoundVal = FindAndResize("SoundVal");

            FontManager.Type myFont = FontManager.Type.Title;
            m_MusicMinus = FindAndResize("MusicMinus", myFont);
            m_MusicPlus = FindAndResize("MusicPlus", myFont);
            m_SoundPlus = FindAndResize("SoundPlus", myFont);
            m_SoundMinus = FindAndResize("SoundMinus", myFont);

            // y is mirrored as Screen.height - y - height to switch between a bottom-up and a
            // top-down vertical origin; on a 768-pixel-high screen a rectangle at y=100 with
            // height 40 becomes y=628.
            m_RMusicMinus = m_MusicMinus.GetComponent<GUITextureReplacement>().GetScreenRect();
            m_RMusicMinus.y = Screen.height - m_RMusicMinus.y - m_RMusicMinus.height;
            // Minus buttons shift left by half their width and widen by 1.5, so the hit area grows
            // to the left: x=200 with width 40 becomes 180 to 240. Plus buttons only widen, so
            // their area grows to the right.
            m_RMusicMinus.x -= m_RMusicMinus.width / 2f;
            m_RMusicMinus.width *= 1.5f;

            m_RMusicPlus = m_MusicPlus.GetComponent<GUITextureReplacement>().GetScreenRect();
            m_RMusicPlus.y = Screen.height - m_RMusicPlus.y - m_RMusicPlus.height;
            m_RMusicPlus.width *= 1.5f;

            m_RSoundMinus = m_SoundMinus.GetComponent<GUITextureReplacement>().GetScreenRect();
            m_RSoundMinus.y = Screen.height - m_RSoundMinus.y - m_RSoundMinus.height;
            m_RSoundMinus.x -= m_RSoundMinus.width / 2f;
            m_RSoundMinus.width *= 1.5f;

            m_RSoundPlus = m_SoundPlus.GetComponent<GUITextureReplacement>().GetScreenRect();
            m_RSoundPlus.y = Screen.height - m_RSoundPlus.y - m_RSoundPlus.height;
            m_RSoundPlus.width *= 1.5f;

            // The grid starts 40% across and 17.5% down, and each cell is a sixth of half the
            // screen width at a 4:3 ratio. The width uses integer division, so a 1200-pixel screen
            // gives 100x75 cells spanning 480 to 1080, and a 1000-pixel screen gives 83-pixel
            // cells.
            m_RFlag.x = Screen.width * 0.4f;
            m_RFlag.y = Screen.height * 0.175f;
            m_RFlag.width = Screen.width / 2 / m_NbFlagPerLine;
            m_RFlag.height = m_RFlag.width * 3f / 4f;

            Rect rTempRect = new Rect();

            rTempRect = m_RFlag;

            // Each index is cast to TextManager.Language to build the texture path, so the grid
            // order follows the enum order.
            for (int N = 0; N < 25; N++)
            {
                m_LFlag.Add(Resources.Load("Std/Tex/Flag/Flag_" + TextManager.GetExtension((TextManager.Language)N)) as Texture2D);
                m_LRFlag.Add(rTempRect);
                Rect RTempRect2 = rTempRect;
                RTempRect2.x += rTempRect.width / 10f;
                RTempRect2.y += rTempRect.height / 10f;
                RTempRect2.width = RTempRect2.width * 4f / 5f;
                RTempRect2.height = RTempRect2.height * 4f / 5f;
                m_LRFlag2.Add(RTempRect2);

                // After every sixth flag, x returns to the first column and y moves down one row;
                // N=5 ends row 0, so N=6 starts row 1.
                rTempRect.x += m_RFlag.width;
                if ((N + 1) % m_NbFlagPerLine == 0)
                {
                    rTempRect.x = m_RFlag.x;
                    rTempRect.y += rTempRect.height;
                }
            }

            // Fills the labels and volume values, then rescales the registered fonts.
            SetLanguage();
            ResetFont();
        }

        /// <summary>
        /// The font size is 30 scaled by Screen.width over the reference width, so a screen twice
        /// the reference width gives 60.
        /// </summary>
        private UnityEngine.GameObject FindAndResize(string _GOName, FontManager.Type _FontChoice = FontManager.Type.Tuto)
        {
            UnityEngine.GameObject res;

            res = UnityEngine.GameObject.Find(_GOName);

            if (res.GetComponent<GUITextReplacement>() != null)
            {
                res.GetComponent<GUITextReplacement>().fontSize = Mathf.FloorToInt(30 * Screen.width / TalreLin.Geometry.Utilities.GUIUtility.RefScreen.x);

                m_LGO.Add(res.GetComponent<GUITextReplacement>());
            }

            return res;
        }

        /// <summary>
        /// Applies the same size formula again to every registered text, so sizes follow the
        /// current Screen.width.
        /// </summary>
        void ResetFont()
        {
            for (int i = 0; i < m_LGO.Count; i++)
            {
                m_LGO[i].GetComponent<GUITextReplacement>().fontSize = Mathf.FloorToInt(30 * Screen.width / TalreLin.Geometry.Utilities.GUIUtility.RefScreen.x);
            }
        }

        /// <summary>
        /// Also refreshes the volume readouts as volume times 10, rounded, so 0.7 shows 7; this is
        /// why each volume button calls it too.
        /// </summary>
        void SetLanguage()
        {
            m_LanguageTxt.text = TextManager.Get("Language");
            m_LanguageVal.text = TextManager.Get("LanguageName");

            m_MusicTxt.text = TextManager.Get("Music");
            m_SoundTxt.text = TextManager.Get("Sound");

            m_MusicVal.GetComponent<GUITextReplacement>().text = Mathf.RoundToInt(TalreLin.Geometry.Audio.AudioManager.m_MusicVol * 10f).ToString();
            m_SoundVal.GetComponent<GUITextReplacement>().text = Mathf.RoundToInt(TalreLin.Geometry.Audio.AudioManager.m_SoundEffectVol * 10f).ToString();
        }

        protected override void InternalUpdate()
        {

            // Each frame every channel closes a Time.deltaTime share of its gap to 1, so colours
            // ease toward white; at 60 fps about 1/60 of the gap closes per frame.
            for (int i = 0; i < m_LGO.Count; i++)
            {
                Color MyColor = m_LGO[i].material.color;

                MyColor.g += (1f - MyColor.g) * Time.deltaTime;
                MyColor.b += (1f - MyColor.b) * Time.deltaTime;
                MyColor.r += (1f - MyColor.r) * Time.deltaTime;

                m_LGO[i].material.color = MyColor;
            }

            //CHOOSE A FLAG

            for (int I = 0; I < 25; I++)
            {
                if (MouseFinger.TestButtonDown(m_LRFlag[I]))
                {
                    PlayClickButtonSound();
                    AppStatusManager.SetCurrentLanguage((TextManager.Language)I);
                    ResetFont();

                    SetLanguage();
                }
            }

            //HANDLE BUTTONS

            GUITextureReplacement MyGUITextureReplacement = null;

            MyGUITextureReplacement = m_MusicPlus.GetComponent<GUITextureReplacement>();
            if (MouseFinger.TestButtonDown(m_RMusicPlus))
            {
                PlayClickButtonSound();
                MyGUITextureReplacement.color = m_ColorAction;
                TalreLin.Geometry.Audio.AudioManager.AddMusicVol(0.1f);
                SetLanguage();
            }
            // Runs every frame, clicked or not, and blends one seventh of the way toward
            // UnselectedFlagColor, so the red flash fades over a few frames.
            MyGUITextureReplacement.color = (MyGUITextureReplacement.color * 6f + UnselectedFlagColor) / 7f;

            MyGUITextureReplacement = m_MusicMinus.GetComponent<GUITextureReplacement>();
            if (MouseFinger.TestButtonDown(m_RMusicMinus))
            {
                PlayClickButtonSound();
                MyGUITextureReplacement.color = m_ColorAction;
                TalreLin.Geometry.Audio.AudioManager.AddMusicVol(-0.1f);
                SetLanguage();
            }
            MyGUITextureReplacement.color = (MyGUITextureReplacement.color * 6f + UnselectedFlagColor) / 7f;

            MyGUITextureReplacement = m_SoundPlus.GetComponent<GUITextureReplacement>();
            if (MouseFinger.TestButtonDown(m_RSoundPlus))
            {
                PlayClickButtonSound();
                MyGUITextureReplacement.color = m_ColorAction;
                TalreLin.Geometry.Audio.AudioManager.AddSoundEffectVol(0.1f);
                SetLanguage();
            }
            MyGUITextureReplacement.color = (MyGUITextureReplacement.color * 6f + UnselectedFlagColor) / 7f;

            MyGUITextureReplacement = m_SoundMinus.GetComponent<GUITextureReplacement>();
            if (MouseFinger.TestButtonDown(m_RSoundMinus))
            {
                PlayClickButtonSound();
                MyGUITextureReplacement.color = m_ColorAction;
                TalreLin.Geometry.Audio.AudioManager.AddSoundEffectVol(-0.1f);
                SetLanguage();
            }
            MyGUITextureReplacement.color = (MyGUITextureReplacement.color * 6f + UnselectedFlagColor) / 7f;

            // In that mode a 30x30 area in the top-right corner toggles debug display.
            if (IsWorkVersion())
            {
                if (MouseFinger.TestButtonDown(new Rect(Screen.width - 30, 0, 30, 30)))
                {
                    PlayClickButtonSound();
                    DebugManager.ToggleDebug();
                }
            }
        }

        void OnDestroy()
        {
            // Saves preferences when the menu is destroyed, which writes out the language and
            // volume changes made here.
            appStatusManager.SavePrefs();
        }

        /// <summary>
        /// GUI.color is saved and restored around the flags so that later GUI drawing is not
        /// tinted.
        /// </summary>
        protected override void InternalOnGUI()
        {
            Color C = GUI.color;

            for (int I = 0; I < 25; I++)
            {
                GUI.color = UnselectedFlagColor;

                // The current language's flag is drawn in full white; the others get the grey
                // tint.
                if (I == (int)AppStatusManager.GetCurrentLanguage())
                {
                    GUI.color = Color.white;
                }

                GUI.DrawTexture(m_LRFlag2[I], m_LFlag[I]);
            }
            GUI.color = C;

            // Shows the current debug status whenever any debug display is on.
            if (DebugManager.m_ShowDebug != DebugManager.ShowDebugStatus.Nothing)
            {
                GUI.Label(new Rect(Screen.width - 100, 10, 100, 25), "Debug " + DebugManager.m_ShowDebug);
            }
        }

        protected override bool BackButtonReturnsWhereItBelongs()
        {
            return true;
        }
    };
}
