using UnityEngine;
using System.Collections.Generic;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Core.Help;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Menus.World;
using com.talrelin.store;
using TalreLin.Geometry.Core.Input;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Debugging
{
    ///DebugConsole: class managing the debug console behaviour and its codes
    ///
    /// CHEAT CODES USAGE :
    /// 
    /// 4 taps alternating between the left and the right of the screen, starting on the left
    /// 2 taps in the center of the screen
    /// each tap HAS to follow the previous one within the time out
    /// 
    /// THIS Sequence opens the console screen and lets enter a text command

    /// CHEAT CODES LIST :
    /// 
    /// HELP : display the list of cheat codes
    /// HPMGR : open or close the help screen
    /// COLMAP : compute the collision map or not, pass 'y' or 'n' as the parameter
    /// PROD : toggle the production mode
    /// 
    public class DebugConsoleManager : MonoSingleton<DebugConsoleManager>
    {
        /// <summary>
        /// Struct describing a code
        /// </summary>
        public class ConsoleCode
        {
            public string Name { get; }
            public string Info { get; }
            public ConsoleCallback Callback { get; }

            public ConsoleCode(string _Name, ConsoleCallback _Cb, string _info = "")
            {
                Name = _Name;
                Info = _info;
                Callback = _Cb;
            }
        }

        public delegate void ConsoleCallback(string[] _Params);

        /// <summary>
        /// Number of taps needed in the activation sequence
        /// </summary>
        private readonly int m_NbInputWanted = 6;
        /// <summary>
        /// true when the next activation tap should be in the left
        /// </summary>
        private bool m_IsWaitingLeftInput = true;
        ///time interval between 2 taps, above this value, the input sequence is cancelled
        private readonly float m_InputTimeOut = 2.0f;
        /// <summary>
        /// show the debug input zones
        /// </summary>
        public bool m_ShowDebug = false;
        /// <summary>
        /// when false, no code can be decoded
        /// </summary>
        public bool m_IsDebugInputActive = true;
        /// <summary>
        /// Should we hide the console each time a code is decoded
        /// </summary>
        public bool m_HideConsoleOnDecode = true;

        /// <summary>
        /// Width of the debug squares
        /// </summary>
        private float m_InputZoneWidth;
        /// <summary>
        /// Height of the debug squares
        /// </summary>
        private float m_InputZoneHeight;
        /// <summary>
        /// WIdth of the console zone
        /// </summary>
        private float m_ConsoleWidth;
        /// <summary>
        /// Heihgt of the console zone
        /// </summary>
        private float m_ConsoleHeight;

        /// <summary>
        /// left debug zone rect
        /// </summary>
        private Rect m_RZoneLeft;
        /// <summary>
        /// right debug zone rect
        /// </summary>
        private Rect m_RZoneRight;
        /// <summary>
        /// Center debug zone rect
        /// </summary>
        private Rect m_RZoneCenter;
        /// <summary>
        /// Console debug zone rect
        /// </summary>
        private Rect m_RConsole;
        /// <summary>
        /// Number of taps registered in the activation sequence
        /// </summary>
        private int m_NbInputRegistered = 0;
        /// <summary>
        /// true when a tap of the sequence has been registered
        /// </summary>
        private bool m_IsTouched = false;
        /// <summary>
        /// last registered tap timestamp
        /// </summary>
        private float m_LastInputTime = 0;
        /// <summary>
        /// Dictionnary that contains all the code that the player can enter via a text input
        /// </summary>
        public Dictionary<string, ConsoleCode> m_DConsoleCodeCallback = new Dictionary<string, ConsoleCode>();

        /// <summary>
        /// the button that stores the text input
        /// </summary>
        private ButtonValue<string> m_BtConsole;
        /// <summary>
        /// the 'lock' button
        /// </summary>
        private Button m_BtConsoleValid;
        /// <summary>
        /// the 'cancel button'
        /// </summary>
        private Button m_BtConsoleCancel;

        private Texture2D m_DebugTex;
        private Texture2D m_ConsoleValidTex;
        private Texture2D m_ConsoleCancelTex;



        private void Awake()
        {
            m_DebugTex = Resources.Load("Std/Tex/Debug/Rect") as Texture2D;
            m_ConsoleValidTex = Resources.Load("Std/Tex/Button/tick") as Texture2D;
            m_ConsoleCancelTex = Resources.Load("Std/Tex/Button/cross") as Texture2D;

            m_InputZoneWidth = GUIUtility.IpadScreen.x * 0.2f;
            m_InputZoneHeight = GUIUtility.IpadScreen.y / 3f;
            m_RZoneLeft = new Rect(0, GUIUtility.IpadScreen.y / 2f - m_InputZoneHeight / 2f, m_InputZoneWidth, m_InputZoneHeight);
            m_RZoneRight = new Rect(GUIUtility.IpadScreen.x - m_InputZoneWidth, GUIUtility.IpadScreen.y / 2f - m_InputZoneHeight / 2f, m_InputZoneWidth, m_InputZoneHeight);
            m_RZoneCenter = new Rect(GUIUtility.IpadScreen.x / 3f, GUIUtility.IpadScreen.y / 3f, GUIUtility.IpadScreen.x / 3f, GUIUtility.IpadScreen.y / 3f);


            m_RZoneLeft = GUIUtility.AdaptToScreenR(m_RZoneLeft);
            m_RZoneRight = GUIUtility.AdaptToScreenR(m_RZoneRight);
            m_RZoneCenter = GUIUtility.AdaptToScreenR(m_RZoneCenter);

            m_ConsoleWidth = GUIUtility.RefScreen.x / 2;
            m_ConsoleHeight = 50;
            m_RConsole = new Rect(GUIUtility.IpadScreen.x / 2 - m_ConsoleWidth / 2, (GUIUtility.IpadScreen.y - m_ConsoleHeight), m_ConsoleWidth, m_ConsoleHeight);
            m_RConsole = GUIUtility.AdaptToScreenR(m_RConsole);

            AddConsoleCallback("colmap", ComputeCollisioMap, "Active/Unactive collision map computing y/n param to set value");
            AddConsoleCallback("hpmgr", (_param) => { HpMgrToggle(_param); }, "Active/Unactive HpMgr interface");
            AddConsoleCallback("help", ShowHelp, "Display the list of all registered codes");
#if !PROD_VERSION
            AddConsoleCallback("debug", OpenDebugMenu, "Open Debug Menu");
            AddConsoleCallback("winner", DoWinLevel);
            AddConsoleCallback("prod", (_Params) => { AppStatusManager.m_ProdVersion = !AppStatusManager.m_ProdVersion; });
            AddConsoleCallback("AndroidStore", (_Params) =>
            {
                if (_Params.Length >= 1)
                {
                    Debug.Log("AndroidStore is now: " + ResourceBasedAndroidStoreService.GetAndroidStore().ToString());

                    try
                    {
                        ResourceBasedAndroidStoreService.OverrideAndroidStore(_Params[0]);
                    }

                    catch (System.Exception e)
                    {
                        Debug.LogError("Error: " + e);
                    }
                }


                Debug.Log("AndroidStore is now: " + ResourceBasedAndroidStoreService.GetAndroidStore().ToString());
            }, "AndroidStore [StoreName]");

            AddConsoleCallback("showshape", (_Params) => { InputShapeManager.showDebugInfo = !InputShapeManager.showDebugInfo; });
            AddConsoleCallback("collision", (_Params) => { ElementCollisionColorManager.m_PrintCollisionMode = !ElementCollisionColorManager.m_PrintCollisionMode; });
            AddConsoleCallback("clic", (_Params) => { ElementGraphManager.showClickedPoint = !ElementGraphManager.showClickedPoint; });
            AddConsoleCallback("mouse", (_Params) => { LevelController.m_ShowMouseinfo = !LevelController.m_ShowMouseinfo; });
            AddConsoleCallback("food", (_Params) => { ComboFx.Food = !ComboFx.Food; });
            AddConsoleCallback("openc", (_Params) =>
            {
                if (_Params.Length < 1)
                {
                    Debug.Log("Syntax: OpenC [N] ");
                    return;
                }

                ScWorldMap.m_ChapMinHack = int.Parse(_Params[0]);
            }
                , "OpenC [n] : Open until Chap N");
#endif
            m_BtConsole = new ButtonValue<string>("", "console", new Vector2(1, 1), new Vector2(m_ConsoleWidth, m_ConsoleHeight), true, true);
            m_BtConsole.PixelInset = new Vector2(-m_ConsoleWidth / 2 - m_ConsoleHeight * 2, -m_ConsoleHeight / 2);

            m_BtConsoleValid = new Button("consoleValid", new Vector2(1, 1), new Vector2(m_ConsoleHeight, m_ConsoleHeight), m_ConsoleValidTex, m_ConsoleValidTex, null, null);
            m_BtConsoleValid.PixelInset = new Vector2(-m_ConsoleHeight / 2 - m_ConsoleHeight, -m_ConsoleHeight / 2);
            m_BtConsoleValid.InputDown += DecodeCode;

            m_BtConsoleCancel = new Button("consoleCancel", new Vector2(1, 1), new Vector2(m_ConsoleHeight, m_ConsoleHeight), m_ConsoleCancelTex, m_ConsoleCancelTex, null, null);
            m_BtConsoleCancel.InputDown += HideConsoleAndGoToMain;
            m_BtConsoleCancel.PixelInset = new Vector2(-m_ConsoleHeight / 2, -m_ConsoleHeight / 2);
        }
        /// <summary>
        /// add buttons to the pool
        /// </summary>
        public void AddButtons()
        {
            ButtonManager.Instance.AddButton(m_BtConsole, "DebugConsole");
            ButtonManager.Instance.AddButton(m_BtConsoleValid, "DebugConsole");
            ButtonManager.Instance.AddButton(m_BtConsoleCancel, "DebugConsole");
        }

        void Update()
        {
            if (ComputeOpenConsoleInput())
            {
                ShowConsole();
            }
        }
        /// <summary>
        /// hpmgr code CALLBACK : toggle the help manager
        /// </summary>
        /// <param name="_param"></param>
        private void HpMgrToggle(params string[] _param)
        {
            HelpManager.SetActive(!HelpManager.GetActive());
        }
        /// <summary>
        /// colmap code CALLBACK of the cheat codes list
        /// </summary>
        /// <param name="_param"></param>
        private void ComputeCollisioMap(params string[] _param)
        {
            if ((_param.Length != 0))
            {
                if (_param[0].ToUpper() == "Y")
                {
                    ElementCollisionColorManager.m_ComputeMapCollision = true;
                }
                else if (_param[0].ToUpper() == "N")
                {
                    ElementCollisionColorManager.m_ComputeMapCollision = false;
                }
            }
        }

        void OnGUI()
        {
            if (!m_IsDebugInputActive) { return; }

            if (!m_ShowDebug) { return; }
            GUI.color = Color.white;
            if (m_IsTouched)
            {
                if (m_IsWaitingLeftInput)
                {
                    GUI.color = Color.red;
                }
                else
                {
                    GUI.color = Color.green;
                }
            }

            GUI.DrawTexture(m_RZoneLeft, m_DebugTex);

            if (m_IsTouched)
            {
                if (!m_IsWaitingLeftInput)
                {
                    GUI.color = Color.red;
                }
                else
                {
                    GUI.color = Color.green;
                }
            }
            GUI.DrawTexture(m_RZoneRight, m_DebugTex);
            GUI.color = Color.white;
        }
        /// <summary>
        /// sequence computer
        /// </summary>
        /// <returns></returns>
        private bool ComputeOpenConsoleInput()
        {
            if (!m_IsDebugInputActive) { return false; }

            if ((Time.time - m_LastInputTime) > m_InputTimeOut && m_NbInputRegistered > 0)
            {
                ResetInputs();
            }

            // if I'm touching
            if (MouseFinger.IsTouchingSomething())
            {
                m_IsTouched = true;
                m_LastInputTime = Time.time;
                if (m_NbInputRegistered < 4 && m_IsWaitingLeftInput && MouseFinger.TestButtonDown(m_RZoneLeft))
                {
                    m_NbInputRegistered++;
                    m_IsWaitingLeftInput = false;
                }
                else
                {
                    if (m_NbInputRegistered < 4 && !m_IsWaitingLeftInput && MouseFinger.TestButtonDown(m_RZoneRight))
                    {
                        m_NbInputRegistered++;
                        m_IsWaitingLeftInput = true;
                    }
                    else
                    {
                        if ((m_NbInputRegistered == 4 || m_NbInputRegistered == 5) && MouseFinger.TestButtonDown(m_RZoneCenter))
                        {
                            m_NbInputRegistered++;
                        }
                        else
                        {
                            ResetInputs();
                        }
                    }
                }
                if (m_NbInputRegistered == m_NbInputWanted)
                {
                    ResetInputs();
                    return true;
                }
            }

#if !PROD_VERSION
            if (!AppStatusManager.m_ProdVersion && UnityEngine.Input.GetKeyDown(KeyCode.Z))
            {
                ResetInputs();
                return true;
            }
#endif
            return false;
        }
        /// <summary>
        /// Resets the sequence
        /// </summary>
        private void ResetInputs()
        {
            m_IsTouched = false;
            m_NbInputRegistered = 0;
            m_LastInputTime = 0;
            m_IsWaitingLeftInput = true;
        }
        /// <summary>
        /// decode the text input and call the coresponding CALLBACK
        /// </summary>
        private void DecodeCode()
        {
            string[] code = m_BtConsole.GetValue().Split(' ');

            string key = (code[0]).ToLower();

            string[] parameters = null;
            if (code.Length > 1)
            {
                parameters = new string[code.Length - 1];
                for (int i = 0; i < code.Length - 1; ++i)
                {
                    parameters[i] = code[i + 1];
                }
            }
            else
            {
                parameters = new string[0];
            }

            if (m_DConsoleCodeCallback.ContainsKey(key))
            {
                m_DConsoleCodeCallback[key].Callback(parameters);
                HideConsole();
            }
            else
            {
                Debug.LogWarning("invalid command " + key);
            }
            if (m_HideConsoleOnDecode)
            {
                HideConsoleAndGoToMain();
            }
            
        }
        /// <summary>
        /// Show the register code list
        /// </summary>
        /// <param name="_Params"></param>
        private void ShowHelp(string[] _Params)
        {
            m_HideConsoleOnDecode = false;
            foreach (var code in m_DConsoleCodeCallback.Keys)
            {
                Debug.Log("Command : " + code);
            }
            
            MonoSingleton<DebugModePanel>.Instance.OnShowHelpPanel();
        }
        /// <summary>
        /// Opens the debug menu.
        /// </summary>
        /// <param name="_Params">The parameters.</param>
        private void OpenDebugMenu(string[] _Params)
        {
            m_HideConsoleOnDecode = false;
            Debug.Log("OpenDebugMenu");
            MonoSingleton<DebugModePanel>.Instance.OnShowPanel();
        }
        /// <summary>
        /// sets the current level in 'Winner' Mode (trigges post game screen)
        /// </summary>
        /// <param name="_Params"></param>
        private void DoWinLevel(string[] _Params)
        {
            if (LevelController.instance != null)
            {
                LevelController.instance.forceWinState = true;
            }
        }
        /// <summary>
        /// Show the console button display layer, the button input will be activated
        /// </summary>
        private void ShowConsole()
        {
            m_IsDebugInputActive = false;
            ButtonManager.Instance.SetLayerEnabled("DebugConsole", true);
            ButtonManager.Instance.SetLayerEnabled("Main", false);
        }

        
        /// <summary>
        /// Hides the console and enables the main layer again.
        /// </summary>
        public void HideConsoleAndGoToMain()
        {
            HideConsole();
            ButtonManager.Instance.SetLayerEnabled("Main", true);
            ResetFlags();
        }
        /// <summary>
        /// Hides the console.
        /// </summary>
        private void HideConsole()
        {
            ButtonManager.Instance.SetLayerEnabled("DebugConsole", false);
        }
        /// <summary>
        /// add a command code to register
        /// </summary>
        /// <param name="_Code"></param>
        /// <param name="_CallBack"></param>
        /// <param name="_Info"></param>
        public void AddConsoleCallback(string _Code, ConsoleCallback _CallBack, string _Info = "")
        {
            m_DConsoleCodeCallback.Add(_Code.ToLower(), new ConsoleCode(_Code, _CallBack, _Info));
        }
        /// <summary>
        /// Reset flag
        /// </summary>
        public void ResetFlags()
        {
            m_IsDebugInputActive = true;
            m_HideConsoleOnDecode = true;
        }
    }
}
